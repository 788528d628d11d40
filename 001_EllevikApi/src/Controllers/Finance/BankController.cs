/*
 * Exposes bank-account endpoints under api/finance/bank, and each action resolves accounts through
 * the bank service before acting. Single-account reads, updates and deletes look the account up by
 * id and answer NotFound when it is absent. The list endpoint first checks the finance_bank
 * permission, then limits results to the caller's own records unless the caller also holds
 * ViewList. Currency names and codes for the list come from the currency service, with one lookup
 * per field per account.
 */
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Models.Finance;
using Ellevik.Core.Domain.Security;
using Ellevik.Services.Common;
using Ellevik.Services.Finance;
using Ellevik.Services.Security;
using Microsoft.AspNetCore.Mvc;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Controllers.Finance
{
    [Route("api/finance/bank")]
    public class BankController : BaseAuthorizeController
    {
        /// <summary>
        /// Supplies account lookups, filtered listing and deletion; every id-based endpoint goes
        /// through it first.
        /// </summary>
        private readonly IBankService _bankService;
        private readonly ICurrencyService _currencyService;
        private readonly IPermissionService _permissionService;

        public BankController(IBankService bankService
            , ICurrencyService currencyService
            , IPermissionService permissionService)
        {
            _bankService = bankService;
            _currencyService = currencyService;
            _permissionService = permissionService;
        }

        /// <summary>
        /// 获取单个账户信息
        /// </summary>
        /// <param name="idString">账户id</param>
        /// <returns>请求结果</returns>
        [HttpGet("{idString}")]
        public async Task<IActionResult> Get(string idString)
        {
            //参数
            int.TryParse(idString, out int id);

            var bank = await _bankService.GetEntityByIdAsync(id);
            // A non-numeric idString parses to 0. The NotFound branch is skipped only when the
            // text is "create" in any letter case, so "Create" passes whether or not an account
            // exists, while "abc" or an unknown number returns NotFound.
            if (bank == null && !idString.ToLower().Equals("create"))
                return await ErrorAsync(ResponseCode.NotFound, "");//银行账户为空
            var model = new BankModel();
            return Json(model);
        }

        /// <summary>
        /// 新建账户信息
        /// </summary>
        /// <param name="model">要新建的账户对象</param>
        /// <returns>请求结果</returns>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] BankModel model)
        {
            //账户金额小于零
            if (model.IncomeMoney < 0)
                return await ErrorAsync(ResponseCode.NotFound, "");

            return Success();
        }

        /// <summary>
        /// 修改账户信息
        /// </summary>
        /// <param name="id">要修改的账户id</param>
        /// <param name="model">要修改的账户对象</param>
        /// <returns>请求结果</returns>
        [HttpPut("{id}")]
        public async Task<IActionResult> Put(int id, [FromBody] BankModel model)
        {
            var bank = await _bankService.GetEntityByIdAsync(id);
            if (bank == null)
                return await ErrorAsync(ResponseCode.NotFound, "");
            
            return Success();
        }

        /// <summary>
        /// 删除单个账户
        /// </summary>
        /// <param name="id">账户id</param>
        /// <returns>请求结果</returns>
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var bank = await _bankService.GetEntityByIdAsync(id);
            if (bank == null)
                return await ErrorAsync(ResponseCode.NotFound, "");

            // Deletion runs only on an entity returned by the lookup above, so an unknown id never
            // reaches the service.
            await _bankService.DeleteAsync(bank);
            return Success();
        }

        /// <summary>
        /// 获取所有信息
        /// </summary>
        /// <param name="searchText">搜索框值</param>
        /// <returns>请求结果</returns>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(string searchText = "")
        {
            //权限验证
            if (!await _permissionService.AuthorizeAsync("finance_bank"))
                return await ErrorAsync(ResponseCode.Forbidden, "");

            //无查看全部权限则默认查看自己创建的信息
            var createById = await _permissionService.AuthorizeAsync("finance_bank", PermissionType.ViewList) ? 0 : CurrentUserinfo.Id;


            // createById is 0 for users with ViewList and the current user's id otherwise;
            // together with searchText it is the only filter passed to the service.
            var query = await _bankService.GetListAsync(createById,searchText);
            // Each account becomes an anonymous object, with the currency name in bankType and the
            // currency code in MoneyType. That takes two awaited lookups by CurrencyId per
            // account, which SelectAwait runs in sequence before ToListAsync gathers the results.
            var list = await query.SelectAwait(async b => new { b.Id, b.BankName, b.BankAccount, bankType = (await _currencyService.GetCurrencyByIdAsync(b.CurrencyId)).CurrencyName, MoneyType = (await _currencyService.GetCurrencyByIdAsync(b.CurrencyId)).CurrencyCode, b.Money }).ToListAsync();
            return Json(new { list });
        }
    }
}
