using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Suppliers;

/// <summary>
/// 供应商联系人列表
/// </summary>
public record SupplierContactsPagedListModel : BasePagedModel;
