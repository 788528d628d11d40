using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Contracts;

/// <summary>
/// 获取选择商品跳转页面所需的相关信息
/// </summary>
public record SelectProductListPreModel : BaseSourceModel
{
    /// <summary>
    /// 面板标题
    /// </summary>
    public string PanelHeadTitle { get; set; }

    /// <summary>
    /// 类型(同时改变路由地址)
    /// </summary>
    public string Type { get; set; }

    /// <summary>
    /// 搜索文本
    /// </summary>
    public string SearchText { get; set; }

    /// <summary>
    /// 品牌Id
    /// </summary>
    public int BrandId { get; set; }

    /// <summary>
    /// 状态
    /// </summary>
    public string ProductCategoryStatus { get; set; }

    /// <summary>
    /// 状态列表
    /// </summary>
    public IList<SelectListItem> ProductCategoryStatusList { get; set; }

    /// <summary>
    /// 品牌列表
    /// </summary>
    public IList<SelectListItem> BrandList { get; set; }
}
