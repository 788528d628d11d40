/*
 * Exposes work-log endpoints for a signed-in user of the base controller: adding a log entry to a
 * customer, deleting one, and listing a customer's entries page by page. Every action first
 * resolves the customer from a GUID string sent by the client and answers NotFound when no
 * customer matches. Adding an entry also stamps the customer's ModifiedUtc, so a new log counts as
 * a change to the customer record. Listing passes the paging values and the service's page of logs
 * to the customer model factory, which fills the response model.
 */
using Ellevik.Api.Factories.Customers;
using Ellevik.Api.Models;
using Ellevik.Api.Models.Account;
using Ellevik.Api.Models.Contracts;
using Ellevik.Api.Models.Customers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.DataProtection.KeyManagement;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Infrastructure;
using Ellevik.Data;
using Ellevik.Services.Customers;
using Ellevik.Services.Finance;
using System;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Api.Factories;
using Ellevik.Core.Domain.Finance;
using Newtonsoft.Json;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;

namespace Ellevik.Api.Controllers
{
    [Route("api/customers/customerlog")]
    public class CustomerLogController : BaseAuthorizeController
    {
        private readonly ICustomerService _customerService;
        private readonly ICustomerLogService _customerLogService;
        private readonly ICustomerModelFactory _customerModelFactory;

        public CustomerLogController(ICustomerService customerService, 
            ICustomerLogService customerLogService,
            ICustomerModelFactory customerModelFactory)
        {
            _customerService = customerService;
            _customerLogService = customerLogService;            
            _customerModelFactory = customerModelFactory;
        }

        [HttpPost]
        public async Task<IActionResult> Post(CustomerLogModel model)
        {
            // CustomerGid arrives as a string and is converted with ToGuid; an unknown customer
            // stops the action here, before anything is written.
            var customer = await _customerService.GetCustomerByGuidAsync(model.CustomerGid.ToGuid());
            if (customer == null)
                return await ErrorAsync(ResponseCode.NotFound);

            // The author is the current user from the base controller and the log type is the
            // fixed string below, so every entry created here carries the same type.
            var customerLog = new CustomerLog()
            {
                CustomerId = customer.Id,
                UserinfoId = CurrentUserinfo.Id,
                Comment = model.Comment,
                LogType = "工作日志",
                CreatedUtc = DateTime.UtcNow
            };
            // The log is inserted before the customer is touched, and the customer's ModifiedUtc
            // is read from the clock afterwards, so it is never earlier than the log's CreatedUtc.
            await _customerLogService.InsertAsync(customerLog);

            customer.ModifiedUtc = DateTime.UtcNow;
            await _customerService.UpdateAsync(customer);

            return Success();
        }


        [HttpGet("Delete")]
        public async Task<IActionResult> Delete(string customerGid, int customerLogId)
        {
            var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());                    
            // Both lookups run before either result is checked, so a missing customer and a
            // missing log produce the same NotFound answer.
            var customerLog = await _customerLogService.GetEntityByIdAsync(customerLogId);
            if (customer == null || customerLog == null)
                return await ErrorAsync(ResponseCode.NotFound);
            // The log must belong to the customer named in the request; only the customer ids are
            // compared, and who wrote the entry is not checked.
            if (customerLog.CustomerId != customer.Id)
                return Error(ResponseCode.InternalServerError,"没有权限");

            await _customerLogService.DeleteAsync(customerLog);

            return Success();
        }


        [HttpGet("list")]
        public async Task<IActionResult> GetList(string customerGid, int page = 1, int pageSize = 0)
        {
            var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());
            if (customer == null)
                return await ErrorAsync(ResponseCode.NotFound);           

            // Page and PageSize come straight from the query string, including the default
            // pageSize of 0. PageIndex, which is read below, is not set here, so its value comes
            // from the model class.
            var model = new CustomerLogPagedListModel() 
            {
                Page = page,
                PageSize = pageSize,                         
            };
    
            // Only logs whose customer id matches the resolved customer are requested.
            var customerLogs = await _customerLogService.GetPagedListAsync(customer.Id, model.PageIndex, model.PageSize, false);
            
            model = await _customerModelFactory.PrepareCustomerLogPagedListModelAsync(model, customerLogs);

            return Json(model);
        }
    }
}
