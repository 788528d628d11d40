using Ellevik.Api.Models.Attributes;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories.Products
{
    /// <summary>
    /// 产品 属性 工厂 接口
    /// </summary>
    public partial interface IProductAttributeRecordFactory
    {
        /// <summary>
        /// 添加或更新 产品属性
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="attributeModels"></param>
        /// <returns></returns>
        Task InsertOrUpdateProductAttributeRecordAsync(int productId, List<AttributeModel> attributeModels, List<Models.Attributes.BomFormModel> bomFormModels);
    }
}
