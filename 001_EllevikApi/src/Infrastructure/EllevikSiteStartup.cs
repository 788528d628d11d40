/*
 * Registers the site-area model factories as scoped services through the IEllevikStartup contract;
 * Configure adds no middleware, and Order reports 2003 beside the 2002 of EllevikStartup.
 */
namespace Ellevik.Api.Infrastructure
{
    using Ellevik.Api.Areas.Site.Factories;
    using Ellevik.Core.Infrastructure;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;

    /// <summary>
    /// 前台startup
    /// </summary>
    public class EllevikSiteStartup : IEllevikStartup
    {
        #region IEllevikStartup成员

        /// <summary>
        /// 排序号
        /// </summary>
        public int Order => 2003;

        /// <summary>
        /// 添加与配置所有中间件
        /// </summary>
        /// <param name="application"></param>
        public void Configure(IApplicationBuilder application)
        {
        }

        /// <summary>
        /// 注入所有服务
        /// </summary>
        /// <param name="services"></param>
        /// <param name="configuration"></param>
        public virtual void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        {
            services.AddScoped<ICommonFactory, CommonFactory>();
            // These unqualified names resolve through the Areas.Site.Factories using, so they are
            // different types from the same-named Ellevik.Api.Factories interfaces that
            // EllevikStartup registers, and neither registration replaces the other.
            services.AddScoped<IAdvertisingModelFactory, AdvertisingModelFactory>();
            services.AddScoped<INewsModelFactory, NewsModelFactory>();
            services.AddScoped<IProductModelFactory, ProductModelFactory>();
            services.AddScoped<ITopicModelFactory, TopicModelFactory>();
        }
        #endregion
    }
}
