namespace Ellevik.Api.Factories;

/// <summary>
/// Contract attributes come back as one string. fromFilter selects the filter form, and the detail
/// form needs a contract id.
/// </summary>
public interface IContractAttributeFactory
{
    /// <summary>
    /// 获取合同属性键值对
    /// </summary>
    /// <returns></returns>
    Task<string> GetContractAttributeHtmlAsync(bool fromFilter = false);

    /// <summary>
    /// 获取合同属性键值对
    /// </summary>
    /// <param name="contractId"></param>
    /// <returns></returns>
    Task<string> GetContractAttributeForDetailAsync(int contractId);
}
