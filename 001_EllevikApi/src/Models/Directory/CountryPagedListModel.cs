using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Directory
{
    /// <summary>
    /// 国家/地区PagedList模型
    /// </summary>
    public record CountryPagedListModel : BasePagedModel
    {
    }
}
