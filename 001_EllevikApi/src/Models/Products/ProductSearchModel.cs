using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Products;

/// <summary>
/// 模型搜索
/// </summary>
public record ProductSearchModel
{
}
