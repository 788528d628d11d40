using Ellevik.Api.Framework;
using Ellevik.Api.Models.Brands;
using Ellevik.Core.Domain.Brands;
using Microsoft.AspNetCore.Mvc.Rendering;

using System.Threading.Tasks;
using System.Collections.Generic;
using Ellevik.Core;

namespace Ellevik.Api.Factories.Brands
{
    /// <summary>
    /// 商品品牌 model factory 接口
    /// </summary>
    public partial interface IBrandModelFactory
    {
        /// <summary>
        /// 准备 商品品牌 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="brand">商品品牌</param>
        /// <returns></returns>
        Task<BrandModel> PrepareBrandModelAsync(BrandModel model, Brand brand);

        /// <summary>
        /// Returns the brand model, unlike the ad factories, which return a ResultModel.
        /// SubmitMethod.Create is the default, so an edit must pass the method explicitly.
        /// </summary>
        Task<BrandModel> PostBrandModelAsync(BrandModel model, SubmitMethod method = SubmitMethod.Create);

        /// <summary>
        /// 准备 商品品牌 下拉框
        /// </summary>
        /// <param name="customerId">客户Id</param>
        /// <returns></returns>
        Task<IList<SelectListItem>> PrepareBrandSelectListItemAsync(int customerId = 0);

        /// <summary>
        /// 准备 商品品牌 分页列表 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="brandPagedList">商品品牌分页列表</param>
        /// <returns></returns>
        Task<BrandPagedListModel> PrepareBrandPagedListModelAsync(BrandPagedListModel model, IPagedList<Brand> brandPagedList);
    }
}
