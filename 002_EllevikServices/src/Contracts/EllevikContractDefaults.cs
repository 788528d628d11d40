namespace Ellevik.Services.Contracts;

/// <summary>
/// Represents default values related to contracts
/// </summary>
public static partial class EllevikContractDefaults
{
    /// <summary>
    /// Gets a model name for contract attribute control
    /// </summary>
    /// <remarks>
    /// {0} : contract attribute ID
    /// </remarks>
    public static string ContractAttributeControlModelName(int contractAttributeId)
    {
        return $"contract_attribute_{contractAttributeId}";
    }
}
