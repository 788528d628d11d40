/*
 * Builds and saves the order line models that pair an order with a product, reading from order,
 * contract, product, supplier, pallet, currency and attribute services. The prepare method fills
 * an OrderProductModel either for a new line (from the model's GUIDs) or from a stored
 * OrderProduct. A separate step reads pallet piece counts from the attributes of one BOM
 * sub-product. Another step turns a line's stored attribute values into a name-keyed dictionary of
 * parameters. The post method creates or updates the OrderProduct entity, copying product data and
 * a converted cost onto it. It then recalculates the order total and the contract total.
 */
using Ellevik.Api.Extensions;
using Ellevik.Api.Factories.Products;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Orders;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;
using Ellevik.Services.Brands;
using Ellevik.Services.Common;
using Ellevik.Services.Contracts;
using Ellevik.Services.Media;
using Ellevik.Services.Orders;
using Ellevik.Services.Products;
using Ellevik.Services.Suppliers;

namespace Ellevik.Api.Factories;

/// <summary>
///     订单商品模型工厂
/// </summary>
public class OrderProductModelFactory : IOrderProductModelFactory
{
    #region 属性

    /// <summary>
    ///     品牌服务
    /// </summary>
    private readonly IBrandService _brandService;

    /// <summary>
    ///     合同服务
    /// </summary>
    private readonly IContractService _contractService;

    /// <summary>
    ///     币种服务
    /// </summary>
    private readonly ICurrencyService _currencyService;

    /// <summary>
    ///     订单服务
    /// </summary>
    private readonly IOrderService _orderService;

    /// <summary>
    ///     订单商品服务
    /// </summary>
    private readonly IOrderProductService _orderProductService;

    /// <summary>
    ///     产品服务
    /// </summary>
    private readonly IProductService _productService;

    /// <summary>
    ///     产品属性服务
    /// </summary>
    private readonly IProductCategoryAttributeService _productAttributeService;

    /// <summary>
    ///     产品属性值服务
    /// </summary>
    private readonly IProductAttributeRecordService _productAttributeValueService;

    /// <summary>
    ///     产品Bom服务
    /// </summary>
    private readonly IProductBomService _productBomService;

    /// <summary>
    ///     图片服务
    /// </summary>
    private readonly IPictureService _pictureService;

    /// <summary>
    ///     订单属性值服务
    /// </summary>
    private readonly IOrderProductAttributeValueService _orderProductAttributeValueService;

    /// <summary>
    ///     供应商产品服务
    /// </summary>
    private readonly ISupplierProductService _supplierProductService;

    /// <summary>
    ///     托盘服务
    /// </summary>
    private readonly IPalletService _palletService;

    /// <summary>
    ///     产品模型工厂
    /// </summary>
    private readonly IProductModelFactory _productFactory;

    /// <summary>
    ///     产品拓展模型工厂
    /// </summary>
    private readonly IProductDisplayFieldFactory _productDisplayFieldFactory;

    #endregion

    #region 构造函数

    /// <summary>
    ///     订单商品模型工厂
    /// </summary>
    public OrderProductModelFactory(
        IBrandService brandService, 
        IContractService contractService, 
        ICurrencyService currencyService, 
        IOrderService orderService, 
        IOrderProductService orderProductService, 
        IProductService productService, 
        IProductCategoryAttributeService productAttributeService, 
        IProductAttributeRecordService productAttributeValueService, 
        IProductBomService productBomService, 
        IPictureService pictureService, 
        IOrderProductAttributeValueService orderProductAttributeValueService, 
        ISupplierProductService supplierProductService, 
        IPalletService palletService, 
        IProductModelFactory productFactory, 
        IProductDisplayFieldFactory productDisplayFieldFactory)
    {
        _brandService = brandService;
        _contractService = contractService;
        _currencyService = currencyService;
        _orderService = orderService;
        _orderProductService = orderProductService;
        _productService = productService;
        _productAttributeService = productAttributeService;
        _productAttributeValueService = productAttributeValueService;
        _productBomService = productBomService;
        _pictureService = pictureService;
        _orderProductAttributeValueService = orderProductAttributeValueService;
        _supplierProductService =supplierProductService;
        _palletService = palletService;
        _productFactory = productFactory;
        _productDisplayFieldFactory = productDisplayFieldFactory;
    }

    #endregion

    #region 订单商品模型

    /// <summary>
    ///     订单商品模型
    /// </summary>
    /// <param name="model">订单商品模型</param>
    /// <param name="orderProduct">订单商品</param>
    public virtual async Task<OrderProductModel> PrepareOrderProductModelAsync(OrderProductModel model, OrderProduct orderProduct)
    {
        // The order is always resolved from model.OrderGid, even when a stored orderProduct is
        // passed, because its contract supplies the currency code set at the end of the method.
        var order = await _orderService.GetOrderByGuidAsync(model.OrderGid.ToGuid());
        var contract = await _contractService.GetEntityByIdAsync(order.ContractId); 
        // This placeholder is replaced in both branches below; the product found there also drives
        // the display fields lookup.
        var product = new Product();
        // A null orderProduct means a new line: the product comes only from model.ProductGid, and
        // PalletTypeId is reset to 0 so no pallet type is preselected.
        if (orderProduct == null)
        {
            product = await _productService.GetProductByGuidAsync(model.ProductGid.ToGuid());
            model.ProductNo = product.ProductNo;
            model.ProductName = product.ProductName;
            model.PalletTypeId = 0;
            model.SupplierList = await _supplierProductService.GetSupplierListByProductIdAsync(product.Id);
            model.PictureUrl = await _productFactory.GetProductPictureUrlAsync(product.Id);
            model.PalletTypeList = await _palletService.GetPalletTypeListAsync(true);
        }
        else
        {
            // The stored ProductId is the default, but a non-empty model.ProductGid overrides it,
            // so a product chosen in the incoming model takes precedence over the saved one.
            product = await _productService.GetEntityByIdAsync(orderProduct.ProductId);
            if (!string.IsNullOrEmpty(model.ProductGid))
            {
                product = await _productService.GetProductByGuidAsync(model.ProductGid.ToGuid());
            }           
            // The incoming model is replaced by a fresh mapping of the entity, so its other fields
            // are discarded; the product is therefore resolved before this line.
            model = orderProduct.ToModel<OrderProductModel>();          
            // GUIDs are written with format "N", 32 hex digits with no hyphens, the same form
            // ToGuid reads back elsewhere in this class.
            model.OrderGid = (await _orderService.GetEntityByIdAsync(orderProduct.OrderId)).Gid.ToString("N");
            model.ProductGid = product.Gid.ToString("N");
            model.ProductNo = product.ProductNo;
            model.ProductName = product.ProductName;        
            model.SupplierList = await _supplierProductService.GetSupplierListByProductIdAsync(product.Id);
            model.PictureUrl = await _productFactory.GetProductPictureUrlAsync(product.Id);
            model.PalletTypeList = await _palletService.GetPalletTypeListAsync(true);
        }
        // The currency code follows the contract's CurrencyId, not anything stored on the line.
        model.CurrencyCode = await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId).GetAsync(m => m.CurrencyCode);
        model.ProductDisplayFields = await _productDisplayFieldFactory.PreparePageDetailModel(ProductDisplayFieldType.OrderProductPage, product.Id);
        return model;
    }

    /// <summary>
    ///     带托盘件数订单商品模型
    /// </summary>
    /// <param name="model">订单商品模型</param>
    /// <param name="product">产品</param>
    public virtual async Task<OrderProductModel> PrepareWithPalletNumberAsync(OrderProductModel model, Product product)
    {
        // From the product's computed sub-BOM list, only the first entry whose category is
        // UnitNetWeight is used as the source of pallet counts.
        var productBoms = (await _productBomService.CalculateSubProductBomListAsync(product.Id, false)).ToList();
        var subProductBom = productBoms.Find(pb => pb.ProductCategoryBomId == (int)ProductCategoryBom.UnitNetWeight);
        // With no such BOM entry or no matching product, the model is returned unchanged rather
        // than with zeroed counts.
        if (subProductBom == null)
        {
            return model;
        }
        var subProduct = await _productService.GetEntityByIdAsync(subProductBom.ProductId);
        if (subProduct == null)
        {
            return model;
        }

        // Each of the three pallet sizes is read the same way: the first record with that
        // attribute id is taken and its Value parsed as an integer. For example, Value "24" sets
        // WithPalletNumber80 to 24, while "24.5", an empty string or a missing record leaves that
        // model field as it was.
        var subProductAttributeRecordList = (await _productAttributeValueService.GetListByProductIdAsync(subProduct.Id)).ToList();
        if (subProductAttributeRecordList.Find(pa => pa.ProductAttributeId == (int)ProductCategoryAttribute.PropertyName.WithPalletNumber80) != null)
        {
            if (Int32.TryParse(subProductAttributeRecordList.Find(pa => pa.ProductAttributeId == (int)ProductCategoryAttribute.PropertyName.WithPalletNumber80).Value , out int result))
            {
                model.WithPalletNumber80 = result;
            }
        }
        if (subProductAttributeRecordList.Find(pa => pa.ProductAttributeId == (int)ProductCategoryAttribute.PropertyName.WithPalletNumber92) != null)
        {
            if (Int32.TryParse(subProductAttributeRecordList.Find(pa => pa.ProductAttributeId == (int)ProductCategoryAttribute.PropertyName.WithPalletNumber92).Value, out int result))
            {
                model.WithPalletNumber92 = result;
            }
        }  
        if (subProductAttributeRecordList.Find(pa => pa.ProductAttributeId == (int)ProductCategoryAttribute.PropertyName.WithPalletNumber100) != null)
        {
            if (Int32.TryParse(subProductAttributeRecordList.Find(pa => pa.ProductAttributeId == (int)ProductCategoryAttribute.PropertyName.WithPalletNumber100).Value, out int result))
            {
                model.WithPalletNumber100 = result;
            }
        }
        return model;
    }

    /// <summary>
    /// 获取XML替换参数值信息
    /// </summary>
    /// <param name="orderProductId">订单产品ID</param>
    /// <returns>XML替换参数值信息</returns>
    public virtual async Task<Dictionary<string, object>> GetOrderProductAttributeValueParaInfoAsync(int orderProductId)
    {
        // Keys are attribute names, not ids, so two different attributes that share a name compete
        // for one key.
        var paraInfo = new Dictionary<string, object>();
        var orderProductAttributeValues = (await _orderProductAttributeValueService.GetListAsync(orderProductId)).ToList();
        foreach (var orderProductAttributeValue in orderProductAttributeValues)
        {
            // The attribute is fetched twice per value, once for its Name and once for its
            // AttributeControlTypeId.
            var key = (await _productAttributeService.GetEntityByIdAsync(orderProductAttributeValue.ProductAttributeId)).Name;
            // ParameterFormatter converts the raw stored value according to the attribute's
            // control type; the picture service is passed in for control types that refer to
            // pictures.
            var value = await new ParameterFormatter().ParseParameterValueAsync((await _productAttributeService.GetEntityByIdAsync(orderProductAttributeValue.ProductAttributeId)).AttributeControlTypeId, orderProductAttributeValue.AttributeValue, _pictureService, true);
            // The first value seen for a name wins and later duplicates are dropped; for example,
            // two values under the name "Color" keep only the first in list order.
            if (!paraInfo.ContainsKey(key))
            {
                paraInfo.Add(key, value);
            }
        }
        return paraInfo;
    }

    #endregion

    #region 更新订单商品信息

    /// <summary>
    /// 更新订单商品信息
    /// </summary>
    /// <param name="model">订单商品模型</param>
    /// <param name="submitMethod">提交方式</param>
    public virtual async Task<bool> PostOrderProductModelAsync(OrderProductModel model, SubmitMethod submitMethod = SubmitMethod.Create)
    {
        // Order, contract and product are all resolved from GUID strings in the model; the
        // existing lines of the order are loaded only to compute DisplayOrder on create.
        var order = await _orderService.GetOrderByGuidAsync(model.OrderGid.ToGuid());
        var contract = await _contractService.GetEntityByIdAsync(order.ContractId);
        var product = await _productService.GetProductByGuidAsync(model.ProductGid.ToGuid());
        var orderProducts = await _orderProductService.GetListByOrderIdAsync(order.Id);

        // The third argument is contract.Rate only when the contract's CurrencyId is 1, otherwise
        // 0.
        var productCost = await _productService.CalculateProductCostAsync(product.Id, 0, contract.CurrencyId == 1 ? contract.Rate : 0);
        // The cost is then divided by the contract rate and rounded to two decimals; for example,
        // a cost of 700 at rate 7 gives 100.00. Math.Round with no mode rounds midpoints to even.
        productCost = Math.Round(productCost / contract.Rate, 2);
        if (submitMethod == SubmitMethod.Create)
        {
            // On create, the entity is mapped from the model and then the server-side fields below
            // overwrite anything the model carried for them.
            var orderProduct = model.ToEntity<OrderProduct>();
            orderProduct.ContractId = contract.Id;
            orderProduct.OrderId = order.Id;
            orderProduct.ProductId = product.Id;
            orderProduct.ProductName = product.ProductName;
            orderProduct.ProductNo = product.ProductNo;
            orderProduct.ProductCategoryId = order.ProductCategoryId;
            orderProduct.BrandId = product.BrandId;
            orderProduct.ProductCost = productCost;
            orderProduct.NetWeight = product.NetWeight;
            orderProduct.Weight = product.Weight;
            orderProduct.Length = product.Length;
            orderProduct.Width = product.Width;
            orderProduct.Height = product.Height;
            // The new line goes after the last line in the returned list: with a last DisplayOrder
            // of 3 it gets 4, and an order with no lines starts at 1. This uses the list's last
            // element, not its maximum.
            orderProduct.DisplayOrder = orderProducts.Count == 0 ? 1 : orderProducts.LastOrDefault().DisplayOrder + 1;
            // BrandName is looked up only for a positive BrandId; otherwise it keeps whatever the
            // mapping produced.
            if (product.BrandId > 0)
            {
                orderProduct.BrandName = (await _brandService.GetEntityByIdAsync(product.BrandId)).BrandName;
            }
            await _orderProductService.InsertAsync(orderProduct);
            // This runs after the insert so that it receives the new entity's Id.
            await _orderProductService.TraverseSaveOrderProductRecordAsync(orderProduct.Id, orderProduct.ProductId);
        }
        else
        {
            // On update, the model is mapped onto the stored entity. ContractId, OrderId,
            // ProductCategoryId and DisplayOrder are not reassigned here, unlike on create, so
            // they hold whatever that mapping leaves on the entity. Product data and cost are
            // refreshed from the current product.
            var orderProduct = await _orderProductService.GetEntityByIdAsync(model.Id);
            orderProduct = model.ToEntity(orderProduct);
            orderProduct.ProductId = product.Id;
            orderProduct.ProductName = product.ProductName;
            orderProduct.ProductNo = product.ProductNo;
            orderProduct.BrandId = product.BrandId;
            orderProduct.ProductCost = productCost;
            orderProduct.NetWeight = product.NetWeight;
            orderProduct.Weight = product.Weight;
            orderProduct.Length = product.Length;
            orderProduct.Width = product.Width;
            orderProduct.Height = product.Height;
            if (product.BrandId > 0)
            {
                orderProduct.BrandName = (await _brandService.GetEntityByIdAsync(product.BrandId)).BrandName;
            }
            await _orderProductService.UpdateAsync(orderProduct);
            await _orderProductService.TraverseSaveOrderProductRecordAsync(orderProduct.Id, orderProduct.ProductId);
        }
        // Both branches end by recalculating totals, first the order's and then the contract's.
        // The method returns true whenever it gets this far, so failures reach the caller only as
        // exceptions.
        await _orderService.CalculateOrderTotalAsync(order.Id);
        await _contractService.CalculateTotalMoneyAsync(order.ContractId);
        return true;
    }

    #endregion
}
