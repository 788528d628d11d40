/*
 * Registers the back-office model factories and the report service as scoped services, so each
 * request scope gets one shared instance of each. Configure adds no middleware, so this startup
 * only contributes registrations. The registrations do not depend on each other and can be listed
 * in any order, because nothing is resolved until the container is built and a service is
 * requested. ConfigureServices is virtual, so a derived startup can replace or extend the whole
 * list.
 */
using Ellevik.Api.Factories.Account;
using Ellevik.Core.Infrastructure;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Ellevik.Api.Infrastructure
{
    /// <summary>
    /// 系统启动
    /// </summary>
    public class EllevikStartup : IEllevikStartup
    {
        #region IEllevikStartup成员

        /// <summary>
        /// 排序号
        /// </summary>
        public int Order => 2002;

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
            // The unqualified account factory types come from the Ellevik.Api.Factories.Account
            // using at the top of the file.
            services.AddScoped<IModuleModelFactory, ModuleModelFactory>();
            services.AddScoped<IRoleModelFactory, RoleModelFactory>();
            services.AddScoped<IRoleModuleModelFactory, RoleModuleModelFactory>();
            services.AddScoped<IUserinfoModelFactory, UserinfoModelFactory>();
            services.AddScoped<IUserinfoPasswordModelFactory, UserinfoPasswordModelFactory>();
            services.AddScoped<IDeptModelFactory, DeptModelFactory>();
            // From here on types carry full namespaces, which keeps them apart from the same-named
            // Site-area interfaces that EllevikSiteStartup brings in through its using.
            services.AddScoped<Ellevik.Api.Factories.Ad.IAdvertisingModelFactory, Ellevik.Api.Factories.Ad.AdvertisingModelFactory>();
            services.AddScoped<Ellevik.Api.Factories.Ad.IAdvertisingTypeModelFactory, Ellevik.Api.Factories.Ad.AdvertisingTypeModelFactory>();
            services.AddScoped<Ellevik.Api.Factories.Brands.IBrandModelFactory, Ellevik.Api.Factories.Brands.BrandModelFactory>();
            // The pair is split over two lines only for width and still maps one interface to one
            // implementation.
            services.AddScoped<Ellevik.Api.Factories.CloudFiles.ICloudFileModelFactory,
                Ellevik.Api.Factories.CloudFiles.CloudFileModelFactory>();
            services
                .AddScoped<Ellevik.Api.Factories.CloudFiles.ICloudFileCategoryModelFactory,
                    Ellevik.Api.Factories.CloudFiles.CloudFileCategoryModelFactory>();
            // These Configuration factories are separate types from the
            // Customers.CustomAttributeFactory registered further down, despite the similar names.
            services.AddScoped<Ellevik.Api.Factories.Configuration.ISettingModelFactory, Ellevik.Api.Factories.Configuration.SettingModelFactory>();
            services.AddScoped<Ellevik.Api.Factories.Configuration.ICustomerAttributeModelFactory,
                Ellevik.Api.Factories.Configuration.CustomerAttributeModelFactory>();
            services.AddScoped<Ellevik.Api.Factories.Contracts.IContractModelFactory,
                Ellevik.Api.Factories.Contracts.ContractModelFactory>();
            // These three contract factories are declared directly in Ellevik.Api.Factories rather
            // than the Contracts sub-namespace, so the namespace written here must match where
            // each type is declared or the file will not compile.
            services.AddScoped<Ellevik.Api.Factories.IContractChargeFactory, Ellevik.Api.Factories.ContractChargeFactory>();
            services.AddScoped<Ellevik.Api.Factories.IContractDiscountFactory, Ellevik.Api.Factories.ContractDiscountFactory>();
            services.AddScoped<Ellevik.Api.Factories.IContractAttributeFactory, Ellevik.Api.Factories.ContractAttributeFactory>();
            // AddScoped does not check constructors, so a factory that needs a service no startup
            // registers fails only when it is first resolved, not at this call.
            services.AddScoped<Ellevik.Api.Factories.Customers.ICustomerModelFactory, Ellevik.Api.Factories.Customers.CustomerModelFactory>();
            services.AddScoped<Ellevik.Api.Factories.Customers.ICustomAttributeFactory, Ellevik.Api.Factories.Customers.CustomAttributeFactory>();
            services.AddScoped<Ellevik.Api.Factories.Customers.ICustomerProductFactory, Ellevik.Api.Factories.Customers.CustomerProductFactory>();
            // Registering the same interface twice would not fail: a single resolve returns the
            // last registration, while resolving an IEnumerable of it returns both.
            services.AddScoped<Ellevik.Api.Factories.Finance.ICurrentAccountModelFactory, Ellevik.Api.Factories.Finance.CurrentAccountModelFactory>();
            services.AddScoped<Ellevik.Api.Factories.Finance.IPaymentFactory, Ellevik.Api.Factories.Finance.PaymentFactory>();
            services.AddScoped<Ellevik.Api.Factories.Finance.IFinanceContractFactory, Ellevik.Api.Factories.Finance.FinanceContractFactory>();
            services.AddScoped<Ellevik.Api.Factories.Localization.ILocalizedModelFactory, Ellevik.Api.Factories.Localization.LocalizedModelFactory>();
            services.AddScoped<Ellevik.Api.Factories.Localization.ILanguageModelFactory, Ellevik.Api.Factories.Localization.LanguageModelFactory>();
            services.AddScoped<Ellevik.Api.Factories.Localization.ILocaleStringResourceFactory,
                Ellevik.Api.Factories.Localization.LocaleStringResourceFactory>();
            services.AddScoped<Ellevik.Api.Factories.ILogFactory, Ellevik.Api.Factories.LogFactory>();
            services.AddScoped<Ellevik.Api.Factories.IFreightForwarderFactory, Ellevik.Api.Factories.FreightForwarderFactory>();
            services.AddScoped<Ellevik.Api.Factories.ILogisticsContainerFactory, Ellevik.Api.Factories.LogisticsContainerFactory>();
            services.AddScoped<Ellevik.Api.Factories.ILogisticsFactory, Ellevik.Api.Factories.LogisticsFactory>();
            // The NewsCenter interfaces differ from the site-area INewsModelFactory, so both news
            // factories stay resolvable side by side.
            services.AddScoped<Ellevik.Api.Factories.NewsCenter.INewsModelFactory, Ellevik.Api.Factories.NewsCenter.NewsModelFactory>();
            services.AddScoped<Ellevik.Api.Factories.NewsCenter.INewsCategoryModelFactory, Ellevik.Api.Factories.NewsCenter.NewsCategoryModelFactory>();
            services.AddScoped<Ellevik.Api.Factories.IOrderModelFactory, Ellevik.Api.Factories.OrderModelFactory>();
            services.AddScoped<Ellevik.Api.Factories.IOrderProductModelFactory, Ellevik.Api.Factories.OrderProductModelFactory>();
            services.AddScoped<Ellevik.Api.Factories.PM.IProductionModelFactory, Ellevik.Api.Factories.PM.ProductionModelFactory>();
            services.AddScoped<Ellevik.Api.Factories.Products.IProductModelFactory, Ellevik.Api.Factories.Products.ProductModelFactory>();
            // This is the one product registration taken from the root Factories namespace; its
            // attribute and BOM siblings come from Factories.Products.
            services.AddScoped<Ellevik.Api.Factories.IProductCategoryModelFactory, Ellevik.Api.Factories.ProductCategoryModelFactory>();
            services.AddScoped<Ellevik.Api.Factories.Products.IProductCategoryAttributeModelFactory,
                Ellevik.Api.Factories.Products.ProductCategoryAttributeModelFactory>();
            services.AddScoped<Ellevik.Api.Factories.Products.IProductCategoryBomModelFactory,
                Ellevik.Api.Factories.Products.ProductCategoryBomModelFactory>();
            services.AddScoped<Ellevik.Api.Factories.Products.IProductBomFactory, Ellevik.Api.Factories.Products.ProductBomFactory>();
            services.AddScoped<Ellevik.Api.Factories.Products.IProductAttributeRecordFactory,
                Ellevik.Api.Factories.Products.ProductAttributeRecordFactory>();
            services.AddScoped<Ellevik.Api.Factories.IProductDisplayFieldValueFactory,
                Ellevik.Api.Factories.ProductDisplayFieldValueFactory>();
            services.AddScoped<Ellevik.Api.Factories.IProductDisplayFieldFactory, Ellevik.Api.Factories.ProductDisplayFieldFactory>();
            services.AddScoped<Ellevik.Api.Factories.Purchases.IPurchaseFactory, Ellevik.Api.Factories.Purchases.PurchaseFactory>();
            // A service from Ellevik.Services, not a factory, is registered here; placing it
            // before ReportModelFactory has no effect, since lookups happen only after the whole
            // collection is built.
            services.AddScoped<Ellevik.Services.Reports.IReportService, Ellevik.Services.Reports.ReportService>();
            services.AddScoped<Ellevik.Api.Factories.Reports.IReportModelFactory, Ellevik.Api.Factories.Reports.ReportModelFactory>();
            services.AddScoped<Ellevik.Api.Factories.Stores.IStoreModelFactory, Ellevik.Api.Factories.Stores.StoreModelFactory>();
            services.AddScoped<Ellevik.Api.Factories.Suppliers.ISupplierModelFactory, Ellevik.Api.Factories.Suppliers.SupplierModelFactory>();
            services.AddScoped<Ellevik.Api.Factories.Suppliers.ISupplierProductFactory, Ellevik.Api.Factories.Suppliers.SupplierProductFactory>();
            services.AddScoped<Ellevik.Api.Factories.Suppliers.ISupplierQuotationFactory, Ellevik.Api.Factories.Suppliers.SupplierQuotationFactory>();
            // As with news, these Topics interfaces are distinct from the site-area
            // ITopicModelFactory, so both registrations survive.
            services.AddScoped<Ellevik.Api.Factories.Topics.ITopicModelFactory, Ellevik.Api.Factories.Topics.TopicModelFactory>();
            services.AddScoped<Ellevik.Api.Factories.Topics.ITopicItemModelFactory, Ellevik.Api.Factories.Topics.TopicItemModelFactory>();
            services.AddScoped<Ellevik.Api.Factories.Warehouses.IWarehouseProductModelFactory,
                Ellevik.Api.Factories.Warehouses.WarehouseProductModelFactory>();
            // Any factory added to this list with AddScoped gets the same per-scope lifetime as
            // the rest.
            services.AddScoped<Ellevik.Api.Factories.IWorkflowApprovalFactory, Ellevik.Api.Factories.WorkflowApprovalFactory>();
            services.AddScoped<Ellevik.Api.Factories.IWorkflowAttributeFactory, Ellevik.Api.Factories.WorkflowAttributeFactory>();
        }

        #endregion
    }
}
