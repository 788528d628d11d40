using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Contracts;

/// <summary>
/// 合同分页列表模型
/// </summary>
public record ContractPagedListModel : BasePagedModel
{
}
