/*
 * Drives the contract and order routes end to end through the shared fixture's app and checks
 * their answers, mostly the "code" and "msg" fields of the JSON body, plus a few rows read
 * straight from the database. Each test builds its own contract, order and lines on top of one
 * reference set (country, payment terms, charge type, discount, picture type, category, customer
 * and product). That set is made once per run and cached in a static field behind a semaphore. The
 * tests then walk a contract through submit, send back and confirmation, on to production,
 * allocation and the back-office repair operations, checking statuses, totals and refusal messages
 * at each step.
 */
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ellevik.Tests;

/// <summary>
/// Contracts, their payment terms, charges, discounts, files and settings; orders, order lines,
/// pictures, overview and copy; submit, confirm and send back; the back-office repair operations.
/// </summary>
[Collection("app")]
public class ContractOrderTests
{
    /// <summary>
    /// Allows one holder at a time, so only the first RefsAsync caller builds the reference data
    /// and the others wait for it.
    /// </summary>
    private static readonly SemaphoreSlim Gate = new(1, 1);
    /// <summary>
    /// Static because xUnit creates a new instance of the class for every test; the cache has to
    /// outlive a single instance to be shared.
    /// </summary>
    private static Refs _refs;
    /// <summary>
    /// The collection fixture: one running app and one test database shared by all tests in the
    /// "app" collection.
    /// </summary>
    private readonly AppFixture _app;

    /// <summary>
    /// xUnit injects the collection fixture through this constructor.
    /// </summary>
    public ContractOrderTests(AppFixture app) => _app = app;

    /// <summary>
    /// Client already signed in as the installed admin; every helper except PostFormAsync sends
    /// through it.
    /// </summary>
    private HttpClient Admin => _app.Admin;

    /// <summary>
    /// First eight hex digits of a new Guid, used as a suffix so names and numbers stay unique in a
    /// database that lives for the whole run.
    /// </summary>
    private static string U() => Guid.NewGuid().ToString("N")[..8];

    #region Reference data and helpers

    /// <summary>
    /// Ids, gids and names of the rows every test builds on, filled by CreateRefsAsync. BomPicking
    /// builds a partial copy that sets only CategoryGid, which is the only member NewProductAsync
    /// reads.
    /// </summary>
    private sealed class Refs
    {
        /// <summary>
        /// Database ids. UsdId and the payment ids are fixed values matching the rows the fixture
        /// inserts; the others are looked up after insert.
        /// </summary>
        public int CountryId, UsdId, StandardPaymentId, OtherPaymentId, ProgressId, ChargeTypeId, DiscountId, PictureTypeId, CategoryId;
        /// <summary>
        /// SystemName is the category's system name, used as the "s" filter on the list routes; the
        /// gids are 32-digit "N" strings, the form the routes take.
        /// </summary>
        public string SystemName, CategoryGid, CustomerGid, ProductGid, ProductNo;
    }

    /// <summary>
    /// Passes straight to the fixture, which returns null both for no row and for a NULL value.
    /// </summary>
    private Task<object> ScalarAsync(string sql, params (string name, object value)[] parameters)
        => _app.ScalarAsync(sql, parameters);

    /// <summary>
    /// Convert.ToInt32 turns a null from ScalarAsync into 0 instead of throwing, so a missing row
    /// shows up as id 0. A bigint count(*) is narrowed here as well.
    /// </summary>
    private async Task<int> IdAsync(string sql, params (string name, object value)[] parameters)
        => Convert.ToInt32(await ScalarAsync(sql, parameters));

    /// <summary>
    /// Sends as application/x-www-form-urlencoded through the given client and parses the body
    /// whatever the HTTP status, so callers check the "code" or "msg" in the JSON, not the status
    /// line.
    /// </summary>
    private async Task<JToken> PostFormAsync(HttpClient client, string url, Dictionary<string, string> form)
    {
        // Routes that bind from a form are called this way; the JSON helpers would not fill their
        // models.
        var response = await client.PostAsync(url, new FormUrlEncodedContent(form));
        return JToken.Parse(await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Always posts as the admin. With fileField left null only the text fields are sent, which is
    /// how products are created; with a file, bytes and mime must also be given.
    /// </summary>
    private async Task<JToken> PostMultipartAsync(string url, Dictionary<string, string> form, string fileField = null, string fileName = null, byte[] bytes = null, string mime = null)
    {
        using var content = new MultipartFormDataContent();
        // Each form entry becomes its own part named after its key, so keys such as
        // "Locales[0].LanguageId" or "Boms[0].Key" reach model binding as indexed fields.
        foreach (var pair in form)
            content.Add(new StringContent(pair.Value), pair.Key);
        if (fileField != null)
        {
            // The file part carries its own content type and file name, which the upload routes
            // check; the contract file test uses an .exe name to hit the refusal.
            var file = new ByteArrayContent(bytes);
            file.Headers.ContentType = new MediaTypeHeaderValue(mime);
            content.Add(file, fileField, fileName);
        }
        // The body is parsed as JSON whatever the status, like PostFormAsync.
        var response = await Admin.PostAsync(url, content);
        return JToken.Parse(await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// A small PNG image used as the order picture upload.
    /// </summary>
    private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

    /// <summary>
    /// Returns the shared reference set and builds it on first use. If CreateRefsAsync throws,
    /// _refs stays null and the next test tries again instead of seeing a half-built set.
    /// </summary>
    private async Task<Refs> RefsAsync()
    {
        await Gate.WaitAsync();
        try
        {
            // ??= assigns only when _refs is null, so later callers get the cached object without
            // touching the database.
            return _refs ??= await CreateRefsAsync();
        }
        finally
        {
            // Released in finally so a failed build does not leave every later test waiting on the
            // gate.
            Gate.Release();
        }
    }

    /// <summary>
    /// Builds the reference rows in dependency order: lookup rows straight in SQL (the fixture says
    /// no route creates them), then customer, category and product through their routes, so the
    /// rows look as the app itself makes them. Each name carries one tag, so a row can be found
    /// again by name right after the insert.
    /// </summary>
    private async Task<Refs> CreateRefsAsync()
    {
        var r = new Refs();
        var tag = U();
        // The country is inserted by SQL and then read back by its tagged name, because the insert
        // returns no id.
        await _app.ExecuteAsync("insert into \"Country\"(\"CountryName\",\"TwoLetterIsoCode\",\"ThreeLetterIsoCode\",\"Continent\",\"CountryId\",\"Published\",\"DisplayOrder\") values (@n,'MY','MYS','亚洲',0,true,1)", ("n", "马来西亚" + tag));
        r.CountryId = await IdAsync("select \"Id\" from \"Country\" where \"CountryName\"=@n", ("n", "马来西亚" + tag));
        // Contracts are made in this currency; Contract_IsCreatedEditedListedAndDeleted checks
        // that the detail shows "USD" and the fixture's rate of 7.2.
        r.UsdId = 2; // the fixture's USD
        // Inserts with ON CONFLICT DO NOTHING, so repeating it is harmless.
        await _app.EnsurePaymentTermsAsync();
        // Method 1 is one of those the fixture describes as needing no contract approval; method 3
        // is not, which Submit_WithANonStandardPaymentGoesToApproval uses to reach status 20.
        r.StandardPaymentId = 1;
        r.OtherPaymentId = 3;
        r.ProgressId = 1;
        // IsIncome false matches the isIncome=false filter the charge form is asked with in the
        // discount test.
        await _app.ExecuteAsync("insert into \"ChargeType\"(\"ChargeTypeName\",\"IsIncome\",\"Published\",\"DisplayOrder\") values (@n,false,true,1)", ("n", "运费" + tag));
        r.ChargeTypeId = await IdAsync("select \"Id\" from \"ChargeType\" where \"ChargeTypeName\"=@n", ("n", "运费" + tag));
        // The discount row holds currency 1, yet the discount list shows the contract's "USD", as
        // the discount test asserts.
        await _app.ExecuteAsync("insert into \"Discount\"(\"DiscountName\",\"CurrencyId\") values (@n,1)", ("n", "返利" + tag));
        r.DiscountId = await IdAsync("select \"Id\" from \"Discount\" where \"DiscountName\"=@n", ("n", "返利" + tag));
        // The 'Order' key group ties this type to order pictures; OrderPictures checks that its
        // name, which starts with "图纸", comes back on the uploaded picture.
        await _app.ExecuteAsync("insert into \"PictureType\"(\"PictureKeyGroup\",\"PictureTypeName\") values ('Order',@n)", ("n", "图纸" + tag));
        r.PictureTypeId = await IdAsync("select \"Id\" from \"PictureType\" where \"PictureTypeName\"=@n", ("n", "图纸" + tag));
        // warehouse 1 takes finished production and allocated batteries
        await _app.ExecuteAsync("insert into \"Warehouse\"(\"WarehouseNo\",\"WarehouseName\") select @n,@n where not exists (select 1 from \"Warehouse\" where \"Id\"=1)", ("n", "W" + tag));

        // customer, category and product through their routes
        var customerName = "ContractCustomer" + tag;
        // The create call returns no gid that is read here, so the gid is taken from the first
        // filter hit; the tagged name makes that hit this customer.
        await Admin.PostJsonAsync("api/customers/customer", new { CustomerName = customerName, Active = true, Locales = Array.Empty<object>() });
        r.CustomerGid = (string)(await Admin.GetJsonAsync("api/customers/customer/filter?searchText=" + customerName))[0]["value"];

        // Lowercase system name with the tag; it is the "s" filter for order, production and
        // purchase lists and the category of every order made by NewOrderAsync.
        r.SystemName = "cb" + tag;
        var category = await Admin.PostJsonAsync("api/products/productcategory", new
        {
            SystemName = r.SystemName, Name = "汽车电池" + tag, ProductNameEnable = true, PriceEnable = true, ProductCostEnable = true,
            WeightEnable = true, Published = true, Locales = Array.Empty<object>(), SelectParentProductCategory = Array.Empty<string>()
        });
        // Asserted here because later id lookups by system name would return 0 instead of failing
        // if the category were not created.
        Assert.Equal(200, (int)category["code"]);
        r.CategoryId = await IdAsync("select \"Id\" from \"ProductCategory\" where \"SystemName\"=@s", ("s", r.SystemName));
        // The route takes the category by gid, so its Guid is read and formatted as 32 digits
        // without dashes.
        r.CategoryGid = ((Guid)await ScalarAsync("select \"Gid\" from \"ProductCategory\" where \"Id\"=@i", ("i", r.CategoryId))).ToString("N");
        // Two production types for the category, one self-produced and one not, both with BOM slot
        // 0. With them, confirming a contract gives both a production task and a purchase row for
        // the batch, as SubmittedContract checks.
        await _app.ExecuteAsync("insert into \"ProductionType\"(\"ProductionTypeName\",\"ProductCategoryId\",\"OrderCategoryId\",\"CategoryBomId\",\"SelfProduction\",\"DisplayOrder\") values ('组装',@c,@c,0,true,1),('外购',@c,@c,0,false,2)", ("c", r.CategoryId));

        r.ProductNo = "BAT-" + tag;
        // The main product every ready contract sells at 80 × 10.
        r.ProductGid = await NewProductAsync(r, r.ProductNo);
        // Runs once per run, before any test confirms a contract.
        await EnsureLeadOffersAsync(r);
        return r;
    }

    /// <summary>
    /// Creates a product in r's category through the multipart route and returns its gid from the
    /// response. Weight 10 is what makes a 10-unit line weigh "100" in OrderLines.
    /// </summary>
    private async Task<string> NewProductAsync(Refs r, string productNo)
    {
        var product = await PostMultipartAsync("api/products/product", new Dictionary<string, string>
        {
            ["ProductCategoryGid"] = r.CategoryGid, ["SelectProductCategory"] = r.CategoryGid, ["ProductNo"] = productNo,
            ["ProductName"] = productNo, ["Weight"] = "10", ["NetWeight"] = "8", ["Published"] = "true", ["Locales[0].LanguageId"] = "1"
        });
        // A failed create has no data.gid, so the assert gives a clearer failure than the null
        // lookup below.
        Assert.Equal(200, (int)product["code"]);
        return (string)product["data"]["gid"];
    }

    /// <summary>Product P-Lead-1# with submitted offers of suppliers 2 (CNY) and 1 (USD), as the quotation routes make them.</summary>
    private async Task EnsureLeadOffersAsync(Refs r)
    {
        // The lead product is made only when no product with that number exists.
        if (await ScalarAsync("select \"Id\" from \"Product\" where \"ProductNo\"='P-Lead-1#' limit 1") == null)
            await NewProductAsync(r, "P-Lead-1#");
        // With more than one row of that number, the lowest id is used, so repeated runs on the
        // same database pick the same product.
        var leadId = await IdAsync("select \"Id\" from \"Product\" where \"ProductNo\"='P-Lead-1#' order by \"Id\" limit 1");
        // Adds suppliers until at least two exist, since the offers below are made for supplier
        // ids 1 and 2.
        for (var n = await IdAsync("select count(*) from \"Supplier\""); n < 2; n++)
            await Admin.PostJsonAsync("api/suppliers/supplier", new { SupplierName = "Supplier" + U(), Locales = Array.Empty<object>() });
        // One offer per supplier at the given price; the prices are sent as query text to
        // AddProductPrice.
        foreach (var (supplierId, price) in new[] { (2, "16.5"), (1, "2.2") })
        {
            // Counts submitted offers (status 20) whose price range covers 0 for this supplier and
            // the lead product. A match skips the supplier, so calling this again adds no
            // duplicate quotations.
            var offers = await IdAsync("select count(*) from \"SupplierProductPrice\" spp join \"SupplierQuotation\" sq on sq.\"Id\"=spp.\"SupplierQuotationId\" where sq.\"SupplierId\"=@s and sq.\"SupplierQuotationStatusId\"=20 and sq.\"AreaMinPrice\"<=0 and sq.\"AreaMaxPrice\">=0 and spp.\"ProductId\"=@p",
                ("s", supplierId), ("p", leadId));
            if (offers > 0)
                continue;
            // The quotation form takes the supplier by gid, read from its row and formatted
            // without dashes.
            var supplierGid = ((Guid)await ScalarAsync("select \"Gid\" from \"Supplier\" where \"Id\"=@i", ("i", supplierId))).ToString("N");
            // A unique description is the only handle on the new quotation, as the form post's
            // answer is not read.
            var tag = "lead" + U();
            await PostFormAsync(Admin, "api/suppliers/supplierquotation", new Dictionary<string, string>
            {
                ["SelectedSupplier.Value"] = supplierGid, ["SystemName"] = r.SystemName, ["CurrencyId"] = "1",
                ["AreaMinPrice"] = "0", ["AreaMaxPrice"] = "100000", ["Description"] = tag
            });
            // Finds the quotation just posted by its tagged description.
            var quotationId = await IdAsync("select \"Id\" from \"SupplierQuotation\" where \"Description\"=@d", ("d", tag));
            // The product is priced before submit; both steps must answer 200 or the offer would
            // not count as submitted.
            Assert.Equal(200, (int)(await Admin.GetJsonAsync($"api/suppliers/supplierquotation/AddProductPrice?supplierQuotationId={quotationId}&productId={leadId}&price={price}"))["code"]);
            Assert.Equal(200, (int)(await Admin.GetJsonAsync($"api/suppliers/supplierquotation/submit/{quotationId}"))["code"]);
        }
    }

    /// <summary>
    /// Creates a draft contract in USD for the shared customer, or the given one, in the reference
    /// country, and returns its gid and generated number.
    /// </summary>
    private async Task<(string gid, string no)> NewContractAsync(Refs r, string customerGid = null)
    {
        // "HT-" plus a unique tag, so searches by number find exactly one contract.
        var no = "HT-" + U();
        var result = await Admin.PostJsonAsync("api/contracts/contract", new
        {
            ContractNo = no, ContractName = "合同" + no, CurrencyId = r.UsdId, TradeTermsId = 4,
            SelectedCustomer = new { Value = customerGid ?? r.CustomerGid }, SelectedCountry = new { Value = r.CountryId.ToString() },
            Attributes = Array.Empty<object>()
        });
        // Fails here rather than with a null gid further on.
        Assert.Equal(200, (int)result["code"]);
        return ((string)result["data"]["gid"], no);
    }

    /// <summary>
    /// Creates an order of the given category (the shared one by default) under the contract and
    /// returns the new order's gid and number.
    /// </summary>
    private async Task<(string gid, string no)> NewOrderAsync(Refs r, string contractGid, string systemName = null)
    {
        // The create answer carries no order gid, so the order is read back from the contract's
        // order list.
        var result = await Admin.PostJsonAsync("api/orders/order", new { ContractGid = contractGid, SystemName = systemName ?? r.SystemName, SelfProduced = true, PlannedCompletionDate = "2027-01-20" });
        Assert.Equal(200, (int)result["code"]);
        // Takes the last order of the contract; on a fresh contract that is the only one.
        var order = (await Admin.GetJsonAsync("api/orders/order/contractorder/" + contractGid))["dataList"].Last;
        return ((string)order["orderGid"], (string)order["orderNo"]);
    }

    /// <summary>
    /// Adds one line at the given unit price and quantity; the line amount is price × quantity,
    /// e.g. 80 × 10 = 800.
    /// </summary>
    private async Task<JToken> AddLineAsync(string orderGid, string productGid, decimal price, decimal quantity)
        => await Admin.PostJsonAsync("api/orders/orderproduct", new { OrderGid = orderGid, ProductGid = productGid, ContractPrice = price, SalesQuantity = quantity });

    /// <summary>
    /// Posts a payment term as a form; the amount goes in FreightPremium. Method defaults to the
    /// standard one and progress type to the reference one.
    /// </summary>
    private async Task<JToken> AddPaymentAsync(Refs r, string contractGid, decimal amount, int? paymentMethodId = null)
        => await PostFormAsync(Admin, "api/finance/payment", new Dictionary<string, string>
        {
            ["ContractGid"] = contractGid, ["PaymentMethodId"] = (paymentMethodId ?? r.StandardPaymentId).ToString(),
            ["ProgressPaymentId"] = r.ProgressId.ToString(), ["FreightPremium"] = amount.ToString(), ["Deadline"] = "30"
        });

    /// <summary>The customer-library row of the product is approved through its audit route, so submitting needs no approval.</summary>
    private async Task ApproveCustomerProductAsync(string customerGid, string productNo)
    {
        // Adding a line puts the product in the customer's library; the row for the product number
        // is looked up there in the shared category.
        var rows = (await Admin.GetJsonAsync($"api/customers/customerproduct/list?customerGid={customerGid}&s={(await RefsAsync()).SystemName}"))["dataSource"];
        // First throws if the library has no row for the product number, which fails the test at
        // this step.
        var id = (int)rows.First(x => (string)x["productNo"] == productNo)["id"];
        // The audit route takes the library row's numeric id, not a gid.
        Assert.Equal(200, (int)(await Admin.GetJsonAsync("api/customers/customerproduct/AuditPass?customerProductId=" + id))["code"]);
    }

    /// <summary>
    /// Contract detail by gid; totalMoney, contractStatusId and contractBatch are read from here
    /// throughout.
    /// </summary>
    private async Task<JToken> DetailAsync(string contractGid) => await Admin.GetJsonAsync("api/contracts/contract/detail/" + contractGid);

    /// <summary>A contract with one order line of 80 × 10 and one standard payment of 800, ready to submit.</summary>
    private async Task<(string contract, string contractNo, string order, string orderNo)> ReadyContractAsync(Refs r)
    {
        // Each part comes from the helpers, so the total is 80 × 10 = 800 and the single payment
        // of 800 matches it, which submit requires.
        var (contract, contractNo) = await NewContractAsync(r);
        var (order, orderNo) = await NewOrderAsync(r, contract);
        Assert.Equal(200, (int)(await AddLineAsync(order, r.ProductGid, 80, 10))["code"]);
        // Done before the payment so submit does not stop on an unapproved library row.
        await ApproveCustomerProductAsync(r.CustomerGid, r.ProductNo);
        Assert.Equal(200, (int)(await AddPaymentAsync(r, contract, 800))["code"]);
        return (contract, contractNo, order, orderNo);
    }

    #endregion

    /// <summary>
    /// Covers create, edit, detail, the list and filter routes, then delete.
    /// </summary>
    [Fact]
    public async Task Contract_IsCreatedEditedListedAndDeleted()
    {
        var r = await RefsAsync();
        // The blank form already carries the signed-in user's real name and the currency list.
        var form = await Admin.GetJsonAsync("api/contracts/contract/create");
        Assert.Equal("管理员", (string)form["realname"]);
        Assert.Contains(form["currencyList"], c => (string)c["value"] == r.UsdId.ToString());

        var (gid, no) = await NewContractAsync(r);
        // The put resends the whole contract: number, currency, customer and country as well as
        // the new name.
        var put = await Admin.PutJsonAsync("api/contracts/contract/" + gid, new
        {
            Gid = gid, ContractNo = no, ContractName = "改名", CurrencyId = r.UsdId, TradeTermsId = 1,
            SelectedCustomer = new { Value = r.CustomerGid }, SelectedCountry = new { Value = r.CountryId.ToString() }, Attributes = Array.Empty<object>()
        });
        Assert.Equal(200, (int)put["code"]);

        var detail = await DetailAsync(gid);
        Assert.Equal("改名", (string)detail["contractName"]);
        Assert.Equal("USD", (string)detail["currencyCode"]);
        Assert.Equal(r.CustomerGid, (string)detail["customerGid"]);
        // 10 is the status of a contract never submitted, also checked after refusals and
        // send-back.
        Assert.Equal(10, (int)detail["contractStatusId"]);
        // Rate 7.2 is the one the fixture inserted for USD.
        Assert.Equal(7.2m, (decimal)detail["rate"]);

        var edit = await Admin.GetJsonAsync("api/contracts/contract/" + gid);
        Assert.Equal(r.CustomerGid, (string)edit["selectedCustomer"]["value"]);

        // Searching by the unique number gives exactly one row, so Single holds.
        var mine = await Admin.GetJsonAsync("api/contracts/contract/list?type=1&searchText=" + no);
        Assert.Equal(no, (string)mine["dataSource"].Single()["contractNo"]);
        Assert.Contains((await Admin.GetJsonAsync("api/contracts/contract/customerlist?customerGid=" + r.CustomerGid))["dataSource"], c => (string)c["gid"] == gid);
        Assert.Contains(await Admin.GetJsonAsync("api/contracts/contract/filter?searchText=" + no), c => (string)c["value"] == gid);
        Assert.Equal("草稿", (string)(await Admin.GetJsonAsync("api/contracts/contract/listpre?type=10"))["panelHeadTitle"]);
        // Posted with an empty body; only the 200 answer is checked.
        Assert.Equal(200, (int)(await Admin.PostJsonAsync("api/contracts/contract/batch", new { }))["code"]);

        Assert.Equal(200, (int)(await Admin.DeleteJsonAsync("api/contracts/contract/" + gid))["code"]);
        // After delete, the edit route answers 404 for the same gid.
        Assert.Equal(404, (int)(await Admin.GetJsonAsync("api/contracts/contract/" + gid))["code"]);
    }

    [Fact]
    public async Task Contract_RoutesRefuseMissingNumberAndUnknownContracts()
    {
        var r = await RefsAsync();
        // Number empty, all else present, so the message names the missing number.
        var empty = await Admin.PostJsonAsync("api/contracts/contract", new { ContractNo = "", SelectedCustomer = new { Value = r.CustomerGid }, Attributes = Array.Empty<object>() });
        Assert.Equal("合同编号不能为空", (string)empty["msg"]);
        // A fresh Guid matches no contract, so every route answers 404 rather than failing.
        var unknown = Guid.NewGuid().ToString("N");
        Assert.Equal(404, (int)(await Admin.GetJsonAsync("api/contracts/contract/" + unknown))["code"]);
        Assert.Equal(404, (int)(await Admin.PutJsonAsync("api/contracts/contract/" + unknown, new { ContractNo = "X", Attributes = Array.Empty<object>() }))["code"]);
        Assert.Equal(404, (int)(await Admin.DeleteJsonAsync("api/contracts/contract/" + unknown))["code"]);
        Assert.Equal(404, (int)(await DetailAsync(unknown))["code"]);
    }

    /// <summary>
    /// Payment terms sit on the contract and are checked against the order lines' total of 100 × 5
    /// = 500.
    /// </summary>
    [Fact]
    public async Task PaymentTerms_AreAddedEditedAndRemoved()
    {
        var r = await RefsAsync();
        var (contract, _) = await NewContractAsync(r);
        var (order, _) = await NewOrderAsync(r, contract);
        await AddLineAsync(order, r.ProductGid, 100, 5);

        // The blank form suggests the unpaid part of the total: 500 with no payment yet.
        var blank = await Admin.GetJsonAsync("api/finance/payment/create?contractGid=" + contract);
        Assert.Equal(500m, (decimal)blank["freightPremium"]);
        Assert.Contains(blank["paymentMethodList"], m => (string)m["value"] == r.OtherPaymentId.ToString());

        Assert.Equal(200, (int)(await AddPaymentAsync(r, contract, 200))["code"]);
        var list = await Admin.GetJsonAsync("api/finance/payment/list?contractGid=" + contract);
        // A draft contract's payments can be changed, so canModify is true.
        Assert.True((bool)list["canModify"]);
        var id = (int)list["items"].Single()["id"];
        Assert.Equal(200m, (decimal)list["items"][0]["freightPremium"]);
        Assert.Equal("USD", (string)list["items"][0]["currency"]);
        // After a payment of 200 the suggestion drops to 500 − 200 = 300.
        Assert.Equal(300m, (decimal)(await Admin.GetJsonAsync("api/finance/payment/create?contractGid=" + contract))["freightPremium"]);

        var put = await Admin.PutJsonAsync("api/finance/payment/" + id, new { ContractGid = contract, PaymentMethodId = r.StandardPaymentId, ProgressPaymentId = r.ProgressId, FreightPremium = 450m, Deadline = 10 });
        Assert.Equal(200, (int)put["code"]);
        // The single-payment route also takes the contract gid, and returns the edited 450.
        Assert.Equal(450m, (decimal)(await Admin.GetJsonAsync($"api/finance/payment/{id}?contractGid={contract}"))["freightPremium"]);

        // another contract's guid cannot touch this payment; unknown contracts are refused
        var (other, _) = await NewContractAsync(r);
        // The id exists but belongs to a different contract, so both delete and put answer 404 and
        // the payment stays.
        Assert.Equal(404, (int)(await Admin.DeleteJsonAsync($"api/finance/payment/{id}?contractGid={other}"))["code"]);
        Assert.Equal(404, (int)(await Admin.PutJsonAsync("api/finance/payment/" + id, new { ContractGid = other, FreightPremium = 1m }))["code"]);
        // A random contract gid makes adding a payment answer 404.
        Assert.Equal(404, (int)(await AddPaymentAsync(r, Guid.NewGuid().ToString("N"), 1))["code"]);

        Assert.Equal(200, (int)(await Admin.DeleteJsonAsync($"api/finance/payment/{id}?contractGid={contract}"))["code"]);
        // The list is empty after the one payment is deleted.
        Assert.Empty((await Admin.GetJsonAsync("api/finance/payment/list?contractGid=" + contract))["items"]);
    }

    /// <summary>
    /// The contract total is the lines' sum less discounts; charges are booked apart.
    /// </summary>
    [Fact]
    public async Task Discounts_LowerTheContractTotalAndChargesAreKept()
    {
        var r = await RefsAsync();
        var (contract, _) = await NewContractAsync(r);
        var (order, _) = await NewOrderAsync(r, contract);
        await AddLineAsync(order, r.ProductGid, 80, 10);
        // 80 × 10 = 800 before any discount.
        Assert.Equal(800m, (decimal)(await DetailAsync(contract))["totalMoney"]);

        Assert.Contains((await Admin.GetJsonAsync("api/contract/discount/create?contractGid=" + contract))["discountList"], d => (string)d["value"] == r.DiscountId.ToString());
        await PostFormAsync(Admin, "api/contract/discount", new Dictionary<string, string> { ["ContractGid"] = contract, ["DiscountId"] = r.DiscountId.ToString(), ["DiscountMoney"] = "50" });
        // A discount of 50 brings the total to 800 − 50 = 750.
        Assert.Equal(750m, (decimal)(await DetailAsync(contract))["totalMoney"]);
        var discount = (await Admin.GetJsonAsync("api/contract/discount/list?contractGid=" + contract))["contractDiscounts"].Single();
        Assert.Equal("USD", (string)discount["currencyCode"]);
        var discountId = (int)discount["id"];
        await Admin.PutJsonAsync("api/contract/discount/" + discountId, new { Id = discountId, ContractGid = contract, DiscountId = r.DiscountId, DiscountMoney = 120m });
        // Editing the discount to 120 gives 800 − 120 = 680, so the total is recomputed, not
        // reduced again from 750.
        Assert.Equal(680m, (decimal)(await DetailAsync(contract))["totalMoney"]);
        await Admin.DeleteJsonAsync($"api/contract/discount/{discountId}?contractGid={contract}");
        // Removing the discount restores 800.
        Assert.Equal(800m, (decimal)(await DetailAsync(contract))["totalMoney"]);

        Assert.Contains((await Admin.GetJsonAsync($"api/contract/charge/create?contractGid={contract}&isIncome=false"))["chargeTypeList"], c => (string)c["value"] == r.ChargeTypeId.ToString());
        // The charge is sent in currency 1 and listed as "CNY", while the contract itself is in
        // USD.
        await PostFormAsync(Admin, "api/contract/charge", new Dictionary<string, string> { ["ContractGid"] = contract, ["ChargeTypeId"] = r.ChargeTypeId.ToString(), ["ChargeMoney"] = "120", ["CurrencyId"] = "1" });
        var charges = await Admin.GetJsonAsync("api/contract/charge/list?contractGid=" + contract);
        Assert.True((bool)charges["deletable"]);
        var charge = charges["contractCharges"].Single();
        Assert.Equal(120m, (decimal)charge["chargeMoney"]);
        Assert.Equal("CNY", (string)charge["currencyCode"]);
        var chargeId = (int)charge["id"];
        // The edit changes both amount and currency; both are read back below.
        await Admin.PutJsonAsync("api/contract/charge/" + chargeId, new { Id = chargeId, ContractGid = contract, ChargeTypeId = r.ChargeTypeId, ChargeMoney = 130m, CurrencyId = r.UsdId });
        Assert.Equal(130m, (decimal)(await Admin.GetJsonAsync($"api/contract/charge/{chargeId}?contractGid={contract}"))["chargeMoney"]);
        Assert.Equal(r.UsdId, (int)(await Admin.GetJsonAsync($"api/contract/charge/{chargeId}?contractGid={contract}"))["currencyId"]);

        var (other, _) = await NewContractAsync(r);
        // A charge id with another contract's gid is refused, as with payments.
        Assert.Equal(404, (int)(await Admin.DeleteJsonAsync($"api/contract/charge/{chargeId}?contractGid={other}"))["code"]);
        // Id 0 matches no discount, so delete answers 404.
        Assert.Equal(404, (int)(await Admin.DeleteJsonAsync($"api/contract/discount/0?contractGid={contract}"))["code"]);
        Assert.Equal(200, (int)(await Admin.DeleteJsonAsync($"api/contract/charge/{chargeId}?contractGid={contract}"))["code"]);
        Assert.Empty((await Admin.GetJsonAsync("api/contract/charge/list?contractGid=" + contract))["contractCharges"]);
    }

    /// <summary>
    /// File upload, listing and deletion on a contract, and the log entry written at contract
    /// creation.
    /// </summary>
    [Fact]
    public async Task ContractDocuments_AreUploadedListedAndDeletedAndTheLogIsKept()
    {
        var r = await RefsAsync();
        var (contract, _) = await NewContractAsync(r);
        // Sent in the multipart field "files" as a text file; the listed title is the original
        // file name and the url ends with it.
        var upload = await PostMultipartAsync("api/contract/docfile/" + contract, new Dictionary<string, string>(), "files", "spec.txt", "contract terms"u8.ToArray(), "text/plain");
        Assert.Equal(200, (int)upload["code"]);
        var list = await Admin.GetJsonAsync("api/contract/docfile/list?contractGid=" + contract);
        // A draft contract's files can be deleted, so deletable is true.
        Assert.True((bool)list["deletable"]);
        var file = list["contractDocFiles"].Single();
        Assert.Equal("spec.txt", (string)file["fileTitle"]);
        Assert.EndsWith("/spec.txt", (string)file["fileUrl"]);

        // An .exe file is refused with the upload-failed message.
        var refused = await PostMultipartAsync("api/contract/docfile/" + contract, new Dictionary<string, string>(), "files", "tool.exe", new byte[] { 1 }, "application/octet-stream");
        Assert.Equal("文件上传失败", (string)refused["msg"]);
        // An unknown contract gid answers 404 even for an allowed file type.
        Assert.Equal(404, (int)(await PostMultipartAsync("api/contract/docfile/" + Guid.NewGuid().ToString("N"), new Dictionary<string, string>(), "files", "a.txt", new byte[] { 1 }, "text/plain"))["code"]);

        Assert.Equal(200, (int)(await Admin.DeleteJsonAsync("api/contract/docfile/" + (string)file["gid"]))["code"]);
        Assert.Empty((await Admin.GetJsonAsync("api/contract/docfile/list?contractGid=" + contract))["contractDocFiles"]);
        // Deleting the same file gid again answers 404.
        Assert.Equal(404, (int)(await Admin.DeleteJsonAsync("api/contract/docfile/" + (string)file["gid"]))["code"]);

        var log = await Admin.GetJsonAsync("api/contract/log/list?contractGid=" + contract);
        // The creation entry names the admin by real name.
        Assert.Contains(log["dataSource"], l => (string)l["fullMessage"] == "创建合同信息" && (string)l["realname"] == "管理员");
    }

    [Fact]
    public async Task ContractSettingsAndAttributes_AreKeptAndShownOnTheContract()
    {
        var r = await RefsAsync();
        // Both flags are saved, read back, and then turned off again, since every test shares one
        // running app and its settings.
        Assert.Equal(200, (int)(await Admin.PostJsonAsync("api/contractsettings/Post", new { AutoContractNoEnabled = true, StartDateEnabled = true }))["code"]);
        var settings = await Admin.GetJsonAsync("api/contractsettings/Get");
        Assert.True((bool)settings["autoContractNoEnabled"]);
        Assert.True((bool)settings["startDateEnabled"]);
        await Admin.PostJsonAsync("api/contractsettings/Post", new { AutoContractNoEnabled = false, StartDateEnabled = false });

        // A key not starting with "contract_" is refused with this message.
        var bad = await Admin.PostJsonAsync("api/contractsettings/PostAttribute", new { Name = "x", Key = "payment_terms", AttributeControlTypeId = 1 });
        Assert.Equal("Key必须以“contract_”开头命名", (string)bad["msg"]);

        var name = "结算方式" + U();
        // An empty key makes the route name the attribute "contract_attribute_" plus its id, as
        // the next assert checks.
        Assert.Equal(200, (int)(await Admin.PostJsonAsync("api/contractsettings/PostAttribute", new { Name = name, Key = "", AttributeControlTypeId = 1, ListShow = true }))["code"]);
        // Found by its tagged name among all attributes.
        var attribute = (await Admin.GetJsonAsync("api/contractsettings/GetAttributeList"))["items"].Single(a => (string)a["name"] == name);
        var id = (int)attribute["id"];
        Assert.Equal("contract_attribute_" + id, (string)attribute["key"]);
        // Adds the value "Net30" marked as preselected; the route answers 200.
        Assert.Equal(200, (int)(await Admin.GetJsonAsync($"api/contractsettings/AddAttributeValue?contractAttributeId={id}&name=Net30&isPreSelected=true&displayOrder=1"))["code"]);
        var full = await Admin.GetJsonAsync("api/contractsettings/GetAttribute?id=" + id);
        // ListShow sent on create comes back as listDisplay.
        Assert.True((bool)full["listDisplay"]);
        var value = full["items"].Single();
        Assert.Equal("Net30", (string)value["name"]);

        // the contract form offers the attribute; a saved value is shown in the contract detail
        var form = await Admin.GetJsonAsync("api/contracts/contract/create");
        // The contract form offers the attribute under its key, with "Net30" among its values.
        Assert.Contains(form["attributes"], a => (string)a["key"] == "contract_attribute_" + id && a["values"].Any(v => (string)v["text"] == "Net30"));
        var (contract, no) = await NewContractAsync(r);
        // The attribute value is saved through the contract put, keyed by the attribute's key.
        await Admin.PutJsonAsync("api/contracts/contract/" + contract, new
        {
            Gid = contract, ContractNo = no, CurrencyId = r.UsdId, SelectedCustomer = new { Value = r.CustomerGid },
            Attributes = new[] { new { Key = "contract_attribute_" + id, Value = "Net30" } }
        });
        // The detail shows the attribute by name with the saved value.
        Assert.Contains((await DetailAsync(contract))["contractAttributes"], a => (string)a["name"] == name && (string)a["value"] == "Net30");

        // renaming the key moves the stored values with it
        var newKey = "contract_terms_" + U();
        // Changing the key keeps the value on the contract; the list then shows it under a field
        // named after the new key.
        Assert.Equal(200, (int)(await Admin.PostJsonAsync("api/contractsettings/PostAttribute", new { Id = id, Name = name, Key = newKey, AttributeControlTypeId = 1 }))["code"]);
        Assert.Contains((await DetailAsync(contract))["contractAttributes"], a => (string)a["name"] == name && (string)a["value"] == "Net30");
        Assert.Contains((await Admin.GetJsonAsync("api/contracts/contract/list?type=1&searchText=" + no))["dataSource"], c => (string)c[newKey] == "Net30");

        // Deleting the value twice answers 200 and then 404.
        Assert.Equal(200, (int)(await Admin.GetJsonAsync("api/contractsettings/DeleteAttributeValue?contractAttributeValueId=" + (int)value["id"]))["code"]);
        Assert.Equal(404, (int)(await Admin.GetJsonAsync("api/contractsettings/DeleteAttributeValue?contractAttributeValueId=" + (int)value["id"]))["code"]);
        // Once the attribute is gone, adding a value to it answers 404.
        Assert.Equal(200, (int)(await Admin.GetJsonAsync("api/contractsettings/DeleteAttribute?id=" + id))["code"]);
        Assert.Equal(404, (int)(await Admin.GetJsonAsync($"api/contractsettings/AddAttributeValue?contractAttributeId={id}&name=x"))["code"]);
    }

    /// <summary>
    /// An order is bound to a category under its contract; a second order of the same kind is
    /// refused.
    /// </summary>
    [Fact]
    public async Task Orders_AreMadeOnePerCategoryEditedListedAndDeleted()
    {
        var r = await RefsAsync();
        var (contract, contractNo) = await NewContractAsync(r);
        // The blank order form names the contract by number and defaults to self-produced.
        var blank = await Admin.GetJsonAsync("api/orders/order/create?contractGid=" + contract);
        Assert.Equal(contractNo, (string)blank["selectedContract"]["text"]);
        Assert.True((bool)blank["selfProduced"]);

        var (order, orderNo) = await NewOrderAsync(r, contract);
        // Same contract and category as the order above, so the route refuses it with the
        // duplicate message.
        var duplicate = await Admin.PostJsonAsync("api/orders/order", new { ContractGid = contract, SystemName = r.SystemName, PlannedCompletionDate = "2027-01-20" });
        Assert.Equal("同一业务类型，相同生产地或外采购订单不能重复添加", (string)duplicate["msg"]);
        // A random contract gid answers 404.
        Assert.Equal(404, (int)(await Admin.PostJsonAsync("api/orders/order", new { ContractGid = Guid.NewGuid().ToString("N"), SystemName = r.SystemName }))["code"]);

        var edit = await Admin.GetJsonAsync($"api/orders/order/{order}?contractGid={contract}");
        Assert.Equal(r.SystemName, (string)edit["systemName"]);
        // A draft order can be changed, so unlockOperate is true.
        Assert.True((bool)edit["unlockOperate"]);
        // The edit moves the planned date and adds a description; the detail and edit routes show
        // both below.
        var put = await Admin.PutJsonAsync("api/orders/order/" + order, new { Gid = order, ContractGid = contract, OrderNo = orderNo, SystemName = r.SystemName, PlannedCompletionDate = "2027-02-01", Description = "加急" });
        Assert.Equal(200, (int)put["code"]);

        var detail = await Admin.GetJsonAsync("api/orders/order/detail/" + order);
        Assert.Equal(orderNo, (string)detail["orderNo"]);
        Assert.Equal("2027-02-01", (string)detail["plannedCompletionDate"]);
        // 10 is the status of an order on a draft contract; it is checked again after send-back
        // and repairs.
        Assert.Equal(10, (int)detail["orderStatusId"]);
        Assert.Equal("加急", (string)(await Admin.GetJsonAsync($"api/orders/order/{order}?contractGid={contract}"))["description"]);

        // Filtered by category system name and the unique order number, so Single holds.
        var list = await Admin.GetJsonAsync($"api/orders/order/list?type=1&s={r.SystemName}&searchText={orderNo}");
        Assert.Equal(contractNo, (string)list["dataSource"].Single()["contractNo"]);
        Assert.NotEmpty((await Admin.GetJsonAsync("api/orders/order/listpre?type=10"))["headerData"]);
        // This route answers with a bare JSON array, not an object.
        Assert.IsType<JArray>(await Admin.GetJsonAsync("api/orders/ordersupervisor/GetList?type=3"));

        Assert.Equal(200, (int)(await Admin.DeleteJsonAsync("api/orders/order/" + order))["code"]);
        // The order detail answers 404 once the order is deleted.
        Assert.Equal(404, (int)(await Admin.GetJsonAsync("api/orders/order/detail/" + order))["code"]);
    }

    /// <summary>
    /// Line picking and how the contract total follows adding, editing and removing lines.
    /// </summary>
    [Fact]
    public async Task OrderLines_ArePickedAndTotalsFollow()
    {
        var r = await RefsAsync();
        var (contract, _) = await NewContractAsync(r);
        var (order, _) = await NewOrderAsync(r, contract);

        var pre = await Admin.GetJsonAsync("api/orders/orderproduct/SelectProductListPre?orderGid=" + order);
        // A new order starts its picker on the customer library.
        Assert.Equal("customerProducts", (string)pre["productCategoryStatus"]);
        var finished = await Admin.GetJsonAsync($"api/orders/orderproduct/SelectProductList?orderGid={order}&productCategoryStatus=finishedProducts");
        Assert.Contains(finished["dataSource"], p => (string)p["productGid"] == r.ProductGid);
        // The reference category has no basic configuration BOM, so this route answers the plain
        // string "next"; BomPicking shows the list it gives when one exists.
        Assert.Equal("next", (string)await Admin.GetJsonAsync("api/orders/orderproduct/SelectBomProductList?orderGid=" + order));
        // The line form shows the product number and the contract currency.
        var blank = await Admin.GetJsonAsync($"api/orders/orderproduct/create?orderGid={order}&productGid={r.ProductGid}");
        Assert.Equal(r.ProductNo, (string)blank["productNo"]);
        Assert.Equal("USD", (string)blank["currencyCode"]);

        var added = await AddLineAsync(order, r.ProductGid, 80, 10);
        // The added line's answer reports the contract gid under "contractId".
        Assert.Equal(contract, (string)added["data"]["contractId"]);
        Assert.Equal(800m, (decimal)(await DetailAsync(contract))["totalMoney"]);

        var detail = await Admin.GetJsonAsync("api/orders/orderproduct/GetDetail?orderGid=" + order);
        // The formatted total wraps the code and amount in a money span; weight 10 × 10 units
        // gives "100".
        Assert.Equal("<span class=\"money\">USD 800.00</span>", (string)detail["totalMoney"]);
        Assert.Equal("100", (string)detail["totalWeight"]);
        var row = detail["orderProductDisplayFieldPagedListModel"]["dataSource"].Single();
        Assert.Equal(800m, (decimal)row["amount"]);
        var lineId = (int)row["id"];

        // adding a product also puts it in the customer's library
        var library = await Admin.GetJsonAsync($"api/orders/orderproduct/SelectProductList?orderGid={order}&productCategoryStatus=customerProducts");
        Assert.Contains(library["dataSource"], p => (string)p["productGid"] == r.ProductGid);

        // A second product of the same category for a line of 20 × 5 = 100, making 800 + 100 =
        // 900.
        var second = await NewProductAsync(r, "BAT-" + U());
        await AddLineAsync(order, second, 20, 5);
        Assert.Equal(900m, (decimal)(await DetailAsync(contract))["totalMoney"]);
        // Editing the first line to 50 × 4 = 200 gives 200 + 100 = 300.
        Assert.Equal(200, (int)(await Admin.PutJsonAsync("api/orders/orderproduct/" + lineId, new { Id = lineId, OrderGid = order, ProductGid = r.ProductGid, ContractPrice = 50m, SalesQuantity = 4m }))["code"]);
        Assert.Equal(300m, (decimal)(await DetailAsync(contract))["totalMoney"]);
        var edit = await Admin.GetJsonAsync($"api/orders/orderproduct/{lineId}?orderGid={order}");
        Assert.Equal(50m, (decimal)edit["contractPrice"]);

        var lines = await Admin.GetJsonAsync("api/orders/orderproduct/GetProductDisplayFieldList?orderGid=" + order);
        Assert.Equal(2, lines["dataSource"].Count());
        // The second line's id is whichever of the two rows is not the edited one.
        var secondId = (int)lines["dataSource"].Single(x => (int)x["id"] != lineId)["id"];
        // Posting the ids in a new order moves the second line to the top of the list.
        Assert.Equal(200, (int)(await Admin.PostJsonAsync("api/orders/orderproduct/drag", new { DataSource = new[] { new { id = secondId }, new { id = lineId } } }))["code"]);
        Assert.Equal(secondId, (int)(await Admin.GetJsonAsync("api/orders/orderproduct/GetProductDisplayFieldList?orderGid=" + order))["dataSource"][0]["id"]);
        Assert.NotEmpty((await Admin.GetJsonAsync("api/orders/orderproduct/GetProductDisplayFieldListHead?orderGid=" + order))["headerData"]);

        // the library picker (customer products on audit) answers for the order's category
        Assert.Equal(r.CategoryId, (int)(await Admin.GetJsonAsync("api/orders/orderproduct/GetList?orderGid=" + order))["productCategoryId"]);

        // An unknown product gid answers 404.
        Assert.Equal(404, (int)(await AddLineAsync(order, Guid.NewGuid().ToString("N"), 1, 1))["code"]);
        // Line id 0 does not exist in the order, so delete answers 404.
        Assert.Equal(404, (int)(await Admin.DeleteJsonAsync($"api/orders/orderproduct/0?orderGid={order}"))["code"]);
        Assert.Equal(200, (int)(await Admin.DeleteJsonAsync($"api/orders/orderproduct/{lineId}?orderGid={order}"))["code"]);
        // Removing the 200 line leaves only the 20 × 5 = 100 line.
        Assert.Equal(100m, (decimal)(await DetailAsync(contract))["totalMoney"]);
    }

    /// <summary>
    /// A basic configuration BOM links a main category to a part category; an order of the main
    /// category then offers the part category's products.
    /// </summary>
    [Fact]
    public async Task BomPicking_ListsTheProductsOfTheBasicConfigurationCategory()
    {
        var r = await RefsAsync();
        var main = "bom" + U();
        var part = "part" + U();
        // Both categories are made through the route with name and system name equal, so the
        // part's name equals its system name.
        foreach (var name in new[] { main, part })
            await Admin.PostJsonAsync("api/products/productcategory", new { SystemName = name, Name = name, Published = true, Locales = Array.Empty<object>(), SelectParentProductCategory = Array.Empty<string>() });
        var mainGid = ((Guid)await ScalarAsync("select \"Gid\" from \"ProductCategory\" where \"SystemName\"=@s", ("s", main))).ToString("N");
        var partGid = ((Guid)await ScalarAsync("select \"Gid\" from \"ProductCategory\" where \"SystemName\"=@s", ("s", part))).ToString("N");
        // The BOM row belongs to the main category and points at the part category by system name.
        Assert.Equal(200, (int)(await Admin.PostJsonAsync("api/products/productcategory/bom", new { Name = "基础配置", ProductCategorySystemName = part, ParentProductCategoryGid = mainGid, BasicConfig = true, Locales = Array.Empty<object>() }))["code"]);
        var partNo = "PART-" + U();
        // Only CategoryGid is set on this Refs, and it is the only member NewProductAsync reads.
        await NewProductAsync(new Refs { CategoryGid = partGid }, partNo);

        var (contract, _) = await NewContractAsync(r);
        // The order is made in the main category instead of the shared one.
        var (order, _) = await NewOrderAsync(r, contract, main);
        var bom = await Admin.GetJsonAsync("api/orders/orderproduct/SelectBomProductList?orderGid=" + order);
        // The part category holds only the product just made, so the BOM list has exactly one row.
        Assert.Equal(partNo, (string)bom["dataSource"].Single()["productNo"]);
        var head = await Admin.GetJsonAsync($"api/orders/orderproduct/SelectProductListPre?orderGid={order}&productDisplayFieldTypeId=3&findBom=true");
        Assert.Equal(part, (string)head["productCategoryName"]);
    }

    /// <summary>
    /// The refusals submit gives on an incomplete contract, in the order the steps below hit them.
    /// </summary>
    [Fact]
    public async Task Submit_IsRefusedWithoutOrdersWithAnEmptyOrderOrWithPaymentsOffTheTotal()
    {
        var r = await RefsAsync();
        var (contract, _) = await NewContractAsync(r);
        // No order at all yet.
        Assert.Equal("请添加合同订单信息", (string)(await Admin.GetJsonAsync("api/contracts/contract/audit/" + contract))["msg"]);
        var (order, _) = await NewOrderAsync(r, contract);
        // An order exists but has no lines.
        Assert.Equal("合同存在空订单，请删除或添加订单明细", (string)(await Admin.GetJsonAsync("api/contracts/contract/audit/" + contract))["msg"]);
        await AddLineAsync(order, r.ProductGid, 80, 10);
        // Payments of 300 against a total of 800 do not match, so submit is refused.
        await AddPaymentAsync(r, contract, 300);
        Assert.Equal("付款方式中的应收金额合计必须等于合同金额", (string)(await Admin.GetJsonAsync("api/contracts/contract/audit/" + contract))["msg"]);
        // None of the refusals moved the contract out of status 10.
        Assert.Equal(10, (int)(await DetailAsync(contract))["contractStatusId"]);
        Assert.Equal(404, (int)(await Admin.GetJsonAsync("api/contracts/contract/audit/" + Guid.NewGuid().ToString("N")))["code"]);
    }

    /// <summary>
    /// Submit, send back, submit again, then confirm, checking contract, order and downstream rows
    /// at each step.
    /// </summary>
    [Fact]
    public async Task SubmittedContract_IsSentBackThenConfirmedIntoProduction()
    {
        var r = await RefsAsync();
        var (contract, _, order, _) = await ReadyContractAsync(r);
        // Before submit, both confirm and send-back are refused with the status-mismatch message.
        Assert.Equal("合同状态不符", (string)(await Admin.GetJsonAsync("api/contracts/contract/confirmation/" + contract))["msg"]);
        Assert.Equal("合同状态不符", (string)(await Admin.GetJsonAsync("api/contracts/contract/back/" + contract))["msg"]);

        Assert.Equal(200, (int)(await Admin.GetJsonAsync("api/contracts/contract/audit/" + contract))["code"]);
        // With a standard payment, submit takes the contract to 30 and its order to 40 directly.
        Assert.Equal(30, (int)(await DetailAsync(contract))["contractStatusId"]);
        Assert.Equal(40, (int)(await Admin.GetJsonAsync("api/orders/order/detail/" + order))["orderStatusId"]);
        // picking is closed once the order left Enquiry
        Assert.Equal("订单已提交，不可编辑", (string)(await Admin.GetJsonAsync($"api/orders/orderproduct/SelectProductList?orderGid={order}&productCategoryStatus=finishedProducts"))["msg"]);
        Assert.Equal("订单已提交，不可编辑", (string)(await Admin.GetJsonAsync("api/orders/orderproduct/GetList?orderGid=" + order))["msg"]);
        Assert.Equal("订单已提交，不可编辑", (string)(await Admin.GetJsonAsync("api/orders/orderproduct/GetProductDisplayFieldList?orderGid=" + order))["msg"]);

        // Sending back returns both contract and order to 10.
        Assert.Equal(200, (int)(await Admin.GetJsonAsync("api/contracts/contract/back/" + contract))["code"]);
        Assert.Equal(10, (int)(await DetailAsync(contract))["contractStatusId"]);
        Assert.Equal(10, (int)(await Admin.GetJsonAsync("api/orders/order/detail/" + order))["orderStatusId"]);

        Assert.Equal(200, (int)(await Admin.GetJsonAsync("api/contracts/contract/audit/" + contract))["code"]);
        // the admin holds contract_confirmation_leader, so no deposit is needed
        Assert.Equal(200, (int)(await Admin.GetJsonAsync("api/contracts/contract/confirmation/" + contract))["code"]);
        var detail = await DetailAsync(contract);
        // Confirmation moves the contract to 40 and lists it under type 40.
        Assert.Equal(40, (int)detail["contractStatusId"]);
        Assert.Contains((await Admin.GetJsonAsync("api/contracts/contract/list?type=40&salesId=1"))["dataSource"], c => (string)c["gid"] == contract);

        // Production and purchase rows are matched to the contract by its batch number, which the
        // production list shows as orderNo.
        var productions = await Admin.GetJsonAsync($"api/pm/production/list?s={r.SystemName}");
        Assert.Contains(productions["dataSource"], p => (string)p["orderNo"] == (string)detail["contractBatch"]);
        var purchases = await Admin.GetJsonAsync($"api/purchases/purchase/list?s={r.SystemName}");
        Assert.Contains(purchases["dataSource"], p => (string)p["contractBatch"] == (string)detail["contractBatch"] && (string)p["purchaseStatusText"] == "待采购");
        var log = await Admin.GetJsonAsync("api/contract/log/list?contractGid=" + contract);
        // The confirmation log entry starts with a lead price text; only the prefix is compared.
        Assert.Contains(log["dataSource"], l => ((string)l["fullMessage"]).StartsWith("合同确认提交，当前人民币铅价：¥"));
    }

    /// <summary>
    /// A user without the confirmation leader right cannot confirm without a deposit.
    /// </summary>
    [Fact]
    public async Task Confirmation_NeedsTheDepositFromAUserWithoutTheLeaderRight()
    {
        var r = await RefsAsync();
        var (contract, _, _, _) = await ReadyContractAsync(r);
        Assert.Equal(200, (int)(await Admin.GetJsonAsync("api/contracts/contract/audit/" + contract))["code"]);

        // Random eight digits after "139" give a mobile number unlikely to clash with users made
        // in earlier tests.
        var mobile = "139" + Random.Shared.Next(10000000, 99999999);
        // Made through the account route with no roles.
        await Admin.PostJsonAsync("api/account/userinfo", new { Username = "sales" + U(), Realname = "Sales", Mobile = mobile, OriginalPassword = "pw123456", Active = true, SelectRoleList = Array.Empty<object>() });
        var sales = _app.NewClient();
        await AppFixture.SignInAsync(sales, mobile);
        // The new user's own client sends the confirmation, so the check runs against that user's
        // rights.
        var refused = await sales.GetJsonAsync("api/contracts/contract/confirmation/" + contract);
        Assert.Equal("确认订单失败：当前客户预付订金比例不能低于30%", (string)refused["msg"]);
        // The refusal leaves the contract at 30.
        Assert.Equal(30, (int)(await DetailAsync(contract))["contractStatusId"]);
    }

    /// <summary>
    /// A payment with method 3 sends the contract to approval instead of straight through.
    /// </summary>
    [Fact]
    public async Task Submit_WithANonStandardPaymentGoesToApproval()
    {
        var r = await RefsAsync();
        // Workflow 1 is created through the route only when it is missing.
        if (await ScalarAsync("select \"Id\" from \"Workflow\" where \"Id\"=1") == null)
            await PostFormAsync(Admin, "api/workflows/workflow/Post", new Dictionary<string, string> { ["Title"] = "合同审批", ["DisplayOrder"] = "1" });
        var (contract, _) = await NewContractAsync(r);
        var (order, _) = await NewOrderAsync(r, contract);
        await AddLineAsync(order, r.ProductGid, 80, 10);
        await ApproveCustomerProductAsync(r.CustomerGid, r.ProductNo);
        // The whole 800 is on method 3.
        await AddPaymentAsync(r, contract, 800, r.OtherPaymentId);

        Assert.Equal(200, (int)(await Admin.GetJsonAsync("api/contracts/contract/audit/" + contract))["code"]);
        // Approval puts both contract and order at 20 instead of 30 and 40.
        Assert.Equal(20, (int)(await DetailAsync(contract))["contractStatusId"]);
        Assert.Equal(20, (int)(await Admin.GetJsonAsync("api/orders/order/detail/" + order))["orderStatusId"]);
        Assert.Contains((await Admin.GetJsonAsync("api/contract/log/list?contractGid=" + contract))["dataSource"], l => ((string)l["fullMessage"]).StartsWith("合同提交审批"));
    }

    /// <summary>
    /// Order overview, copying lines from another order of the same customer, and order approval.
    /// </summary>
    [Fact]
    public async Task Order_OverviewCopyAndApproval()
    {
        var r = await RefsAsync();
        var (contract, contractNo) = await NewContractAsync(r);
        var (order, orderNo) = await NewOrderAsync(r, contract);
        await AddLineAsync(order, r.ProductGid, 80, 10);

        var pre = await Admin.GetJsonAsync("api/orders/order/overviewpre?orderGid=" + order);
        Assert.Equal(contractNo, (string)pre["contractNo"]);
        var overview = await Admin.GetJsonAsync("api/orders/order/overview/" + order);
        // The overview total is the single line's 80 × 10 = 800.
        Assert.Equal(800m, (decimal)overview["orderTotalMoney"]);
        Assert.Equal(r.ProductNo, (string)overview["dataSource"].Single()["productNo"]);
        Assert.Equal(404, (int)(await Admin.GetJsonAsync("api/orders/order/overview/" + Guid.NewGuid().ToString("N")))["code"]);

        var (target, _) = await NewContractAsync(r);
        var (targetOrder, _) = await NewOrderAsync(r, target);
        // Copying by order number brings the 800 line into the target contract.
        Assert.Equal(200, (int)(await Admin.GetJsonAsync($"api/orders/order/copy?orderGid={targetOrder}&copyOrderNo={orderNo}"))["code"]);
        Assert.Equal(800m, (decimal)(await DetailAsync(target))["totalMoney"]);
        // An order number that does not exist is refused with this message.
        Assert.Equal("复制订单信息不存在", (string)(await Admin.GetJsonAsync($"api/orders/order/copy?orderGid={targetOrder}&copyOrderNo=NO-SUCH"))["msg"]);

        // another customer's order cannot be copied
        var otherName = "OtherCustomer" + U();
        await Admin.PostJsonAsync("api/customers/customer", new { CustomerName = otherName, Active = true, Locales = Array.Empty<object>() });
        var otherCustomer = (string)(await Admin.GetJsonAsync("api/customers/customer/filter?searchText=" + otherName))[0]["value"];
        // A contract of another customer; copying into its order is refused.
        var (foreign, _) = await NewContractAsync(r, otherCustomer);
        var (foreignOrder, _) = await NewOrderAsync(r, foreign);
        Assert.Equal("只能复制相同客户信息下面的订单", (string)(await Admin.GetJsonAsync($"api/orders/order/copy?orderGid={foreignOrder}&copyOrderNo={orderNo}"))["msg"]);

        // Posts workflows, at most two, until one with id 2 exists.
        for (var i = 0; i < 2 && await ScalarAsync("select \"Id\" from \"Workflow\" where \"Id\"=2") == null; i++)
            await PostFormAsync(Admin, "api/workflows/workflow/Post", new Dictionary<string, string> { ["Title"] = "报价审批" + i, ["DisplayOrder"] = "1" });
        Assert.Equal(200, (int)(await Admin.GetJsonAsync("api/orders/order/Approval?orderGuid=" + order))["code"]);
        // Approval takes the order to 30.
        Assert.Equal(30, (int)(await Admin.GetJsonAsync("api/orders/order/detail/" + order))["orderStatusId"]);
    }

    /// <summary>
    /// Picture upload, listing and deletion on an order.
    /// </summary>
    [Fact]
    public async Task OrderPictures_AreUploadedListedAndDeleted()
    {
        var r = await RefsAsync();
        var (contract, _) = await NewContractAsync(r);
        var (order, _) = await NewOrderAsync(r, contract);
        var form = await Admin.GetJsonAsync("api/orders/orderpicture/create?orderGid=" + order);
        Assert.Contains(form["orderPictureTypeList"], t => (string)t["value"] == r.PictureTypeId.ToString());

        // The image goes in multipart field "Files" together with the order gid and picture type.
        var upload = await PostMultipartAsync("api/orders/orderpicture", new Dictionary<string, string> { ["OrderGid"] = order, ["OrderPictureTypeId"] = r.PictureTypeId.ToString() }, "Files", "drawing.png", Png, "image/png");
        Assert.Equal(200, (int)upload["code"]);
        var picture = (await Admin.GetJsonAsync("api/orders/orderpicture/list?orderGid=" + order))["data"].Single();
        Assert.Equal("drawing.png", (string)picture["name"]);
        // The type name is "图纸" plus the tag, so only the prefix is compared.
        Assert.StartsWith("图纸", (string)picture["pictureTypeName"]);
        Assert.EndsWith(".png", (string)picture["pictureUrl"]);

        Assert.Equal(200, (int)(await Admin.DeleteJsonAsync("api/orders/orderpicture/" + (string)picture["gid"]))["code"]);
        Assert.Empty((await Admin.GetJsonAsync("api/orders/orderpicture/list?orderGid=" + order))["data"]);
        // Deleting the same picture again answers 404.
        Assert.Equal(404, (int)(await Admin.DeleteJsonAsync("api/orders/orderpicture/" + (string)picture["gid"]))["code"]);
        // Listing pictures of an unknown order answers 404.
        Assert.Equal(404, (int)(await Admin.GetJsonAsync("api/orders/orderpicture/list?orderGid=" + Guid.NewGuid().ToString("N")))["code"]);
    }

    /// <summary>
    /// The checks allocation from a produced order makes before booking anything.
    /// </summary>
    [Fact]
    public async Task WarehouseReturned_ChecksStateAndQuantitiesOfAProducedOrder()
    {
        var r = await RefsAsync();
        var (contract, _, order, _) = await ReadyContractAsync(r);
        Assert.Contains(await Admin.GetJsonAsync("api/orders/warehousereturned/listpre?orderGid=" + order), h => (string)h["field"] == "unshippedQuantity");
        // The ready contract has one line of 10 units, all unshipped.
        var line = (await Admin.GetJsonAsync("api/orders/warehousereturned/list?orderGid=" + order))["dataSource"].Single();
        Assert.Equal(10m, (decimal)line["unshippedQuantity"]);
        var lineId = (int)line["id"];
        // Allocation takes the order's numeric id, which the order edit route returns.
        var orderId = (int)(await Admin.GetJsonAsync($"api/orders/order/{order}?contractGid={contract}"))["id"];
        // Builds a one-line request; the unshippedQuantity sent is always 10 and the inflated case
        // below shows the stored value is used.
        object Body(int id, int quantity) => new { OrderId = orderId, DataSource = new[] { new { id, unshippedQuantity = 10, quantity } } };

        // Before confirmation the order's state allows no allocation.
        Assert.Equal("当前订单状态不能发起配用", (string)(await Admin.PostJsonAsync("api/orders/warehousereturned", Body(lineId, 2)))["msg"]);
        // Order id 0 matches no order, so the answer is 404.
        Assert.Equal(404, (int)(await Admin.PostJsonAsync("api/orders/warehousereturned", new { OrderId = 0, DataSource = Array.Empty<object>() }))["code"]);

        // confirm, then finish the production task: the order awaits allocation
        await Admin.GetJsonAsync("api/contracts/contract/audit/" + contract);
        await Admin.GetJsonAsync("api/contracts/contract/confirmation/" + contract);
        var batch = (string)(await DetailAsync(contract))["contractBatch"];
        var production = (await Admin.GetJsonAsync($"api/pm/production/list?s={r.SystemName}"))["dataSource"].Single(p => (string)p["orderNo"] == batch);
        // Setting a completed date on the batch's production task moves the order to 61, where
        // allocation is offered.
        Assert.Equal(200, (int)(await Admin.GetJsonAsync($"api/pm/production/SetCompletedDate?productionGid={(string)production["gid"]}&completedDate={DateTime.Today:yyyy-MM-dd}"))["code"]);
        var detail = await Admin.GetJsonAsync("api/orders/order/detail/" + order);
        Assert.Equal(61, (int)detail["orderStatusId"]);
        Assert.True((bool)detail["displayWarehouseReturned"]);

        // 12 exceeds the 10 stored unshipped units.
        Assert.Equal("配用数量不能超过未发货数量", (string)(await Admin.PostJsonAsync("api/orders/warehousereturned", Body(lineId, 12)))["msg"]);
        // the unshipped quantity is the stored one, not the one the client sends
        var inflated = new { OrderId = orderId, DataSource = new[] { new { id = lineId, unshippedQuantity = 100, quantity = 12 } } };
        // The client claims 100 unshipped but the stored 10 is used, so 12 is still refused.
        Assert.Equal("配用数量不能超过未发货数量", (string)(await Admin.PostJsonAsync("api/orders/warehousereturned", inflated))["msg"]);
        // A quantity of zero is refused.
        Assert.Equal("配用数量不能必须大于零", (string)(await Admin.PostJsonAsync("api/orders/warehousereturned", Body(lineId, 0)))["msg"]);
        // A line id far past the order's own does not belong to the order.
        Assert.Equal("订单商品不属于当前订单", (string)(await Admin.PostJsonAsync("api/orders/warehousereturned", Body(lineId + 100000, 1)))["msg"]);
        // the line's product names no 'upbattery' product to stock, and the line is left as it was
        Assert.Equal("配用待包装电池不存在，编号：", (string)(await Admin.PostJsonAsync("api/orders/warehousereturned", Body(lineId, 2)))["msg"]);
        // After all the refusals the line still shows 10 unshipped.
        Assert.Equal(10m, (decimal)(await Admin.GetJsonAsync("api/orders/warehousereturned/list?orderGid=" + order))["dataSource"].Single()["unshippedQuantity"]);
    }

    /// <summary>
    /// Allocation books the upbattery part of the produced product into stock, and the merged
    /// production summary weighs that part once per line.
    /// </summary>
    [Fact]
    public async Task WarehouseReturned_BooksTheUpbatteryChildOfAProducedLine()
    {
        var r = await RefsAsync();
        // an 'upbattery' component, and a product of the contract category built from it through a BOM slot of a category of its own
        if (await ScalarAsync("select 1 from \"ProductCategory\" where \"SystemName\"='upbattery'") == null)
            Assert.Equal(200, (int)(await Admin.PostJsonAsync("api/products/productcategory", new { SystemName = "upbattery", Name = "待包装电池", Published = true, Locales = Array.Empty<object>(), SelectParentProductCategory = Array.Empty<string>() }))["code"]);
        // The upbattery category is created only when missing, so later runs on the same database
        // reuse it.
        var upGid = ((Guid)await ScalarAsync("select \"Gid\" from \"ProductCategory\" where \"SystemName\"='upbattery'")).ToString("N");
        var partNo = "UP-" + U();
        // The part weighs 3; that weight drives the summary total checked at the end.
        var part = await PostMultipartAsync("api/products/product", new Dictionary<string, string> { ["ProductCategoryGid"] = upGid, ["SelectProductCategory"] = upGid, ["ProductNo"] = partNo, ["ProductName"] = partNo, ["Weight"] = "3", ["Published"] = "true", ["Locales[0].LanguageId"] = "1" });
        Assert.Equal(200, (int)part["code"]);
        var holder = "hold" + U();
        Assert.Equal(200, (int)(await Admin.PostJsonAsync("api/products/productcategory", new { SystemName = holder, Name = holder, Published = true, Locales = Array.Empty<object>(), SelectParentProductCategory = Array.Empty<string>() }))["code"]);
        var holderGid = ((Guid)await ScalarAsync("select \"Gid\" from \"ProductCategory\" where \"SystemName\"=@s", ("s", holder))).ToString("N");
        // The holder category gets a basic configuration slot of the upbattery category; the slot
        // id is read from its BOM list.
        Assert.Equal(200, (int)(await Admin.PostJsonAsync("api/products/productcategory/bom", new { ParentProductCategoryGid = holderGid, Name = "待包装", ProductCategorySystemName = "upbattery", BasicConfig = true, Locales = Array.Empty<object>() }))["code"]);
        var slot = (int)(await Admin.GetJsonAsync("api/products/productcategory/bom/list?productCategoryGid=" + holderGid))["data"].Single()["id"];
        var productNo = "BAT-" + U();
        // A product of the contract category whose BOM fills the slot with the part.
        var product = await PostMultipartAsync("api/products/product", new Dictionary<string, string>
        {
            ["ProductCategoryGid"] = r.CategoryGid, ["SelectProductCategory"] = r.CategoryGid, ["ProductNo"] = productNo, ["ProductName"] = productNo,
            ["Weight"] = "10", ["NetWeight"] = "8", ["Published"] = "true", ["Locales[0].LanguageId"] = "1",
            ["Boms[0].Key"] = "upbattery", ["Boms[0].ProductCategoryBomId"] = slot.ToString(), ["Boms[0].ProductGid"] = (string)part["data"]["gid"], ["Boms[0].ControlType"] = "modal"
        });
        Assert.Equal(200, (int)product["code"]);

        var (contract, _) = await NewContractAsync(r);
        var (order, _) = await NewOrderAsync(r, contract);
        // One line of 10 at 80, so the 800 payment matches.
        Assert.Equal(200, (int)(await AddLineAsync(order, (string)product["data"]["gid"], 80, 10))["code"]);
        await ApproveCustomerProductAsync(r.CustomerGid, productNo);
        Assert.Equal(200, (int)(await AddPaymentAsync(r, contract, 800))["code"]);
        await Admin.GetJsonAsync("api/contracts/contract/audit/" + contract);
        Assert.Equal(200, (int)(await Admin.GetJsonAsync("api/contracts/contract/confirmation/" + contract))["code"]);
        var batch = (string)(await DetailAsync(contract))["contractBatch"];
        var production = (await Admin.GetJsonAsync($"api/pm/production/list?s={r.SystemName}"))["dataSource"].Single(p => (string)p["orderNo"] == batch);
        Assert.Equal(200, (int)(await Admin.GetJsonAsync($"api/pm/production/SetCompletedDate?productionGid={(string)production["gid"]}&completedDate={DateTime.Today:yyyy-MM-dd}"))["code"]);
        var line = (await Admin.GetJsonAsync("api/orders/warehousereturned/list?orderGid=" + order))["dataSource"].Single();
        var orderId = (int)(await Admin.GetJsonAsync($"api/orders/order/{order}?contractGid={contract}"))["id"];

        // Allocating 2 of the 10 units.
        var result = await Admin.PostJsonAsync("api/orders/warehousereturned", new { OrderId = orderId, DataSource = new[] { new { id = (int)line["id"], unshippedQuantity = 10, quantity = 2 } } });
        Assert.True(200 == (int)result["code"], result.ToString());
        // Unshipped drops from 10 to 8.
        Assert.Equal(8m, (decimal)(await Admin.GetJsonAsync("api/orders/warehousereturned/list?orderGid=" + order))["dataSource"].Single()["unshippedQuantity"]);
        var partId = await IdAsync("select \"Id\" from \"Product\" where \"ProductNo\"=@n", ("n", partNo));
        // The part's stock across warehouse rows sums to the 2 allocated.
        Assert.Equal(2m, (decimal)await ScalarAsync("select sum(\"Quantity\") from \"WarehouseProduct\" where \"ProductId\"=@p", ("p", partId)));

        // a second contract of the same product: the merged production summary weighs each line's battery once
        var (contract2, _) = await NewContractAsync(r);
        var (order2, _) = await NewOrderAsync(r, contract2);
        // The library row was approved above, so this submit goes through without a second
        // approval.
        Assert.Equal(200, (int)(await AddLineAsync(order2, (string)product["data"]["gid"], 80, 10))["code"]);
        Assert.Equal(200, (int)(await AddPaymentAsync(r, contract2, 800))["code"]);
        await Admin.GetJsonAsync("api/contracts/contract/audit/" + contract2);
        Assert.Equal(200, (int)(await Admin.GetJsonAsync("api/contracts/contract/confirmation/" + contract2))["code"]);
        // Production id of a contract found by its gid; Guid.Parse reads the 32-digit gid strings.
        const string productionOf = "select p.\"Id\" from \"Production\" p join \"Contract\" c on c.\"Id\"=p.\"ContractId\" where c.\"Gid\"=@g";
        // Both production ids go comma-separated into the summary request.
        var ids = $"{await IdAsync(productionOf, ("g", Guid.Parse(contract)))},{await IdAsync(productionOf, ("g", Guid.Parse(contract2)))}";
        var summary = await Admin.GetJsonAsync($"api/pm/production/summary?s={r.SystemName}&selectedIds={ids}&merge=true");
        // 3 kg part × 10 units × 2 lines = 60.
        Assert.Equal(60m, (decimal)summary["upBatteryTotalWeight"]);
    }

    /// <summary>
    /// A production type tied to a BOM slot applies only to lines whose product fills that slot.
    /// </summary>
    [Fact]
    public async Task ProductionTypeOfABomSlot_MakesNoProductionForALineWithoutThatBom()
    {
        var r = await RefsAsync();
        var holder = "slot" + U();
        Assert.Equal(200, (int)(await Admin.PostJsonAsync("api/products/productcategory", new { SystemName = holder, Name = holder, Published = true, Locales = Array.Empty<object>(), SelectParentProductCategory = Array.Empty<string>() }))["code"]);
        var holderGid = ((Guid)await ScalarAsync("select \"Gid\" from \"ProductCategory\" where \"SystemName\"=@s", ("s", holder))).ToString("N");
        // The slot points at the contract's own category.
        Assert.Equal(200, (int)(await Admin.PostJsonAsync("api/products/productcategory/bom", new { ParentProductCategoryGid = holderGid, Name = "槽", ProductCategorySystemName = r.SystemName, BasicConfig = true, Locales = Array.Empty<object>() }))["code"]);
        var slot = (int)(await Admin.GetJsonAsync("api/products/productcategory/bom/list?productCategoryGid=" + holderGid))["data"].Single()["id"];
        // A self-produced type for the contract category bound to the new slot, removed in finally
        // so later confirmations in the category are not affected.
        await _app.ExecuteAsync("insert into \"ProductionType\"(\"ProductionTypeName\",\"ProductCategoryId\",\"OrderCategoryId\",\"CategoryBomId\",\"SelfProduction\",\"DisplayOrder\") values (@n,@c,@c,@b,true,3)", ("n", holder), ("c", r.CategoryId), ("b", slot));
        try
        {
            // The ready contract's product has no BOM entries, so it does not fill the slot.
            var (contract, _, _, _) = await ReadyContractAsync(r);
            await Admin.GetJsonAsync("api/contracts/contract/audit/" + contract);
            Assert.Equal(200, (int)(await Admin.GetJsonAsync("api/contracts/contract/confirmation/" + contract))["code"]);
            // count(*) comes back as a bigint, read as long; zero rows of this type were made.
            Assert.Equal(0L, (long)await ScalarAsync("select count(*) from \"Production\" p join \"ProductionType\" t on t.\"Id\"=p.\"ProductionTypeId\" where t.\"ProductionTypeName\"=@n", ("n", holder)));
        }
        finally
        {
            await _app.ExecuteAsync("delete from \"ProductionType\" where \"ProductionTypeName\"=@n", ("n", holder));
        }
    }

    /// <summary>
    /// The back-office repair operations, each picked by OperateType and finding its target by
    /// contract number, batch, order number or shipment number.
    /// </summary>
    [Fact]
    public async Task RepairOperations_MoveContractsBackAndRefreshOrders()
    {
        var r = await RefsAsync();
        var (contract, contractNo, order, orderNo) = await ReadyContractAsync(r);
        await Admin.GetJsonAsync("api/contracts/contract/audit/" + contract);
        Assert.Equal(200, (int)(await Admin.GetJsonAsync("api/contracts/contract/confirmation/" + contract))["code"]);
        var batch = (string)(await DetailAsync(contract))["contractBatch"];

        // Types 11, 12 and 13 take the order number; each answers 200 and the total stays 800.
        foreach (var type in new[] { 11, 12, 13 })
            Assert.Equal(200, (int)(await Admin.PostJsonAsync("api/common/operationexchandler", new { OperateType = type, OrderNo = orderNo }))["code"]);
        Assert.Equal(800m, (decimal)(await DetailAsync(contract))["totalMoney"]);

        // Type 3 by contract number moves the contract to 60.
        Assert.Equal(200, (int)(await Admin.PostJsonAsync("api/common/operationexchandler", new { OperateType = 3, ContractNoOrBatch = contractNo }))["code"]);
        Assert.Equal(60, (int)(await DetailAsync(contract))["contractStatusId"]);
        // Type 2 takes the batch and moves the contract to 40, so this field takes either a
        // contract number or a batch.
        Assert.Equal(200, (int)(await Admin.PostJsonAsync("api/common/operationexchandler", new { OperateType = 2, ContractNoOrBatch = batch }))["code"]);
        Assert.Equal(40, (int)(await DetailAsync(contract))["contractStatusId"]);
        // Type 1 takes the contract back to 10, its order to 10, and removes the batch's
        // production and purchase rows.
        Assert.Equal(200, (int)(await Admin.PostJsonAsync("api/common/operationexchandler", new { OperateType = 1, ContractNoOrBatch = contractNo }))["code"]);
        Assert.Equal(10, (int)(await DetailAsync(contract))["contractStatusId"]);
        Assert.Equal(10, (int)(await Admin.GetJsonAsync("api/orders/order/detail/" + order))["orderStatusId"]);
        Assert.DoesNotContain((await Admin.GetJsonAsync($"api/pm/production/list?s={r.SystemName}"))["dataSource"], p => (string)p["orderNo"] == batch);
        // ?? new JArray covers a list answer with no dataSource.
        Assert.DoesNotContain((await Admin.GetJsonAsync($"api/purchases/purchase/list?s={r.SystemName}"))["dataSource"] ?? new JArray(), p => (string)p["contractBatch"] == batch);

        // Unknown targets are refused with a message naming the missing kind of record.
        Assert.Equal("合同信息不存在", (string)(await Admin.PostJsonAsync("api/common/operationexchandler", new { OperateType = 1, ContractNoOrBatch = "NO-SUCH" }))["msg"]);
        Assert.Equal("订单信息不存在", (string)(await Admin.PostJsonAsync("api/common/operationexchandler", new { OperateType = 13, OrderNo = "NO-SUCH" }))["msg"]);
        Assert.Equal("发货单信息不存在", (string)(await Admin.PostJsonAsync("api/common/operationexchandler", new { OperateType = 21, LogisticsNo = "NO-SUCH" }))["msg"]);
        // An operation type with no handler answers 500.
        Assert.Equal(500, (int)(await Admin.PostJsonAsync("api/common/operationexchandler", new { OperateType = 99 }))["code"]);
    }
}
