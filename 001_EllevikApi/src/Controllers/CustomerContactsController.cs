/*
 * Manages a customer's contact people: it fetches one for editing or a blank create form, and it
 * adds, edits, deletes and pages through them. Get, Post and GetList first resolve the owning
 * customer by GUID and return not-found when it is missing. Put and Delete work from the contact
 * GUID alone. New contacts get a fresh GUID, the customer's Id and both timestamps on the server.
 */
using Ellevik.Api.Factories.Customers;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Customers;
using Ellevik.Core;
using Ellevik.Core.Domain.Customers;
using Ellevik.Services.Customers;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;

namespace Ellevik.Api.Controllers
{
    [Route("api/customers/customercontacts")]
    public class CustomerContactsController : BaseAuthorizeController
    {
        #region initial

        private ICustomerService _customerService;
        private ICustomerContactsService _customerContactsService;
        private ICustomerModelFactory _customerModelFactory;

        public CustomerContactsController(ICustomerService customerService,
            ICustomerContactsService customerContactsService,
            ICustomerModelFactory customerModelFactory)
        {
            _customerService = customerService;
            _customerContactsService = customerContactsService;
            _customerModelFactory = customerModelFactory;
        }

        #endregion


        /// <summary>
        /// Returns an existing contact's model, or for gid "create" (any casing) a new model with
        /// Active set to true. In both cases CustomerGid is echoed from the query, not read from
        /// the stored contact.
        /// </summary>
        [HttpGet("{gid}")]
        public async Task<IActionResult> Get(string gid, string customerGid)
        {
            var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());
            if (customer == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }

            var contacts = await _customerContactsService.GetCustomerContactsByGidAsync(gid.ToGuid());
            if (contacts == null && !gid.ToLower().Equals("create"))
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }

            CustomerContactsModel model = new CustomerContactsModel();

            if (contacts == null)
            {
                model.Active = true;
            }
            else
            {
                model = contacts.ToModel<CustomerContactsModel>();
            }

            model.CustomerGid = customerGid;

            return Json(model);
        }

        [HttpPost]
        public async Task<IActionResult> Post(CustomerContactsModel model)
        {
            var customer = await _customerService.GetCustomerByGuidAsync(model.CustomerGid.ToGuid());
            if (customer == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }

            // Gid, CustomerId and both timestamps are assigned after mapping, so any values the
            // client sent for them are replaced.
            var entity = model.ToEntity<CustomerContacts>();

            entity.Gid = Guid.NewGuid();

            entity.CustomerId = customer.Id;
            entity.ModifiedUtc = DateTime.UtcNow;
            entity.CreatedUtc = DateTime.UtcNow;

            await _customerContactsService.InsertAsync(entity);

            return Success();
        }

        [HttpPut("{gid}")]
        public async Task<IActionResult> Put(string gid, [FromBody] CustomerContactsModel model)
        {
            var entity = await _customerContactsService.GetCustomerContactsByGidAsync(gid.ToGuid());
            if (entity == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }

            // The body is mapped onto the loaded entity and only ModifiedUtc is set here; the
            // owning customer is not looked up or re-checked.
            entity = model.ToEntity(entity);

            entity.ModifiedUtc = DateTime.UtcNow;

            await _customerContactsService.UpdateAsync(entity);

            return Success();
        }

        [HttpDelete("{gid}")]
        public async Task<IActionResult> Delete(string gid)
        {
            var entity = await _customerContactsService.GetCustomerContactsByGidAsync(gid.ToGuid());
            if (entity == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }

            await _customerContactsService.DeleteAsync(entity);

            return Success();
        }

        /// <summary>
        /// pageSize defaults to 0 when omitted. page and pageSize are stored on the paged-list
        /// model, and the service receives that model's PageIndex and PageSize.
        /// </summary>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(string customerGid, int page = 1, int pageSize = 0)
        {
            var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());
            if (customer == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }

            var model = new CustomerContactsPagedListModel
            {
                Page = page,
                PageSize = pageSize
            };

            var customerContactsList = await _customerContactsService.GetPagedListAsync(customer.Id, model.PageIndex, model.PageSize);
            // The factory turns the service's page of contact entities into the response model.
            model = await _customerModelFactory.PrepareCustomerContactsPagedListModelAsync(model, customerContactsList);

            return Json(model);
        }
    }
}
