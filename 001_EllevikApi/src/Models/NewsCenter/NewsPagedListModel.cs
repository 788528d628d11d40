using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.NewsCenter;

/// <summary>
/// 新闻分页实体类
/// </summary>
public record NewsPagedListModel : BasePagedModel
{
}
