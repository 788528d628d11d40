using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Ad;
using Ellevik.Core.Domain.Ad;
using Microsoft.AspNetCore.Mvc.Rendering;

using System.Threading.Tasks;
using System.Collections.Generic;

namespace Ellevik.Api.Factories.Ad
{
    /// <summary>
    /// 广告类型 model factory 接口
    /// </summary>
    public partial interface IAdvertisingTypeModelFactory
    {
        /// <summary>
        /// 准备 广告类型 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="advertisingType">广告类型</param>
        /// <returns></returns>
        Task<AdvertisingTypeModel> PrepareAdvertisingTypeModelAsync(AdvertisingTypeModel model, AdvertisingType advertisingType);

        /// <summary>
        /// Returns a ResultModel, as the ad submit does. SubmitMethod.Create is the default, so an
        /// edit of an existing type must pass the method explicitly.
        /// </summary>
        Task<ResultModel> PostAdvertisingTypeModelAsync(AdvertisingTypeModel model, SubmitMethod method = SubmitMethod.Create);

        /// <summary>
        /// 准备 广告类型 列表
        /// </summary>
        /// <param name="advertisingTypeList">广告类型列表</param>
        /// <returns></returns>
        Task<IList<AdvertisingTypeListModel>> PrepareAdvertisingTypeListModelAsync(IList<AdvertisingType> advertisingTypeList);

        /// <summary>
        /// 准备 广告类型 选项 列表
        /// </summary>
        /// <param name="defaultItemValue">默认选项Value</param>
        /// <returns></returns>
        Task<IEnumerable<SelectListItem>> PrepareAdvertisingTypeListAsync(int? defaultItemValue = 0);
    }
}
