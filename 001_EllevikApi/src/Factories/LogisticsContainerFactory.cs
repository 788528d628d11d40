/*
 * Builds the container-loading view for one logistics record's contract and writes shipping
 * results back to order products and orders. PrepareLoadingContainerProductModelAsync fills
 * container number, seal, per-order-product rows from GetContainerOrderProductByContractIdAsync
 * and table headers from PrepareContainerProductListHeadModelAsync. Rows come from loading the
 * contract's orders, their order products, the contract's containers and those containers' product
 * lines, then summing line quantities per order product. SetOrderProductShippedQuantityAsync
 * stores those sums on order products, and SetLogisticsOrderStatusAsync derives order status from
 * the stored values, so it sees fresh totals only if run after the former.
 */
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Shipments;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Core.Utility;
using Ellevik.Services.Localization;
using Ellevik.Services.Orders;
using Ellevik.Services.Products;
using Ellevik.Services.Shipments;

namespace Ellevik.Api.Factories
{
    /// <summary>
    /// Factory for the container-loading screens; every dependency arrives through the constructor
    /// and is read only, so the class keeps no state between calls.
    /// </summary>
    public class LogisticsContainerFactory: ILogisticsContainerFactory
    {
        #region Fields

        private readonly IProductCategoryService _productCategoryService;
        private readonly IOrderService _orderService;
        private readonly IOrderProductService _orderProductService;
        private readonly IOrderProductRecordService _orderProductRecordService;
        private readonly IProductService _productService;
        private readonly ILogisticsContainerService _logisticsContainerService;
        private readonly ILogisticsContainerProductService _logisticsContainerProductService;
        private readonly ILocalizationService _localizationService;

        #endregion

        #region Ctor

        public LogisticsContainerFactory(
            IProductCategoryService productCategoryService,
            IOrderService orderService,
            IOrderProductService orderProductService,
            IOrderProductRecordService orderProductRecordService,
            IProductService productService,
            ILogisticsContainerService logisticsContainerService,
            ILogisticsContainerProductService logisticsContainerProductService,
            ILocalizationService localizationService)
        {
            _productCategoryService = productCategoryService;
            _orderService = orderService;
            _orderProductService = orderProductService;
            _orderProductRecordService = orderProductRecordService;
            _productService = productService;
            _logisticsContainerService = logisticsContainerService;
            _logisticsContainerProductService = logisticsContainerProductService;
            _localizationService = localizationService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// A null model is replaced by a new one, so callers may pass nothing; logistics must be
        /// non-null because its ContractId is read on every path.
        /// </summary>
        public virtual async Task<LogisticsContainerProductModel> PrepareLoadingContainerProductModelAsync(LogisticsContainerProductModel model, Logistics logistics)
        {
            if(model == null) model = new LogisticsContainerProductModel();

            // A positive id selects an existing container; when the lookup finds nothing the
            // number and seal stay as passed in, but rows are still built for that id.
            if(model.LogisticsContainerId > 0)
            {
                var logisticsContainer = await _logisticsContainerService.GetEntityByIdAsync(model.LogisticsContainerId);
                if(logisticsContainer != null)
                {
                    model.ContainerNo = logisticsContainer.ContainerNo;
                    model.SealNo = logisticsContainer.SealNo;
                }
                model.LogisticsContainerProductList = await GetContainerOrderProductByContractIdAsync(logistics,model.LogisticsContainerId);
            }
            else
            {
                // With id 0 the rows' ShippedQuantity becomes the amount still left to ship across
                // the whole contract (see the ternary further down).
                model.LogisticsContainerProductList = await GetContainerOrderProductByContractIdAsync(logistics, 0);
            }

            model.HeaderData = await PrepareContainerProductListHeadModelAsync();

            var logisticsContainers = await _logisticsContainerService.GetListByContractIdAsync(logistics.ContractId);

            await _logisticsContainerProductService.GetListAsync(logisticsContainers.Select(lc => lc.Id).ToArray());

            return model;

        }

        /// <summary>
        /// Returns one row per order product of the contract. logisticsContainerId picks which
        /// container's lines feed Quantity and, when non-zero, ShippedQuantity; onlyDisplayShipped
        /// drops rows with nothing shipped in that container; onlyCompleteShipped is handed to the
        /// container lookup and so narrows which containers count toward every sum.
        /// </summary>
        public virtual async Task<IList<LogisticsContainerProductListModel>> GetContainerOrderProductByContractIdAsync(Logistics logistics,int logisticsContainerId,bool onlyDisplayShipped=false, bool onlyCompleteShipped=false)
        {
            var orders = await _orderService.GetListByContractIdAsync(logistics.ContractId);

            var orderProducts = await _orderProductService.GetListByOrderIdsAsync(orders.Select(o => o.Id).ToArray());

            var logisticsContainers = await _logisticsContainerService.GetListByContractIdAsync(logistics.ContractId, onlyCompleteShipped);

            // Materialised as a List so the FindAll calls below can scan it once per order product
            // without re-querying.
            var logisticsContainerProducts = (await _logisticsContainerProductService.GetListAsync(logisticsContainers.Select(lc => lc.Id).ToArray())).ToList();

            var list = new List<LogisticsContainerProductListModel>();

            // Each iteration issues its own attribute, product and category lookups, so cost grows
            // with the number of order products.
            foreach (var orderProduct in orderProducts)
            {
                // Attribute records for this order product, later matched by key to fill the
                // model, shell, pole-direction and plate columns.
                var productAttrms = await _orderProductRecordService.GetPagedListAsync(orderProduct.Id);
                var orderProductAttrm = productAttrms.ToList();

                // Total shipped across all loaded containers. Example: sales 100, container A
                // shipped 30 and container B shipped 20 gives 50.
                var shippedOrderQuantity = logisticsContainerProducts.FindAll(lcp => lcp.OrderProductId == orderProduct.Id).Sum(lcp => lcp.ShippedQuantity);
                // Requested quantity counts only lines in the chosen container; with id 0 it sums
                // lines whose container id is 0.
                var logisticsOrderQuantity = logisticsContainerProducts.FindAll(lcp => lcp.OrderProductId == orderProduct.Id && lcp.LogisticsContainerId == logisticsContainerId).Sum(lcp => lcp.Quantity);

                // Shipped quantity inside the chosen container only; in the example above,
                // choosing A gives 30.
                var orderProductQuantity = logisticsContainerProducts.FindAll(lcp => lcp.OrderProductId == orderProduct.Id && lcp.LogisticsContainerId == logisticsContainerId).Sum(lcp => lcp.ShippedQuantity);

                // The filter tests the per-container shipped sum, so with id 0 it keeps only
                // products that have lines stored under container 0.
                if(onlyDisplayShipped && orderProductQuantity == 0)
                    continue;

                // A missing product or category leaves a null here and the property reads that
                // follow throw NullReferenceException.
                var productCategory = await _productCategoryService.GetEntityByIdAsync((await _productService.GetEntityByIdAsync(orderProduct.ProductId)).ProductCategoryId);

                var logisticsContainerProductListModel = new LogisticsContainerProductListModel()
                {
                    OrderProductId = orderProduct.Id, ProductNo = (await _productService.GetEntityByIdAsync(orderProduct.ProductId)).ProductNo,
                    ProductName = (await _productService.GetEntityByIdAsync(orderProduct.ProductId)).ProductName.ToPlaceHolderString("-"),
                    CategoryName = productCategory.Name
                };

                // These four empty values are overwritten by the attribute lookups at the end of
                // the loop.
                logisticsContainerProductListModel.Product_model = "";

                logisticsContainerProductListModel.BrandName = orderProduct.BrandName;

                logisticsContainerProductListModel.Shellconfig = "";

                logisticsContainerProductListModel.Product_pole_direction = "";

                logisticsContainerProductListModel.Product_positive_plate = "";

                var product = await _productService.GetEntityByIdAsync(orderProduct.ProductId);
                logisticsContainerProductListModel.Weight = product.Weight;
                logisticsContainerProductListModel.WeightSku = productCategory.WeightSku;
                logisticsContainerProductListModel.SalesQuantity = orderProduct.SalesQuantity;
                logisticsContainerProductListModel.Quantity = logisticsOrderQuantity;
                // Id 0 yields the remainder, 100 - 50 = 50 in the example; a real container id
                // yields that container's own shipped amount, 30 for A.
                logisticsContainerProductListModel.ShippedQuantity = logisticsContainerId == 0 ? orderProduct.SalesQuantity - shippedOrderQuantity : orderProductQuantity;
                logisticsContainerProductListModel.ShippedAmountQuantity = shippedOrderQuantity;

                // string.Equals is ordinal and case-sensitive, and a missing key makes Find return
                // null, so the column ends up null rather than "-".
                logisticsContainerProductListModel.Product_model = orderProductAttrm.Find(opr => opr.Key.Equals("product_model"))?.Value.ToPlaceHolderString("-");
                logisticsContainerProductListModel.Shellconfig = orderProductAttrm.Find(opr => opr.Key.Equals("shellconfig"))?.Value.ToPlaceHolderString("-");
                logisticsContainerProductListModel.Product_pole_direction = orderProductAttrm.Find(opr => opr.Key.Equals("product_pole_direction"))?.Value.ToPlaceHolderString("-");
                logisticsContainerProductListModel.Product_positive_plate = orderProductAttrm.Find(opr => opr.Key.Equals("product_positive_plate"))?.Value.ToPlaceHolderString("-");

                list.Add(logisticsContainerProductListModel);
            }
            return list;
        }

        /// <summary>
        /// Same row building as GetContainerOrderProductByContractIdAsync, except ShippedQuantity
        /// is always the contract-wide remainder whatever container id is passed.
        /// </summary>
        public virtual async Task<IList<LogisticsContainerProductListModel>> GetContainerOrderProductByContractIdAsync2(Logistics logistics,int logisticsContainerId,bool onlyDisplayShipped=false, bool onlyCompleteShipped=false)
        {
            var orders = await _orderService.GetListByContractIdAsync(logistics.ContractId);

            var orderProducts = await _orderProductService.GetListByOrderIdsAsync(orders.Select(o => o.Id).ToArray());

            var logisticsContainers = await _logisticsContainerService.GetListByContractIdAsync(logistics.ContractId, onlyCompleteShipped);

            var logisticsContainerProducts = (await _logisticsContainerProductService.GetListAsync(logisticsContainers.Select(lc => lc.Id).ToArray())).ToList();

            var list = new List<LogisticsContainerProductListModel>();

            foreach (var orderProduct in orderProducts)
            {
                var orderProductAttrm = (await _orderProductRecordService.GetPagedListAsync(orderProduct.Id)).ToList();

                var shippedOrderQuantity = logisticsContainerProducts.FindAll(lcp => lcp.OrderProductId == orderProduct.Id).Sum(lcp => lcp.ShippedQuantity);
                var logisticsOrderQuantity = logisticsContainerProducts.FindAll(lcp => lcp.OrderProductId == orderProduct.Id && lcp.LogisticsContainerId == logisticsContainerId).Sum(lcp => lcp.Quantity);

                // Same skip rule as the first variant: rows with zero shipped quantity in the
                // chosen container are left out when onlyDisplayShipped is set.
                if(onlyDisplayShipped && logisticsContainerProducts.FindAll(lcp => lcp.OrderProductId == orderProduct.Id && lcp.LogisticsContainerId == logisticsContainerId).Sum(lcp => lcp.ShippedQuantity) == 0)
                    continue;

                var productCategory = await _productCategoryService.GetEntityByIdAsync((await _productService.GetEntityByIdAsync(orderProduct.ProductId)).ProductCategoryId);

                // With the earlier example, ShippedQuantity here is 50 even when container A is
                // chosen.
                var model = new LogisticsContainerProductListModel()
                {
                    OrderProductId = orderProduct.Id,
                    ProductNo = (await _productService.GetEntityByIdAsync(orderProduct.ProductId)).ProductNo,
                    ProductName = (await _productService.GetEntityByIdAsync(orderProduct.ProductId)).ProductName.ToPlaceHolderString("-"),
                    CategoryName = productCategory.Name,
                    Product_model = "",
                    BrandName = orderProduct.BrandName,
                    Shellconfig = "",
                    Product_pole_direction = "",
                    Product_positive_plate = "",
                    Weight = (await _productService.GetEntityByIdAsync(orderProduct.ProductId)).Weight,
                    WeightSku = productCategory.WeightSku,
                    SalesQuantity = orderProduct.SalesQuantity,
                    Quantity = logisticsOrderQuantity,
                    ShippedQuantity = orderProduct.SalesQuantity - shippedOrderQuantity,
                    ShippedAmountQuantity = shippedOrderQuantity
                };

                // As in the first variant, a missing attribute key leaves the property null.
                model.Product_model = orderProductAttrm.Find(opr => opr.Key.Equals("product_model"))?.Value.ToPlaceHolderString("-");
                model.Shellconfig = orderProductAttrm.Find(opr => opr.Key.Equals("shellconfig"))?.Value.ToPlaceHolderString("-");
                model.Product_pole_direction = orderProductAttrm.Find(opr => opr.Key.Equals("product_pole_direction"))?.Value.ToPlaceHolderString("-");
                model.Product_positive_plate = orderProductAttrm.Find(opr => opr.Key.Equals("product_positive_plate"))?.Value.ToPlaceHolderString("-");

                list.Add(model);
            }
            return list;
        }

        /// <summary>
        /// Field values are the camelCase names of the row properties so the client can bind
        /// columns to row data; FieldType tells it how to render each cell.
        /// </summary>
        public virtual async Task<IList<TableOptionsModel>> PrepareContainerProductListHeadModelAsync(bool onlyDisplayShipped = false)
        {
            var tableOptions = new List<TableOptionsModel>();
            // Headers built from resource keys follow the current language; the literal headers
            // further down are the same in every language.
            tableOptions.Add(new TableOptionsModel{Field = "categoryName",Header = await _localizationService.GetResourceAsync("products.product.fields.categoryName"),FieldType = "text"});

            tableOptions.Add(new TableOptionsModel{Field = "productNo",Header = await _localizationService.GetResourceAsync("products.product.fields.productNo"),FieldType = "text"});
            tableOptions.Add(new TableOptionsModel{Field = "productName",Header = await _localizationService.GetResourceAsync("products.product.fields.productName"),FieldType = "text"});
            tableOptions.Add(new TableOptionsModel{Field = "product_model", Header = "型号", FieldType = "text"});
            tableOptions.Add(new TableOptionsModel{Field = "brandName",Header = await _localizationService.GetResourceAsync("products.product.fields.brandName"),FieldType = "text"});
            tableOptions.Add(new TableOptionsModel{Field = "shellconfig", Header = "外壳型号", FieldType = "text"});
            // The only column rendered as "imagesquares" rather than plain text.
            tableOptions.Add(new TableOptionsModel{Field = "product_pole_direction", Header = "极柱方向", FieldType = "imagesquares"});
            tableOptions.Add(new TableOptionsModel{Field = "product_positive_plate", Header = "极板型号", FieldType = "text"});
            tableOptions.Add(new TableOptionsModel{Field = "weight",Header = await _localizationService.GetResourceAsync("products.product.fields.weight"),FieldType = "text"});
            tableOptions.Add(new TableOptionsModel{Field = "salesQuantity", Header = "订单数量", FieldType = "text"});
            tableOptions.Add(new TableOptionsModel{Field = "quantity", Header = "申请发货数量", FieldType = "text"});

            // The shipped column is added only on request, so a table without it has eleven
            // columns.
            if(onlyDisplayShipped)
            {
                tableOptions.Add(new TableOptionsModel{Field = "shippedQuantity",Header = await _localizationService.GetResourceAsync("contracts.contract.fields.shippedQuantity"),FieldType = "text"});
            }

            return tableOptions;
        }


        /// <summary>
        /// Passing id 0 and onlyCompleteShipped true makes ShippedAmountQuantity the total shipped
        /// over the containers that lookup returns, and every order product of the contract is
        /// rewritten, including those with nothing shipped.
        /// </summary>
        public virtual async Task SetOrderProductShippedQuantityAsync(Logistics logistics)
        {
            var logisticsContainerProductList = await GetContainerOrderProductByContractIdAsync(logistics, 0, false, true);
            foreach (var logisticsContainerProduct in logisticsContainerProductList)
            {
                // Re-fetched by id because the row model carries only the id, and the update needs
                // the entity.
                var orderProduct = await _orderProductService.GetEntityByIdAsync(logisticsContainerProduct.OrderProductId);

                orderProduct.ShippedQuantity = logisticsContainerProduct.ShippedAmountQuantity;

                await _orderProductService.UpdateAsync(orderProduct);
            }
        }

        public virtual async Task SetLogisticsOrderStatusAsync(int logisticsContainerId)
        {
            var logisticsContainerProducts = await _logisticsContainerProductService.GetListAsync(logisticsContainerId);

            var orderProducts = await _orderProductService.GetListAsync(logisticsContainerProducts.Select(lcp => lcp.OrderProductId).ToArray());

            // Distinct keeps an order that appears on several container lines from being loaded
            // and updated more than once.
            var orderIds = orderProducts.Select(op => op.OrderId).ToArray().Distinct();

            foreach (var orderId in orderIds)
            {
                var order =  await _orderService.GetEntityByIdAsync(orderId);
                // Reads all of the order's products, not just those in this container, so lines
                // shipped in other containers also count toward the status.
                var orderProductQuantity = (await _orderProductService.GetListByOrderIdAsync(orderId)).Where(op=>op.SalesQuantity > op.ShippedQuantity).Any();
                order.OrderStatus = orderProductQuantity ? OrderStatus.PartiallyShippedGoods : OrderStatus.FullyShippedGoods;
                await _orderService.UpdateAsync(order);
            }
        }

        /// <summary>
        /// Moves orders linked to the container from fully shipped to completed; orders in any
        /// other status, or not found, are left as they are.
        /// </summary>
        public virtual async Task SetCompletedLogisticsOrderStatusAsync(int logisticsContainerId)
        {
            var logisticsContainerProducts = await _logisticsContainerProductService.GetListAsync(logisticsContainerId);

            var orderProducts = await _orderProductService.GetListAsync(logisticsContainerProducts.Select(lcp => lcp.OrderProductId).ToArray());

            var orderIds = orderProducts.Select(op => op.OrderId).ToArray().Distinct();

            foreach (var orderId in orderIds)
            {
                var order =  await _orderService.GetEntityByIdAsync(orderId);
                if(order?.OrderStatus == OrderStatus.FullyShippedGoods)
                {
                    order.OrderStatus = OrderStatus.Completed;
                    await _orderService.UpdateAsync(order);
                }
            }
        }
        #endregion
    }
}
