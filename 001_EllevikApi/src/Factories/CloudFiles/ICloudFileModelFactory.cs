/*
 * Turns a cloud file entity into a display model, and turns a filter model into a refilled filter
 * and a paged list.
 */
using Ellevik.Api.Models.CloudFiles;
using Ellevik.Core.Domain.CloudFiles;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories.CloudFiles
{
    public partial interface ICloudFileModelFactory
    {
        Task<CloudFileModel> PrepareCloudFileModelAsync(CloudFileModel model, CloudFile cloudFile, string lang = "");

        /// <summary>
        /// Takes only the filter, not an already paged entity list as most paged-list factories
        /// here do.
        /// </summary>
        Task<CloudFilePagedListModel> PrepareCloudFilePagedListModelAsync(CloudFileFilterModel filterModel);

        ///<summary>
        /// 准备筛选器模型
        /// </summary>
        Task<CloudFileFilterModel> PrepareCloudFileFilterModelAsync(CloudFileFilterModel filterModel);
    }
}
