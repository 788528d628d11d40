/*
 * Keeps a product's supplier links in step with a chosen set of suppliers. Each overload loads the
 * product's current links once and deletes any whose supplier was not chosen. It then inserts a
 * link for each chosen supplier that exists and has no link yet. The first overload takes list
 * items whose values are supplier Guids and acts only when the product's category enables
 * suppliers. The second takes supplier ids and skips the category check.
 */
using Ellevik.Api.Framework.Extensions;
using Ellevik.Core;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Services.Products;
using Ellevik.Services.Suppliers;
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories.Suppliers
{
    public class SupplierProductFactory : ISupplierProductFactory
    {
        /// <summary>
        /// Set once by the constructor and used by both overloads.
        /// </summary>
        private readonly IProductCategoryService _productCategoryService;
        private readonly ISupplierProductService _supplierProductService;
        private readonly ISupplierService _supplierService;

        public SupplierProductFactory(IProductCategoryService productCategoryService,
            ISupplierProductService supplierProductService,
            ISupplierService supplierService)
        {
            _productCategoryService = productCategoryService;
            _supplierProductService = supplierProductService;
            _supplierService = supplierService;
        }

        /// <summary>
        ///  供應商商品
        /// </summary>
        /// <param name="product">產品</param>
        /// <param name="selectedSuppliers">已選擇的供應商</param>
        public virtual async Task InsertOrUpdateSupplierProductAsync(Product product, IEnumerable<SelectListItem> selectedSuppliers)
        {
            // With no product there is nothing to sync, so the method returns without touching any
            // link.
            if (product == null)
                return;
            //判斷分類是否啟動供應商商品
            if (!(await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId)).SupplierEnable)
                return;

            // The current links are read once, and this snapshot serves both the delete pass and
            // the insert pass.
            var supplierList = await _supplierProductService.GetListByProductIdAsync(product.Id);
            var supplierProductList = supplierList.ToList();
            foreach (var supplierProduct in supplierProductList)
            {
                // The linked supplier is fetched so its Gid can be compared with each selected
                // item's Value, converted with ToGuid.
                var supplier = await _supplierService.GetEntityByIdAsync(supplierProduct.SupplierId);
                //刪除已存在不需要的關聯
                if (selectedSuppliers.ToList().Find(ss => ss.Value.ToGuid() == supplier.Gid) == null)
                    await _supplierProductService.DeleteAsync(supplierProduct);
            }

            foreach (var selectedSupplier in selectedSuppliers)
            {
                // Selected items are resolved by Guid, and unknown Guids insert nothing. The
                // snapshot still holds deleted links, but those suppliers were not selected, so
                // they are never checked here.
                var supplier = await _supplierService.GetSupplierByGuidAsync(selectedSupplier.Value.ToGuid());
                //判斷是否存在供應商及是否已存在關聯
                if (supplier is not null && supplierProductList.Find(sp => sp.SupplierId == supplier.Id) is null)
                    await _supplierProductService.InsertAsync(new SupplierProduct
                    {
                        SupplierId = supplier.Id,
                        ProductId = product.Id
                    });
            }
        }

        /// <summary>
        ///  供應商商品
        /// </summary>
        /// <param name="product">產品</param>
        /// <param name="supplierIds">供應商ID陣列</param>
        public virtual async Task InsertOrUpdateSupplierProductAsync(Product product, int[] supplierIds)
        {
            // Unlike the Guid overload, this one does not check whether the category enables
            // suppliers.
            if (product == null)
                return;

            var supplierList = await _supplierProductService.GetListByProductIdAsync(product.Id);
            var supplierProductList = supplierList.ToList();
            // Example: links to suppliers 1 and 2 with supplierIds [2, 3] delete link 1, keep 2,
            // and reach the insert pass for 3.
            foreach (var supplierProduct in supplierProductList)
                if (Array.IndexOf(supplierIds, supplierProduct.SupplierId) == -1)
                    await _supplierProductService.DeleteAsync(supplierProduct);

            foreach (var supplierId in supplierIds)
                if (supplierProductList.Find(sp => sp.SupplierId == supplierId) is null)
                {
                    // The supplier is fetched only for ids with no link, and an id with no
                    // supplier is skipped.
                    var supplier = await _supplierService.GetEntityByIdAsync(supplierId);
                    if (supplier != null)
                        await _supplierProductService.InsertAsync(new SupplierProduct
                        {
                            SupplierId = supplier.Id,
                            ProductId = product.Id
                        });
                }
        }
    }
}
