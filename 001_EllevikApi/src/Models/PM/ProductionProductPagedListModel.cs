using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.PM
{
    /// <summary>
    /// 列表模型
    /// </summary>
    public partial record ProductionProductPagedListModel : BasePagedModel
    {
 
    }
}
