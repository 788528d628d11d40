/*
 * Builds the view models for the order pages (edit form, list header and rows, detail, overview,
 * picture form) and carries out order-level writes: creating or editing an order, copying an order
 * product, rebuilding an order product's attribute values, refreshing costs and marking products
 * audited. Each public method loads entities through the injected services, usually starting from
 * the order's contract, and either fills the passed model or saves entities. PostOrderModelAsync
 * consumes the form that PrepareOrderModelAsync fills. CopyOrderProductAsync uses
 * CheckShellNoAsync as a gate before inserting. The detail model is filled by two private helpers
 * that run after its header fields are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Orders;
using Ellevik.Api.Models.Products;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Brands;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Directory;
using Ellevik.Core.Domain.Media;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Utility;
using Ellevik.Services.Account;
using Ellevik.Services.Auth;
using Ellevik.Services.Brands;
using Ellevik.Services.Common;
using Ellevik.Services.Contracts;
using Ellevik.Services.Customers;
using Ellevik.Services.Directory;
using Ellevik.Services.Localization;
using Ellevik.Services.Media;
using Ellevik.Services.Orders;
using Ellevik.Services.Products;
using Ellevik.Services.Suppliers;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Factories;

/// <summary>
/// Holds no mutable state of its own; every field is an injected service or settings object, so
/// each call works only from its arguments and what the services return.
/// </summary>
public class OrderModelFactory : IOrderModelFactory
{
    private readonly IAuthService _authService;
    private readonly IBrandService _brandService;
    private readonly IContractService _contractService;
    private readonly ICountryService _countryService;
    private readonly ICurrencyService _currencyService;
    private readonly IDeptService _deptService;
    private readonly IOrderService _orderService;
    private readonly IOrderAttributeService _orderAttributeService;
    private readonly IUserinfoService _userinfoService;
    private readonly IProductService _productService;
    private readonly IProductBomService _productBomService;
    private readonly IOrderProductService _orderProductService;
    private readonly IPictureMappingService _pictureMappingService;
    private readonly IPictureService _pictureService;
    private readonly IPictureTypeService _pictureTypeService;
    private readonly IProductCategoryService _productCategoryService;
    private readonly IOrderProductAttributeValueService _orderProductAttributeValueService;
    private readonly IProductAttributeRecordService _productAttributeValueService;
    private readonly IContractLogService _contractLogService;
    private readonly ICustomerService _customerService;
    private readonly IOrderProductBomService _orderProductBomService;
    private readonly ISupplierService _supplierService;
    private readonly ILocalizationService _localizationService;
    /// <summary>
    /// ForeignTradeSupported on this object decides whether a country column appears in the list
    /// header and a countryName value in each row; the two checks must stay in step.
    /// </summary>
    private readonly CommonSettings _commonSettings;
    private readonly OrderSettings _orderSettings;
    /// <summary>
    /// Only the list pre-model reads the current user from here; the other methods get the user
    /// from _authService.
    /// </summary>
    private readonly IWorkContext _workContext;
    private readonly IProductCategoryModelFactory _productCategoryModelFactory;
    private readonly IProductDisplayFieldFactory _productDisplayFieldFactory;


    public OrderModelFactory(
        IAuthService authService,
        IBrandService brandService,
        IContractService contractService,
        ICountryService countryService,
        ICurrencyService currencyService,
        IDeptService deptService,
        IOrderService orderService,
        IOrderAttributeService orderAttributeService,
        IUserinfoService userinfoService,
        IProductService productService,
        IProductBomService productBomService,
        IOrderProductService orderProductService,
        IPictureMappingService pictureMappingService,
        IPictureService pictureService,
        IPictureTypeService pictureTypeService,
        IProductCategoryService productCategoryService,
        IOrderProductAttributeValueService orderProductAttributeValueService,
        IProductAttributeRecordService productAttributeValueService,
        IContractLogService contractLogService,
        ICustomerService customerService,
        IOrderProductBomService orderProductBomService,
        ISupplierService supplierService,
        ILocalizationService localizationService,
        CommonSettings commonSettings,
        OrderSettings orderSettings,
        IWorkContext workContext,
        IProductCategoryModelFactory productCategoryModelFactory,
        IProductDisplayFieldFactory productDisplayFieldFactory)
    {
        _authService = authService;
        _brandService = brandService;
        _contractService = contractService;
        _countryService = countryService;
        _currencyService = currencyService;
        _deptService = deptService;
        _orderService = orderService;
        _orderAttributeService = orderAttributeService;
        _userinfoService = userinfoService;
        _productService = productService;
        _productBomService = productBomService;
        _orderProductService = orderProductService;
        _pictureMappingService = pictureMappingService;
        _pictureService = pictureService;
        _pictureTypeService = pictureTypeService;
        _productCategoryService = productCategoryService;
        _orderProductAttributeValueService = orderProductAttributeValueService;
        _productAttributeValueService = productAttributeValueService;
        _contractLogService = contractLogService;
        _customerService = customerService;
        _orderProductBomService = orderProductBomService;
        _supplierService = supplierService;
        _localizationService = localizationService;
        _commonSettings = commonSettings;
        _orderSettings = orderSettings;
        _workContext = workContext;
        _productCategoryModelFactory = productCategoryModelFactory;
        _productDisplayFieldFactory = productDisplayFieldFactory;
    }

    /// <summary>
    ///     准备订单的视图模型
    /// </summary>
    /// <param name="contractGid"></param>
    /// <param name="model"></param>
    /// <param name="order"></param>
    /// <returns></returns>
    public virtual async Task<OrderModel> PrepareOrderModelAsync(string contractGid, OrderModel model, Order order)
    {
        // The signed-in user is read before either branch, because the create branch shows this
        // user's name as the salesperson.
        var userinfo = await _authService.GetAuthUserinfoAsync();

        if (model == null)
        {
            model = new OrderModel();
        }

        Contract contract;

        // A null order means a new order: the contract is found from contractGid, and the form
        // starts as self-produced and editable.
        if (order == null)
        {
            contract = await _contractService.GetContractByGuidAsync(contractGid.ToGuid());

            model.SelfProduced = true;
            model.Realname = userinfo.Realname;
            model.UnlockOperate = true;
        }
        else
        {
            contract = await _contractService.GetEntityByIdAsync(order.ContractId);

            // In the edit branch the passed model is replaced by a fresh mapping of the order, so
            // nothing the caller put into model survives here.
            model = order.ToModel<OrderModel>();
            var productCategory = await _productCategoryService.GetEntityByIdAsync(order.ProductCategoryId);
            model.SystemName = productCategory.SystemName;
            model.PlannedCompletionDate = order.PlannedCompletionDateUtc.UtcDateTimeToString();
            // In the edit branch the displayed name is the contract owner's, not the signed-in
            // user's as in the create branch.
            var ui = await _userinfoService.GetUserinfoByIdAsync(contract.UserinfoId);
            model.Realname = ui.Realname;
            // Editing is unlocked only while the status id is exactly 10. The detail page instead
            // compares against OrderStatus.Enquiry.
            model.UnlockOperate = order.OrderStatusId == 10;
        }

        // The single contract option uses the "N" Guid format (32 hex digits, no hyphens), the
        // same format the other methods use for Gid strings.
        model.SelectedContract = new SelectListItem
        {
            Text = contract.ContractNo,
            Value = contract.Gid.ToString("N")
        };
        // ContractGid is copied from the argument in both branches, including edit, where the
        // contract was found through order.ContractId instead.
        model.ContractGid = contractGid;

        model.OrderSettings = _orderSettings;

        //准备产品类别列表
        model.ProductCategoryList = await _productCategoryModelFactory.PrepareProductCategoryListAsync(true);
        //准备供应商列表
        model.SupplierList = await _supplierService.GetSupplierListAsync(true);

        return model;
    }

    /// <summary>
    ///     创建或修改订单信息
    /// </summary>
    /// <param name="model"></param>
    /// <param name="method"></param>
    /// <returns></returns>
    public virtual async Task<OrderModel> PostOrderModelAsync(OrderModel model, SubmitMethod method = SubmitMethod.Create)
    {
        // The contract is looked up in both modes, but only the create branch reads it; ToGuid is
        // applied to model.ContractGid either way.
        var contract = await _contractService.GetContractByGuidAsync(model.ContractGid.ToGuid());

        var currentUserinfo = await _authService.GetAuthUserinfoAsync();
        Order order;
        if (method == SubmitMethod.Create)
        {
            var productCategory = await _productCategoryService.GetProductCategoryBySystemNameAsync(model.SystemName);
            order = model.ToEntity<Order>();
            order.Gid = Guid.NewGuid();
            // A new order number is requested with an empty string argument before the insert, so
            // the number is set on the entity that gets saved.
            order.OrderNo = await _orderService.GenerateNewOrderNoAsync("");
            order.ContractId = contract.Id;
            order.ProductCategoryId = productCategory.Id;
            // A new order takes the contract's currency with a fixed rate of 1.0.
            order.CostCurrencyId = contract.CurrencyId;
            order.CostCurrencyRate = 1.0m;
            // DateTime.Parse throws on a null or unparsable date; a parsed value with no time zone
            // is treated as local time by ToUniversalTime before it is stored as UTC.
            order.PlannedCompletionDateUtc = DateTime.Parse(model.PlannedCompletionDate).ToUniversalTime();
            // New orders always start in Enquiry, which is the state that allows product editing
            // on the detail page.
            order.OrderStatusId = (int)OrderStatus.Enquiry;
            order.CreatedUtc = DateTime.UtcNow;
            order.ModifiedUtc = DateTime.UtcNow;
            await _orderService.InsertAsync(order);

            //合同状态，订单创建完成后，合同进入草稿（Draft）状态
            contract.ContractStatusId = (int)ContractStatus.Draft;
            // The contract is moved to Draft on every order creation, whatever status it held
            // before, and the change is saved before the log entry is written.
            await _contractService.UpdateAsync(contract);
            _contractLogService.Information(contract.Id, currentUserinfo.Id,
                $"创建订单，订单号：{order.OrderNo}");
        }
        else
        {
            // The edit path loads the stored order by model.Gid and maps the form over it, so
            // fields the model does not carry keep their stored values.
            order = await _orderService.GetOrderByGuidAsync(model.Gid.ToGuid());
            order = model.ToEntity(order);
            // The date is parsed again after mapping, so the stored UTC value comes from this
            // parse.
            order.PlannedCompletionDateUtc = DateTime.Parse(model.PlannedCompletionDate).ToUniversalTime();
            order.ModifiedUtc = DateTime.UtcNow;
            await _orderService.UpdateAsync(order);

            //订单号可变，但不能影响到合同
            _contractLogService.Information(order.ContractId, currentUserinfo.Id,
                $"修改订单信息，订单号：{order.OrderNo}");
        }

        // The model is returned as passed in; the new order's Gid and number are not written back
        // to it.
        return model;
    }

    /// <summary>
    ///     准备订单列表的预备视图模型
    /// </summary>
    /// <param name="preModel"></param>
    /// <returns></returns>
    public virtual async Task<OrderListPreModel> PrepareOrderListPreModelAsync(OrderListPreModel preModel)
    {
        var currentUserinfo = await _workContext.GetCurrentUserinfoAsync();

        // Column order in the grid is the order of Add calls: six fixed columns, then one per
        // order attribute, then country when enabled, then manufacturer, status and salesperson.
        var tableOptions = new List<TableOptionsModel>();

        var contractAttributeList = await _orderAttributeService.GetListAsync(true);

        tableOptions.Add(new TableOptionsModel
        {
            Field = "orderNo",
            Header = await _localizationService.GetResourceAsync("orders.order.fields.orderNo"),
            FieldType = "text"
        });
        tableOptions.Add(new TableOptionsModel
        {
            Field = "contractBatch",
            Header = await _localizationService.GetResourceAsync("contracts.contract.fields.contractBatch"),
            FieldType = "text"
        });
        tableOptions.Add(new TableOptionsModel
        {
            Field = "contractNo",
            Header = await _localizationService.GetResourceAsync("contracts.contract.fields.contractNo"),
            FieldType = "text"
        });
        tableOptions.Add(new TableOptionsModel
        {
            Field = "customerName",
            Header = await _localizationService.GetResourceAsync("customers.customer.fields.customerName"),
            FieldType = "text"
        });
        tableOptions.Add(new TableOptionsModel
        {
            Field = "productCategoryName",
            Header = await _localizationService.GetResourceAsync("orders.order.fields.productCategoryName"),
            FieldType = "text"
        });
        tableOptions.Add(new TableOptionsModel
        {
            Field = "planCompletedDate",
            Header = await _localizationService.GetResourceAsync("orders.order.fields.planCompletedDate"),
            FieldType = "text"
        });

        // Each attribute's Key becomes the column field and its Name the header text, so the keys
        // must not clash with the fixed field names.
        foreach (var contractAttribute in contractAttributeList)
        {
            tableOptions.Add(new TableOptionsModel
            {
                Field = contractAttribute.Key,
                Header = contractAttribute.Name,
                FieldType = "text"
            });
        }

        if (_commonSettings.ForeignTradeSupported)
        {
            tableOptions.Add(new TableOptionsModel
            {
                Field = "countryName",
                Header = await _localizationService.GetResourceAsync("contracts.contract.fields.countryName"),
                FieldType = "text"
            });
        }

        tableOptions.Add(new TableOptionsModel
        {
            Field = "supplierName",
            Header = await _localizationService.GetResourceAsync("contracts.contract.order.fields.manufacturingLocation"),
            FieldType = "text"
        });
        tableOptions.Add(new TableOptionsModel
        {
            Field = "orderStatusText",
            Header = await _localizationService.GetResourceAsync("orders.order.fields.orderStatusText"),
            FieldType = "text"
        });
        tableOptions.Add(new TableOptionsModel
        {
            Field = "realname",
            Header = await _localizationService.GetResourceAsync("contracts.contract.fields.sales"),
            FieldType = "text"
        });

        //准备表格选项
        preModel.HeaderData = tableOptions;
        
        //准备用户信息列表
        preModel.UserinfoList = await _deptService.GetUserinfoSelectListAsync(currentUserinfo, true);
        //准备产品类别列表
        preModel.ProductCategoryList = await _productCategoryModelFactory.PrepareProductCategoryListAsync(true);

        return preModel;
    }

    /// <summary>
    ///     准备订单分页列表状态
    /// </summary>
    /// <param name="model"></param>
    /// <param name="orderList"></param>
    /// <returns></returns>
    public virtual async Task<OrderPagedListModel> PrepareOrderPagedListModelAsync(OrderPagedListModel model, IPagedList<Order> orderList)
    {
        // An empty page returns the model as passed, without DataSource and without LoadPagedList
        // being applied.
        if (orderList.Count == 0)
        {
            return model;
        }

        var dataSource = new List<Dictionary<string, object>>();

        // Every row does its own lookups of contract, customer, category and user, so the number
        // of service calls grows with the page size.
        foreach (var order in orderList)
        {
            //产品合同
            var contract = await _contractService.GetEntityByIdAsync(order.ContractId);

            // Keys are camelCase and match the Field values that PrepareOrderListPreModelAsync
            // puts in the header.
            var orderDict = new Dictionary<string, object>
            {
                {"gid", order.Gid.ToString("N")},
                {"orderNo", order.OrderNo},
                {"contractNo", contract.ContractNo},
                {"contractBatch", contract.ContractBatch},
                {"customerName", (await _customerService.GetEntityByIdAsync(contract.CustomerId)).CustomerName },
                {"productCategoryName", (await _productCategoryService.GetEntityByIdAsync(order.ProductCategoryId)).Name},
                {"realname", (await _userinfoService.GetUserinfoByIdAsync(contract.UserinfoId)).Realname },
                {"planCompletedDate", order.PlannedCompletionDateUtc.UtcDateTimeToString()}
            };
            
            if (_commonSettings.ForeignTradeSupported)
            {
                // The null-conditional chain means a contract whose country cannot be found gives
                // a null countryName value rather than a placeholder.
                orderDict.Add("countryName", (await _countryService.GetEntityByIdAsync((await _contractService.GetEntityByIdAsync(order.ContractId)).CountryId))?.CountryName.ToPlaceHolderString());
            }

            // Status text comes from the order's OrderStatus description, and createdTime is added
            // after it.
            orderDict.Add("orderStatusText", order.OrderStatus.GetDescription());
            orderDict.Add("createdTime", order.CreatedUtc.UtcDateTimeToString());
            
            dataSource.Add(orderDict);
        }

        model.DataSource = dataSource;

        // LoadPagedList runs after DataSource is set and takes its paging data from orderList.
        model.LoadPagedList(orderList);

        return model;
    }

    /// <summary>
    ///     准备订单详情视图模型
    /// </summary>
    /// <param name="model"></param>
    /// <param name="order"></param>
    /// <returns></returns>
    public virtual async Task<OrderDetailModel> PrepareOrderDetailModelAsync(OrderDetailModel model, Order order)
    {
        if (order == null)
        {
            // A null order returns null and leaves the passed model untouched.
            return null;
        }

        //合同
        var contract = await _contractService.GetEntityByIdAsync(order.ContractId);

        model.Gid = order.Gid.ToString("N");
        model.ContractGid = contract.Gid.ToString("N");
        model.OrderNo = order.OrderNo;
        model.ContractNo = contract.ContractNo;
        model.ContractBatch = contract.ContractBatch;
        model.Name = (await _productCategoryService.GetEntityByIdAsync(order.ProductCategoryId)).Name;
        model.Realname = (await _userinfoService.GetUserinfoByIdAsync(contract.UserinfoId)).Realname;
        model.PlannedCompletionDate = order.PlannedCompletionDateUtc.UtcDateTimeToString();
        // A contract without an execution start date shows an empty string; otherwise the UTC
        // value is turned into local time and formatted, where "/" in the format is the culture's
        // date separator.
        model.LaunchDate = contract.ExecutionStartDateUtc?.ToLocalTime().ToString("yyyy/MM/dd") ?? "";

        model.CreatedTime = order.CreatedUtc.UtcDateTimeToString(true);
        model.OrderStatusId = order.OrderStatusId;
        // The status id is cast to OrderStatus to get its description, and the raw id is also kept
        // for the page.
        model.OrderStatus = ((OrderStatus)order.OrderStatusId).GetDescription();
        // Product editing on the detail page is allowed only while the order is Enquiry.
        model.UnlockOperate = model.OrderStatusId == (int)OrderStatus.Enquiry;

        //订单产品清单
        await PrepareOrderDetailProductListAsync(model, order);
        //订单图片列表
        await PrepareOrderPictureListAsync(model, order);

        return model;
    }

    /// <summary>
    ///     准备订单过滤模型
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    public virtual async Task<OrderFilterModel> PrepareOrderFilterModelAsync(OrderFilterModel model)
    {
        // The empty Task.Run only gives the method something to await; the result is the passed
        // model, or a new one when it is null.
        await Task.Run(() => { });
        model ??= new OrderFilterModel();

        return model;
    }

    /// <summary>
    ///     准备订单图片模型
    /// </summary>
    /// <param name="orderGid"></param>
    /// <param name="model"></param>
    /// <returns></returns>
    public virtual async Task<OrderPictureModel> PrepareOrderPictureModelAsync(string orderGid, OrderPictureModel model)
    {
        model.OrderGid = orderGid;
        
        //图片类型
        model.OrderPictureTypeList = await PrepareChargeTypeListAsync();

        return model;
    }

    /// <summary>
    /// Adds a new product line to an order by copying an existing order product, but returns
    /// silently when the source line is missing, its product is deleted or unpublished, or the
    /// shell check fails.
    /// </summary>
    public virtual async Task CopyOrderProductAsync(int orderId, int orderProductId)
    {
        //查看复制的订单产品
        var copyOrderProduct = await _orderProductService.GetEntityByIdAsync(orderProductId);

        if (copyOrderProduct == null)
        {
            return;
        }

        //大货贸易合同中产品编码
        //产品
        var product = await _productService.GetEntityByIdAsync(copyOrderProduct.ProductId);
        if (product.Deleted || !product.Published)
        {
            return;
        }

        // CheckShellNoAsync only restricts products of one category; products of any other
        // category pass straight through.
        if (!await CheckShellNoAsync(product))
        {
            return;
        }

        //订单
        var order = await _orderService.GetEntityByIdAsync(orderId);
        //合同
        var contract = await _contractService.GetEntityByIdAsync(order.ContractId);

        //订单产品清单
        var orderProducts = await _orderProductService.GetListByOrderIdAsync(orderId);

        //重新计算产品成本
        var productCost = await _productService.CalculateProductCostAsync(product.Id, copyOrderProduct.SupplierId);
        // The recalculated cost is divided by the contract rate and rounded to two places
        // (Math.Round defaults to banker's rounding), so contract.Rate must be nonzero; for
        // example a cost of 100 at rate 6.5 gives 15.38.
        productCost = Math.Round(productCost / contract.Rate, 2);

        //新增订单产品
        var orderProduct = new OrderProduct
        {
            ContractId = contract.Id,
            OrderId = order.Id,
            ProductCategoryId = product.ProductCategoryId,
            ProductId = product.Id,
            ProductName = product.ProductName,
            ProductNo = product.ProductNo,
            BrandId = product.BrandId,
            BrandName = (await _brandService.GetEntityByIdAsync(product.BrandId))?.BrandName,
            SupplierId = copyOrderProduct.SupplierId,
            NetWeight = product.NetWeight,
            Weight = product.Weight,
            Length = product.Length,
            Width = product.Width,
            Height = product.Height,
            SalesQuantity = copyOrderProduct.SalesQuantity,
            ContractPrice = copyOrderProduct.ContractPrice,
            ProductCost = productCost,
            PalletTypeId = copyOrderProduct.PalletTypeId,
            PalletType = copyOrderProduct.PalletType,
            PalletSize = copyOrderProduct.PalletSize,
            PalletQuantity = copyOrderProduct.PalletQuantity,
            PalletNo = copyOrderProduct.PalletNo,
            PalletDescription = copyOrderProduct.PalletDescription,
            DisplayOrder = orderProducts.Count == 0 ? 1 : orderProducts.LastOrDefault()!.DisplayOrder + 1
        };

        await _orderProductService.InsertAsync(orderProduct);

        //更新产品分类记录值
        await _orderProductService.TraverseSaveOrderProductRecordAsync(orderProduct.Id, orderProduct.ProductId);
     }

    /// <summary>
    ///     添加或修改订单产品属性值
    /// </summary>
    /// <param name="orderProductId"></param>
    /// <param name="productId"></param>
    /// <returns></returns>
    public virtual async Task InsertOrUpdateOrderProductAttributeValueAsync(int orderProductId, int productId)
    {
        // All existing attribute values of the order product are deleted first, so the rebuild
        // starts from an empty set each time.
        var orderProductAttributeValue = await _orderProductAttributeValueService.GetListAsync(orderProductId);
        //删除已存在的属性值
        await _orderProductAttributeValueService.DeleteAsync(orderProductAttributeValue);

        var productAttributeRecordList = await _productAttributeValueService.GetListByProductIdAsync(productId);
        // The product's own attribute records are written first, then those of its sub-products
        // through the recursive helper, all through InsertOrUpdateAttributeValueAsync.
        foreach (var productAttributeRecord in productAttributeRecordList)
        {
            await _orderProductAttributeValueService.InsertOrUpdateAttributeValueAsync(orderProductId,
                productAttributeRecord.ProductAttributeId, productAttributeRecord.Value);
        }

        //计算子产品属性值
        await CalculateProductBomListAsync(orderProductId, productId);
    }

    /// <summary>
    /// Removes every OrderProductBom row of the given order product; it adds none, and productId is
    /// not read.
    /// </summary>
    public virtual async Task InsertOrUpdateOrderProductBomAsync(
        int orderProductId, int productId)
    {
        //移除订单子产品
        var orderProductBoms = await _orderProductBomService.GetListAsync(orderProductId);
        await _orderProductBomService.DeleteAsync(orderProductBoms);
    }

    /// <summary>
    /// Values 1 to 5 each map to a fixed label; any other value, including 0 or negative numbers,
    /// falls through to the default all-orders label.
    /// </summary>
    public virtual async Task<string> GetOrderTypeNameAsync(int type)
    {
        await Task.Run(() => { });
        return type switch
        {
            1 => "我的订单",
            2 => "未提交的",
            3 => "审批中的",
            4 => "未完成的",
            5 => "已完成的",
            _ => "所有订单"
        };
    }

    /// <summary>
    ///     刷新订单成本
    /// </summary>
    /// <param name="orderId"></param>
    /// <returns></returns>
    public virtual async Task RefreshOrderCostAsync(int orderId)
    {
        //订单
        var order = await _orderService.GetEntityByIdAsync(orderId);
        // A missing or Completed order is left alone, so completed orders keep their stored costs.
        if (order == null || order.OrderStatus == OrderStatus.Completed)
        {
            return;
        }

        //订单合同
        var contract = await _contractService.GetEntityByIdAsync(order.ContractId);

        await _orderService.UpdateAsync(order);

        //订单产品清单
        var orderProducts = await _orderProductService.GetListByOrderIdAsync(order.Id);
        foreach (var orderProduct in orderProducts)
        {
            //转换成人民币后的成本
            var productCost = await _productService.CalculateProductCostAsync(orderProduct.ProductId,
                orderProduct.SupplierId, contract.CurrencyId == 1 ? contract.Rate : 0);
            // The result is divided by the contract rate and rounded to two places, as in
            // CopyOrderProductAsync; for example 650 at rate 6.5 becomes 100.00.
            productCost = Math.Round(productCost / contract.Rate, 2);
            orderProduct.ProductCost = productCost;
            // Each order product is saved on its own inside the loop, before the order totals are
            // recalculated.
            await _orderProductService.UpdateAsync(orderProduct);
        }

        //订单总金额，总成本，总重量，总净重
        await _orderService.CalculateOrderTotalAsync(order.Id);
    }

    /// <summary>
    ///     设置订单产品为已审核，审核工作面，启用此按钮
    /// </summary>
    /// <param name="orderId"></param>
    /// <returns></returns>
    public virtual async Task SetOrderProductAuditedAsync(int orderId)
    {
        //订单产品清单
        var orderProducts = await _orderProductService.GetListByOrderIdAsync(orderId);
        // For each order line, its product and every product in that product's BOM list are marked
        // audited; a product already audited is not saved again.
        foreach (var orderProduct in orderProducts)
        {
            var product = await _productService.GetEntityByIdAsync(orderProduct.ProductId);
            if (!product.Audited)
            {
                product.Audited = true;
                await _productService.UpdateAsync(product);
            }

            //订单子产品清单
            var productBomList = await _productBomService.GetListAsync(product.Id);
            foreach (var productBom in productBomList)
            {
                // The product variable is reused for the BOM children; the outer loop sets it
                // again for the next order line.
                product = await _productService.GetEntityByIdAsync(productBom.ProductId);
                //工作面中全部产品已上架
                if (!product.Audited)
                {
                    product.Audited = true;
                    await _productService.UpdateAsync(product);
                }
            }
        }
    }

    /// <summary>
    ///     检查是否存在外壳
    /// </summary>
    /// <param name="product"></param>
    /// <returns></returns>
    public virtual async Task<bool> CheckShellNoAsync(Product product)
    {
        //检查大货贸易合同选中的产品编码是否有外壳
        var productCategory = await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId);
        //是否存在壳
        if (productCategory.Id == 1 && productCategory.ProductNoPre == "DC")
        {
            // The sub-BOM list is fetched once and searched by ProductCategoryBomId for the
            // entries this check needs.
            var productBoms = (await _productBomService.CalculateSubProductBomListAsync(product.Id, false)).ToList();
            var mountBom = productBoms.Find(pb => pb.ProductCategoryBomId == 2);
            //无装配清单
            if (mountBom == null)
            {
                return true;
            }

            var appearanceBom = productBoms.Find(pb => pb.ProductCategoryBomId == 1);
            //订单产品编码存在装配清单，但没有外观面单清单，此产品编码不可用
            if (appearanceBom == null)
            {
                return false;
            }

            var appearanceProductId = appearanceBom.ProductId;
            // The check walks down one level at a time: from the appearance product's own sub-BOM
            // it takes entry 38, and from that product's sub-BOM it takes entry 39 as the shell.
            var frontAppearanceProductBom = (await _productBomService.CalculateSubProductBomListAsync(
                    appearanceProductId, false))
                .ToList().Find(pb => pb.ProductCategoryBomId == 38);
            if (frontAppearanceProductBom == null)
            {
                return false;
            }

            var frontAppearanceProductId = frontAppearanceProductBom.ProductId;

            var shellBom = (await _productBomService.CalculateSubProductBomListAsync(frontAppearanceProductId, false))
                .ToList().Find(pb => pb.ProductCategoryBomId == 39);
            //需要外壳的产品编码
            var shellProductId = shellBom?.ProductId ?? 0;
            var shellProduct = await _productService.GetEntityByIdAsync(shellProductId);
            var shellNo = shellProduct?.ProductNo;

            // Entry 42 is searched in the top-level list, not in the appearance chain; without it
            // the product is rejected.
            var mountBomProduct = productBoms.Find(pb => pb.ProductCategoryBomId == 42);
            if (mountBomProduct == null)
            {
                return false;
            }

            var mountBomProductId = mountBomProduct.ProductId;

            //主盘所属工作面需要的外壳类型
            var shellType = (await _productAttributeValueService.GetListAsync(mountBomProductId)).ToList()
                .Find(pav => pav.ProductAttributeId == 217)?.Value;
            //订单产品是否是主盘所需的类型
            if (shellNo == null || !shellNo.Equals(shellType))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    ///     准备订单概览视图模型
    /// </summary>
    /// <param name="model"></param>
    /// <param name="order"></param>
    /// <returns></returns>
    public virtual async Task<OrderOverviewModel> PrepareOrderOverviewModelAsync(OrderOverviewModel model, Order order)
    {
        //合同
        var contract = await _contractService.GetEntityByIdAsync(order.ContractId);
        //订单产品类别
        var productCategory = await _productCategoryService.GetEntityByIdAsync(order.ProductCategoryId);

        // The title joins the order number and the localized category name with an underscore, for
        // example "A1" and "Cable" give "A1_Cable".
        var orderTitle = order.OrderNo +
                         "_" +
                         await _localizationService.GetLocalizedAsync(productCategory, x => x.Name);

        // Page 0 with size int.MaxValue loads every order product in one list; the same list feeds
        // both the display rows and the quantity sum.
        var orderProducts = await _orderProductService.GetPagedListAsync(order.Id, 0, int.MaxValue, false);

        var productDisplayFieldPagedListModel = new ProductDisplayFieldPagedListModel
        {
            ProductCategoryId = order.ProductCategoryId,
            CustomerId = contract.CustomerId,
            OrderId = order.Id
        };

        // The CustomerId from the contract is passed along with the category and order, and rows
        // are built for the 报价风采模块 display field type.
        var listModel = await _productDisplayFieldFactory.PrepareProductDisplayFieldPagedListModelAsync(
            productDisplayFieldPagedListModel, orderProducts, ProductDisplayFieldType.报价风采模块);

        //dataSource
        model.DataSource = listModel.DataSource;
        model.OrderTitle = orderTitle;
        // Money and weight totals are read from the order as stored; they are only recalculated by
        // RefreshOrderCostAsync or other calls to CalculateOrderTotalAsync.
        model.OrderTotalCostMoney = order.OrderTotalCostMoney;
        model.OrderTotalMoney = order.OrderTotalMoney;
        // The currency lookup is dereferenced directly, so the contract's currency must exist.
        model.CurrencyCode = (await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId)).CurrencyCode;
        model.OrderTotalWeight = order.OrderTotalWeight;
        model.OrderTotalNetWeight = order.OrderTotalNetWeight;
        model.TotalSalesQuantity = orderProducts.Sum(op => op.SalesQuantity);
        model.Sku = productCategory.Sku;
        model.WeightSku = productCategory.WeightSku;
        
        return model;
    }

    /// <summary>
    ///     准备订单图片类型列表
    /// </summary>
    /// <returns></returns>
    public virtual async Task<IList<SelectListItem>> PrepareChargeTypeListAsync()
    {
        // Items keep the order returned by the service; each option's Value is the picture type Id
        // as a string and its Text is the type name.
        var orderPictureTypeList = new List<SelectListItem>();
        var orderPictureTypes = await _pictureTypeService.GetListAsync("Order");
        foreach (var orderPic in orderPictureTypes)
        {
            orderPictureTypeList.Add(new SelectListItem
            {
                Text = orderPic.PictureTypeName,
                Value = orderPic.Id.ToString()
            });
        }

        return orderPictureTypeList;
    }

    /// <summary>
    ///     准备订单详情中的产品清单
    /// </summary>
    /// <param name="model"></param>
    /// <param name="order"></param>
    private async Task PrepareOrderDetailProductListAsync(OrderDetailModel model, Order order)
    {
        //订单产品类别
        var category = await _productCategoryService.GetEntityByIdAsync(order.ProductCategoryId);
        // All of the order's products are loaded in a single page, the same way the overview loads
        // them.
        var orderProductList = await _orderProductService.GetPagedListAsync(order.Id, 0, int.MaxValue, false);
        var productDisplayFieldPagedListModel = new ProductDisplayFieldPagedListModel
        {
            Page = 1,
            ProductCategoryId = order.ProductCategoryId,
            OrderId = order.Id
        };

        //订单详情页
        model.OrderProductListHead = await _productDisplayFieldFactory.PrepareTableOptionsModelAsync(order.ProductCategoryId,
            ProductDisplayFieldType.OrderDetail);

        model.OrderProductList = await _productDisplayFieldFactory.PrepareProductDisplayFieldPagedListModelAsync(
            productDisplayFieldPagedListModel, orderProductList, ProductDisplayFieldType.OrderDetail);

        // Totals are formatted with "#0.##", which keeps at least one integer digit and at most
        // two decimals, for example 12.5 becomes "12.5" and 3 becomes "3", followed by the
        // category's unit text.
        model.OrderTotalWeight = order.OrderTotalWeight.ToString("#0.##") + category.WeightSku;
        model.OrderTotalNetWeight = order.OrderTotalNetWeight.ToString("#0.##") + category.WeightSku;
        model.TotalSalesQuantity = orderProductList.Sum(op => op.SalesQuantity).ToString("#0.##") + category.Sku;
    }

    /// <summary>
    ///     准备订单详情中的图片清单
    /// </summary>
    /// <param name="model"></param>
    /// <param name="order"></param>
    private async Task PrepareOrderPictureListAsync(OrderDetailModel model, Order order)
    {
        // Picture mappings are loaded for this order, and each mapping becomes one entry of the
        // detail page's picture list.
        var pictureMappingList = await _pictureMappingService.GetListAsync(order);

        // SelectAwait and ToListAsync run the per-item lookups in sequence and keep the mapping
        // order; a missing picture type gives a null type name, while the picture itself must
        // exist.
        model.OrderPictureList = await pictureMappingList
            .SelectAwait(async m => new
            {
                m.Id,
                PictureTypeName = (await _pictureTypeService.GetEntityByIdAsync(m.PictureTypeId))?.PictureTypeName,
                PictureUrl = await _pictureService.GetPictureUrlAsync(m.PictureId),
                Filename = (await _pictureService.GetPictureByIdAsync(m.PictureId)).Filename, 
                MimeType = (await _pictureService.GetPictureByIdAsync(m.PictureId)).MimeType,
                Alt = (await _pictureService.GetPictureByIdAsync(m.PictureId)).AltAttribute,
                Title= (await _pictureService.GetPictureByIdAsync(m.PictureId)).TitleAttribute
            }).ToListAsync();
    }

    /// <summary>
    ///     计算产品子项清单
    /// </summary>
    /// <param name="orderProductId"></param>
    /// <param name="productId"></param>
    /// <returns></returns>
    private async Task CalculateProductBomListAsync(int orderProductId, int productId)
    {
        // The sub-BOM list is fetched with the same false flag that CheckShellNoAsync uses, and an
        // empty list ends this branch of the recursion.
        var bomList = await _productBomService.CalculateSubProductBomListAsync(productId, false);
        if (bomList.Count == 0)
        {
            return;
        }

        foreach (var productBom in bomList)
        {
            //查询子项的属性值
            var productAttributeRecords =
                (await _productAttributeValueService.GetListByProductIdAsync(productBom.ProductId)).ToList();

            // Every attribute record of the sub-product goes to the same order product, so
            // attributes from all BOM levels end up on one order line.
            foreach (var productAttributeRecord in productAttributeRecords)
            {
                //查看是否订单产品属性值已存在此属性值
                await _orderProductAttributeValueService.InsertOrUpdateAttributeValueAsync(orderProductId,
                    productAttributeRecord.ProductAttributeId, productAttributeRecord.Value);
            }

            // The recursion is depth-first: each sub-product's own BOM is handled before the loop
            // moves to the next sibling, and it ends only at products with no sub-BOM.
            await CalculateProductBomListAsync(orderProductId, productBom.ProductId);
        }
    }

    /// <summary>
    /// For each list entry one OrderProductBom is sent to InsertOrUpdateAsync, with only
    /// OrderProductId set; nothing is read from the entries themselves.
    /// </summary>
    private async Task InsertOrUpdateProductBomAsync(int orderProductId, List<ProductCategoryBomListModel> productBomList)
    {
        foreach (var productBom in productBomList)
        {
            var orderBom = new OrderProductBom
            {
                OrderProductId = orderProductId
            };
            await _orderProductBomService.InsertOrUpdateAsync(orderBom);
        }
    }
}
