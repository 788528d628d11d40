/*
 * Serves the supplier quotation endpoints under this route: creating, listing, viewing,
 * submitting, cancelling and deleting quotations, and managing each quotation's per-product price
 * lines. A quotation is inserted in Draft status, gets price lines one at a time or from Excel
 * files, and is then submitted. Import and line deletion require Draft. Submit requires at least
 * one price line, fixes the currency rate on the quotation and can copy the line prices into
 * product costs. Lookups and writes go through the injected services, and the quotation factory
 * builds the JSON response models.
 */
using Ellevik.Api.Controllers;
using Ellevik.Api.Factories.Suppliers;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Suppliers;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Core.Utility;
using Ellevik.Services.Common;
using Ellevik.Services.Products;
using Ellevik.Services.Suppliers;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Controllers.Suppliers
{
    /// <summary>
    /// Every action's route is relative to this prefix, e.g. GET
    /// api/suppliers/supplierquotation/list.
    /// </summary>
    [Route("api/suppliers/supplierquotation")]
    public class SupplierQuotationController : BaseAuthorizeController
    {
        #region 构造函数
        /// <summary>
        /// These services are set once in the constructor and shared by all actions of a request.
        /// </summary>
        private readonly IProductCategoryService _productCategoryService;
        private readonly ICurrencyService _currencyService;
        private readonly IProductService _productService;
        private readonly ISupplierService _supplierService;
        private readonly ISupplierProductService _supplierProductService;
        private readonly ISupplierQuotationService _supplierQuotationService;
        private readonly ISupplierProductPriceService _supplierProductPriceService;
        private readonly ISupplierQuotationFactory _supplierQuotationFactory;
        public SupplierQuotationController(IProductCategoryService productCategoryService,
                                         ICurrencyService currencyService,
                                         IProductService productService,                                         
                                         ISupplierService supplierService,
                                         ISupplierProductService supplierProductService,
                                         ISupplierQuotationService supplierQuotationService,
                                         ISupplierProductPriceService supplierProductPriceService,
                                         ISupplierQuotationFactory supplierQuotationFactory)
        {
            _productCategoryService = productCategoryService;
            _currencyService = currencyService;
            _productService = productService;
            _supplierService = supplierService;
            _supplierProductService = supplierProductService;
            _supplierQuotationService = supplierQuotationService;
            _supplierProductPriceService = supplierProductPriceService;
            _supplierQuotationFactory = supplierQuotationFactory;
        }
        
        #endregion

        #region 新增/修改

        [HttpGet("{id}")]
        public async Task<IActionResult> Get(int id)
        {
            // The loaded entity goes to the factory without a null check here. The factory's first
            // argument is passed as null.
            var entity = await _supplierQuotationService.GetEntityByIdAsync(id);
            var model = await _supplierQuotationFactory.PrepareSupplierQuotationModelAsync(null, entity);

            return Json(model);
        }

        [HttpPost]
        public async Task<IActionResult> Post(SupplierQuotationModel model)
        {
            // The supplier is looked up by the Guid carried in SelectedSupplier, not by its
            // integer id. A missing supplier ends the request before anything is written.
            var supplier= await _supplierService.GetSupplierByGuidAsync(model.SelectedSupplier.Value.ToGuid());
            if (supplier == null)
                return await ErrorAsync(ResponseCode.NotFound, "请选择供应商");
            var productCategory = await _productCategoryService.GetProductCategoryBySystemNameAsync(model.SystemName);
           
            // The mapped entity's ownership, supplier, category, status and creation time are
            // overwritten server-side. Whatever the posted model held for them is ignored, and
            // every new quotation starts in Draft.
            var entity = model.ToEntity<SupplierQuotation>();
            entity.UserinfoId = CurrentUserinfo.Id;
            entity.SupplierId = supplier.Id;
            entity.ProductCategoryId = productCategory.Id;
            entity.SupplierQuotationStatusId = Convert.ToInt32(SupplierQuotationStatus.Draft);
            entity.CreatedUtc= DateTime.UtcNow;
            await _supplierQuotationService.InsertAsync(entity);
                       
            return Success();
        }
                      
        #endregion     

        #region ListViewModel Methods

        [HttpGet("listpre")]
        public async Task<IActionResult> GetListPre()
        {            
            var model = await _supplierQuotationFactory.PrepareSupplierQuotationListHeadModelAsync(new SupplierQuotationListPreModel());
            return Json(model);
        }

        [HttpGet("list")]
        public async Task<IActionResult> GetList(string searchText = "", int status = 0, int page = 1, int pageSize = 0)
        {
            // The service call below reads model.PageIndex and model.PageSize, not the raw
            // arguments. Any defaulting or conversion the model applies to page and pageSize
            // therefore takes effect there.
            var model = new SupplierQuotationPagedListModel()
            {
                Page = page,
                PageSize = pageSize,
            };

            var entitys = await _supplierQuotationService.GetPagedListAsync(0, searchText, status, model.PageIndex, model.PageSize);
            model = await _supplierQuotationFactory.PrepareSupplierQuotationPagedListModelAsync(model, entitys);

            return Json(model);
        }
        #endregion

        #region Detail Methods

        /// <summary>
        /// This GET changes state. It moves the quotation to Submit and may rewrite product costs.
        /// </summary>
        [HttpGet("submit/{supplierQuotationId}")]
        public async Task<IActionResult> Submit(int supplierQuotationId)
        {
            var supplierQuotation = await _supplierQuotationService.GetEntityByIdAsync(supplierQuotationId);
            if (supplierQuotation == null)
                return await ErrorAsync(ResponseCode.NotFound);

            var supplierproductprices = await _supplierProductPriceService.GetListAsync(supplierQuotation.Id);
            // An empty line list is rejected before the status changes, so a quotation cannot be
            // submitted without price lines.
            if (supplierproductprices.Count == 0)
                return await ErrorAsync(ResponseCode.InternalServerError,"商品清单不能为空");

            var currency = await _currencyService.GetCurrencyByIdAsync(supplierQuotation.CurrencyId);

            supplierQuotation.SupplierQuotationStatus = SupplierQuotationStatus.Submit;
            // The currency's current rate is copied onto the quotation at submit time. Later
            // changes to the currency do not alter this stored Rate.
            supplierQuotation.Rate = currency.Rate;
            // The status and rate are saved before the cost step. The submit stands even when
            // product costs are left unchanged.
            await _supplierQuotationService.UpdateAsync(supplierQuotation);
                        
            // The reference price is the latest offer for the product with this product number.
            var leadProduct = await _productService.GetProductByProductNoAsync("P-Lead-1#", 0);
            var bomPrice =(await _supplierProductPriceService.GetLatestOfferAsync(2,leadProduct.Id)).Price;
            // Both bounds are inclusive. With AreaMinPrice 100 and AreaMaxPrice 120, a reference
            // price of 110 updates costs, while 125 leaves every product cost as it was.
            if (bomPrice >= supplierQuotation.AreaMinPrice &&
                bomPrice <= supplierQuotation.AreaMaxPrice)
            {
                foreach (var supplierproductprice in supplierproductprices)
                {
                    var product = await _productService.GetEntityByIdAsync(supplierproductprice.ProductId);
                    // Cost is the quoted price converted by the stored rate. For example, price 50
                    // at rate 6.5 gives a ProductCost of 325.
                    product.ProductCost = supplierproductprice.Price* supplierQuotation.Rate;
                    await _productService.UpdateAsync(product);
                }
            }
            
            return Success();
        }

        #endregion
               
        [HttpGet("GetSupplier")]
        public async Task<IActionResult> GetSupplier(string search)
        {
            // The factory builds the supplier search result for the given text.
            var list= await _supplierQuotationFactory.PrepareSearchSupplierAsync(search);            
            return Json(list);
        }
        
        [HttpGet("detail/{supplierQuotationId}")]
        public async Task<IActionResult> GetDetail(int supplierQuotationId, string searchText = "", int page = 1, int pageSize = 0)
        {
            var supplierQuotation = await _supplierQuotationService.GetEntityByIdAsync(supplierQuotationId);
            if (supplierQuotation == null)
                return await ErrorAsync(ResponseCode.NotFound);

            // The model carries the quotation id along with paging, so the factory can tie the
            // page of price lines back to its quotation.
            var model = new SupplierProductPricePagedListModel()
            {
                SupplierQuotationId = supplierQuotationId,     
                Page = page,
                PageSize = pageSize,
            };
            var list = await _supplierProductPriceService.GetPagedListAsync(supplierQuotation.Id, searchText, model.PageIndex, model.PageSize);

            model = await _supplierQuotationFactory.PrepareSupplierProductPricePagedListModelAsync(model, list);

            return Json(model);
        }


        [HttpDelete("{supplierQuotationId}")]
        public async Task<IActionResult> Delete(int supplierQuotationId)
        {
            var supplierQuotation = await _supplierQuotationService.GetEntityByIdAsync(supplierQuotationId);
            if (supplierQuotation == null)
                return await ErrorAsync(ResponseCode.NotFound);

            // No status is checked here, so a quotation in any state can be deleted.
            await _supplierQuotationService.DeleteAsync(supplierQuotation);

            return Success();
        }
        [HttpGet("Cancel/{supplierQuotationId}")]
        public async Task<IActionResult> Cancel(int supplierQuotationId)
        {
            var supplierQuotation = await _supplierQuotationService.GetEntityByIdAsync(supplierQuotationId);
            if (supplierQuotation == null)
                return await ErrorAsync(ResponseCode.NotFound);

            // Only the status changes. Product costs written by an earlier Submit are left as they
            // are.
            supplierQuotation.SupplierQuotationStatus = SupplierQuotationStatus.Cancel;
            await _supplierQuotationService.UpdateAsync(supplierQuotation);
 
            return Success();
        }

        #region 商品单价

        [HttpGet("GetProductList")]
        public async Task<IActionResult> GetProductList(int supplierQuotationId,string searchName)        
        {
            var supplierQuotation = await _supplierQuotationService.GetEntityByIdAsync(supplierQuotationId);
            if (supplierQuotation == null)
                return await ErrorAsync(ResponseCode.NotFound);

            //获取该供应商名称或编号含搜索词的SKU清单
            var supplierProducts = (await _supplierProductService.GetListBySupplierIdAsync(supplierQuotation.SupplierId,0,searchName, 0,int.MaxValue)).ToList();

            // Only the first 10 are resolved. Each one costs two awaited lookups, a product and
            // then its category, done one after another. The result is a list of anonymous objects
            // with product and category fields.
            var list = await supplierProducts.Take(10).ToList().SelectAwait(async m => 
            {
                var product = await _productService.GetEntityByIdAsync(m.ProductId);                
                var productCategory = await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId);
                return new { product.Id, product.ProductName, product.ProductNo, ProductCategoryName = productCategory.Name, productCategory.Sku };
            }).ToListAsync();
            
            return Json(list);
        }

        [HttpGet("AddProductPrice")]
        public async Task<IActionResult> AddProductPrice(int supplierQuotationId,int productId, decimal price)
        {
            var supplierQuotation = await _supplierQuotationService.GetEntityByIdAsync(supplierQuotationId);
            if (supplierQuotation == null)
                return await ErrorAsync(ResponseCode.NotFound);

            // Zero and negative prices are rejected. No check is made for an existing line with
            // the same product, so a product can get several price lines in one quotation.
            if (price<=0)
                return await ErrorAsync(ResponseCode.InternalServerError,"商品单价必须大于零");

            var supplierProductPrice = new SupplierProductPrice()
            {
                SupplierQuotationId = supplierQuotationId,
                ProductId = productId,
                Price= price,
                CreatedUtc = DateTime.UtcNow
            };
            // Unlike ImportProduct, this insert does not require the quotation to be in Draft.
            await _supplierProductPriceService.InsertAsync(supplierProductPrice);
            return Success();
        }

        [HttpPost("ImportProduct")]       
        public async Task<IActionResult> ImportProduct([FromForm]ImportSupplierProductModel model)
        {
            var supplierQuotation = await _supplierQuotationService.GetEntityByIdAsync(model.SupplierQuotationId);
            // A missing quotation and one no longer in Draft both get the same NotFound response.
            if (supplierQuotation == null|| supplierQuotation.SupplierQuotationStatus != SupplierQuotationStatus.Draft)
                return await ErrorAsync(ResponseCode.NotFound);

            int success = 0;
            // If every uploaded file is empty, nothing is parsed and the response reports 0.
            if (model.Files.Sum(f => f.Length) > 0)
            {
                foreach (var file in model.Files)
                {
                    //读取excel数据
                    var entries = ExcelHelper.ImportExcel(file);
                    // Each file's rows go to the factory, which returns the number of lines it
                    // imported. The counts are summed across files, e.g. 12 and 8 give 20.
                    success += await _supplierQuotationFactory.ImportFromExcelAsync(supplierQuotation, entries);                    
                }
            }            
            return Success(success);
        }
        [HttpGet("DeleteProductPrice")]
        public async Task<IActionResult> DeleteProductPrice(int supplierQuotationId, string supplierProductPriceIds)
        {
            var supplierQuotation = await _supplierQuotationService.GetEntityByIdAsync(supplierQuotationId);
            if (supplierQuotation == null || supplierQuotation.SupplierQuotationStatus != SupplierQuotationStatus.Draft)
                return await ErrorAsync(ResponseCode.NotFound, "报价单为空或已提交");

            int number = 0;
            // Ids arrive as one comma-separated string, e.g. "4,7,9", and each is parsed and
            // fetched separately.
            var productids = supplierProductPriceIds.Split(',');
            foreach (var supplierproductpriceid in productids)
            {
                var entity = await _supplierProductPriceService.GetEntityByIdAsync(int.Parse(supplierproductpriceid));
                // Lines that belong to a different quotation are skipped, so ids from another
                // quotation cannot be deleted through this one.
                if (entity != null && entity.SupplierQuotationId != supplierQuotation.Id)
                    continue;
                await _supplierProductPriceService.DeleteAsync(entity);
                number++;
            }
            return Success();
        }
        #endregion        
    }
}
