/*
 * Builds the view models and table data for the current-account entry pages and the
 * contract-income pages, and saves a submitted current-account entry. The edit-form methods fill
 * defaults and dropdowns. The list methods supply localized column headers. The paged-list methods
 * turn each entity into a string-keyed dictionary whose keys match those headers' Field values,
 * resolving ids to display text through the injected services. Saving a new entry first reads the
 * chosen bank's balance and rejects an expenditure larger than that balance. It then stores the
 * resulting balance on the entry and writes the same balance back to the bank. The private helpers
 * provide the type and bank dropdowns, the bank display text and the rule for when a customer
 * picker applies.
 */
using Ellevik.Core;
using Microsoft.AspNetCore.Http;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Discounts;
using Ellevik.Core.Domain.Finance;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Domain.Logging;
using Ellevik.Core.Domain.Media;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Purchases;
using Ellevik.Core.Domain.Reports;
using Ellevik.Core.Domain.Stores;
using Ellevik.Core.Utility;
using Ellevik.Data;
using Ellevik.Data.Extensions;
using Ellevik.Services.Common;
using Ellevik.Services.Customers;
using Ellevik.Services.Orders;
using Ellevik.Services.Purchases;
using Ellevik.Services.Reports;
using Ellevik.Services.Stores;
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Account;
using Ellevik.Api.Models.Common;
using Ellevik.Api.Models.Finance;
using Ellevik.Api.Models.Orders;
using Ellevik.Api.Models.Purchases;
using Ellevik.Api.Models.Reports;
using Ellevik.Services.Account;
using Ellevik.Services.Finance;
using Ellevik.Services.Localization;
using Ellevik.Services.Media;

namespace Ellevik.Api.Factories.Finance
{
    /// <summary>
    /// Represents the current account model factory implementation
    /// </summary>
    public partial class CurrentAccountModelFactory : ICurrentAccountModelFactory
    {
        #region Fields

        /// <summary>
        /// All lookups go through these services, and the current user is read from _workContext on
        /// each call rather than kept in a field.
        /// </summary>
        private readonly IStoreContext _storeContext;
        private readonly IBankService _bankService;
        private readonly ICustomerService _customerService;
        private readonly ICurrencyService _currencyService;
        private readonly ICurrentAccountService _currentAccountService;
        private readonly ICurrentAccountTypeService _currentAccountTypeService;
        private readonly IDeptService _deptService;
        private readonly ILocalizationService _localizationService;
        private readonly IUserinfoService _userinfoService;
        private readonly IWorkContext _workContext;

        #endregion

        #region Ctor

        /// <summary>
        /// Stores each injected service in its matching field.
        /// </summary>
        public CurrentAccountModelFactory(
            IStoreContext storeContext,
            IBankService bankService,
            ICustomerService customerService,
            ICurrencyService currencyService,
            ICurrentAccountService currentAccountService,
            ICurrentAccountTypeService currentAccountTypeService,
            IDeptService deptService,
            ILocalizationService localizationService,
            IUserinfoService userinfoService,
            IWorkContext workContext)
        {
            _storeContext = storeContext;
            _bankService = bankService;
            _customerService = customerService;
            _currencyService = currencyService;
            _currentAccountService = currentAccountService;
            _currentAccountTypeService = currentAccountTypeService;
            _deptService = deptService;
            _localizationService = localizationService;
            _userinfoService = userinfoService;
            _workContext = workContext;
        }

        #endregion

        /// <summary>
        /// Fills the edit form for a current-account entry. With no entity, it keeps the caller's
        /// model and fills in defaults for a new entry. With an entity, it builds a fresh model
        /// from that entity, so callers must use the returned instance rather than the one they
        /// passed in.
        /// </summary>
        public virtual async Task<CurrentAccountModel> PrepareCurrentAccountModelAsync(CurrentAccountModel model, CurrentAccount currentAccount)
        {
            var currentUserinfo = await _workContext.GetCurrentUserinfoAsync();
            // Takes the type's IncomeExpenditureTypeId from whichever branch runs and is used only
            // to decide whether the customer picker appears.
            int incomeExpenditureTypeId; //是否应收的类型
            if (currentAccount is null)
            {
                // For a new entry the currency follows the chosen bank, and a BankId of 0 or below
                // falls back to the default currency. Example: BankId 5 whose bank has CurrencyId
                // 2 gives currency 2's code.
                model.CurrencyCode = model.BankId > 0 ?
                    (await _currencyService.GetCurrencyByIdAsync((await _bankService.GetEntityByIdAsync(model.BankId)).CurrencyId)).CurrencyCode :
                    (await _currencyService.GetDefaultCurrencyAsync()).CurrencyCode;

                // A type id of 0 means no type has been chosen yet and is passed on as 0 without
                // any lookup.
                incomeExpenditureTypeId = model.CurrentAccountTypeId != 0 ?
                    (await _currentAccountTypeService.GetEntityByIdAsync(model.CurrentAccountTypeId)).IncomeExpenditureTypeId :
                    0;

                // A new entry is shown as entered by the user who is filling in the form.
                model.Realname = currentUserinfo.Realname;
            }
            else
            {
                // Replaces the passed model entirely with one mapped from the entity, so any
                // values the caller set on it are dropped.
                model = currentAccount.ToModel<CurrentAccountModel>();

                incomeExpenditureTypeId = currentAccount.IncomeExpenditureTypeId;
                // An existing entry shows the name of the user who created it, not the current
                // user's name.
                model.Realname = (await _userinfoService.GetUserinfoByIdAsync(currentAccount.UserinfoId)).Realname;
            }
            // The flag is computed from the type id above and is also sent back with the form,
            // where saving reads it.
            model.PaymentCustomerDisplay = GetPaymentCustomerDisplay(incomeExpenditureTypeId);
            //选中数据
            if (model.PaymentCustomerDisplay)
            {
                // Only an existing entry with a linked customer preselects one; for a new entry
                // the null-conditional yields null and the test fails. The item's Value is the
                // customer's numeric id as text.
                if (currentAccount?.CustomerId > 0)
                {
                    model.SelectedCustomer = new SelectListItem
                    {
                        Text = (await _customerService.GetEntityByIdAsync(currentAccount.CustomerId)).CustomerName,
                        Value = currentAccount.CustomerId.ToString()
                    };
                }
            }
            // The type dropdown lists only types whose direction matches IsAccountIncome; for an
            // existing entry that flag comes from the entity mapping above.
            model.CurrentAccountTypeList = await PrepareCurrentAccountTypeListAsync(model.IsAccountIncome);
            // The bank dropdown is built the same way for new and existing entries.
            model.BankList = await PrepareBankListAsync(currentAccount);
            return model;
        }

        /// <summary>
        /// Prepares the filter dropdowns and column headers for the current-account list page.
        /// Unlike the edit form, the type dropdown here lists every type regardless of direction.
        /// </summary>
        public virtual async Task<CurrentAccountListPreModel> PrepareCurrentAccountListPreModelAsync(CurrentAccountListPreModel model)
        {
            var store = _storeContext.GetCurrentStore();

            // Results are appended to whatever the model's CurrentAccountTypeList and BankList
            // already hold.
            var currentAccountTypes = await _currentAccountTypeService.GetListAsync(false);
            var banks = await _bankService.GetListAsync(0, "", false);

            foreach (var currentAccountType in currentAccountTypes)
            {
                model.CurrentAccountTypeList.Add(new SelectListItem
                {
                    Text = currentAccountType.CurrentAccountTypeName,
                    Value = currentAccountType.Id.ToString()
                });
            }

            // Each bank's text comes from GetBankDisplayNameAsync, which costs one currency lookup
            // per bank.
            foreach (var bank in banks)
            {
                model.BankList.Add(new SelectListItem
                {
                    Text = await GetBankDisplayNameAsync(bank),
                    Value = bank.Id.ToString()
                });
            }

            // Each Field here must equal a key added per row in
            // PrepareCurrentAccountPagedListModelAsync; FieldType is the formatting tag sent with
            // that column.
            var tableOptions = new List<TableOptionsModel>();
            tableOptions.Add(new TableOptionsModel { Field = "currentAccountNumber", Header = await _localizationService.GetResourceAsync("finance.currentaccount.fields.currentAccountNumber"), FieldType = "text" });
            tableOptions.Add(new TableOptionsModel { Field = "currentAccountTypeName", Header = await _localizationService.GetResourceAsync("finance.currentaccount.fields.currentAccountTypeName"), FieldType = "text" });
            tableOptions.Add(new TableOptionsModel { Field = "bankName", Header = await _localizationService.GetResourceAsync("finance.currentaccount.fields.bankName"), FieldType = "text" });
            tableOptions.Add(new TableOptionsModel { Field = "money", Header = await _localizationService.GetResourceAsync("finance.currentaccount.fields.money"), FieldType = "money" });
            tableOptions.Add(new TableOptionsModel { Field = "balance", Header = await _localizationService.GetResourceAsync("finance.currentaccount.fields.balance"), FieldType = "money" });
            // This column is tagged "boole" and its row value is built with BoolToHtml from
            // IsAccountIncome.
            tableOptions.Add(new TableOptionsModel { Field = "incomeExpense", Header = await _localizationService.GetResourceAsync("finance.currentaccount.fields.incomeExpense"), FieldType = "boole" });
            tableOptions.Add(new TableOptionsModel { Field = "customerName", Header = await _localizationService.GetResourceAsync("finance.currentaccount.fields.customerName"), FieldType = "text" });
            tableOptions.Add(new TableOptionsModel { Field = "description", Header = await _localizationService.GetResourceAsync("finance.currentaccount.fields.description"), FieldType = "text" });
            tableOptions.Add(new TableOptionsModel { Field = "realname", Header = await _localizationService.GetResourceAsync("finance.currentaccount.fields.realname"), FieldType = "text" });
            // The created-time header uses the shared common resource key, while the other headers
            // use finance-specific keys.
            tableOptions.Add(new TableOptionsModel { Field = "createdTime", Header = await _localizationService.GetResourceAsync("common.createdTime"), FieldType = "datetime" });

            model.HeaderData = tableOptions;

            return model;
        }

        /// <summary>
        /// Turns one page of entries into row dictionaries plus per-currency income and expenditure
        /// totals. Each row makes separate lookups for type, bank, currency, customer and creator,
        /// so the work grows with page size.
        /// </summary>
        public virtual async Task<CurrentAccountPagedListModel> PrepareCurrentAccountPagedListModelAsync(CurrentAccountPagedListModel model, IPagedList<CurrentAccount> currentAccountPagedList)
        {
            // Read before the rows are built so the zero-total fallback at the end has a currency
            // name.
            var defaultCurrency = await _currencyService.GetDefaultCurrencyAsync();

            model.DataSource = await currentAccountPagedList.SelectAwait(async currentAccount =>
            {
                //fill in model values from the entity
                var currentAccountModel = new Dictionary<string, object>();
                // The "N" format writes the Guid as 32 hex digits without hyphens; the update
                // branch of PostCurrentAccountModelAsync finds entries by this Gid.
                currentAccountModel.Add("gid", currentAccount.Gid.ToString("N"));

                //fill in additional values (not existing in the entity)
                currentAccountModel.Add("currentAccountNumber", currentAccount.CurrentAccountNumber);
                // Raw ids such as this one, bankId, customerId and deleted are sent alongside the
                // display columns even though no header names them.
                currentAccountModel.Add("currentAccountTypeId", currentAccount.CurrentAccountTypeId);
                currentAccountModel.Add("currentAccountTypeName", (await _currentAccountTypeService.GetEntityByIdAsync(currentAccount.CurrentAccountTypeId)).CurrentAccountTypeName);
                currentAccountModel.Add("bankId", currentAccount.BankId);
                currentAccountModel.Add("bankName", await GetBankDisplayNameAsync(await _bankService.GetEntityByIdAsync(currentAccount.BankId)));
                currentAccountModel.Add("money", currentAccount.Money);
                currentAccountModel.Add("balance", currentAccount.Balance);
                currentAccountModel.Add("currencyCode", (await _currencyService.GetCurrencyByIdAsync(currentAccount.CurrencyId)).CurrencyCode);
                currentAccountModel.Add("isAccountIncome", currentAccount.IsAccountIncome);
                currentAccountModel.Add("incomeExpense", currentAccount.IsAccountIncome.BoolToHtml("收入", "支出"));
                currentAccountModel.Add("customerId", currentAccount.CustomerId);
                // A CustomerId of 0 means no customer and yields an empty string. A nonzero id
                // whose customer is not found yields null through the null-conditional.
                currentAccountModel.Add("customerName", currentAccount.CustomerId == 0 ? "" : (await _customerService.GetEntityByIdAsync(currentAccount.CustomerId))?.CustomerName);
                currentAccountModel.Add("description", currentAccount.Description);
                currentAccountModel.Add("realname", (await _userinfoService.GetUserinfoByIdAsync(currentAccount.UserinfoId)).Realname);
                // Stored in UTC and converted here to the server's local time zone.
                currentAccountModel.Add("createdTime", currentAccount.CreatedUtc.ToLocalTime());
                currentAccountModel.Add("deleted", currentAccount.Deleted);

                return currentAccountModel;
            }).ToListAsync();

            model.LoadPagedList(currentAccountPagedList);

            //当前数据集的收支合计
            var currentAccounts = currentAccountPagedList.ToList();

            // Totals cover only the entries on this page, grouped by currency and split by
            // direction. Example: incomes of 100 and 50 in currency A plus an expenditure of 20 in
            // currency B give AmountIncome {A: 150} and AmountExpenditure {B: 20}, each formatted
            // by MoneyToString with that currency's code.
            foreach (var currency in await _currencyService.GetListAsync(0, false))
            {
                var incomeSum = currentAccounts.FindAll(ca => ca.IsAccountIncome && ca.CurrencyId == currency.Id).Sum(ca => ca.Money);
                // A currency whose sum is zero or negative gets no entry, so only currencies with
                // a positive total on this page appear.
                if (incomeSum > decimal.Zero)
                {
                    model.AmountIncome.Add(currency.CurrencyName, incomeSum.MoneyToString(true, currency.CurrencyCode, true));
                }

                var expenditureSum = currentAccounts.FindAll(ca => !ca.IsAccountIncome && ca.CurrencyId == currency.Id).Sum(ca => ca.Money);
                if (expenditureSum > decimal.Zero)
                {
                    model.AmountExpenditure.Add(currency.CurrencyName, expenditureSum.MoneyToString(true, currency.CurrencyCode, true));
                }
            }
            // When no currency had a positive total, a single default-currency entry with "0"
            // keeps each summary from being empty.
            if (model.AmountIncome.Count == 0)
            {
                model.AmountIncome.Add(defaultCurrency.CurrencyName, "0");
            }
            if (model.AmountExpenditure.Count == 0)
            {
                model.AmountExpenditure.Add(defaultCurrency.CurrencyName, "0");
            }

            return model;
        }

        /// <summary>
        /// Saves a submitted entry and returns false only when a new expenditure exceeds the bank's
        /// balance; every other completed path returns true. Creating an entry changes the bank
        /// balance, while updating one only rewrites the entry.
        /// </summary>
        public virtual async Task<bool> PostCurrentAccountModelAsync(CurrentAccountModel model, SubmitMethod method = SubmitMethod.Create)
        {
            // The bank named in the model supplies the balance check, the currency and the running
            // balance for a new entry.
            var bank = await _bankService.GetEntityByIdAsync(model.BankId);

            var currentUserinfo = await _workContext.GetCurrentUserinfoAsync();

            CurrentAccount currentAccount;

            if (method == SubmitMethod.Create)
            {
                // An expenditure may use the whole balance but no more, and income is never
                // limited. Example: with a balance of 500, an expenditure of 500 passes and 500.01
                // returns false before anything is written. Money must have a value, because
                // .Value below throws on null.
                if (!model.IsAccountIncome && model.Money > bank.Money)
                {
                    return false;
                }

                currentAccount = model.ToEntity<CurrentAccount>();
                currentAccount.Gid = Guid.NewGuid();//流水明细生成唯一标识
                currentAccount.IncomeExpenditureTypeId = (await _currentAccountTypeService.GetEntityByIdAsync(model.CurrentAccountTypeId)).IncomeExpenditureTypeId;//应收应付类型Id
                currentAccount.CurrentAccountNumber = await _currentAccountService.GenerateCurrentAccountNumberAsync("");
                // The entry always takes the bank's currency rather than one chosen in the form,
                // and that currency's rate at posting time is stored with it.
                currentAccount.CurrencyId = bank.CurrencyId;
                currentAccount.UserinfoId = currentUserinfo.Id;
                // Balance records the bank balance after this entry, computed from the balance
                // read before the bank is updated. Example: a bank at 1000 with an expenditure of
                // 300 gives 700, and income of 300 would give 1300.
                currentAccount.Balance = !model.IsAccountIncome ? bank.Money - model.Money.Value : bank.Money + model.Money.Value;
                currentAccount.Rate = (await _currencyService.GetCurrencyByIdAsync(currentAccount.CurrencyId)).Rate;//币种汇率
                currentAccount.Deleted = false;
                currentAccount.CreatedUtc = DateTime.UtcNow;
                //如果是订单不需要填写客户名称，这部分备用
                if (model.PaymentCustomerDisplay && model.SelectedCustomer != null)
                {
                    // The picker's Value is parsed as a Guid and resolved to the customer's
                    // numeric Id, and only when the submitted PaymentCustomerDisplay flag is set.
                    currentAccount.CustomerId = (await _customerService.GetCustomerByGuidAsync(model.SelectedCustomer.Value.ToGuid())).Id;
                }
                // The entry is inserted before the bank row is changed, and both use the balance
                // read at the start.
                await _currentAccountService.InsertAsync(currentAccount, false);

                //更新账户现在余额
                bank.Money = !model.IsAccountIncome ? bank.Money - model.Money.Value : bank.Money + model.Money.Value;
                // Writes back the same new balance that was stored on the entry, so the two match
                // at creation.
                await _bankService.UpdateAsync(bank);
            }
            else
            {
                // Editing finds the entry by its Gid and maps the submitted values onto that
                // loaded entity; this branch makes no call to _bankService.
                currentAccount = await _currentAccountService.GetCurrentAccountByGuidAsync(model.Gid.ToGuid());
                currentAccount = model.ToEntity(currentAccount);
                // The customer link is kept when the type id is 0 or the type shows the customer
                // picker. Any other type clears it.
                if (currentAccount.CurrentAccountTypeId != 0 &&
                    !GetPaymentCustomerDisplay((await _currentAccountTypeService.GetEntityByIdAsync(currentAccount.CurrentAccountTypeId)).IncomeExpenditureTypeId))
                {
                    currentAccount.CustomerId = 0;
                }

                await _currentAccountService.UpdateAsync(currentAccount);
            }

            return true;
        }

        /// <summary>
        /// Prepares the contract-income form the same way as PrepareCurrentAccountModelAsync,
        /// except that an existing entity does not replace the passed model. The caller's values
        /// stay, and only the type id, creator name and customer come from the entity.
        /// </summary>
        public virtual async Task<ContractIncomeModel> PrepareContractIncomeModelAsync(ContractIncomeModel model, CurrentAccount currentAccount)
        {
            var currentUserinfo = await _workContext.GetCurrentUserinfoAsync();
            int incomeExpenditureTypeId; //是否应收的类型
            if (currentAccount is null)
            {
                // Uses the same currency choice as the current-account form: the bank's currency
                // when BankId is positive, otherwise the default currency.
                model.CurrencyCode = model.BankId > 0 ?
                    (await _currencyService.GetCurrencyByIdAsync((await _bankService.GetEntityByIdAsync(model.BankId)).CurrencyId)).CurrencyCode :
                    (await _currencyService.GetDefaultCurrencyAsync()).CurrencyCode;

                incomeExpenditureTypeId = model.CurrentAccountTypeId != 0 ?
                    (await _currentAccountTypeService.GetEntityByIdAsync(model.CurrentAccountTypeId)).IncomeExpenditureTypeId :
                    0;

                model.Realname = currentUserinfo.Realname;
            }
            else
            {
                // The caller's model is kept, so its own IsAccountIncome, not the entity's, drives
                // the type dropdown below.
                incomeExpenditureTypeId = currentAccount.IncomeExpenditureTypeId;
                model.Realname = (await _userinfoService.GetUserinfoByIdAsync(currentAccount.UserinfoId)).Realname;
            }
            model.PaymentCustomerDisplay = GetPaymentCustomerDisplay(incomeExpenditureTypeId);
            //选中数据
            if (model.PaymentCustomerDisplay)
            {
                // As in the current-account form, only an existing entry with a linked customer
                // preselects that customer by numeric id.
                if (currentAccount?.CustomerId > 0)
                {
                    model.SelectedCustomer = new SelectListItem
                    {
                        Text = (await _customerService.GetEntityByIdAsync(currentAccount.CustomerId)).CustomerName,
                        Value = currentAccount.CustomerId.ToString()
                    };
                }
            }
            model.CurrentAccountTypeList = await PrepareCurrentAccountTypeListAsync(model.IsAccountIncome);
            model.BankList = await PrepareBankListAsync(currentAccount);
            return model;
        }

        /// <summary>
        /// Builds the contract-income list headers and a user dropdown based on the current user;
        /// status affects only which columns appear.
        /// </summary>
        public virtual async Task<ContractIncomeListPreModel> PrepareContractIncomeListPreModelAsync(ContractIncomeListPreModel preModel, int status = 0)
        {
            var currentUserinfo = await _workContext.GetCurrentUserinfoAsync();

            var tableOptions = new List<TableOptionsModel>();
            tableOptions.Add(new TableOptionsModel { Field = "currentAccountNumber", Header = await _localizationService.GetResourceAsync("finance.contractincome.fields.currentAccountNumber"), FieldType = "text" });
            tableOptions.Add(new TableOptionsModel { Field = "bankName", Header = await _localizationService.GetResourceAsync("common.bankName"), FieldType = "text" });
            tableOptions.Add(new TableOptionsModel { Field = "money", Header = await _localizationService.GetResourceAsync("finance.contractincome.fields.money"), FieldType = "money" });
            //未分配提成列表
            if (status == 3)
            {
                // Status 3 is the only value that adds a column, and its Field matches the
                // unAllotmentAmount row key.
                tableOptions.Add(new TableOptionsModel { Field = "unAllotmentAmount", Header = await _localizationService.GetResourceAsync("finance.contractincome.fields.unAllotmentAmount"), FieldType = "money" });
            }
            tableOptions.Add(new TableOptionsModel { Field = "currencyCode", Header = await _localizationService.GetResourceAsync("common.currencyCode"), FieldType = "text" });
            tableOptions.Add(new TableOptionsModel { Field = "customerName", Header = await _localizationService.GetResourceAsync("customers.customer.fields.customerName"), FieldType = "text" });
            tableOptions.Add(new TableOptionsModel { Field = "recipient", Header = await _localizationService.GetResourceAsync("finance.contractincome.fields.recipient"), FieldType = "text" });
            tableOptions.Add(new TableOptionsModel { Field = "description", Header = await _localizationService.GetResourceAsync("common.description"), FieldType = "text" });
            tableOptions.Add(new TableOptionsModel { Field = "creator", Header = await _localizationService.GetResourceAsync("common.creator"), FieldType = "text" });
            tableOptions.Add(new TableOptionsModel { Field = "createdTime", Header = await _localizationService.GetResourceAsync("common.createdTime"), FieldType = "datetime" });

            preModel.HeaderData = tableOptions;
            // The user dropdown is produced by the department service from the current user.
            preModel.UserinfoList = await _deptService.GetUserinfoSelectListAsync(currentUserinfo, true);

            return preModel;
        }

        /// <summary>
        /// Turns a page of contract-income entries into row dictionaries keyed like the headers
        /// from PrepareContractIncomeListPreModelAsync; no totals are computed here.
        /// </summary>
        public virtual async Task<ContractIncomePagedListModel> PrepareContractIncomePagedListModelAsync(ContractIncomePagedListModel model, IPagedList<CurrentAccount> currentAccountPagedList)
        {
            //当前数据集为空返回model
            if (currentAccountPagedList.Count == 0)
            {
                // An empty page returns the model untouched, so neither DataSource nor the paging
                // data is loaded.
                return model;
            }

            model.DataSource = await currentAccountPagedList.SelectAwait(async currentAccount =>
            {
                //fill in model values from the entity
                var currentAccountModel = new Dictionary<string, object>();
                currentAccountModel.Add("gid", currentAccount.Gid.ToString("N"));

                //fill in additional values (not existing in the entity)
                currentAccountModel.Add("currentAccountNumber", currentAccount.CurrentAccountNumber);
                currentAccountModel.Add("currentAccountTypeId", currentAccount.CurrentAccountTypeId);
                currentAccountModel.Add("bankId", currentAccount.BankId);
                currentAccountModel.Add("bankName", await GetBankDisplayNameAsync(await _bankService.GetEntityByIdAsync(currentAccount.BankId)));
                currentAccountModel.Add("money", currentAccount.Money);
                currentAccountModel.Add("unAllotmentAmount", currentAccount.UnAllotmentAmount);
                currentAccountModel.Add("currencyCode", (await _currencyService.GetCurrencyByIdAsync(currentAccount.CurrencyId)).CurrencyCode);
                currentAccountModel.Add("customerId", currentAccount.CustomerId);
                currentAccountModel.Add("customerName", currentAccount.CustomerId == 0 ? "" : (await _customerService.GetEntityByIdAsync(currentAccount.CustomerId))?.CustomerName);
                currentAccountModel.Add("description", currentAccount.Description);
                // SalesId identifies the recipient. When no user is found the whole value is null;
                // otherwise the name goes through ToPlaceHolderString with "-".
                currentAccountModel.Add("recipient", (await _userinfoService.GetUserinfoByIdAsync(currentAccount.SalesId))?.Realname.ToPlaceHolderString("-"));
                // The creator is the user who entered the row, which is separate from the
                // recipient above.
                currentAccountModel.Add("creator", (await _userinfoService.GetUserinfoByIdAsync(currentAccount.UserinfoId)).Realname);
                currentAccountModel.Add("salesId", currentAccount.SalesId);
                // The key completedAllotment differs from the entity property CompleteAllotment,
                // so clients must read the key as written here.
                currentAccountModel.Add("completedAllotment", currentAccount.CompleteAllotment);
                currentAccountModel.Add("createdTime", currentAccount.CreatedUtc.ToLocalTime());

                return currentAccountModel;
            }).ToListAsync();

            model.LoadPagedList(currentAccountPagedList);

            return model;
        }

        #region Utilities
        /// <summary>
        /// 按收支方向获取流水类型下拉列表
        /// </summary>
        private async Task<IList<SelectListItem>> PrepareCurrentAccountTypeListAsync(bool isAccountIncome)
        {
            var currentAccountTypeList = new List<SelectListItem>();

            // Only types of the requested direction are listed, each with its numeric id as Value.
            foreach (var currentAccountType in await _currentAccountTypeService.GetListAsync(isAccountIncome, false))
            {
                currentAccountTypeList.Add(new SelectListItem
                {
                    Text = currentAccountType.CurrentAccountTypeName,
                    Value = currentAccountType.Id.ToString()
                });
            }

            return currentAccountTypeList;
        }

        /// <summary>
        /// 获取银行账户下拉列表
        /// </summary>
        private async Task<IList<SelectListItem>> PrepareBankListAsync(CurrentAccount currentAccount)
        {
            var bankList = new List<SelectListItem>();

            var currentUserinfo = await _workContext.GetCurrentUserinfoAsync();
            var currentUserinfoId = currentAccount is null ? currentUserinfo.Id : 0;

            var banks = await _bankService.GetListAsync(0, "", false);

            // Every bank the service returns is listed, with text from GetBankDisplayNameAsync and
            // the numeric id as Value.
            foreach (var bank in banks)
            {
                bankList.Add(new SelectListItem()
                {
                    Text = await GetBankDisplayNameAsync(bank),
                    Value = bank.Id.ToString()
                });
            }

            return bankList;
        }

        /// <summary>
        /// 显示卡尾号利于用户辨别银行账号(卡号)
        /// </summary>
        private async Task<string> GetBankDisplayNameAsync(Bank bank)
        {
            // Keeps only the last six characters of the account number. Example: "1234567890" (10
            // characters) gives "567890", while an account of six or fewer characters is shown
            // whole.
            var bankAccount = bank.BankAccount.Length > 6 ?
                bank.BankAccount.Substring(bank.BankAccount.Length - 6, 6) :
                bank.BankAccount;

            // Joins the bank name and the trimmed account with no separator, then adds " - " and
            // the currency name. With the example above, a bank named "Bank" gives "Bank567890 - "
            // followed by the currency name.
            return bank.BankName + bankAccount + " - " + (await _currencyService.GetCurrencyByIdAsync(bank.CurrencyId)).CurrencyName;
        }

        /// <summary>
        /// 账户选择付款追踪方式是否需要显示客户选择框
        /// </summary>
        private static bool GetPaymentCustomerDisplay(int incomeExpenditureTypeId)
        {
            // Exactly three income-expenditure types show the customer picker. Any other id gives
            // false, including values not defined in the enum, since casting an int to an enum
            // never throws.
            switch ((IncomeExpenditureType)incomeExpenditureTypeId)
            {
                case IncomeExpenditureType.OrderPayment: return true;
                case IncomeExpenditureType.Expenditure: return true;
                case IncomeExpenditureType.PurchasePayment: return true;
                default: return false;
            }
        }
        #endregion
    }
}
