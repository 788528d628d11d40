namespace Ellevik.Api.Models.Finance
{
    /// <summary>
    /// 合同批量清零模型
    /// </summary>
    public class ClearingContractModel
    {
        /// <summary>
        /// 合同GIDS
        /// </summary>
        public string ContractGids { get; set; }
    }
}
