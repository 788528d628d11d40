using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Finance
{
    /// <summary>
    /// 收款/代付款信息表 PagedList模型
    /// </summary>
    public record PaymentPagedListModel : BasePagedModel
    {
    }
}
