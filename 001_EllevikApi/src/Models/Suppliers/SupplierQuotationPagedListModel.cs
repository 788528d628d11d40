using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Suppliers;

/// <summary>
/// 供应商报价单列表
/// </summary>
public record SupplierQuotationPagedListModel : BasePagedModel;
