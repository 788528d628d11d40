using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Ad;
using Ellevik.Core.Domain.Ad;
using System.Threading.Tasks;
using Ellevik.Core;

namespace Ellevik.Api.Factories.Ad
{
    /// <summary>
    /// 广告 model factory 接口
    /// </summary>
    public partial interface IAdvertisingModelFactory
    {
        /// <summary>
        /// 准备 广告 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="advertising">广告</param>
        /// <returns></returns>
        Task<AdvertisingModel> PrepareAdvertisingModelAsync(AdvertisingModel model, Advertising advertising);
        /// <summary>
        /// Unlike PrepareAdvertisingModelAsync, this returns a ResultModel, not the ad model.
        /// SubmitMethod.Create is the default, so an edit must pass the method explicitly.
        /// </summary>
        Task<ResultModel> PostAdvertisingModelAsync(AdvertisingModel model, SubmitMethod method = SubmitMethod.Create);

        /// <summary>
        /// 准备 广告 预载入 模型
        /// </summary>
        /// <param name="preModel">预载入</param>
        /// <returns></returns>
        Task<AdvertisingListPreModel> PrepareAdvertisingListPreModelAsync(AdvertisingListPreModel preModel);

        /// <summary>
        /// 准备 广告 分页列表 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="advertisingPagedList">广告分页列表</param>
        /// <returns></returns>
        Task<AdvertisingPagedListModel> PrepareAdvertisingPagedListModelAsync(AdvertisingPagedListModel model, IPagedList<Advertising> advertisingPagedList);
    }
}
