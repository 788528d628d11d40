namespace Ellevik.Services.Customers;

/// <summary>
/// Represents default values related to customers services
/// </summary>
public static partial class EllevikCustomerDefaults
{
    #region Attributes

    /// <summary>
    /// Gets a model name for customer attribute control
    /// </summary>
    /// <remarks>
    /// {0} : customer attribute ID
    /// </remarks>
    public static string CustomerAttributeControlModelName(int customerAttributeId)
    {
        // Fills the {0} in CustomerAttributePrefix, so attribute 5 gives "customer_attribute_5";
        // customer deletes clear cache entries by this prefix.
        return string.Format(CustomerAttributePrefix, customerAttributeId);
    }

    /// <summary>
    /// Get a prefix for customer attribute control model name
    /// </summary>
    public static string CustomerAttributePrefix => "customer_attribute_{0}";

    #endregion
}
