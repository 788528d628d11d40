using Ellevik.Core.Domain.Products;

namespace Ellevik.Api.Factories;

/// <summary>
/// Display field values of one category. The list covers the given product ids and field type.
/// Creating default values and clearing attribute values each take a single product id.
/// </summary>
public interface IProductDisplayFieldValueFactory
{
    /// <summary>
    /// 准备型号展示属性值列表
    /// </summary>
    /// <param name="categoryId"></param>
    /// <param name="productIds"></param>
    /// <param name="productDisplayFieldType"></param>
    /// <returns></returns>
    Task<IList<ProductDisplayFieldValue>> PrepareProductDisplayFieldValueListAsync(int categoryId, int[] productIds,
        ProductDisplayFieldType productDisplayFieldType);

    /// <summary>
    /// 创建型号展示属性默认值
    /// </summary>
    /// <param name="productId"></param>
    /// <param name="productDisplayFieldType"></param>
    /// <returns></returns>
    Task CreateProductDisplayFieldValueAsync(int productId, ProductDisplayFieldType productDisplayFieldType);

    /// <summary>
    /// 清除属性值
    /// </summary>
    /// <param name="productId"></param>
    /// <returns></returns>
    Task ClearAttributeValueAsync(int productId);
}
