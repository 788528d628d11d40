/*
 * Creates the initial database schema at installation, choosing one of four table sets from the
 * system mode held in the data settings. Up reads that mode and hands off to exactly one edition
 * method. Each edition method is a flat sequence of Create.TableFor calls, one per domain entity,
 * and the methods share no state. The fallback set of 26 tables is contained whole in both the
 * WebSite set of 44 and the Advanced set of 110, and the Standard set of 88 has all of them but
 * one. Deriving from AutoReversingMigration lets FluentMigrator build the rollback from the
 * recorded create expressions, so no Down is written by hand.
 */
using FluentMigrator;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Ad;
using Ellevik.Core.Domain.Brands;
using Ellevik.Core.Domain.CloudFiles;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Configuration;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Directory;
using Ellevik.Core.Domain.Discounts;
using Ellevik.Core.Domain.Finance;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Domain.Logging;
using Ellevik.Core.Domain.Media;
using Ellevik.Core.Domain.NewsCenter;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.PM;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Purchases;
using Ellevik.Core.Domain.Reports;
using Ellevik.Core.Domain.ScheduleTasks;
using Ellevik.Core.Domain.Seo;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Core.Domain.Stores;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Core.Domain.Topics;
using Ellevik.Core.Domain.Warehouses;
using Ellevik.Core.Domain.Workflows;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Migrations.Installation;

/// <summary>
/// 数据库版本 <c>1.0.0.0</c>
/// <para>数据库初始化</para>
/// </summary>
[EllevikMigration("2024/07/09 00:00:01", "Ellevik.Data 数据库初始化", MigrationProcessType.Installation)]
public class SchemaMigration : AutoReversingMigration
{
    /// <summary>
    /// Up only records create expressions, and FluentMigrator executes them afterwards.
    /// AutoReversingMigration collects its rollback by running Up again and reversing what it
    /// records. SystemMode must therefore read the same at rollback as at installation, or the
    /// dropped tables will not match the created ones.
    /// </summary>
    public override void Up()
    {
        // A string switch matches exactly, by case-sensitive ordinal comparison. A null, empty or
        // differently cased mode such as "advanced" matches no case and falls to default, which
        // creates the 26-table set.
        switch (DataSettingsManager.LoadSettings().SystemMode)
        {
            case "Advanced":
                // Advanced gets the largest set, a superset of Standard and of the fallback set.
                this.AdvancedEditionMigration();
                break;
            case "Standard":
                this.StandardEditionMigration();
                break;
            case "WebSite":
                // WebSite is the only branch that creates advertising, news and topic tables.
                this.WebSiteEditionMigration();
                break;
            // Any mode not listed above, including a misspelt one, lands here silently rather than
            // raising an error.
            default:
                this.DefaultEditionMigration();
                break;
        }
    }

    #region Aux

    /// <summary>
    /// Full trading and production edition with 110 tables. It is Standard's 88 tables plus 22
    /// more: brands, manufacturers, BOMs, product display fields, product comments, cloud files,
    /// customer brands, contract shipping, exchange rates, production, URL records, store languages
    /// and supplier quotations and prices.
    /// </summary>
    private void AdvancedEditionMigration()
    {
        // The twelve calls from Store through Dept open all four editions in the same order. They
        // are the store, user, role, module and department tables that every edition creates.
        this.Create.TableFor<Store>();

        this.Create.TableFor<Userinfo>();

        this.Create.TableFor<Picture>();

        this.Create.TableFor<DocFile>();

        this.Create.TableFor<Language>();

        this.Create.TableFor<Currency>();

        this.Create.TableFor<Module>();

        this.Create.TableFor<Role>();

        this.Create.TableFor<RoleModule>();

        this.Create.TableFor<UserinfoPassword>();

        this.Create.TableFor<UserRole>();

        this.Create.TableFor<Dept>();

        this.Create.TableFor<Country>();

        this.Create.TableFor<StateProvince>();

        this.Create.TableFor<City>();

        this.Create.TableFor<CityArea>();

        // Advanced's extra tables are interleaved with the shared ones rather than appended.
        // Comparing this list with Standard therefore has to go name by name, as Brand and
        // Manufacture sit on either side of ProductCategory.
        this.Create.TableFor<Brand>();

        this.Create.TableFor<ProductCategory>();

        this.Create.TableFor<Manufacture>();

        this.Create.TableFor<Product>();

        this.Create.TableFor<ProductCategoryAttribute>();

        this.Create.TableFor<ProductCategoryAttributeValue>();

        this.Create.TableFor<ProductAttributeRecord>();

        // The BOM tables, together with OrderProductBom further down, exist only in this edition.
        this.Create.TableFor<ProductCategoryBom>();

        this.Create.TableFor<ProductBom>();

        this.Create.TableFor<ProductComment>();

        this.Create.TableFor<ProductDisplayField>();

        this.Create.TableFor<ProductDisplayFieldValue>();

        this.Create.TableFor<ProductFieldRecord>();

        // CloudFileCategory precedes CloudFile here and in WebSite, the only two editions with
        // cloud file tables.
        this.Create.TableFor<CloudFileCategory>();

        this.Create.TableFor<CloudFile>();

        this.Create.TableFor<GenericAttributeRecord>();

        this.Create.TableFor<SequenceNumber>();

        this.Create.TableFor<Setting>();

        this.Create.TableFor<Address>();

        this.Create.TableFor<Customer>();

        this.Create.TableFor<CustomerAttribute>();

        this.Create.TableFor<CustomerAttributeValue>();

        this.Create.TableFor<CustomerContacts>();

        this.Create.TableFor<CustomerLog>();

        this.Create.TableFor<CustomerProduct>();

        this.Create.TableFor<CustomerMonthlyRecord>();

        this.Create.TableFor<CustomerBrand>();

        this.Create.TableFor<ChargeType>();

        this.Create.TableFor<Contract>();

        this.Create.TableFor<ContractAttribute>();

        this.Create.TableFor<ContractAttributeValue>();

        this.Create.TableFor<ContractCharge>();

        this.Create.TableFor<ContractLog>();

        // ContractShipping sits between ContractLog and ContractSettlement, which Standard creates
        // back to back.
        this.Create.TableFor<ContractShipping>();

        this.Create.TableFor<ContractSettlement>();

        this.Create.TableFor<Discount>();

        this.Create.TableFor<Bank>();

        this.Create.TableFor<CurrentAccountType>();

        this.Create.TableFor<CurrentAccount>();

        // ExchangeRate is the one Advanced-only finance table; Currency itself is shared by all
        // editions.
        this.Create.TableFor<ExchangeRate>();

        this.Create.TableFor<PaymentMethod>();

        this.Create.TableFor<ProgressPayment>();

        this.Create.TableFor<Payment>();

        this.Create.TableFor<LocaleStringResource>();

        this.Create.TableFor<LocalizedProperty>();

        this.Create.TableFor<ActivityLogType>();

        this.Create.TableFor<ActivityLog>();

        this.Create.TableFor<Log>();

        this.Create.TableFor<PictureType>();

        this.Create.TableFor<PictureMapping>();

        this.Create.TableFor<DocFileType>();

        this.Create.TableFor<DocFileMapping>();

        this.Create.TableFor<Order>();

        this.Create.TableFor<OrderAttribute>();

        this.Create.TableFor<OrderAttributeValue>();

        this.Create.TableFor<OrderProduct>();

        this.Create.TableFor<OrderProductAttributeValue>();

        this.Create.TableFor<OrderProductBom>();

        this.Create.TableFor<OrderProductRecord>();

        this.Create.TableFor<ProductionType>();

        // The fully qualified name pins this call to the PM domain's Production type; every other
        // entity here is named without its namespace.
        this.Create.TableFor<Ellevik.Core.Domain.PM.Production>();

        this.Create.TableFor<ProductionProduct>();

        this.Create.TableFor<Purchase>();

        this.Create.TableFor<PurchaseProduct>();

        this.Create.TableFor<ReceivableStat>();

        this.Create.TableFor<YearMonthStat>();

        this.Create.TableFor<YearMonthStatRecord>();

        this.Create.TableFor<ScheduleTask>();

        // UrlRecord is the one fallback-set table that Standard lacks, so Advanced and Standard
        // differ on the base tables as well as the business ones.
        this.Create.TableFor<UrlRecord>();

        this.Create.TableFor<DeliveryType>();

        this.Create.TableFor<FreightForwarder>();

        this.Create.TableFor<Logistics>();

        this.Create.TableFor<LogisticsContainer>();

        this.Create.TableFor<LogisticsContainerProduct>();

        this.Create.TableFor<LogisticsFreightForwarder>();

        // StoreLanguage also appears in WebSite but not in Standard or the fallback set.
        this.Create.TableFor<StoreLanguage>();

        this.Create.TableFor<Supplier>();

        this.Create.TableFor<SupplierAttribute>();

        this.Create.TableFor<SupplierAttributeValue>();

        this.Create.TableFor<SupplierContacts>();

        // SupplierQuotation, SupplierProduct and SupplierProductPrice follow SupplierContacts only
        // in this edition; Standard goes straight from SupplierContacts to Warehouse.
        this.Create.TableFor<SupplierQuotation>();

        this.Create.TableFor<SupplierProduct>();

        this.Create.TableFor<SupplierProductPrice>();

        this.Create.TableFor<Warehouse>();

        this.Create.TableFor<WarehouseProduct>();

        this.Create.TableFor<WarehouseProductRecord>();

        this.Create.TableFor<Workflow>();

        this.Create.TableFor<WorkflowApproval>();

        this.Create.TableFor<WorkflowApprovalUser>();

        this.Create.TableFor<WorkflowAttribute>();

        this.Create.TableFor<WorkflowAttributeValue>();

        this.Create.TableFor<WorkflowPredefinedApproval>();

        // ContractCurrentAccount and ContractDiscount come last in both Advanced and Standard,
        // after the Contract, CurrentAccount and Discount tables they are named after. On rollback
        // the reversed order drops them first.
        this.Create.TableFor<ContractCurrentAccount>();

        this.Create.TableFor<ContractDiscount>();
    }

    /// <summary>
    /// Standard trading edition with 88 tables. It shares the customer, contract, finance, order,
    /// purchase, logistics, supplier, warehouse and workflow tables with Advanced but has no
    /// production, BOM, brand, cloud file, URL record or store language tables. It keeps 25 of the
    /// basic edition's 26 tables, all except UrlRecord.
    /// </summary>
    private void StandardEditionMigration()
    {
        // Standard repeats Advanced's sequence with its 22 extra tables removed. The remaining
        // calls keep the same relative order, so a table added to both editions should go in the
        // matching position in each.
        this.Create.TableFor<Store>();

        this.Create.TableFor<Userinfo>();

        this.Create.TableFor<Picture>();

        this.Create.TableFor<DocFile>();

        this.Create.TableFor<Language>();

        this.Create.TableFor<Currency>();

        this.Create.TableFor<Module>();

        this.Create.TableFor<Role>();

        this.Create.TableFor<RoleModule>();

        this.Create.TableFor<UserinfoPassword>();

        this.Create.TableFor<UserRole>();

        this.Create.TableFor<Dept>();

        this.Create.TableFor<Country>();

        this.Create.TableFor<StateProvince>();

        this.Create.TableFor<City>();

        this.Create.TableFor<CityArea>();

        this.Create.TableFor<ProductCategory>();

        this.Create.TableFor<Product>();

        this.Create.TableFor<ProductCategoryAttribute>();

        this.Create.TableFor<ProductCategoryAttributeValue>();

        this.Create.TableFor<ProductAttributeRecord>();

        this.Create.TableFor<GenericAttributeRecord>();

        this.Create.TableFor<SequenceNumber>();

        this.Create.TableFor<Setting>();

        this.Create.TableFor<Address>();

        this.Create.TableFor<Customer>();

        this.Create.TableFor<CustomerAttribute>();

        this.Create.TableFor<CustomerAttributeValue>();

        this.Create.TableFor<CustomerContacts>();

        this.Create.TableFor<CustomerLog>();

        this.Create.TableFor<CustomerProduct>();

        this.Create.TableFor<CustomerMonthlyRecord>();

        this.Create.TableFor<ChargeType>();

        this.Create.TableFor<Contract>();

        this.Create.TableFor<ContractAttribute>();

        this.Create.TableFor<ContractAttributeValue>();

        this.Create.TableFor<ContractCharge>();

        this.Create.TableFor<ContractLog>();

        // ContractSettlement follows ContractLog directly here because this edition has no
        // ContractShipping table.
        this.Create.TableFor<ContractSettlement>();

        this.Create.TableFor<Discount>();

        this.Create.TableFor<Bank>();

        this.Create.TableFor<CurrentAccountType>();

        // No ExchangeRate table follows CurrentAccount in this edition, although Currency is
        // created above.
        this.Create.TableFor<CurrentAccount>();

        this.Create.TableFor<PaymentMethod>();

        this.Create.TableFor<ProgressPayment>();

        this.Create.TableFor<Payment>();

        this.Create.TableFor<LocaleStringResource>();

        this.Create.TableFor<LocalizedProperty>();

        this.Create.TableFor<ActivityLogType>();

        this.Create.TableFor<ActivityLog>();

        this.Create.TableFor<Log>();

        this.Create.TableFor<PictureType>();

        this.Create.TableFor<PictureMapping>();

        this.Create.TableFor<DocFileType>();

        this.Create.TableFor<DocFileMapping>();

        this.Create.TableFor<Order>();

        this.Create.TableFor<OrderAttribute>();

        this.Create.TableFor<OrderAttributeValue>();

        this.Create.TableFor<OrderProduct>();

        this.Create.TableFor<OrderProductAttributeValue>();

        // OrderProductRecord follows OrderProductAttributeValue directly because this edition has
        // no OrderProductBom.
        this.Create.TableFor<OrderProductRecord>();

        this.Create.TableFor<Purchase>();

        this.Create.TableFor<PurchaseProduct>();

        this.Create.TableFor<ReceivableStat>();

        this.Create.TableFor<YearMonthStat>();

        this.Create.TableFor<YearMonthStatRecord>();

        // ScheduleTask is followed straight by DeliveryType, because UrlRecord is absent from this
        // edition.
        this.Create.TableFor<ScheduleTask>();

        this.Create.TableFor<DeliveryType>();

        this.Create.TableFor<FreightForwarder>();

        this.Create.TableFor<Logistics>();

        this.Create.TableFor<LogisticsContainer>();

        this.Create.TableFor<LogisticsContainerProduct>();

        this.Create.TableFor<LogisticsFreightForwarder>();

        this.Create.TableFor<Supplier>();

        this.Create.TableFor<SupplierAttribute>();

        this.Create.TableFor<SupplierAttributeValue>();

        this.Create.TableFor<SupplierContacts>();

        this.Create.TableFor<Warehouse>();

        this.Create.TableFor<WarehouseProduct>();

        this.Create.TableFor<WarehouseProductRecord>();

        this.Create.TableFor<Workflow>();

        this.Create.TableFor<WorkflowApproval>();

        this.Create.TableFor<WorkflowApprovalUser>();

        this.Create.TableFor<WorkflowAttribute>();

        this.Create.TableFor<WorkflowAttributeValue>();

        this.Create.TableFor<WorkflowPredefinedApproval>();

        this.Create.TableFor<ContractCurrentAccount>();

        this.Create.TableFor<ContractDiscount>();
    }

    /// <summary>
    /// WebSite edition with 44 tables. It holds all 26 fallback-set tables plus product catalogue,
    /// product comment, cloud file and store language tables, and the advertising, news and topic
    /// tables that no other edition creates. It has no address, customer, contract, finance, order,
    /// purchase, logistics, supplier, warehouse or workflow tables.
    /// </summary>
    private void WebSiteEditionMigration()
    {
        this.Create.TableFor<Store>();

        this.Create.TableFor<Userinfo>();

        this.Create.TableFor<Picture>();

        this.Create.TableFor<DocFile>();

        this.Create.TableFor<Language>();

        this.Create.TableFor<Currency>();

        this.Create.TableFor<Module>();

        this.Create.TableFor<Role>();

        this.Create.TableFor<RoleModule>();

        this.Create.TableFor<UserinfoPassword>();

        this.Create.TableFor<UserRole>();

        this.Create.TableFor<Dept>();

        // A type or category table precedes the table named after it, as with AdvertisingType
        // before Advertising and NewsCategory before News.
        this.Create.TableFor<AdvertisingType>();

        this.Create.TableFor<Advertising>();

        // Only the catalogue core is created here: ProductCategory, Product and the three
        // attribute tables, without Brand, Manufacture, BOM or display-field tables.
        this.Create.TableFor<ProductCategory>();

        this.Create.TableFor<Product>();

        this.Create.TableFor<ProductCategoryAttribute>();

        this.Create.TableFor<ProductCategoryAttributeValue>();

        this.Create.TableFor<ProductAttributeRecord>();

        this.Create.TableFor<ProductComment>();

        this.Create.TableFor<CloudFileCategory>();

        this.Create.TableFor<CloudFile>();

        this.Create.TableFor<GenericAttributeRecord>();

        this.Create.TableFor<SequenceNumber>();

        this.Create.TableFor<Setting>();

        this.Create.TableFor<LocaleStringResource>();

        this.Create.TableFor<LocalizedProperty>();

        this.Create.TableFor<ActivityLogType>();

        this.Create.TableFor<ActivityLog>();

        this.Create.TableFor<Log>();

        this.Create.TableFor<PictureType>();

        this.Create.TableFor<PictureMapping>();

        this.Create.TableFor<DocFileType>();

        this.Create.TableFor<DocFileMapping>();

        // News is created between NewsCategory and NewsComment, and no other edition creates any
        // of the three.
        this.Create.TableFor<NewsCategory>();

        this.Create.TableFor<News>();

        this.Create.TableFor<NewsComment>();

        this.Create.TableFor<ScheduleTask>();

        this.Create.TableFor<UrlRecord>();

        this.Create.TableFor<StoreLanguage>();

        // The four Topic tables close this edition, so on rollback they are the first dropped.
        this.Create.TableFor<Topic>();

        this.Create.TableFor<TopicAttribute>();

        this.Create.TableFor<TopicAttributeValue>();

        this.Create.TableFor<TopicItem>();
    }

    /// <summary>
    /// Fallback for any unrecognised mode, with 26 tables and no business tables. It covers stores,
    /// users, roles, departments, generic attributes, sequence numbers, settings, localization,
    /// logging, picture and document files, schedule tasks and URL records. Advanced and WebSite
    /// both contain all 26, and Standard omits only UrlRecord.
    /// </summary>
    private void DefaultEditionMigration()
    {
        this.Create.TableFor<Store>();

        this.Create.TableFor<Userinfo>();

        this.Create.TableFor<Picture>();

        this.Create.TableFor<DocFile>();

        this.Create.TableFor<Language>();

        this.Create.TableFor<Currency>();

        this.Create.TableFor<Module>();

        this.Create.TableFor<Role>();

        this.Create.TableFor<RoleModule>();

        this.Create.TableFor<UserinfoPassword>();

        this.Create.TableFor<UserRole>();

        this.Create.TableFor<Dept>();

        // GenericAttributeRecord, SequenceNumber and Setting follow the twelve shared opening
        // tables directly here, since this edition has no catalogue tables in between.
        this.Create.TableFor<GenericAttributeRecord>();

        this.Create.TableFor<SequenceNumber>();

        this.Create.TableFor<Setting>();

        this.Create.TableFor<LocaleStringResource>();

        this.Create.TableFor<LocalizedProperty>();

        this.Create.TableFor<ActivityLogType>();

        this.Create.TableFor<ActivityLog>();

        this.Create.TableFor<Log>();

        this.Create.TableFor<PictureType>();

        this.Create.TableFor<PictureMapping>();

        this.Create.TableFor<DocFileType>();

        this.Create.TableFor<DocFileMapping>();

        this.Create.TableFor<ScheduleTask>();

        // UrlRecord is the last create call, so the reversed rollback drops its table first.
        this.Create.TableFor<UrlRecord>();
    }

    #endregion Aux
}
