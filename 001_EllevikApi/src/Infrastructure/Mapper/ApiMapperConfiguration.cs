/*
 * Registers the AutoMapper maps between domain entities, settings objects and API models.
 * Entity-to-model directions use plain CreateMap, while most model-to-entity directions go through
 * CreateEntityMap, which stops Id and, when present, Gid from being copied, so mapping a submitted
 * model onto a stored entity keeps its keys. Settings maps in both directions use plain CreateMap.
 * A few pairs are registered in one direction only, and a few rename or convert members with
 * ForMember.
 */
using System;
using AutoMapper;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Models.Account;
using Ellevik.Api.Models.Ad;
using Ellevik.Api.Models.Brands;
using Ellevik.Api.Models.CloudFiles;
using Ellevik.Api.Models.Configuration;
using Ellevik.Api.Models.Contracts;
using Ellevik.Api.Models.Customers;
using Ellevik.Api.Models.Finance;
using Ellevik.Api.Models.Localization;
using Ellevik.Api.Models.Media;
using Ellevik.Api.Models.NewsCenter;
using Ellevik.Api.Models.Orders;
using Ellevik.Api.Models.Products;
using Ellevik.Api.Models.Shipments;
using Ellevik.Api.Models.Suppliers;
using Ellevik.Api.Models.Topics;
using Ellevik.Api.Models.Warehouses;
using Ellevik.Api.Models.Workflows;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Ad;
using Ellevik.Core.Domain.Brands;
using Ellevik.Core.Domain.CloudFiles;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Finance;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Domain.Media;
using Ellevik.Core.Domain.NewsCenter;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Core.Domain.Topics;
using Ellevik.Core.Domain.Warehouses;
using Ellevik.Core.Domain.Workflows;

namespace Ellevik.Api.Infrastructure.Mapper;

/// <summary>
/// 实体、设置与模型之间的映射
/// </summary>
public partial class ApiMapperConfiguration : Profile
{
    #region Ctor

    /// <summary>
    /// 注册映射
    /// </summary>
    public ApiMapperConfiguration()
    {
        //账户
        CreateMap<Dept, DeptModel>();
        // A DeptModel's Id is not copied, so a new Dept keeps the default Id and an existing one
        // keeps its own.
        CreateEntityMap<DeptModel, Dept>();
        CreateMap<Module, ModuleModel>();
        CreateEntityMap<ModuleModel, Module>();
        CreateMap<Role, RoleModel>();
        CreateEntityMap<RoleModel, Role>();
        CreateMap<Userinfo, UserinfoModel>();
        CreateEntityMap<UserinfoModel, Userinfo>();

        //广告
        CreateMap<Advertising, AdvertisingModel>();
        CreateEntityMap<AdvertisingModel, Advertising>();
        CreateMap<AdvertisingType, AdvertisingTypeModel>();
        CreateEntityMap<AdvertisingTypeModel, AdvertisingType>();

        //品牌
        CreateMap<Brand, BrandModel>();
        CreateEntityMap<BrandModel, Brand>();

        //云文件
        CreateMap<CloudFile, CloudFileModel>();
        CreateEntityMap<CloudFileModel, CloudFile>();
        CreateMap<CloudFileCategory, CloudFileCategoryModel>();
        CreateEntityMap<CloudFileCategoryModel, CloudFileCategory>();

        //合同
        CreateMap<Contract, ContractModel>();
        // Contract maps to two distinct model types, and each destination type needs its own map.
        CreateMap<Contract, ContractDetailModel>();
        CreateEntityMap<ContractModel, Contract>();
        // Only the model-to-entity direction exists for contract attributes; the model's ListShow
        // fills the entity's ListDisplay, which name matching would not pair.
        CreateEntityMap<ContractAttributeModel, ContractAttribute>()
            .ForMember(entity => entity.ListDisplay, options => options.MapFrom(model => model.ListShow));
        CreateMap<ContractCharge, ContractChargeModel>();
        CreateEntityMap<ContractChargeModel, ContractCharge>();
        CreateMap<ContractDiscount, ContractDiscountModel>();
        CreateEntityMap<ContractDiscountModel, ContractDiscount>();
        // Settings use plain CreateMap in both directions, so no member, including any Id, is left
        // out.
        CreateMap<ContractSettings, ContractSettingModel>();
        CreateMap<ContractSettingModel, ContractSettings>();

        //客户
        CreateMap<Customer, CustomerModel>();
        // CustomerDetailModel, like ContractDetailModel and SupplierDetailModel, is one-way here:
        // no map leads back from it to the entity.
        CreateMap<Customer, CustomerDetailModel>();
        CreateEntityMap<CustomerModel, Customer>();
        CreateMap<CustomerAttribute, CustomerAttributeModel>();
        CreateEntityMap<CustomerAttributeModel, CustomerAttribute>();
        CreateMap<CustomerAttributeValue, CustomerAttributeValueModel>();
        CreateEntityMap<CustomerAttributeValueModel, CustomerAttributeValue>();
        CreateMap<CustomerContacts, CustomerContactsModel>();
        CreateEntityMap<CustomerContactsModel, CustomerContacts>();
        CreateMap<CustomerSettings, CustomerSettingsModel>();
        CreateMap<CustomerSettingsModel, CustomerSettings>();

        //财务
        CreateMap<CurrentAccount, CurrentAccountModel>();
        CreateEntityMap<CurrentAccountModel, CurrentAccount>();
        CreateMap<Payment, PaymentModel>();
        CreateEntityMap<PaymentModel, Payment>();

        //本地化
        CreateMap<LocaleStringResource, LocaleStringResourceModel>();
        CreateEntityMap<LocaleStringResourceModel, LocaleStringResource>();

        //媒体
        CreateMap<MediaSettings, MediaSettingsModel>();
        // Media settings copy back from the model member by member, with no Id or Gid exclusion.
        CreateMap<MediaSettingsModel, MediaSettings>();

        //新闻
        CreateMap<News, NewsModel>();
        CreateEntityMap<NewsModel, News>();
        CreateMap<NewsCategory, NewsCategoryModel>();
        CreateEntityMap<NewsCategoryModel, NewsCategory>();

        //订单
        CreateMap<Order, OrderModel>();
        CreateEntityMap<OrderModel, Order>();
        CreateMap<OrderProduct, OrderProductModel>();
        CreateEntityMap<OrderProductModel, OrderProduct>();

        //商品
        CreateMap<Product, ProductModel>();
        CreateEntityMap<ProductModel, Product>();
        CreateMap<ProductCategory, ProductCategoryModel>();
        CreateEntityMap<ProductCategoryModel, ProductCategory>();
        CreateMap<ProductCategoryAttribute, ProductCategoryAttributeModel>();
        CreateEntityMap<ProductCategoryAttributeModel, ProductCategoryAttribute>();
        // The entity's ProductAttributeId is exposed on the model as AttributeId.
        CreateMap<ProductCategoryAttributeValue, ProductCategoryAttributeValueModel>()
            .ForMember(model => model.AttributeId, options => options.MapFrom(entity => entity.ProductAttributeId));
        // The reverse rename keeps a round trip intact: AttributeId 7 on the model comes back as
        // ProductAttributeId 7.
        CreateEntityMap<ProductCategoryAttributeValueModel, ProductCategoryAttributeValue>()
            .ForMember(entity => entity.ProductAttributeId, options => options.MapFrom(model => model.AttributeId));
        CreateMap<ProductCategoryBom, ProductCategoryBomModel>();
        CreateEntityMap<ProductCategoryBomModel, ProductCategoryBom>();
        CreateMap<ProductDisplayField, ProductDisplayFieldModel>();
        CreateEntityMap<ProductDisplayFieldModel, ProductDisplayField>();

        //物流
        CreateMap<Logistics, LogisticsModel>();
        // OrderShipDate arrives as text: null or "" becomes a null date, any other value goes
        // through StringToUtcDateTime, and other members map by name.
        CreateEntityMap<LogisticsModel, Logistics>()
            .ForMember(entity => entity.OrderShipDate, options => options.MapFrom(model =>
                string.IsNullOrEmpty(model.OrderShipDate) ? (DateTime?)null : model.OrderShipDate.StringToUtcDateTime()));

        //供应商
        CreateMap<Supplier, SupplierModel>();
        CreateMap<Supplier, SupplierDetailModel>();
        CreateEntityMap<SupplierModel, Supplier>();
        CreateMap<SupplierContacts, SupplierContactsModel>();
        CreateEntityMap<SupplierContactsModel, SupplierContacts>();
        // Supplier quotations, like warehouse products and workflow approvals, only map from model
        // to entity; turning such an entity into a model has no registered map here.
        CreateEntityMap<SupplierQuotationModel, SupplierQuotation>();

        //专题
        CreateMap<Topic, TopicModel>();
        CreateEntityMap<TopicModel, Topic>();
        CreateMap<TopicItem, TopicItemModel>();
        CreateEntityMap<TopicItemModel, TopicItem>();

        //仓库
        CreateEntityMap<WarehouseProductModel, WarehouseProduct>();

        //工作流
        CreateMap<Workflow, WorkflowModel>();
        CreateEntityMap<WorkflowModel, Workflow>();
        CreateMap<WorkflowAttribute, WorkflowAttributeModel>();
        CreateEntityMap<WorkflowAttributeModel, WorkflowAttribute>();
        CreateEntityMap<WorkflowApprovalModel, WorkflowApproval>();
    }

    #endregion

    #region Utilities

    /// <summary>
    /// 模型到实体的映射：Id 与 Gid 由调用方设置，不从模型复制
    /// </summary>
    protected IMappingExpression<TModel, TEntity> CreateEntityMap<TModel, TEntity>() where TEntity : BaseEntity
    {
        // Ignoring Id keeps MapTo from overwriting the key of an entity being updated; for a new
        // entity Id keeps its default.
        var map = CreateMap<TModel, TEntity>().ForMember(entity => entity.Id, options => options.Ignore());
        // The constraint only guarantees Id, so Gid is found by reflection by its exact public
        // name and ignored through the string overload; entities without it get no such rule.
        if (typeof(TEntity).GetProperty("Gid") != null)
            map.ForMember("Gid", options => options.Ignore());
        // The expression is returned so callers can chain extra ForMember rules, as the contract
        // attribute and logistics maps do.
        return map;
    }

    #endregion
}
