/*
 * Drives the finance and report routes over HTTP and checks their effects both in the JSON replies
 * and directly in the database. Every test builds its own trade with NewTradeAsync, which inserts
 * reference rows by SQL and then creates a sales user, product, customer, contract, order line and
 * payment term through the routes. ExecutingTradeAsync adds submission, a claimed and
 * part-allotted income and confirmation on top of that, and ShippedTradeAsync adds shipping. The
 * admin client enters fund flow and does the finance-right steps, while the trade's own sales
 * client claims, allots and reads the reports; tests expect each list to hold only that user's
 * rows, which is why Single is used. Exports are checked by downloading the returned workbook and
 * scanning its cells.
 */
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using Xunit;

namespace Ellevik.Tests;

/// <summary>
/// Bank accounts, fund flow, claiming and allotting received money, closing and settling
/// contracts, the reports and their Excel exports. Each test makes its own sales user,
/// customer and contract (one order line: 100 × 12.50 = 1250 CNY) through the routes; banks,
/// countries, fund-flow types and payment methods are reference rows with no API.
/// </summary>
[Collection("app")]
public class FinanceReportTests(AppFixture app)
{
    /// <summary>
    /// Holds one test's trade as NewTradeAsync fills it in; the later helpers and assertions read
    /// the gids, ids and names from here rather than querying them again.
    /// </summary>
    private sealed class Trade
    {
        /// <summary>
        /// Suffix is the random number that every name, number and login of the trade ends with;
        /// the two gids are 32-digit hex strings without dashes, the form the routes take and
        /// return.
        /// </summary>
        public string Suffix, CustomerGid, ContractGid, CountryName, Realname;
        /// <summary>
        /// Client signed in as the trade's sales user, kept apart from the admin client so each
        /// request carries that user's rights and team.
        /// </summary>
        public HttpClient Sales;
        /// <summary>
        /// SalesId is the sales user's Userinfo row; BankId, TypeId and CountryId are rows inserted
        /// directly by SQL because they have no route.
        /// </summary>
        public int SalesId, BankId, TypeId, CountryId;
    }

    /// <summary>
    /// Current year and month, read once when the type initializes; the freight, customer and
    /// receivable reports are asked for this period because the shipments and incomes the tests
    /// make are dated now.
    /// </summary>
    private static readonly int Year = DateTime.Now.Year, Month = DateTime.Now.Month;

    #region Helpers

    /// <summary>
    /// Passes through to the fixture. Callers compare the result with null where the row may be
    /// missing and convert it where a number is expected.
    /// </summary>
    private Task<object> ScalarAsync(string sql, params (string name, object value)[] parameters)
        => app.ScalarAsync(sql, parameters);

    /// <summary>
    /// Appends RETURNING "Id" so the insert itself yields the new key in one round trip;
    /// Convert.ToInt32 accepts the boxed value whether it comes back as int or long.
    /// </summary>
    private async Task<int> InsertAsync(string sql, params (string name, object value)[] parameters)
        => Convert.ToInt32(await ScalarAsync(sql + " RETURNING \"Id\"", parameters));

    /// <summary>
    /// Reads a row's Gid and formats it with "N" to match the routes. The table name is put into
    /// the SQL text, not bound as a parameter, so callers pass only fixed table names.
    /// </summary>
    private async Task<string> GidAsync(string table, int id)
        => ((Guid)await ScalarAsync($"SELECT \"Gid\" FROM \"{table}\" WHERE \"Id\"=@id", ("id", id))).ToString("N");

    /// <summary>
    /// Every route replies with a JSON object whose code mirrors an HTTP status; the whole reply is
    /// the assertion message, so a refusal shows its msg in the test output.
    /// </summary>
    private static void Ok(JToken result) => Assert.True((int)result["code"] == 200, result.ToString());

    /// <summary>Reference rows, a sales user, category, product, customer and a draft contract of 1250 with its payment term.</summary>
    private async Task<Trade> NewTradeAsync()
    {
        // Eight-digit suffix between 10000000 and 99999999 that keeps this trade's rows apart from
        // those of other tests sharing the database.
        var t = new Trade { Suffix = Random.Shared.Next(10000000, 99999999).ToString() };
        // The bank starts with 1000, so an 800 income reads 1800 and voiding it brings the bank
        // back to 1000. CurrencyId 1 is the currency the tests expect to be shown as CNY.
        t.BankId = await InsertAsync("INSERT INTO \"Bank\"(\"BankName\",\"BankAccount\",\"Money\",\"CurrencyId\") VALUES (@n,@a,1000,1)", ("n", "银行" + t.Suffix), ("a", "6222" + t.Suffix));
        t.CountryName = "国家" + t.Suffix;
        // The country is placed in the continent the country report is filtered on; the contract
        // picks it by id and the reports later show its name.
        t.CountryId = await InsertAsync("INSERT INTO \"Country\"(\"CountryName\",\"Continent\",\"CountryId\",\"Published\",\"DisplayOrder\") VALUES (@n,'亚洲',0,true,1)", ("n", t.CountryName));
        // Types 1 (income) and 2 (expense) are the ones a voiding 'red' entry is written under.
        await app.ExecuteAsync("INSERT INTO \"CurrentAccountType\"(\"Id\",\"CurrentAccountTypeName\",\"IsAccountIncome\",\"IncomeExpenditureTypeId\",\"ReturnProduction\",\"Active\",\"DisplayOrder\") OVERRIDING SYSTEM VALUE VALUES (1,'收入',true,0,false,true,1),(2,'支出',false,0,false,true,2) ON CONFLICT DO NOTHING");
        // Inserting explicit ids 1 and 2 does not move the identity sequence, so it is set to the
        // current maximum; without this the next insert that takes a default id could collide with
        // an existing row.
        await app.ExecuteAsync("SELECT setval(pg_get_serial_sequence('\"CurrentAccountType\"','Id'), (SELECT max(\"Id\") FROM \"CurrentAccountType\"))");
        // The trade's own income type, created with a default id after the sequence is fixed;
        // IncomeAsync books every income under it.
        t.TypeId = await InsertAsync("INSERT INTO \"CurrentAccountType\"(\"CurrentAccountTypeName\",\"IsAccountIncome\",\"IncomeExpenditureTypeId\",\"ReturnProduction\",\"Active\",\"DisplayOrder\") VALUES (@n,true,21,false,true,1)", ("n", "合同到款" + t.Suffix));
        // The payment post at the end of this method names PaymentMethodId and ProgressPaymentId
        // 1, which must exist by then.
        await app.EnsurePaymentTermsAsync();

        t.Realname = "销售" + t.Suffix;
        // The admin creates the sales user with no roles, which is why this user later gets 403 on
        // bank and finance routes that need rights. The mobile number doubles as the sign-in name.
        Ok(await app.Admin.PostJsonAsync("api/account/userinfo", new { Username = "s" + t.Suffix, Realname = t.Realname, OriginalPassword = "x123456", Mobile = "139" + t.Suffix, Active = true, SelectRoleList = Array.Empty<object>() }));
        // A fresh client, so the sales user's sign-in does not replace the admin's.
        t.Sales = app.NewClient();
        Ok(await AppFixture.SignInAsync(t.Sales, "139" + t.Suffix));
        // The user's id is looked up by username because the create reply is only checked for its
        // code.
        t.SalesId = Convert.ToInt32(await ScalarAsync("SELECT \"Id\" FROM \"Userinfo\" WHERE \"Username\"=@u", ("u", "s" + t.Suffix)));

        // The category is created by the admin and its gid read back by the unique system name,
        // since the reply is not read for it.
        Ok(await app.Admin.PostJsonAsync("api/products/productcategory", new { Name = "分类" + t.Suffix, SystemName = "fin" + t.Suffix, Published = true, SelectParentProductCategory = Array.Empty<string>() }));
        var categoryGid = ((Guid)await ScalarAsync("SELECT \"Gid\" FROM \"ProductCategory\" WHERE \"SystemName\"=@s", ("s", "fin" + t.Suffix))).ToString("N");
        // Posted as a form because indexed names such as Locales[0].LanguageId bind a list.
        // NetWeight 2 gives the 2 × 100 = 200 net weight the order-items report sums.
        var product = await PostFormAsync(t.Sales, "api/products/product", new()
        {
            ["ProductCategoryGid"] = categoryGid, ["SelectProductCategory"] = categoryGid, ["ProductNo"] = "FINP-" + t.Suffix,
            ["ProductName"] = "电池" + t.Suffix, ["NetWeight"] = "2", ["Published"] = "true",
            ["Locales[0].LanguageId"] = "1", ["Locales[0].ProductName"] = "电池" + t.Suffix
        });
        Ok(product);

        Ok(await t.Sales.PostJsonAsync("api/customers/customer", new { CustomerName = "客户" + t.Suffix }));
        // Takes the first customer of the 'all' list; the sales user is new here, so the customer
        // just made is its only one.
        t.CustomerGid = (string)(await t.Sales.GetJsonAsync("api/customers/customer/list?type=all"))["dataSource"][0]["gid"];
        // The contract reply carries the gid every later step keys on; the country is passed as a
        // string value in the select-box shape the route binds.
        var contract = await t.Sales.PostJsonAsync("api/contracts/contract", new
        {
            ContractNo = "HT-" + t.Suffix, ContractName = "合同" + t.Suffix, CurrencyId = 1,
            SelectedCustomer = new { Value = t.CustomerGid, Text = "" }, SelectedCountry = new { Value = t.CountryId.ToString(), Text = "" }
        });
        t.ContractGid = (string)contract["data"]["gid"];
        // The order is tied to the contract by gid and planned twenty days ahead.
        Ok(await t.Sales.PostJsonAsync("api/orders/order", new { ContractGid = t.ContractGid, SystemName = "fin" + t.Suffix, PlannedCompletionDate = DateTime.Now.AddDays(20).ToString("yyyy-MM-dd") }));
        // The order gid comes back through the contract's order list, and the contract has just
        // the one order.
        var orderGid = (string)(await t.Sales.GetJsonAsync("api/orders/order/contractorder/" + t.ContractGid))["dataList"][0]["orderGid"];
        // 100 units at 12.50 make the 1250 contract total that the balance, sales, performance,
        // shipment and country reports assert.
        Ok(await t.Sales.PostJsonAsync("api/orders/orderproduct", new { OrderGid = orderGid, ProductGid = (string)product["data"]["gid"], ContractPrice = 12.5m, SalesQuantity = 100m }));
        // Posts the contract's payment term as a form, carrying 1250, equal to the contract total.
        Ok(await PostFormAsync(t.Sales, "api/finance/payment", new() { ["ContractGid"] = t.ContractGid, ["PaymentMethodId"] = "1", ["ProgressPaymentId"] = "1", ["FreightPremium"] = "1250" }));
        return t;
    }

    /// <summary>
    /// Form-encodes the fields and parses the body whatever the HTTP status, so refusals come back
    /// as JSON for the caller to assert on.
    /// </summary>
    private static async Task<JToken> PostFormAsync(HttpClient client, string url, Dictionary<string, string> form)
    {
        var response = await client.PostAsync(url, new FormUrlEncodedContent(form));
        return JToken.Parse(await response.Content.ReadAsStringAsync());
    }

    /// <summary>Approves the customer's product and submits the contract (status 30).</summary>
    private async Task SubmitAsync(Trade t)
    {
        // The customer product is found by the category system name fin plus suffix and approved
        // by its row id through a GET route.
        var products = await t.Sales.GetJsonAsync($"api/customers/customerproduct/list?customerGid={t.CustomerGid}&s=fin{t.Suffix}");
        Ok(await t.Sales.GetJsonAsync("api/customers/customerproduct/AuditPass?customerProductId=" + products["dataSource"][0]["id"]));
        // The contract audit runs after the product approval; swapping the two steps would submit
        // a contract whose product is not yet approved.
        Ok(await t.Sales.GetJsonAsync("api/contracts/contract/audit/" + t.ContractGid));
    }

    /// <summary>The lead product and the offers of suppliers 1 and 2 that contract confirmation reads.</summary>
    private async Task EnsureLeadPriceAsync()
    {
        // Supplier posts take the next ids, so on a database with fewer than two suppliers this
        // keeps adding until rows 1 and 2 both exist; with both present it does nothing.
        while (Convert.ToInt32(await ScalarAsync("SELECT count(*) FROM \"Supplier\" WHERE \"Id\" IN (1,2)")) < 2)
            Ok(await app.Admin.PostJsonAsync("api/suppliers/supplier", new { SupplierName = "供应商" + Guid.NewGuid().ToString("N")[..6] }));
        // The lead product is created once per database and found afterwards by its fixed number,
        // so repeated calls from many tests reuse it.
        if (await ScalarAsync("SELECT \"Id\" FROM \"Product\" WHERE \"ProductNo\"='P-Lead-1#'") == null)
        {
            Ok(await app.Admin.PostJsonAsync("api/products/productcategory", new { Name = "铅", SystemName = "finlead", Published = true, SelectParentProductCategory = Array.Empty<string>() }));
            var categoryGid = ((Guid)await ScalarAsync("SELECT \"Gid\" FROM \"ProductCategory\" WHERE \"SystemName\"='finlead'")).ToString("N");
            Ok(await PostFormAsync(app.Admin, "api/products/product", new()
            {
                ["ProductCategoryGid"] = categoryGid, ["SelectProductCategory"] = categoryGid, ["ProductNo"] = "P-Lead-1#", ["ProductName"] = "铅",
                ["Locales[0].LanguageId"] = "1", ["Locales[0].ProductName"] = "铅"
            }));
        }
        var leadId = await ScalarAsync("SELECT \"Id\" FROM \"Product\" WHERE \"ProductNo\"='P-Lead-1#'");
        // The quotation form takes the category system name of the lead product, not the product
        // id, so it is read through a join.
        var systemName = (string)await ScalarAsync("SELECT c.\"SystemName\" FROM \"ProductCategory\" c JOIN \"Product\" p ON p.\"ProductCategoryId\"=c.\"Id\" WHERE p.\"Id\"=@id", ("id", leadId));
        // Supplier 2 first, then 1; each is skipped when it already has a quotation in status 20
        // whose price range covers 0 and that lists the lead product.
        foreach (var supplierId in new[] { 2, 1 })
        {
            if (await ScalarAsync("SELECT p.\"Id\" FROM \"SupplierProductPrice\" p JOIN \"SupplierQuotation\" q ON q.\"Id\"=p.\"SupplierQuotationId\" WHERE q.\"SupplierId\"=@s AND q.\"SupplierQuotationStatusId\"=20 AND q.\"AreaMinPrice\"<=0 AND q.\"AreaMaxPrice\">=0 AND p.\"ProductId\"=@p",
                ("s", supplierId), ("p", leadId)) != null)
                continue;
            Ok(await PostFormAsync(app.Admin, "api/suppliers/supplierquotation", new()
            {
                ["SelectedSupplier.Value"] = await GidAsync("Supplier", supplierId), ["SystemName"] = systemName, ["CurrencyId"] = "1", ["AreaMinPrice"] = "0", ["AreaMaxPrice"] = "100000"
            }));
            // The new quotation is the supplier's highest id, since the post's reply is not read
            // for it.
            var quotationId = await ScalarAsync("SELECT max(\"Id\") FROM \"SupplierQuotation\" WHERE \"SupplierId\"=@s", ("s", supplierId));
            // Adds price 15 for the lead product to the quotation and then submits it; the price
            // goes in before the submit.
            Ok(await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/AddProductPrice?supplierQuotationId={quotationId}&productId={leadId}&price=15"));
            Ok(await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/submit/{quotationId}"));
        }
    }

    /// <summary>Fund-flow income of the given amount on the trade's bank, entered by the admin; returns its gid.</summary>
    private async Task<string> IncomeAsync(Trade t, decimal money)
    {
        // The admin books the income on the trade's bank under its own income type, so the bank
        // rises by the amount.
        Ok(await app.Admin.PostJsonAsync("api/finance/currentaccount", new { CurrentAccountTypeId = t.TypeId, BankId = t.BankId, IsAccountIncome = true, Money = money, Description = "到款" + t.Suffix }));
        // Takes the first row of the bank's list as the new entry; every test that calls this does
        // so once, on a bank with no earlier entries.
        return (string)(await app.Admin.GetJsonAsync("api/finance/currentaccount/list?bankId=" + t.BankId))["dataSource"][0]["gid"];
    }

    /// <summary>A second customer of the trade's sales user; returns its gid.</summary>
    private async Task<string> OtherCustomerAsync(Trade t)
    {
        Ok(await t.Sales.PostJsonAsync("api/customers/customer", new { CustomerName = "别的客户" + t.Suffix }));
        // Picked by name because the sales user now has two customers; tests use it to show that
        // filtering by a different customer empties a list.
        return (string)(await t.Sales.GetJsonAsync("api/customers/customer/list?type=all"))["dataSource"].First(c => (string)c["customerName"] == "别的客户" + t.Suffix)["gid"];
    }

    /// <summary>
    /// Allots from a claimed entry to one contract through a single indexed form line, and returns
    /// the raw reply so tests can check refusals as well as success.
    /// </summary>
    private Task<JToken> AllotAsync(Trade t, string currentAccountGid, int contractId, decimal money)
        => PostFormAsync(t.Sales, "api/finance/contractallotment/" + currentAccountGid, new()
        {
            ["AllotmentContractList[0].Id"] = contractId.ToString(), ["AllotmentContractList[0].AllotmentMoney"] = money.ToString()
        });

    /// <summary>Submitted, 800 received and claimed, 500 of it allotted, confirmed (status 40).</summary>
    private async Task<Trade> ExecutingTradeAsync()
    {
        // Runs first so the confirmation at the end of this method finds the lead offers.
        await EnsureLeadPriceAsync();
        var t = await NewTradeAsync();
        // The contract is submitted before the claim so the allotment form lists it.
        await SubmitAsync(t);
        var ca = await IncomeAsync(t, 800);
        // Claiming ties the 800 to the customer and the calling sales user; only then does the
        // allotment form offer the customer's contracts.
        Ok(await t.Sales.GetJsonAsync($"api/finance/contractincome/receive?currentAccountGid={ca}&customerGid={t.CustomerGid}"));
        // The form's first contract is this trade's, the customer's only one.
        var contractId = (int)(await t.Sales.GetJsonAsync("api/finance/contractallotment/" + ca))["allotmentContractList"][0]["id"];
        // 500 of 800 leaves 300 unallotted, the 800 − 500 the contract receivable report checks.
        Ok(await AllotAsync(t, ca, contractId, 500));
        // Confirmation moves the contract to status 40, which the order-items test asserts.
        Ok(await t.Sales.GetJsonAsync("api/contracts/contract/confirmation/" + t.ContractGid));
        return t;
    }

    /// <summary>An executing trade shipped in full today through a freight forwarder; returns the shipment gid and forwarder id.</summary>
    private async Task<(Trade trade, string logisticsGid, int forwarderId)> ShippedTradeAsync()
    {
        var t = await ExecutingTradeAsync();
        // A new delivery type row per call, so each test's shipment has its own.
        var deliveryTypeId = await InsertAsync("INSERT INTO \"DeliveryType\"(\"Name\",\"Active\") VALUES ('海运',true)");
        // The forwarder is named with the suffix so the freight report row can be picked by its
        // id.
        var forwarderId = await InsertAsync("INSERT INTO \"FreightForwarder\"(\"Name\",\"Active\",\"DisplayOrder\",\"Deleted\") VALUES (@n,true,1,false)", ("n", "货代" + t.Suffix));
        // Ships the contract through the forwarder, with currency 1 for both the main and inland
        // costs.
        Ok(await PostFormAsync(t.Sales, "api/contract/shipping", new()
        {
            ["ContractGid"] = t.ContractGid, ["DeliveryTypeId"] = deliveryTypeId.ToString(), ["CurrencyId"] = "1", ["CurrencyIdOfInland"] = "1",
            ["FreightForwarderId"] = forwarderId.ToString(), ["ShippingDays"] = "10"
        }));
        // The contract's first shipment is the one just made.
        var logisticsGid = (string)(await t.Sales.GetJsonAsync("api/contract/shipping/list?contractGid=" + t.ContractGid))["list"][0]["gid"];
        var today = DateTime.Now.ToString("yyyy-MM-dd");
        // Loading and shipping are both dated today, and the reports are then asked for the
        // current Year and Month.
        Ok(await t.Sales.GetJsonAsync($"api/ship/logistics/SetLoadingDate?logisticsGuid={logisticsGid}&loadingDate={today}"));
        Ok(await t.Sales.GetJsonAsync($"api/ship/logistics/SetShippingDate?logisticsGuid={logisticsGid}&shippingDate={today}"));
        return (t, logisticsGid, forwarderId);
    }

    /// <summary>
    /// Contract detail as the sales user sees it; tests read receivedAmount and contractStatusId
    /// from it.
    /// </summary>
    private async Task<JToken> ContractAsync(Trade t) => await t.Sales.GetJsonAsync("api/contracts/contract/detail/" + t.ContractGid);

    /// <summary>Fetches an exported workbook by the path of the URL the export returned.</summary>
    private async Task<ExcelWorksheet> WorkbookAsync(JToken url)
    {
        // Only the path of the returned URL is kept, so the request is resolved against the admin
        // client's base address whatever host the URL names.
        var path = new Uri((string)url).AbsolutePath;
        var response = await app.Admin.GetAsync(path);
        Assert.True(response.IsSuccessStatusCode, $"{response.StatusCode} {url}");
        // The workbook is read from memory with EPPlus; the first worksheet is the report.
        var package = new ExcelPackage(new MemoryStream(await response.Content.ReadAsByteArrayAsync()));
        return package.Workbook.Worksheets[0];
    }

    /// <summary>
    /// Flattens every cell of the used range to its value so a test can look for a contract or
    /// product number anywhere in the sheet.
    /// </summary>
    private static IEnumerable<object> Values(ExcelWorksheet sheet)
        => sheet.Cells[sheet.Dimension.Address].Select(c => c.Value);

    #endregion

    #region Bank accounts

    [Fact]
    public async Task Bank_ListShowsSeededAccount_DeleteRemoves()
    {
        var suffix = Random.Shared.Next(10000000, 99999999).ToString();
        // Inserted directly with 1234.5 to check that the list shows the stored money and
        // CurrencyId 1 as CNY.
        var bankId = await InsertAsync("INSERT INTO \"Bank\"(\"BankName\",\"BankAccount\",\"Money\",\"CurrencyId\") VALUES (@n,'6222',1234.5,1)", ("n", "银行" + suffix));

        // Picked out by id because the list holds every bank, including those of other tests.
        var row = (await app.Admin.GetJsonAsync("api/finance/bank/list"))["list"].Single(b => (int)b["id"] == bankId);
        Assert.Equal(1234.5m, (decimal)row["money"]);
        Assert.Equal("CNY", (string)row["moneyType"]);

        // GET gives an empty form for an existing id and for 'create', NotFound otherwise.
        Assert.Null((string)(await app.Admin.GetJsonAsync("api/finance/bank/" + bankId))["description"]);
        // The 'create' path returns the empty form with its bank list rather than being taken as
        // an id.
        Assert.NotNull((await app.Admin.GetJsonAsync("api/finance/bank/create"))["bankList"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync("api/finance/bank/999999"))["code"]);

        Ok(await app.Admin.DeleteJsonAsync("api/finance/bank/" + bankId));
        Assert.DoesNotContain((await app.Admin.GetJsonAsync("api/finance/bank/list"))["list"], b => (int)b["id"] == bankId);
        // Deleting the same id a second time gives 404, so a missing bank is refused rather than
        // ignored.
        Assert.Equal(404, (int)(await app.Admin.DeleteJsonAsync("api/finance/bank/" + bankId))["code"]);
    }

    [Fact]
    public async Task Bank_List_NeedsFinanceBankRight()
    {
        // A trade is built only for its role-less sales user.
        var t = await NewTradeAsync();
        var response = await t.Sales.GetAsync("api/finance/bank/list");
        // The refusal is read from the JSON code in the body, so the body is parsed directly.
        Assert.Equal(403, (int)JToken.Parse(await response.Content.ReadAsStringAsync())["code"]);
    }

    #endregion

    #region Fund flow

    [Fact]
    public async Task CurrentAccount_IncomeRaisesBank_VoidWritesRedEntry()
    {
        var t = await NewTradeAsync();
        // The income form shows the currency code and offers the trade's income type; type 2, the
        // expense type, is not offered.
        var form = await app.Admin.GetJsonAsync($"api/finance/currentaccount/create?type=income&currentAccountTypeId={t.TypeId}&bankId={t.BankId}");
        Assert.Equal("CNY", (string)form["currencyCode"]);
        Assert.Contains(form["currentAccountTypeList"], i => (string)i["value"] == t.TypeId.ToString());
        Assert.DoesNotContain(form["currentAccountTypeList"], i => (string)i["value"] == "2");

        var gid = await IncomeAsync(t, 800);
        var list = await app.Admin.GetJsonAsync("api/finance/currentaccount/list?bankId=" + t.BankId);
        // 1000 at the start plus 800 gives 1800, both as the entry's running balance and on the
        // bank row.
        Assert.Equal(1800m, (decimal)list["dataSource"][0]["balance"]);
        Assert.Equal(1800m, Convert.ToDecimal(await ScalarAsync("SELECT \"Money\" FROM \"Bank\" WHERE \"Id\"=@id", ("id", t.BankId))));
        Assert.Equal(800m, (decimal)(await app.Admin.GetJsonAsync($"api/finance/currentaccount/{gid}?type=income"))["money"]);

        // Editing needs a positive amount and an existing entry.
        Assert.Equal(400, (int)(await app.Admin.PutJsonAsync("api/finance/currentaccount/" + gid, new { Gid = gid, Money = 0 }))["code"]);
        // An unknown gid is refused with 404 even though its amount is positive.
        Assert.Equal(404, (int)(await app.Admin.PutJsonAsync("api/finance/currentaccount/" + Guid.NewGuid().ToString("N"), new { Money = 5 }))["code"]);
        // The full model is sent again with the same amount; only the description changes, which
        // the next read checks.
        Ok(await app.Admin.PutJsonAsync("api/finance/currentaccount/" + gid, new { Gid = gid, CurrentAccountTypeId = t.TypeId, BankId = t.BankId, IsAccountIncome = true, Money = 800, Description = "改" + t.Suffix }));
        Assert.Equal("改" + t.Suffix, (string)(await app.Admin.GetJsonAsync($"api/finance/currentaccount/{gid}?type=income"))["description"]);

        // Voiding hides the entry, stores a reversing expense (itself marked deleted) and takes
        // the money back off the bank.
        var number = (string)list["dataSource"][0]["currentAccountNumber"];
        Ok(await app.Admin.DeleteJsonAsync("api/finance/currentaccount/" + gid));
        Assert.Empty((await app.Admin.GetJsonAsync("api/finance/currentaccount/list?bankId=" + t.BankId))["dataSource"]);
        // The reversing entry is found as an expense on this bank by that description; its balance
        // is 1800 − 800 = 1000.
        Assert.Equal(1000m, Convert.ToDecimal(await ScalarAsync("SELECT \"Balance\" FROM \"CurrentAccount\" WHERE \"BankId\"=@id AND NOT \"IsAccountIncome\" AND \"Description\"=@d",
            ("id", t.BankId), ("d", "充红字，对应流水号：" + number))));
        Assert.Equal(1000m, Convert.ToDecimal(await ScalarAsync("SELECT \"Money\" FROM \"Bank\" WHERE \"Id\"=@id", ("id", t.BankId))));
        // Voiding an unknown gid gives 404.
        Assert.Equal(404, (int)(await app.Admin.DeleteJsonAsync("api/finance/currentaccount/" + Guid.NewGuid().ToString("N")))["code"]);
    }

    [Fact]
    public async Task CurrentAccount_VoidingAFixedDeposit_WritesTheDepositChangeType_AndKeepsTheDepositAtLeastZero()
    {
        var t = await NewTradeAsync();
        // Type 13, the deposit change type, is inserted with its fixed id, and the sequence is set
        // past it again for the reason given in NewTradeAsync.
        await app.ExecuteAsync("INSERT INTO \"CurrentAccountType\"(\"Id\",\"CurrentAccountTypeName\",\"IsAccountIncome\",\"IncomeExpenditureTypeId\",\"ReturnProduction\",\"Active\",\"DisplayOrder\") OVERRIDING SYSTEM VALUE VALUES (13,'固定存款变动',false,0,false,true,13) ON CONFLICT DO NOTHING");
        await app.ExecuteAsync("SELECT setval(pg_get_serial_sequence('\"CurrentAccountType\"','Id'), (SELECT max(\"Id\") FROM \"CurrentAccountType\"))");
        // The trade's fixed-deposit income type, made with a default id after the sequence is
        // fixed.
        var depositType = await InsertAsync("INSERT INTO \"CurrentAccountType\"(\"CurrentAccountTypeName\",\"IsAccountIncome\",\"IncomeExpenditureTypeId\",\"ReturnProduction\",\"Active\",\"DisplayOrder\") VALUES (@n,true,24,false,true,1)", ("n", "固定存款" + t.Suffix));
        Ok(await t.Sales.PostJsonAsync("api/customers/customer", new { CustomerName = "存款客户" + t.Suffix }));
        // The new customer is found by a search for its name, since the sales user has two
        // customers.
        var customerGid = (string)(await t.Sales.GetJsonAsync("api/customers/customer/list?type=all&searchText=" + Uri.EscapeDataString("存款客户" + t.Suffix)))["dataSource"][0]["gid"];

        // 300 is paid in under the deposit type with the customer attached; after the void the
        // customer's deposit is expected to be 0, not below it.
        Ok(await app.Admin.PostJsonAsync("api/finance/currentaccount", new
        {
            CurrentAccountTypeId = depositType, BankId = t.BankId, IsAccountIncome = true, Money = 300m,
            PaymentCustomerDisplay = true, SelectedCustomer = new { Value = customerGid, Text = "" }
        }));
        var gid = (string)(await app.Admin.GetJsonAsync("api/finance/currentaccount/list?bankId=" + t.BankId))["dataSource"][0]["gid"];
        Ok(await app.Admin.DeleteJsonAsync("api/finance/currentaccount/" + gid));

        Assert.Equal(0m, Convert.ToDecimal(await ScalarAsync("SELECT \"FixedDepositMoney\" FROM \"Customer\" WHERE \"CustomerName\"=@n", ("n", "存款客户" + t.Suffix))));
        // The only expense entry on this bank is the reversing one, and it is written under type
        // 13.
        Assert.Equal(13, Convert.ToInt32(await ScalarAsync("SELECT \"CurrentAccountTypeId\" FROM \"CurrentAccount\" WHERE \"BankId\"=@b AND NOT \"IsAccountIncome\"", ("b", t.BankId))));
    }

    [Fact]
    public async Task CurrentAccount_ClaimedEntry_CannotBeVoided()
    {
        var t = await NewTradeAsync();
        var gid = await IncomeAsync(t, 300);
        // Claiming ties the entry to the customer, after which the admin's void is refused with
        // the message checked below.
        Ok(await t.Sales.GetJsonAsync($"api/finance/contractincome/receive?currentAccountGid={gid}&customerGid={t.CustomerGid}"));
        var result = await app.Admin.DeleteJsonAsync("api/finance/currentaccount/" + gid);
        Assert.Equal("已领用到款不能作废，请先退回", (string)result["msg"]);
    }

    #endregion

    #region Claim incoming payments

    [Fact]
    public async Task ContractIncome_ReceiveAssignsCustomerAndCaller_BackReturnsIt()
    {
        var t = await NewTradeAsync();
        var gid = await IncomeAsync(t, 650);
        // Before a claim the entry has customerId 0, and it appears in the status 1 list.
        Assert.Equal(0, (int)(await t.Sales.GetJsonAsync("api/finance/contractincome/" + gid))["customerId"]);
        Assert.Contains((await t.Sales.GetJsonAsync("api/finance/contractincome/list?status=1"))["dataSource"], r => (string)r["gid"] == gid);

        Ok(await t.Sales.GetJsonAsync($"api/finance/contractincome/receive?currentAccountGid={gid}&customerGid={t.CustomerGid}"));
        // After the claim the status 2 list holds just this entry for the calling sales user,
        // named as recipient with the full 650 unallotted.
        var mine = (await t.Sales.GetJsonAsync("api/finance/contractincome/list?status=2"))["dataSource"].Single();
        Assert.Equal(gid, (string)mine["gid"]);
        Assert.Equal(t.Realname, (string)mine["recipient"]);
        Assert.Equal(650m, (decimal)mine["unAllotmentAmount"]);
        Assert.Equal("客户" + t.Suffix, (string)mine["customerName"]);
        var today = DateTime.Now.ToString("yyyy/MM/dd");
        // 650 lies inside 600–700, and the date range is today to today in yyyy/MM/dd joined by a
        // dash; with the customer filter added, one row still matches.
        Assert.Single((await t.Sales.GetJsonAsync($"api/finance/contractincome/list?status=2&minMoney=600&maxMoney=700&daterange={today}-{today}&customerGid={t.CustomerGid}"))["dataSource"]);
        // With 0–600 nothing matches, and the list comes back as JSON null rather than an empty
        // array.
        Assert.Equal(JTokenType.Null, (await t.Sales.GetJsonAsync("api/finance/contractincome/list?status=2&minMoney=0&maxMoney=600"))["dataSource"].Type);

        // Back returns the claim, and the status 2 list is empty again.
        Ok(await t.Sales.GetJsonAsync("api/finance/contractincome/Back?currentAccountGid=" + gid));
        Assert.Equal(JTokenType.Null, (await t.Sales.GetJsonAsync("api/finance/contractincome/list?status=2"))["dataSource"].Type);
    }

    [Fact]
    public async Task CustomerContracts_ShowTheCallersTeamOnly_AndTheListFiltersByCustomer()
    {
        var t = await NewTradeAsync();
        // A second trade, whose sales user is outside the first one's team.
        var other = await NewTradeAsync();
        Assert.Equal(t.ContractGid, (string)(await t.Sales.GetJsonAsync("api/contracts/contract/customerlist?customerGid=" + t.CustomerGid))["dataSource"].Single()["gid"]);
        // The other user gets nothing for the first customer; ?? new JArray() covers a list
        // returned as null.
        Assert.Empty((await other.Sales.GetJsonAsync("api/contracts/contract/customerlist?customerGid=" + t.CustomerGid))["dataSource"] ?? new JArray());

        Assert.Equal(t.ContractGid, (string)(await t.Sales.GetJsonAsync("api/contracts/contract/list?customerGid=" + t.CustomerGid))["dataSource"].Single()["gid"]);
        // Filtering the contract list by the user's other customer leaves it empty.
        Assert.Empty((await t.Sales.GetJsonAsync("api/contracts/contract/list?customerGid=" + await OtherCustomerAsync(t)))["dataSource"] ?? new JArray());
    }

    [Fact]
    public async Task ContractIncome_ClaimOfAnEarlierMonth_RecalculatesThatMonth()
    {
        var t = await NewTradeAsync();
        var gid = await IncomeAsync(t, 650);
        // Two months back, so the claim falls in an earlier month than now.
        var earlier = DateTime.Now.AddMonths(-2);
        // Backdates the entry so claiming it concerns that earlier month.
        await app.ExecuteAsync("UPDATE \"CurrentAccount\" SET \"CreatedUtc\" = @d WHERE \"Gid\" = @g", ("d", earlier.ToUniversalTime()), ("g", Guid.Parse(gid)));
        Ok(await t.Sales.GetJsonAsync($"api/finance/contractincome/receive?currentAccountGid={gid}&customerGid={t.CustomerGid}"));

        // The month is recalculated in the background; the customer had no record for any month yet.
        object received = null;
        // Polls up to 50 times, 200 ms apart (about 10 s): the delay sits in the loop's increment
        // clause, so it runs after each miss, and the loop stops once a positive amount is found.
        for (var i = 0; i < 50 && received == null; i++, await Task.Delay(200))
            received = await ScalarAsync("SELECT r.\"ReceivedAmount\" FROM \"CustomerMonthlyRecord\" r JOIN \"Customer\" c ON c.\"Id\" = r.\"CustomerId\" WHERE c.\"Gid\" = @g AND r.\"StoreId\" = 0 AND r.\"Year\" = @y AND r.\"Month\" = @m AND r.\"ReceivedAmount\" > 0",
                ("g", Guid.Parse(t.CustomerGid)), ("y", earlier.Year), ("m", earlier.Month));
        Assert.Equal(650m, Convert.ToDecimal(received));
    }

    [Fact]
    public async Task ContractIncome_UnknownEntryOrCustomer_AndBackAfterAllotment_AreRefused()
    {
        var t = await NewTradeAsync();
        var unknown = Guid.NewGuid().ToString("N");
        // Unknown gids give 404 on the entry, the claim and the return.
        Assert.Equal(404, (int)(await t.Sales.GetJsonAsync("api/finance/contractincome/" + unknown))["code"]);
        Assert.Equal(404, (int)(await t.Sales.GetJsonAsync($"api/finance/contractincome/receive?currentAccountGid={unknown}&customerGid={t.CustomerGid}"))["code"]);
        Assert.Equal(404, (int)(await t.Sales.GetJsonAsync("api/finance/contractincome/Back?currentAccountGid=" + unknown))["code"]);
        var gid = await IncomeAsync(t, 900);
        // A real entry with an unknown customer is refused with 404 too.
        Assert.Equal(404, (int)(await t.Sales.GetJsonAsync($"api/finance/contractincome/receive?currentAccountGid={gid}&customerGid={unknown}"))["code"]);

        // The contract is submitted so it is offered for allotment.
        await SubmitAsync(t);
        Ok(await t.Sales.GetJsonAsync($"api/finance/contractincome/receive?currentAccountGid={gid}&customerGid={t.CustomerGid}"));
        var contractId = (int)(await t.Sales.GetJsonAsync("api/finance/contractallotment/" + gid))["allotmentContractList"][0]["id"];
        Ok(await AllotAsync(t, gid, contractId, 100));
        // Once 100 is allotted, both a return and a repeated claim are refused with the same
        // message until the allotment is deleted.
        Assert.Equal("请先删除已分配金额", (string)(await t.Sales.GetJsonAsync("api/finance/contractincome/Back?currentAccountGid=" + gid))["msg"]);
        Assert.Equal("请先删除已分配金额", (string)(await t.Sales.GetJsonAsync($"api/finance/contractincome/receive?currentAccountGid={gid}&customerGid={t.CustomerGid}"))["msg"]);
    }

    #endregion

    #region Allotment

    [Fact]
    public async Task Allotment_RaisesContractReceived_DeleteTakesItBack()
    {
        var t = await NewTradeAsync();
        // Submitted before the income so the contract is listed in the allotment form.
        await SubmitAsync(t);
        var gid = await IncomeAsync(t, 800);
        Ok(await t.Sales.GetJsonAsync($"api/finance/contractincome/receive?currentAccountGid={gid}&customerGid={t.CustomerGid}"));
        var form = await t.Sales.GetJsonAsync("api/finance/contractallotment/" + gid);
        // Single holds because the customer has just this one contract.
        var contract = form["allotmentContractList"].Single();
        Assert.Equal("HT-" + t.Suffix, (string)contract["contractNo"]);

        Ok(await AllotAsync(t, gid, (int)contract["id"], 500));
        // Allotting 500 raises the contract's received amount to 500 and leaves 800 − 500 = 300 to
        // allot.
        Assert.Equal(500m, (decimal)(await ContractAsync(t))["receivedAmount"]);
        form = await t.Sales.GetJsonAsync("api/finance/contractallotment/" + gid);
        Assert.Equal(300m, (decimal)form["allotmentBalance"]);
        var allotment = form["contractCurrentAccountList"].Single();
        Assert.Equal(500m, (decimal)allotment["allotmentMoney"]);

        // More than the balance, or nothing, is refused.
        Assert.Equal("分配金额不能大于可分配金额", (string)(await AllotAsync(t, gid, (int)contract["id"], 300.01m))["msg"]);
        Assert.Equal("请输入分配金额", (string)(await AllotAsync(t, gid, (int)contract["id"], 0))["msg"]);
        Assert.Equal(404, (int)(await AllotAsync(t, Guid.NewGuid().ToString("N"), (int)contract["id"], 1))["code"]);
        Assert.Equal(404, (int)(await AllotAsync(t, gid, 0, 1))["code"]);

        // Deleting the allotment by its id sets the contract back to 0 and restores the entry's
        // unallotted amount to the full 800; a second delete gives 404.
        Ok(await t.Sales.DeleteJsonAsync("api/finance/contractallotment/" + allotment["id"]));
        Assert.Equal(0m, (decimal)(await ContractAsync(t))["receivedAmount"]);
        Assert.Equal(800m, Convert.ToDecimal(await ScalarAsync("SELECT \"UnAllotmentAmount\" FROM \"CurrentAccount\" WHERE \"Gid\"=@g", ("g", Guid.Parse(gid)))));
        Assert.Equal(404, (int)(await t.Sales.DeleteJsonAsync("api/finance/contractallotment/" + allotment["id"]))["code"]);
    }

    #endregion

    #region Closing and settlement

    [Fact]
    public async Task ContractBalance_CompleteClosesTheShippedContract()
    {
        var (t, _, _) = await ShippedTradeAsync();
        // The open list shows the shipped contract with its 1250 total and the 500 allotted to it.
        var open = (await t.Sales.GetJsonAsync("api/finance/contractbalance/list?status=1"))["dataSource"].Single();
        Assert.Equal("HT-" + t.Suffix, (string)open["contractNo"]);
        Assert.Equal(1250m, (decimal)open["totalMoney"]);
        Assert.Equal(500m, (decimal)open["receivedMoney"]);
        Assert.Equal(500m, (decimal)(await t.Sales.GetJsonAsync("api/finance/contractbalance/detail/" + t.ContractGid))["receivedAmount"]);
        Assert.Single((await t.Sales.GetJsonAsync("api/finance/contractbalance/list?status=1&customerGid=" + t.CustomerGid))["dataSource"]);
        // Filtering by the user's other customer leaves the open list empty.
        Assert.Empty((await t.Sales.GetJsonAsync("api/finance/contractbalance/list?status=1&customerGid=" + await OtherCustomerAsync(t)))["dataSource"] ?? new JArray());

        // Completing moves the contract to status 60 and from the status 1 list to the status 2
        // list.
        Ok(await t.Sales.GetJsonAsync("api/finance/contractbalance/complete/" + t.ContractGid));
        Assert.Equal(60, (int)(await ContractAsync(t))["contractStatusId"]);
        Assert.Empty((await t.Sales.GetJsonAsync("api/finance/contractbalance/list?status=1"))["dataSource"]);
        Assert.Equal("HT-" + t.Suffix, (string)(await t.Sales.GetJsonAsync("api/finance/contractbalance/list?status=2"))["dataSource"].Single()["contractNo"]);
    }

    [Fact]
    public async Task ContractBalance_Complete_RefusedUntilEverythingShipped()
    {
        var t = await ExecutingTradeAsync();
        // The executing trade has not shipped, so completion is refused with the message below and
        // the contract stays at status 40.
        var result = await t.Sales.GetJsonAsync("api/finance/contractbalance/complete/" + t.ContractGid);
        Assert.Equal("当前合同不能结清，合同商品全部发货、提单录入后才能结清。", (string)result["msg"]);
        Assert.Equal(40, (int)(await ContractAsync(t))["contractStatusId"]);
        Assert.Equal(404, (int)(await t.Sales.GetJsonAsync("api/finance/contractbalance/complete/" + Guid.NewGuid().ToString("N")))["code"]);
    }

    [Fact]
    public async Task ContractSettlement_ClearingMarksTheClosedContract_WithTheRightOnly()
    {
        var (t, _, _) = await ShippedTradeAsync();
        Ok(await t.Sales.GetJsonAsync("api/finance/contractbalance/complete/" + t.ContractGid));
        // Completing stores the contract's profit and profit rate on non-gift cost.
        var contractId = Convert.ToInt32(await ScalarAsync("SELECT \"Id\" FROM \"Contract\" WHERE \"Gid\"=@g", ("g", Guid.Parse(t.ContractGid))));
        var cost = Convert.ToDecimal(await ScalarAsync("SELECT sum(\"OrderTotalCostMoney\") FROM \"Order\" WHERE \"ContractId\"=@c AND \"ProductCategoryId\"<>5", ("c", contractId)));
        var profit = Convert.ToDecimal(await ScalarAsync("SELECT \"Profit\" FROM \"ContractSettlement\" WHERE \"ContractId\"=@c", ("c", contractId)));
        // The expected rate is profit × 100 / cost, rounded to two places, or 0 when the cost is
        // not positive; for example profit 250 on cost 1000 gives 25.00.
        Assert.Equal(cost > 0 ? Math.Round(profit * 100 / cost, 2) : 0, Convert.ToDecimal(await ScalarAsync("SELECT \"ProfitRate\" FROM \"ContractSettlement\" WHERE \"ContractId\"=@c", ("c", contractId))));
        // The status filter offers false, not yet cleared, before true, cleared.
        var statuses = (await t.Sales.GetJsonAsync("api/finance/contractsettlement/listpre"))["statusList"].Select(i => (string)i["value"]);
        Assert.Equal(["false", "true"], statuses);
        var row = (await t.Sales.GetJsonAsync("api/finance/contractsettlement/list?status=false"))["dataSource"].Single();
        Assert.False((bool)row["clearing"]);
        Assert.Single((await t.Sales.GetJsonAsync("api/finance/contractsettlement/list?status=false&customerGid=" + t.CustomerGid))["dataSource"]);
        Assert.Empty((await t.Sales.GetJsonAsync("api/finance/contractsettlement/list?status=false&customerGid=" + await OtherCustomerAsync(t)))["dataSource"]);
        Assert.Equal("HT-" + t.Suffix, (string)(await t.Sales.GetJsonAsync("api/finance/contractsettlement/detail/" + t.ContractGid))["contractNo"]);

        // The sales user lacks the clearing right and gets 403; the admin with an empty list gets
        // the selection message; the admin with the gid clears it.
        Assert.Equal(403, (int)(await t.Sales.PostJsonAsync("api/finance/contractsettlement/clearing", new[] { t.ContractGid }))["code"]);
        Assert.Equal("请选择需要结算的合同", (string)(await app.Admin.PostJsonAsync("api/finance/contractsettlement/clearing", Array.Empty<string>()))["msg"]);
        Ok(await app.Admin.PostJsonAsync("api/finance/contractsettlement/clearing", new[] { t.ContractGid }));
        // The cleared contract moves from the false list to the true list with clearing set.
        Assert.Empty((await t.Sales.GetJsonAsync("api/finance/contractsettlement/list?status=false"))["dataSource"]);
        Assert.True((bool)(await t.Sales.GetJsonAsync("api/finance/contractsettlement/list?status=true"))["dataSource"].Single()["clearing"]);
    }

    #endregion

    #region Reports

    [Fact]
    public async Task SalesAndPerformanceReports_CountTheFinishedContract_AndExport()
    {
        var (t, _, _) = await ShippedTradeAsync();
        // Completing the shipped contract is what the sales and performance reports count.
        Ok(await t.Sales.GetJsonAsync("api/finance/contractbalance/complete/" + t.ContractGid));

        // One row for the sales user with 500 received, and 1250 as the total of all contracts.
        var sales = await t.Sales.GetJsonAsync("api/reports/salesreport/list");
        var row = sales["dataSource"].Single();
        Assert.Equal(t.Realname, (string)row["salesName"]);
        Assert.Equal(500m, (decimal)row["receivedMoney"]);
        Assert.Equal(1250m, (decimal)sales["totalMoneySum"]);

        // The performance list has the contract with its 1250 total, and 500 as the received sum.
        var performance = await t.Sales.GetJsonAsync("api/reports/performancereport/list");
        var contract = performance["dataSource"].Single();
        Assert.Equal("HT-" + t.Suffix, (string)contract["contractNo"]);
        Assert.Equal(1250m, (decimal)contract["totalMoney"]);
        Assert.Equal(500m, (decimal)performance["receivedAmountSum"]);

        // The export reply is a URL; the downloaded sheet must contain the contract number.
        var sheet = await WorkbookAsync(await t.Sales.GetJsonAsync("api/reports/performancereport/export"));
        Assert.Contains("HT-" + t.Suffix, Values(sheet));
    }

    [Fact]
    public async Task ShipmentAndCountryReports_CountTheShippedLines_AndExport()
    {
        var (t, _, _) = await ShippedTradeAsync();
        // The shipment report lists the one product shipped: 100 units and 100 × 12.5 = 1250.
        var shipment = await t.Sales.GetJsonAsync("api/reports/shipmentreport/list");
        Assert.Equal("FINP-" + t.Suffix, (string)shipment["dataSource"].Single()["productNo"]);
        Assert.Equal(100m, (decimal)shipment["shippedQuantitySum"]);
        Assert.Equal(100m * 12.5m, (decimal)shipment["contractPriceTotalSum"]);
        var sheet = await WorkbookAsync(await t.Sales.GetJsonAsync("api/reports/shipmentreport/export"));
        Assert.Contains("FINP-" + t.Suffix, Values(sheet));

        // The continent is escaped because it is not ASCII.
        var countries = await t.Sales.GetJsonAsync("api/reports/countryreport/list?continent=" + Uri.EscapeDataString("亚洲"));
        // Picked by name since the continent list holds other countries as well.
        var country = countries["dataSource"].Single(c => (string)c["countryName"] == t.CountryName);
        Assert.Equal(100m, (decimal)country["shippedQuantity"]);
        Assert.Equal(1250m, (decimal)country["contractMoneyAmount"]);
    }

    [Fact]
    public async Task FreightReport_SumsTheForwardersCosts_AndPreparesThePaymentRequest()
    {
        var (t, logisticsGid, forwarderId) = await ShippedTradeAsync();
        // The row linking the shipment to the forwarder, whose id the receipt route takes.
        var mappingId = await ScalarAsync("SELECT \"Id\" FROM \"LogisticsFreightForwarder\" WHERE \"FreightForwarderId\"=@f", ("f", forwarderId));
        // Records the actual costs: freight 300, premium 20, inland 50 and telex release 10.
        Ok(await t.Sales.GetJsonAsync($"api/ship/logistics/SetConfirmreceipt?logisticsFreightForwarderId={mappingId}&logisticsGuid={logisticsGid}&freight=300&premium=20&inland=50&telexRelease=10"));

        // The list returns formatted strings, freight with a dollar sign and telex release with a
        // yuan sign, each with two decimals.
        var list = await t.Sales.GetJsonAsync($"api/reports/freightreport/list?year={Year}&month={Month}");
        var row = list["data"].Single(f => (int)f["freightForwarderId"] == forwarderId);
        Assert.Equal("$300.00", (string)row["freight"]);
        Assert.Equal("¥10.00", (string)row["telexRelease"]);

        // The detail lists the one shipment with its actual freight and premium as plain
        // two-decimal strings.
        var detail = await t.Sales.GetJsonAsync($"api/reports/freightreport/detail?freightForwarderId={forwarderId}&year={Year}&month={Month}");
        var shipment = detail["dataList"].Single();
        Assert.Equal("HT-" + t.Suffix, (string)shipment["contractNo"]);
        Assert.Equal("300.00", (string)shipment["freightActual"]);
        Assert.Equal("20.00", (string)shipment["premiumActual"]);

        // Refusals: unknown forwarder 404, year 0, no shipments selected, an unknown shipment id,
        // and a negative amount to pay.
        Assert.Equal(404, (int)(await t.Sales.GetJsonAsync($"api/reports/freightreport/detail?freightForwarderId=999999&year={Year}&month={Month}"))["code"]);
        Assert.Equal("请选择统计年份", (string)(await t.Sales.GetJsonAsync($"api/reports/freightreport/detail?freightForwarderId={forwarderId}&year=0"))["msg"]);
        Assert.Equal("请选择需要结算的合同货运信息", (string)(await t.Sales.GetJsonAsync($"api/reports/freightreport/workflow?freightForwarderId={forwarderId}&year={Year}&month={Month}"))["msg"]);
        Assert.Equal("货运信息不存在或已结算", (string)(await t.Sales.GetJsonAsync($"api/reports/freightreport/workflow?freightForwarderId={forwarderId}&year={Year}&month={Month}&selectedIds=999999"))["msg"]);
        Assert.Equal("付款金额不能小于零", (string)(await t.Sales.GetJsonAsync($"api/reports/freightreport/lockworkflow?freightForwarderId={forwarderId}&year={Year}&month={Month}&applyMoney=-1&applyInlandMoney=0&selectedIds=1"))["msg"]);

        // The payment request runs as workflow 3 (运费支付申请单), a row with the id the code names.
        await app.EnsureWorkflowAsync(3, "流程" + t.Suffix);
        // selectedIds takes shipment ids, read here from the mapping row.
        var logisticsId = await ScalarAsync("SELECT \"LogisticsId\" FROM \"LogisticsFreightForwarder\" WHERE \"Id\"=@id", ("id", mappingId));
        var form = await t.Sales.GetJsonAsync($"api/reports/freightreport/workflow?freightForwarderId={forwarderId}&year={Year}&month={Month}&selectedIds={logisticsId}");
        // The request form proposes freight plus premium, 300 + 20 = 320, with the inland 50 kept
        // apart.
        Assert.Equal(300m + 20m, (decimal)form["applyMoney"]);
        Assert.Equal(50m, (decimal)form["applyInlandMoney"]);
        // Locking with those amounts writes exactly one approval for workflow 3 with the forwarder
        // as entity; count returns a long, hence 1L.
        Ok(await t.Sales.GetJsonAsync($"api/reports/freightreport/lockworkflow?freightForwarderId={forwarderId}&year={Year}&month={Month}&applyMoney=320&applyInlandMoney=50&selectedIds={logisticsId}"));
        Assert.Equal(1L, await ScalarAsync("SELECT count(*) FROM \"WorkflowApproval\" WHERE \"WorkflowId\"=3 AND \"EntityId\"=@f", ("f", forwarderId)));
    }

    [Fact]
    public async Task Reports_RefuseASalespersonOutsideTheTeam()
    {
        var t = await NewTradeAsync();
        // Sales id 1 is not in the new user's team: the report list and export refuse it with a
        // message, the income and settlement lists with 403.
        Assert.Equal("业务员不存在或不是下级业务员", (string)(await t.Sales.GetJsonAsync("api/reports/orderitemsreport/list?salesId=1"))["msg"]);
        Assert.Equal("业务员不存在或不是下级业务员", (string)(await t.Sales.GetJsonAsync("api/reports/orderitemsreport/export?salesId=1"))["msg"]);
        Assert.Equal(403, (int)(await t.Sales.GetJsonAsync("api/finance/contractincome/list?salesId=1"))["code"]);
        Assert.Equal(403, (int)(await t.Sales.GetJsonAsync("api/finance/contractsettlement/list?salesId=1"))["code"]);
    }

    [Fact]
    public async Task OrderItemsReport_ListsTheConfirmedLines_AndExports()
    {
        var t = await ExecutingTradeAsync();
        // Confirmed but not shipped, and still listed by the order-items report.
        Assert.Equal(40, (int)(await ContractAsync(t))["contractStatusId"]);

        var report = await t.Sales.GetJsonAsync("api/reports/orderitemsreport/list");
        var row = report["dataSource"].Single();
        Assert.Equal("FINP-" + t.Suffix, (string)row["productNo"]);
        // Sums: 100 units, 100 × 12.5 = 1250, and net weight 100 × 2 = 200.
        Assert.Equal(100m, (decimal)report["salesQuantitySum"]);
        Assert.Equal(100m * 12.5m, (decimal)report["contractPriceTotalSum"]);
        Assert.Equal(100m * 2m, (decimal)report["netWeightTotalSum"]);
        Assert.Equal(t.CountryName, (string)row["countryName"]);

        var sheet = await WorkbookAsync(await t.Sales.GetJsonAsync("api/reports/orderitemsreport/export"));
        Assert.Contains("FINP-" + t.Suffix, Values(sheet));

        // The search matches the product number; a number that matches nothing gives an empty list
        // and an export without the product.
        Assert.Single((await t.Sales.GetJsonAsync("api/reports/orderitemsreport/list?searchText=FINP-" + t.Suffix))["dataSource"]);
        Assert.Empty((await t.Sales.GetJsonAsync("api/reports/orderitemsreport/list?searchText=NONE-" + t.Suffix))["dataSource"] ?? new JArray());
        Assert.DoesNotContain("FINP-" + t.Suffix, Values(await WorkbookAsync(await t.Sales.GetJsonAsync("api/reports/orderitemsreport/export?searchText=NONE-" + t.Suffix))));
    }

    [Fact]
    public async Task ContractReceivableReport_ShowsAllottedAndUnallotted_AndExports()
    {
        var t = await ExecutingTradeAsync();
        var report = await t.Sales.GetJsonAsync("api/reports/contractreceivablereport/list");
        // One row: the contract with 500 allotted; 800 − 500 = 300 of the claim is still
        // unallotted.
        var row = report["dataSource"].Single();
        Assert.Equal("HT-" + t.Suffix, (string)row["contractNo"]);
        Assert.Equal(500m, (decimal)row["receivedMoney"]);
        Assert.Equal(800m - 500m, (decimal)report["unAllotmentAmountSum"]);

        var sheet = await WorkbookAsync(await t.Sales.GetJsonAsync("api/reports/contractreceivablereport/export"));
        // Cell A1 holds the report title.
        Assert.Equal("合同应收统计报表", sheet.Cells[1, 1].Value);
        Assert.Contains("HT-" + t.Suffix, Values(sheet));
    }

    [Fact]
    public async Task CustomerReports_CountTheClaimedMoney_AfterRefresh_AndExport()
    {
        var t = await ExecutingTradeAsync();
        // Refresh runs before the list for the same year and month.
        Ok(await t.Sales.GetJsonAsync($"api/reports/customerreceivablereport/refresh?year={Year}&month={Month}"));
        var report = await t.Sales.GetJsonAsync($"api/reports/customerreceivablereport/list?year={Year}&month={Month}");
        var row = report["dataSource"].Single();
        Assert.Equal("客户" + t.Suffix, (string)row["customerName"]);
        Assert.Equal(800m, (decimal)row["receivedAmount"]);
        // Expected −800, written as 0 − 800 with the claimed 800 as the only amount.
        Assert.Equal(0m - 800m, (decimal)row["endingReceivable"]);

        var customers = await t.Sales.GetJsonAsync($"api/reports/customerreport/list?year={Year}&month={Month}");
        Assert.Equal("客户" + t.Suffix, (string)customers["dataSource"].Single()["customerName"]);

        var sheet = await WorkbookAsync(await t.Sales.GetJsonAsync($"api/reports/customerreceivablereport/export?year={Year}&month={Month}"));
        Assert.Contains("客户" + t.Suffix, Values(sheet));
    }

    [Fact]
    public async Task ReceivableReport_RefreshCountsReceivedMoney_AndExports()
    {
        var t = await ExecutingTradeAsync();
        // Refresh before the list; the summary string across stores must contain CNY 800.00.
        Ok(await t.Sales.GetJsonAsync($"api/reports/receivablereport/refresh?year={Year}&month={Month}"));
        var report = await t.Sales.GetJsonAsync($"api/reports/receivablereport/list?year={Year}&month={Month}&salesId={t.SalesId}");
        Assert.Contains("CNY 800.00", (string)report["allStore"]["receivedAmountSum"]);

        var sheet = await WorkbookAsync(await t.Sales.GetJsonAsync($"api/reports/receivablereport/export?year={Year}&month={Month}&salesId={t.SalesId}"));
        Assert.StartsWith("应收统计报表", (string)sheet.Cells[1, 1].Value);
        // Row 27, column 3 of the export is expected to hold the 800.00 received sum.
        Assert.Contains("800.00", (string)sheet.Cells[27, 3].Value);
    }

    #endregion
}
