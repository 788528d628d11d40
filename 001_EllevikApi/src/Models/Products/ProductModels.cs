using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Products;

/// <summary>
/// 图纸模型
/// </summary>
public record OrderPictureModel :BaseEllevikEntityModel
{
    public OrderPictureModel()
    {
       // Starts empty rather than null so views can enumerate it before any options are added.
       OrderPictureTypeList=new List<SelectListItem>();
    }
    /// <summary>
    /// 图纸编号
    /// </summary>
     public string OrderGid { get; set; }
    
    /// <summary>
    /// 绘图类型
    /// </summary>
    public int OrderPictureTypeId { get; set; }

    /// <summary>
    /// Null when the request carries no files, so readers must check for null before enumerating.
    /// </summary>
    public List<IFormFile>?  Files { get; set; }
    
    /// <summary>
    /// Options offered for OrderPictureTypeId.
    /// </summary>
    public IList<SelectListItem> OrderPictureTypeList { get; set; }
}

/// <summary>
/// 批量导入产品模型
/// </summary>
public record ImportProductModel
{
    /// <summary>
    /// 产品分类Id
    /// </summary>
    public int ProductCategoryId { get; set; }

    /// <summary>
    /// 上传的文件
    /// </summary>
    public List<IFormFile>?  Files { get; set; }
}

/// <summary>
/// 制造商模型
/// </summary>
public record ManufactureModel : BaseEllevikEntityModel
{
    public ManufactureModel()
    {
        // Starts empty rather than null so callers can add entries directly. Keys must be unique,
        // because Dictionary.Add throws on a duplicate key.
        ParentManufactureList=new Dictionary<string, int>();
    }
    
    /// <summary>
    /// 制造商名称
    /// </summary>
    public string ManufactureName { get; set; }

    /// <summary>
    /// 父菜单Id
    /// </summary>
    public int ParentManufactureId { get; set; }

    /// <summary>
    /// 父菜单分类
    /// </summary>
    public int CategoryId { get; set; }
    
    /// <summary>
    /// 排序
    /// </summary>
    public int DisplayOrder { get; set; }
    
    /// <summary>
    /// 父级分类列表
    /// </summary>
    public Dictionary<string,int> ParentManufactureList { get; set; }
}

/// <summary>
/// 产品BOM列表模型
/// </summary>
public record ProductBomModel : BaseEllevikEntityModel
{
    /// <summary>
    /// 父产品ID
    /// </summary>
    public string ParentProductGuid { get; set; }
		/// <summary>
		/// 分类编码
		/// </summary>
		public int CategoryBomId { get; set; }
		/// <summary>
		/// 子产品ID
		/// </summary>
		public string? ProductGuid { get; set; }
		/// <summary>
		/// 数量
		/// </summary>
		public decimal Number { get; set; }
}
//批量修改产品模板属性
public record ProductCategoryAttributeListModel
{
    //属性模型
    public object Data { get; set; }

}
