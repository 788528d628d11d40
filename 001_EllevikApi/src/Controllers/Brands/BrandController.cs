/*
 * Serves brand records under api/brands/brand, keyed by integer id. The brand service handles
 * lookups, deletion and paged queries, while the brand model factory builds response models and
 * applies create or edit submissions. Update and delete load the brand first and answer NotFound
 * with a localization key when it is missing. A filter endpoint returns up to twenty brands as
 * text/value pairs, optionally narrowed to a customer found by GUID.
 */
using Ellevik.Api.Factories.Brands;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Models.Brands;
using Ellevik.Core;
using Ellevik.Core.Domain.Brands;
using Ellevik.Services.Brands;
using Ellevik.Services.Customers;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Controllers.Brands
{
    /// <summary>
    /// 品牌
    /// </summary>
    [Route("api/brands/brand")]
    public class BrandController : BaseAuthorizeController
    {
        #region attribute
        private IBrandService _brandService;
        private ICustomerService _customerService;
        private IBrandModelFactory _brandModelFactory;
        #endregion

        #region constructor
        public BrandController(IBrandService brandService,
            ICustomerService customerService,
            IBrandModelFactory brandModelFactory)
        {
            _brandService = brandService;
            _customerService = customerService;
            _brandModelFactory = brandModelFactory;
        }
        #endregion

        #region method

        [HttpGet("{idString}")]
        public async Task<IActionResult> Get(string idString)
        {
            // A non-numeric idString leaves id at 0; for example, "create" gives 0, and the lookup
            // then runs with id 0.
            int.TryParse(idString, out int id);
            var brand = await _brandService.GetEntityByIdAsync(id);
            // A missing brand is an error unless the route segment is "create" in any casing; in
            // that case the factory is given a null brand.
            if (brand == null && !idString.ToLower().Equals("create"))
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }

            var model = await _brandModelFactory.PrepareBrandModelAsync(new BrandModel(), brand);
            return Json(model);
        }

        [HttpPost]
        public async Task<IActionResult> Post([FromBody] BrandModel model)
        {
            // Nothing is validated here; the posted body model goes straight to the factory as a
            // create.
            await _brandModelFactory.PostBrandModelAsync(model, SubmitMethod.Create);
            return Success(null);
        }

        [HttpPut("{id}")]
        public async Task<IActionResult> Put(int id, [FromBody] BrandModel model)
        {
            // The route id is used only for this existence check; the factory applies the edit
            // from the body model.
            var brand = await _brandService.GetEntityByIdAsync(id);
            if (brand == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "brands.brand.fields.BrandName");
            }

            await _brandModelFactory.PostBrandModelAsync(model, SubmitMethod.Edit);
            return Success(null);
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var brand = await _brandService.GetEntityByIdAsync(id);
            if (brand == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "brands.brand.fields.BrandName");
            }

            await _brandService.DeleteAsync(brand);
            return Success(null);
        }

        [HttpGet("list")]
        public async Task<IActionResult> GetList(string searchText = "", int page = 1, int pageSize = 0)
        {
            var model = new BrandPagedListModel
            {
                Page = page,
                PageSize = pageSize
            };

            // The query passes customer id 0 and onlyPublished false, so unpublished brands are
            // listed too. Paging uses the model's PageIndex and PageSize.
            var brands = await _brandService.GetPagedListAsync(0, searchText, model.PageIndex, model.PageSize, onlyPublished: false);
            model = await _brandModelFactory.PrepareBrandPagedListModelAsync(model, brands);
            return Json(model);
        }

        [HttpGet("filter")]
        public async Task<IActionResult> Filter(string searchText = "", string customerGid = "")
        {
            // An empty or unknown customerGid gives a null customer, and so customer id 0 in the
            // query.
            var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());
            int customerId = customer == null ? 0 : customer.Id;
            // Page index 0 with a page size of 20 caps the result at twenty matches, unpublished
            // ones included.
            var items = await _brandService.GetPagedListAsync(customerId, searchText, 0, pageSize: 20, onlyPublished: false);            

            // Each brand becomes a SelectListItem, with the brand name as Text and the id as a
            // string Value.
            var result = from brand in items
                        select new SelectListItem() { Text = brand.BrandName, Value = brand.Id.ToString() };

            return Json(result);
        }

        #endregion      
    }

}
