using Ellevik.Api.Framework.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories.Localization
{
    /// <summary>
    /// 标准数据
    /// </summary>
    public partial interface ILocalizedModelFactory
    {
        /// <summary>
        /// 准备标准数据list模型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="configure"></param>
        /// <returns></returns>
        Task<IList<T>> PrepareLocalizedModelsAsync<T>(Func<T, int, Task> configure = null)
            where T : ILocalizedLocaleModel;
    }
}
