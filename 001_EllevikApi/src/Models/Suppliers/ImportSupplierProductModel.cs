using System.Collections.Generic;
using Microsoft.AspNetCore.Http;

namespace Ellevik.Api.Models.Suppliers;

/// <summary>
/// 报价单批量导入商品模型
/// </summary>
public record ImportSupplierProductModel
{
    /// <summary>
    /// 供应商报价单ID
    /// </summary>
    public int SupplierQuotationId { get; set; }

    /// <summary>
    /// 上传的Excel文件
    /// </summary>
    public List<IFormFile> Files { get; set; }
}
