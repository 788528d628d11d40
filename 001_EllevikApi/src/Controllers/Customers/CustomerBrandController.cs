/*
 * Lets a customer be linked to brands it uses, lists those links and removes them. Apply does not
 * write a customer-brand record itself: it checks that the brand is not already linked and that no
 * approval for it exists under the fixed workflow, then starts an approval whose associated data
 * is the brand id as text. That same text is what a later Apply call compares against, so both
 * sides use brandId.ToString(). Listing and deletion work on the customer-brand records directly.
 */
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Framework.Mvc.Filters;
using Ellevik.Api.Models.Customers;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Workflows;
using Ellevik.Services.Brands;
using Ellevik.Services.Customers;
using Ellevik.Services.Workflows;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Controllers.Customers
{
    /// <summary>
    /// 客户使用的品牌接口
    /// </summary>
    [Route("api/customers/customerbrand")]
    public class CustomerBrandController : BaseAuthorizeController
    {
        private ICustomerService _customerService;
        private ICustomerBrandService _customerBrandService;
        private IBrandService _brandService;
        private IWorkflowApprovalService _workflowApprovalService;
        private Api.Factories.IWorkflowApprovalFactory _workflowApprovalFactory;

        public CustomerBrandController(ICustomerService customerService,
            ICustomerBrandService customerBrandService,
            IBrandService brandService,
            IWorkflowApprovalService workflowApprovalService,
            Api.Factories.IWorkflowApprovalFactory workflowApprovalFactory)
        {
            _customerService = customerService;
            _customerBrandService = customerBrandService;
            _brandService = brandService;
            _workflowApprovalService = workflowApprovalService;
            _workflowApprovalFactory = workflowApprovalFactory;
        }

        /// <summary>
        /// 申请关联一个使用品牌
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost("apply")]
        public async Task<IActionResult> Apply([FromBody] CustomerBrandModel model)
        {
            // CustomerGid arrives as a string and is converted with ToGuid before the lookup by
            // Guid.
            var customer = await _customerService.GetCustomerByGuidAsync(model.CustomerGid.ToGuid());
            if (customer == null)
                return await ErrorAsync(ResponseCode.NotFound, "customers.Customer.InvalidCustomerGid");
            // int.Parse throws FormatException when SelectedBrand.Value is not a whole number.
            var brandId = int.Parse(model.SelectedBrand.Value);
            var brand = await _brandService.GetEntityByIdAsync(brandId);
            var customerBrands = (await _customerBrandService.GetListAsync(customer.Id)).ToList();
            var exists = customerBrands.Find(cb => cb.BrandId == brandId);
            if (exists != null)
                return Error(ResponseCode.NotFound, msg: "该品牌已添加，无需重复添加");
            // Used for both the approval lookup and the approval started below, so the duplicate
            // check sees approvals this endpoint creates.
            const int WorkflowId = 8;
            var approval = (await _workflowApprovalService.GetListByWorkflowIdAsync(WorkflowId, customer.Id)).ToList().Find(wa=>wa.AssoData == brandId.ToString());
            if (approval != null)
                return Error(ResponseCode.NotFound, msg: "该品牌正在审核中，请关注审批流");
            var title = $"客户：{customer.CustomerName}，申请关联使用品牌“{brand.BrandName}”";
            var remark = model.Description;
            // The "N" format writes the Guid as 32 hex digits with no hyphens.
            var url = $"/pages/customer/detail/{customer.Gid.ToString("N")}";
            // The current user's Id starts the approval, and the customer Id and brand id text tie
            // it back to this request.
            await _workflowApprovalFactory.ApprovalWorkflowAsync(CurrentUserinfo.Id, WorkflowId, title, remark, customer.Id, url, assoData: brandId.ToString());
            return Success(null);
        }

        /// <summary>
        /// 删除客户使用的品牌
        /// </summary>
        /// <param name="id">客户品牌管理信息表Id</param>
        /// <returns></returns>
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            // id is the customer-brand record's Id, not the brand's Id.
            var customerBrand = await _customerBrandService.GetEntityByIdAsync(id);
            if (customerBrand == null)
                return await ErrorAsync(ResponseCode.NotFound, "customers.CustomerBrand.NotFound");
            await _customerBrandService.DeleteAsync(customerBrand);
            return Success(null);
        }

        /// <summary>
        /// 指定客户的使用品牌列表
        /// </summary>
        /// <param name="customerGid">客户Gid</param>
        /// <returns></returns>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(string customerGid)
        {
            var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());
            if (customer == null)
                return await ErrorAsync(ResponseCode.NotFound, "customers.Customer.InvalidCustomerGid");
            var cbs = (await _customerBrandService.GetListAsync(customer.Id)).ToList();
            // Each link becomes a tuple of link Id, brand name, brand number and in-house flag;
            // SelectAwait awaits one brand lookup per link in turn.
            var result = new ResultModel<List<Tuple<int, string, string, bool>>>(await cbs.SelectAwait(async cb =>
             {
                 var brand = await _brandService.GetEntityByIdAsync(cb.BrandId);
                 return new Tuple<int, string, string, bool>(cb.Id, brand.BrandName, brand.BrandNo, brand.InHouseBrand);
             }).ToListAsync());
            return Json(result);
        }
    }
}
