/*
 * Exercises the customer and supplier HTTP routes end to end through the fixture's signed-in admin
 * client, and now and then through other signed-in users. Each test builds its own rows through
 * the routes, reads back the ids the routes do not return by querying the test database through
 * the static Db helper, and then checks the JSON envelope's "code", "msg" and data fields. Both
 * test classes join the "app" collection, so they share one AppFixture and its database. xUnit
 * runs the tests of one collection one after another, which lets a test change shared settings and
 * restore them before it ends. Database rows outlive each test, so unique name suffixes keep the
 * tests from seeing each other's rows. Excel price sheets are built in memory with EPPlus and
 * uploaded as multipart content.
 */
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using Xunit;

namespace Ellevik.Tests;

/// <summary>
/// Customers, their contacts, documents, work log, brands (through approval), product
/// library and its approval, customer attributes and settings.
/// </summary>
[Collection("app")]
public class CustomerTests(AppFixture app)
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so every test gets its own suffix: the
    /// first 8 of the 32 hex digits of a fresh Guid. The suffix goes into names, keys and
    /// descriptions, so a searchText of _u matches only this test's rows, and the routes'
    /// name-taken checks never fire across tests or runs.
    /// </summary>
    private readonly string _u = Guid.NewGuid().ToString("N")[..8];

    /// <summary>
    /// The attribute is created first because the customer body refers to it by Key. The test then
    /// follows one customer through create, both list filters, edit, detail, the picker and delete.
    /// </summary>
    [Fact]
    public async Task Customer_WithAttributes_CreateEditListDetailDelete()
    {
        // The "customer_" prefix is required: the refusal test below shows that any other key is
        // rejected with a message.
        var key = $"customer_t{_u}";
        // Posting with an explicit Key makes the attribute's values appear in list rows under that
        // key, which is what the row[key] check reads.
        Assert.Equal(200, (int)(await app.Admin.PostJsonAsync("api/customers/customer/attribute", new { Name = "比例" + _u, Key = key, AttributeControlTypeId = 4 }))["code"]);

        var name = "客户" + _u;
        // LanguageId 2 carries an English name, which the model fetched below must return
        // unchanged.
        var created = await app.Admin.PostJsonAsync("api/customers/customer", new
        {
            CustomerName = name, Active = true, Protected = true,
            Locales = new[] { new { LanguageId = 2, CustomerName = "Customer " + _u, Description = "en" } },
            Attributes = new[] { new { Key = key, Value = "30" } }
        });
        // The create response is used only for its code. The gid is taken from the database on the
        // next line.
        Assert.Equal(200, (int)created["code"]);

        // Looks the gid up by the exact name, picking the newest live row with that name.
        var gid = await Db.CustomerGidAsync(app, name);
        // With type=1 and the suffix as the search text, exactly one row is expected. Attribute
        // values show up as columns named by the attribute key, so row["customer_t…"] holds "30".
        var row = (await app.Admin.GetJsonAsync("api/customers/customer/list?type=1&searchText=" + _u))["dataSource"].Single();
        Assert.Equal("30", (string)row[key]);
        // The customer number is generated by the route and begins with "C". The settings test
        // toggles whether this number is shown and restores it.
        Assert.StartsWith("C", (string)row["customerNo"]);
        // salesId=1 together with type=all still finds the admin's own customer.
        Assert.Single((await app.Admin.GetJsonAsync($"api/customers/customer/list?type=all&salesId=1&searchText={_u}"))["dataSource"]);
        // Another user naming the admin as salesperson sees none of the admin's customers.
        Assert.Equal(0, (int)(await (await app.User72Async()).GetJsonAsync($"api/customers/customer/list?type=all&salesId=1&searchText={_u}"))["total"]);

        // The model is taken as a JObject so it can be edited in place and sent back whole. Any
        // field the test does not touch then goes back exactly as the route gave it.
        var model = (JObject)await app.Admin.GetJsonAsync("api/customers/customer/" + gid);
        Assert.Equal("Customer " + _u, (string)model["locales"].Single(l => (int)l["languageId"] == 2)["customerName"]);
        // The create body sent no country, yet the stored model has countryId 1.
        Assert.Equal(1, (int)model["countryId"]);
        model["customerName"] = name + "改";
        // The attributes array is replaced as a whole, so the value for the key changes from 30 to
        // 40.
        model["attributes"] = JArray.FromObject(new[] { new { Key = key, Value = "40" } });
        // The PUT goes through Db.SendAsync because the body is a JToken and not an anonymous
        // object.
        Assert.Equal(200, (int)(await Db.SendAsync(app.Admin, HttpMethod.Put, "api/customers/customer/" + gid, model))["code"]);

        // The detail route lists attributes by display name under customerAttributes, while the
        // list route exposes them as columns named by key.
        var detail = await app.Admin.GetJsonAsync("api/customers/customer/detail/" + gid);
        Assert.Equal(name + "改", (string)detail["customerName"]);
        Assert.Equal("40", (string)detail["customerAttributes"].Single(a => (string)a["name"] == "比例" + _u)["value"]);
        // The name contains non-ASCII characters, so it is escaped for the query string. The
        // filter answers with value/label pairs whose value is the customer gid.
        var picked = await app.Admin.GetJsonAsync($"api/customers/customer/filter?onlySelf=true&searchText={Uri.EscapeDataString(name)}");
        Assert.Equal(gid, (string)picked.Single()["value"]);

        // After the delete, a GET for the same gid reports 404 inside the JSON envelope.
        Assert.Equal(200, (int)(await app.Admin.DeleteJsonAsync("api/customers/customer/" + gid))["code"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync("api/customers/customer/" + gid))["code"]);
    }

    [Fact]
    public async Task Customer_RefusesEmptyOrTakenNameAndUnknownGid()
    {
        // A name is created first so the later POST with the same name runs into the duplicate
        // check.
        var name = "重名" + _u;
        await CreateCustomerAsync(name);
        // A name made only of whitespace is refused with code 400.
        Assert.Equal(400, (int)(await app.Admin.PostJsonAsync("api/customers/customer", new { CustomerName = " ", Locales = new object[0], Attributes = new object[0] }))["code"]);
        var taken = await app.Admin.PostJsonAsync("api/customers/customer", new { CustomerName = name, Locales = new object[0], Attributes = new object[0] });
        // A duplicate name is reported through the message text, so the test compares msg and not
        // code.
        Assert.Equal("客户名称已存在", (string)taken["msg"]);

        // A fresh random gid that no row holds. Every gid-addressed customer route must answer 404
        // for it.
        var unknown = Guid.NewGuid().ToString("N");
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync("api/customers/customer/" + unknown))["code"]);
        Assert.Equal(404, (int)(await app.Admin.PutJsonAsync("api/customers/customer/" + unknown, new { CustomerName = "x" + _u, Locales = new object[0], Attributes = new object[0] }))["code"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync("api/customers/customer/detail/" + unknown))["code"]);
        Assert.Equal(404, (int)(await app.Admin.DeleteJsonAsync("api/customers/customer/" + unknown))["code"]);
        // The create route returns a blank model for a new form, with active set to true.
        var blank = await app.Admin.GetJsonAsync("api/customers/customer/create");
        Assert.True((bool)blank["active"]);
        // The batch route accepts a single customer body and answers 200.
        Assert.Equal(200, (int)(await app.Admin.PostJsonAsync("api/customers/customer/batch", new { CustomerName = "批量" + _u, Locales = new object[0], Attributes = new object[0] }))["code"]);
    }

    [Fact]
    public async Task CustomerList_UserWithoutDeptRightsSeesOwnCustomers()
    {
        // The result has 11 digits: "139" followed by a number from 10000000 up to 99999998. The
        // random part keeps each run's new user's mobile distinct, because sign-in is keyed by
        // mobile.
        var mobile = "139" + Random.Shared.Next(10000000, 99999999);
        // The empty SelectRoleList gives the new user no roles, and so no rights over other users'
        // customers.
        Assert.Equal(200, (int)(await app.Admin.PostJsonAsync("api/account/userinfo", new { Username = "sales" + _u, Realname = "销售" + _u, Mobile = mobile, Active = true, OriginalPassword = "x", SelectRoleList = new object[0] }))["code"]);
        // A separate client keeps the sales user's sign-in apart from the admin client's.
        var sales = app.NewClient();
        await AppFixture.SignInAsync(sales, mobile);
        // The sales user and the admin each create one customer, and both names contain the
        // suffix.
        await sales.PostJsonAsync("api/customers/customer", new { CustomerName = "销售客户" + _u, Active = true, Protected = true, Locales = new object[0], Attributes = new object[0] });
        await CreateCustomerAsync("管理客户" + _u);

        // Even with type=all, a user without roles gets only the customer they created. The
        // realname column carries that owner's display name.
        var rows = (await sales.GetJsonAsync("api/customers/customer/list?type=all&searchText=" + _u))["dataSource"];
        Assert.Equal("销售客户" + _u, (string)rows.Single()["customerName"]);
        Assert.Equal("销售" + _u, (string)rows.Single()["realname"]);
    }

    [Fact]
    public async Task CustomerPayments_ListClaimedIncome()
    {
        // Payments need a bank and an income type that no route in this file creates, so both are
        // inserted with SQL and their identity ids are returned.
        var gid = await CreateCustomerAsync("回款" + _u);
        var bankId = await Db.ScalarAsync<int>(app, "INSERT INTO \"Bank\" (\"BankName\",\"BankAccount\",\"Money\",\"CurrencyId\") VALUES (@n,'6222000011112233',0,1) RETURNING \"Id\"", ("n", "bank" + _u));
        // IsAccountIncome is true in the type row and again in the entry posted below, which makes
        // the entry an income of 1000.
        var typeId = await Db.ScalarAsync<int>(app, "INSERT INTO \"CurrentAccountType\" (\"CurrentAccountTypeName\",\"IsAccountIncome\",\"IncomeExpenditureTypeId\",\"ReturnProduction\",\"Active\",\"DisplayOrder\") VALUES (@n,true,21,false,true,1) RETURNING \"Id\"", ("n", "回款" + _u));
        Assert.Equal(200, (int)(await app.Admin.PostJsonAsync("api/finance/currentaccount", new { CurrentAccountTypeId = typeId, BankId = bankId, IsAccountIncome = true, Money = 1000, Description = "pay" + _u, CurrencyCode = "CNY", Gid = "" }))["code"]);
        // The entry's gid is found by its unique description. It is formatted as "N", 32 hex
        // digits without hyphens, to match the gid strings the routes return.
        var entry = (await Db.ScalarAsync<Guid>(app, "SELECT \"Gid\" FROM \"CurrentAccount\" WHERE \"Description\" = @d", ("d", "pay" + _u))).ToString("N");
        // Before the income is claimed, the customer's payment list is empty.
        Assert.Equal(0, (int)(await app.Admin.GetJsonAsync("api/customers/customerpayment/list?customerGid=" + gid))["total"]);

        // Claiming the current-account entry for the customer is what links the income to it.
        Assert.Equal(200, (int)(await app.Admin.GetJsonAsync($"api/finance/contractincome/receive?currentAccountGid={entry}&customerGid={gid}"))["code"]);

        // After the claim, the single payment row is the same entry: same gid, with money 1000.
        var payment = (await app.Admin.GetJsonAsync("api/customers/customerpayment/list?customerGid=" + gid))["dataSource"].Single();
        Assert.Equal(entry, (string)payment["gid"]);
        Assert.Equal(1000m, (decimal)payment["money"]);
    }

    [Fact]
    public async Task CustomerContacts_CreateEditListDelete()
    {
        var customer = await CreateCustomerAsync("联系" + _u);
        // The blank contact form is tied to a customer and starts with active set to true.
        var blank = await app.Admin.GetJsonAsync($"api/customers/customercontacts/create?customerGid={customer}");
        Assert.True((bool)blank["active"]);

        // Contacts are created from a form-encoded body. The edit below sends JSON.
        Assert.Equal(200, (int)(await PostFormAsync("api/customers/customercontacts", ("CustomerGid", customer), ("CustomerContactsName", "张三"), ("Mobile", "139"), ("Active", "true")))["code"]);
        // The create response is not used for the contact's gid, so the gid is read from the
        // customer's contact list.
        var contact = (string)(await app.Admin.GetJsonAsync("api/customers/customercontacts/list?customerGid=" + customer))["dataSource"].Single()["gid"];

        // Fetching one contact needs both its own gid and its customer's gid.
        var model = (JObject)await app.Admin.GetJsonAsync($"api/customers/customercontacts/{contact}?customerGid={customer}");
        Assert.Equal("139", (string)model["mobile"]);
        model["customerContactsName"] = "李四";
        // The fetched model, with only the name changed, is sent back as the PUT body.
        Assert.Equal(200, (int)(await Db.SendAsync(app.Admin, HttpMethod.Put, "api/customers/customercontacts/" + contact, model))["code"]);
        Assert.Equal("李四", (string)(await app.Admin.GetJsonAsync("api/customers/customercontacts/list?customerGid=" + customer))["dataSource"].Single()["customerContactsName"]);

        Assert.Equal(200, (int)(await app.Admin.DeleteJsonAsync("api/customers/customercontacts/" + contact))["code"]);
        // After the delete, the customer's contact list reports a total of 0.
        Assert.Equal(0, (int)(await app.Admin.GetJsonAsync("api/customers/customercontacts/list?customerGid=" + customer))["total"]);
    }

    [Fact]
    public async Task CustomerContacts_NeedKnownCustomerAndContact()
    {
        var customer = await CreateCustomerAsync("联系错" + _u);
        var unknown = Guid.NewGuid().ToString("N");
        // The create form, the single GET, create, update, delete and list each answer 404 when
        // the customer or contact gid is unknown.
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync($"api/customers/customercontacts/create?customerGid={unknown}"))["code"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync($"api/customers/customercontacts/{unknown}?customerGid={customer}"))["code"]);
        Assert.Equal(404, (int)(await PostFormAsync("api/customers/customercontacts", ("CustomerGid", unknown), ("CustomerContactsName", "x")))["code"]);
        Assert.Equal(404, (int)(await app.Admin.PutJsonAsync("api/customers/customercontacts/" + unknown, new { CustomerContactsName = "x" }))["code"]);
        Assert.Equal(404, (int)(await app.Admin.DeleteJsonAsync("api/customers/customercontacts/" + unknown))["code"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync("api/customers/customercontacts/list?customerGid=" + unknown))["code"]);
    }

    [Fact]
    public async Task CustomerDocuments_UploadListDelete()
    {
        var customer = await CreateCustomerAsync("文件" + _u);
        // "hello"u8 gives the UTF-8 bytes of the text. UploadAsync sends them as a file part named
        // "files".
        var upload = await UploadAsync("api/customers/customer/docfile/" + customer, "files", $"doc{_u}.txt", "hello"u8.ToArray());
        Assert.Equal(200, (int)upload["code"]);

        // The document list sits under "list" and not under "dataSource" like most lists here. Its
        // title is the uploaded file name.
        var file = (await app.Admin.GetJsonAsync("api/customers/customer/docfile/list?customerGid=" + customer))["list"].Single();
        Assert.Equal($"doc{_u}.txt", (string)file["title"]);
        // The stored file is served under /files/upload/docfile/, and fetching its URL returns the
        // same 5 bytes as text.
        Assert.StartsWith("/files/upload/docfile/", (string)file["url"]);
        Assert.Equal("hello", await app.Admin.GetStringAsync((string)file["url"]));

        // Documents are deleted by numeric id. A second delete of the same id gives 404.
        Assert.Equal(200, (int)(await app.Admin.DeleteJsonAsync("api/customers/customer/docfile/" + (int)file["id"]))["code"]);
        Assert.Empty((await app.Admin.GetJsonAsync("api/customers/customer/docfile/list?customerGid=" + customer))["list"]);
        Assert.Equal(404, (int)(await app.Admin.DeleteJsonAsync("api/customers/customer/docfile/" + (int)file["id"]))["code"]);
    }

    [Fact]
    public async Task CustomerDocuments_RefuseUnknownCustomerAndDisallowedType()
    {
        var customer = await CreateCustomerAsync("文件错" + _u);
        // A ".exe" name is refused with the upload-failed message, and nothing reaches the
        // customer's list.
        var refused = await UploadAsync("api/customers/customer/docfile/" + customer, "files", "run.exe", new byte[] { 1 });
        Assert.Equal("文件上传失败", (string)refused["msg"]);
        Assert.Empty((await app.Admin.GetJsonAsync("api/customers/customer/docfile/list?customerGid=" + customer))["list"]);
        var unknown = Guid.NewGuid().ToString("N");
        // Uploading and listing against an unknown customer gid both answer 404.
        Assert.Equal(404, (int)(await UploadAsync("api/customers/customer/docfile/" + unknown, "files", "a.txt", new byte[] { 1 }))["code"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync("api/customers/customer/docfile/list?customerGid=" + unknown))["code"]);
    }

    [Fact]
    public async Task CustomerLog_WriteListDelete()
    {
        var customer = await CreateCustomerAsync("日志" + _u);
        // The log entry is posted as a form with the customer gid and the comment text.
        Assert.Equal(200, (int)(await PostFormAsync("api/customers/customerlog", ("CustomerGid", customer), ("Comment", "拜访客户")))["code"]);

        var log = (await app.Admin.GetJsonAsync("api/customers/customerlog/list?customerGid=" + customer))["dataSource"].Single();
        Assert.Equal("拜访客户", (string)log["comment"]);
        // The route sets the log type label and records the author as the admin's display name.
        Assert.Equal("工作日志", (string)log["logType"]);
        Assert.Equal("管理员", (string)log["realname"]);

        // Deletion goes through a GET that names both the customer and the log id.
        Assert.Equal(200, (int)(await app.Admin.GetJsonAsync($"api/customers/customerlog/Delete?customerGid={customer}&customerLogId={(int)log["id"]}"))["code"]);
        Assert.Equal(0, (int)(await app.Admin.GetJsonAsync("api/customers/customerlog/list?customerGid=" + customer))["total"]);
    }

    [Fact]
    public async Task CustomerLog_RefusesEmptyCommentUnknownCustomerAndOtherCustomersLog()
    {
        var customer = await CreateCustomerAsync("日志错" + _u);
        var other = await CreateCustomerAsync("日志他" + _u);
        // An empty comment is refused with 400. An unknown customer gid gives 404.
        Assert.Equal(400, (int)(await PostFormAsync("api/customers/customerlog", ("CustomerGid", customer), ("Comment", "")))["code"]);
        Assert.Equal(404, (int)(await PostFormAsync("api/customers/customerlog", ("CustomerGid", Guid.NewGuid().ToString("N")), ("Comment", "x")))["code"]);

        await PostFormAsync("api/customers/customerlog", ("CustomerGid", customer), ("Comment", "mine"));
        // The log's id is needed so that it can be deleted under another customer next.
        var logId = (int)(await app.Admin.GetJsonAsync("api/customers/customerlog/list?customerGid=" + customer))["dataSource"].Single()["id"];
        // Deleting this log through another customer's gid is refused with the no-permission
        // message. The total check below confirms the log is still there.
        Assert.Equal("没有权限", (string)(await app.Admin.GetJsonAsync($"api/customers/customerlog/Delete?customerGid={other}&customerLogId={logId}"))["msg"]);
        // Log id 0 matches no entry and gives 404.
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync($"api/customers/customerlog/Delete?customerGid={customer}&customerLogId=0"))["code"]);
        Assert.Equal(1, (int)(await app.Admin.GetJsonAsync("api/customers/customerlog/list?customerGid=" + customer))["total"]);
    }

    [Fact]
    public async Task CustomerBrand_ApplyStartsWorkflow8_LastApprovalAddsBrand_Delete()
    {
        // Makes sure workflow 8 exists under this name before the brand application starts an
        // approval in it.
        await app.EnsureWorkflowAsync(8, "客户品牌");
        await app.User72Async(); // step 1 of an approval in store 1 goes to user 72
        // The admin's userinfo gid is needed to register the admin as an approver.
        var adminGid = (string)(await app.Admin.GetJsonAsync("api/auth/user"))["userinfoGuid"];
        // count(*) comes back from PostgreSQL as bigint, hence long. If workflow 8 has no
        // predefined approver yet, the admin is added so the approval gets at least one step.
        if (await Db.ScalarAsync<long>(app, "SELECT count(*) FROM \"WorkflowPredefinedApproval\" WHERE \"WorkflowId\" = 8") == 0)
            await app.Admin.GetJsonAsync($"api/workflows/WorkflowPredefinedApproval/AddApprovalUser?workflowId=8&userinfoGuid={adminGid}");

        var customer = await CreateCustomerAsync("品牌客户" + _u);
        // The brand is created as not in-house. Its numeric id is sent as a string in
        // SelectedBrand.Value.
        var brandId = await CreateBrandAsync("品牌" + _u, false);
        var apply = new { CustomerGid = customer, SelectedBrand = new { Value = brandId.ToString() }, Description = "请批准" };
        // A successful application only starts an approval. A second application for the same pair
        // is refused while one is pending, and the brand list stays empty until every step passes.
        Assert.Equal(200, (int)(await app.Admin.PostJsonAsync("api/customers/customerbrand/apply", apply))["code"]);
        Assert.Equal("该品牌正在审核中，请关注审批流", (string)(await app.Admin.PostJsonAsync("api/customers/customerbrand/apply", apply))["msg"]);
        Assert.Empty((await app.Admin.GetJsonAsync("api/customers/customerbrand/list?customerGid=" + customer))["data"]);

        // The approval row stores the customer's numeric Id in EntityId and the brand id as text
        // in AssoData, so the numeric id is read first.
        var customerId = await Db.ScalarAsync<int>(app, "SELECT \"Id\" FROM \"Customer\" WHERE \"Gid\" = @g", ("g", Guid.Parse(customer)));
        var approvalGid = await Db.ScalarAsync<Guid>(app, "SELECT \"Gid\" FROM \"WorkflowApproval\" WHERE \"WorkflowId\" = 8 AND \"EntityId\" = @c AND \"AssoData\" = @b", ("c", customerId), ("b", brandId.ToString()));
        // Each row holds the step id and its approver's mobile, ordered by StepNumber so the steps
        // are audited in sequence.
        var steps = await app.RowsAsync("SELECT s.\"Id\", u.\"Mobile\" FROM \"WorkflowApprovalUser\" s JOIN \"Userinfo\" u ON u.\"Id\" = s.\"UserinfoId\" WHERE s.\"WorkflowApprovalId\" = (SELECT \"Id\" FROM \"WorkflowApproval\" WHERE \"Gid\" = @g) ORDER BY s.\"StepNumber\"", ("g", approvalGid));
        Assert.NotEmpty(steps);
        // Each approver signs in on their own client, found by mobile, and passes their own step
        // with audit status 20 and a remark. Every call must return 200.
        foreach (var step in steps)
        {
            var approver = app.NewClient();
            await AppFixture.SignInAsync(approver, (string)step[1]);
            var audit = await PostFormAsync(approver, "api/workflows/workflow/approval/user/Audit", ("WorkflowApprovalGid", approvalGid.ToString("N")), ("WorkflowApprovalUserId", step[0].ToString()), ("WorkflowAuditStatusId", "20"), ("AuditRemark", "ok"));
            Assert.Equal(200, (int)audit["code"]);
        }

        // Once the last step passes, the link appears. item1 is the link id used for delete and
        // item2 is the brand name.
        var link = (await app.Admin.GetJsonAsync("api/customers/customerbrand/list?customerGid=" + customer))["data"].Single();
        Assert.Equal("品牌" + _u, (string)link["item2"]);
        // A new application for a brand that is already linked is refused with the already-added
        // message.
        Assert.Equal("该品牌已添加，无需重复添加", (string)(await app.Admin.PostJsonAsync("api/customers/customerbrand/apply", apply))["msg"]);

        // The link is deleted by item1. Deleting it again gives 404.
        Assert.Equal(200, (int)(await app.Admin.DeleteJsonAsync("api/customers/customerbrand/" + (int)link["item1"]))["code"]);
        Assert.Empty((await app.Admin.GetJsonAsync("api/customers/customerbrand/list?customerGid=" + customer))["data"]);
        Assert.Equal(404, (int)(await app.Admin.DeleteJsonAsync("api/customers/customerbrand/" + (int)link["item1"]))["code"]);
        // An unknown customer gives 404 on both list and apply. An application without
        // SelectedBrand is refused with 400.
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync("api/customers/customerbrand/list?customerGid=" + Guid.NewGuid().ToString("N")))["code"]);
        Assert.Equal(404, (int)(await app.Admin.PostJsonAsync("api/customers/customerbrand/apply", new { CustomerGid = Guid.NewGuid().ToString("N"), SelectedBrand = new { Value = brandId.ToString() } }))["code"]);
        Assert.Equal(400, (int)(await app.Admin.PostJsonAsync("api/customers/customerbrand/apply", new { CustomerGid = customer }))["code"]);
    }

    [Fact]
    public async Task CustomerProducts_CreateEditCopyAddListDelete()
    {
        var customer = await CreateCustomerAsync("商品库" + _u);
        var other = await CreateCustomerAsync("商品库乙" + _u);
        var brand1 = await CreateBrandAsync("库品牌" + _u, false);
        var brand2 = await CreateBrandAsync("库品牌二" + _u, false);
        // The category numbers products automatically. Its system name goes in the s parameter of
        // the library list, and its gid goes into product bodies.
        var (system, category) = await CreateCategoryAsync("库分类" + _u, auto: true);

        // The product POST answers with the new product's gid under data.
        var product = (string)(await Db.SendAsync(app.Admin, HttpMethod.Post, "api/customers/customerproduct", ProductBody(category, "电池" + _u, brand1, customer)))["data"]["gid"];
        // The library list takes the customer gid and the category system name. A new entry starts
        // with status 10.
        var row = (await app.Admin.GetJsonAsync($"api/customers/customerproduct/list?customerGid={customer}&s={system}"))["dataSource"].Single();
        Assert.Equal(product, (string)row["productGuid"]);
        Assert.Equal(10, (int)row["customerProductStatusId"]);
        Assert.NotEqual("tmp" + _u, (string)row["productNo"]);

        // The edit body must carry the product's Gid and its stored ProductNo, so the PUT renames
        // the same product.
        var edit = ProductBody(category, "电池改" + _u, brand1, customer);
        edit["Gid"] = product;
        edit["ProductNo"] = (string)row["productNo"];
        Assert.Equal(200, (int)(await Db.SendAsync(app.Admin, HttpMethod.Put, "api/customers/customerproduct/" + product, edit))["code"]);
        Assert.Equal("电池改" + _u, (string)(await app.Admin.GetJsonAsync($"api/customers/customerproduct/list?customerGid={customer}&s={system}"))["dataSource"].Single()["productName"]);

        // The copy starts from the source product's Gid. With the source's own brand still
        // selected, the copy is refused with the choose-a-brand message. With brand2 it succeeds,
        // and the customer's list then totals 2.
        var copy = ProductBody(category, "电池副本" + _u, brand1, customer);
        copy["Gid"] = product;
        Assert.Equal("请选择需要复制的品牌", (string)(await Db.SendAsync(app.Admin, HttpMethod.Post, "api/customers/customerproduct/copy", copy))["msg"]);
        copy["SelectedBrand"] = JObject.FromObject(new { Value = brand2.ToString() });
        Assert.Equal(200, (int)(await Db.SendAsync(app.Admin, HttpMethod.Post, "api/customers/customerproduct/copy", copy))["code"]);
        Assert.Equal(2, (int)(await app.Admin.GetJsonAsync($"api/customers/customerproduct/list?customerGid={customer}&s={system}"))["total"]);

        // Filtering the selectable list by brand1 leaves only the original product, not the copy
        // made under brand2.
        var selectable = await app.Admin.GetJsonAsync($"api/customers/customerproduct/selectlist?customerGid={customer}&s={system}&brandId={brand1}");
        Assert.Equal(product, (string)selectable["dataSource"].Single()["productGid"]);

        // The product is added to the other customer's library. Adding it a second time gives 404.
        Assert.Equal(200, (int)(await app.Admin.GetJsonAsync($"api/customers/customerproduct/addProduct?customerGid={other}&productGid={product}"))["code"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync($"api/customers/customerproduct/addProduct?customerGid={other}&productGid={product}"))["code"]);
        var otherRow = (await app.Admin.GetJsonAsync($"api/customers/customerproduct/list?customerGid={other}&s={system}"))["dataSource"].Single();
        // Library entries are deleted by their numeric link id plus the customer gid. A repeat
        // delete gives 404.
        Assert.Equal(200, (int)(await app.Admin.DeleteJsonAsync($"api/customers/customerproduct/{(int)otherRow["id"]}?customerGid={other}"))["code"]);
        Assert.Equal(0, (int)(await app.Admin.GetJsonAsync($"api/customers/customerproduct/list?customerGid={other}&s={system}"))["total"]);
        Assert.Equal(404, (int)(await app.Admin.DeleteJsonAsync($"api/customers/customerproduct/{(int)otherRow["id"]}?customerGid={other}"))["code"]);

        // The general product list for the other customer, filtered by category id and brand2,
        // yields the copy. Adding it puts exactly that product into the other customer's now empty
        // library.
        var general = await app.Admin.GetJsonAsync($"api/customers/customergeneralproduct/GetList?customerGid={other}&categoryId={await CategoryIdAsync(system)}&brandId={brand2}&pageSize=10");
        var copied = (string)general["items"].Single()["productGuid"];
        Assert.Equal(200, (int)(await app.Admin.GetJsonAsync($"api/customers/customergeneralproduct/Add?customerGid={other}&productGuid={copied}"))["code"]);
        Assert.Equal(copied, (string)(await app.Admin.GetJsonAsync($"api/customers/customerproduct/list?customerGid={other}&s={system}"))["dataSource"].Single()["productGuid"]);
        // Adding a product gid that does not exist gives 404.
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync($"api/customers/customergeneralproduct/Add?customerGid={other}&productGuid={Guid.NewGuid():N}"))["code"]);
    }

    [Fact]
    public async Task CustomerProducts_FormBomAndRefusals()
    {
        var customer = await CreateCustomerAsync("商品库错" + _u);
        var inHouse = await CreateBrandAsync("自主" + _u, true);
        // Two categories: a finished product and a component. The component is attached to the
        // finished one as a BOM entry below.
        var (system, category) = await CreateCategoryAsync("成品" + _u, auto: true);
        var (partSystem, partCategory) = await CreateCategoryAsync("部件" + _u, auto: true);
        var categoryId = await CategoryIdAsync(system);

        // Without a category the form route answers 400. With popupWindow set but no
        // masterProductGuid it answers 404.
        Assert.Equal(400, (int)(await app.Admin.GetJsonAsync($"api/customers/customerproduct/Get?customerGid={customer}"))["code"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync($"api/customers/customerproduct/Get?customerGid={customer}&productCategoryId={categoryId}&popupWindow=true"))["code"]);
        // With an in-house brand and an auto-numbering category, the form reports automatic
        // numbering and keeps the requested brand id.
        var form = await app.Admin.GetJsonAsync($"api/customers/customerproduct/Get?customerGid={customer}&productCategoryId={categoryId}&brandId={inHouse}");
        Assert.True((bool)form["autoProductNoEnabled"]);
        Assert.Equal(inHouse, (int)form["brandId"]);
        // listpre returns the list's setup, including the system name of the current category.
        var pre = await app.Admin.GetJsonAsync($"api/customers/customerproduct/listpre?customerGid={customer}&s={system}");
        Assert.Equal(system, (string)pre["currentCategorySystemName"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync($"api/customers/customerproduct/list?customerGid={Guid.NewGuid():N}&s={system}"))["code"]);

        // BOM: the component category is offered with its products.
        Assert.Equal(200, (int)(await app.Admin.PostJsonAsync("api/products/productcategory/bom", new { ProductCategorySystemName = partSystem, ParentProductCategoryGid = category, Name = "部件" + _u, Locales = new object[0] }))["code"]);
        var bomId = (int)(await app.Admin.GetJsonAsync("api/products/productcategory/bom/list?productCategoryGid=" + category))["data"].Single()["id"];
        // A part with brand 0 and no customer gid. GetBom then lists it as the only product of the
        // BOM entry's component category.
        var part = (string)(await Db.SendAsync(app.Admin, HttpMethod.Post, "api/customers/customerproduct", ProductBody(partCategory, "极板" + _u, 0, null)))["data"]["gid"];
        var bom = await app.Admin.GetJsonAsync($"api/customers/customerproduct/GetBom?productCategoryBomId={bomId}");
        Assert.Equal(part, (string)bom["productList"].Single()["productGuid"]);
        // With a master product, the popup form returns attribute HTML that contains "$ctrl."
        // bindings.
        var popup = await app.Admin.GetJsonAsync($"api/customers/customerproduct/Get?customerGid={customer}&productCategoryId={categoryId}&masterProductGuid={part}&popupWindow=true");
        Assert.Contains("$ctrl.", (string)popup["productAttributeHtml"]);
        // An unknown BOM entry id gives 404.
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync("api/customers/customerproduct/GetBom?productCategoryBomId=0"))["code"]);
        // A form requested by BOM entry id is built for the component category and carries that
        // entry's id.
        var bomForm = await app.Admin.GetJsonAsync($"api/customers/customerproduct/Get?customerGid={customer}&productCategoryBomId={bomId}");
        Assert.Equal(bomId, (int)bomForm["productCategoryBomId"]);
        Assert.Equal(await CategoryIdAsync(partSystem), (int)bomForm["productCategoryId"]);

        // An audited product of an in-house brand cannot be edited.
        var product = (string)(await Db.SendAsync(app.Admin, HttpMethod.Post, "api/customers/customerproduct", ProductBody(category, "自主品" + _u, inHouse, customer)))["data"]["gid"];
        // The audited flag has no route here, so it is set with SQL. The cache is then cleared so
        // that the PUT sees the changed row.
        await app.ExecuteAsync("UPDATE \"Product\" SET \"Audited\" = true WHERE \"Gid\" = @g", ("g", Guid.Parse(product)));
        await app.Admin.GetJsonAsync("api/systems/common/clearcache");
        var edit = ProductBody(category, "改" + _u, inHouse, customer);
        edit["Gid"] = product;
        // Editing an audited product of an in-house brand is refused with a message. A PUT to an
        // unknown gid gives 404.
        Assert.Equal("不能修改已审核的自主品牌商品信息", (string)(await Db.SendAsync(app.Admin, HttpMethod.Put, "api/customers/customerproduct/" + product, edit))["msg"]);
        Assert.Equal(404, (int)(await Db.SendAsync(app.Admin, HttpMethod.Put, $"api/customers/customerproduct/{Guid.NewGuid():N}", edit))["code"]);
    }

    [Fact]
    public async Task CustomerProductApproval_SubmitBatchPassCancelPass()
    {
        // Makes sure workflow 4 exists before the library is submitted for approval.
        await app.EnsureWorkflowAsync(4, "客户商品审批");
        var customer = await CreateCustomerAsync("审批库" + _u);
        var (system, category) = await CreateCategoryAsync("审批分类" + _u, auto: true);
        // Two library products with brand 0 for the same customer, told apart by name.
        await Db.SendAsync(app.Admin, HttpMethod.Post, "api/customers/customerproduct", ProductBody(category, "甲" + _u, 0, customer));
        await Db.SendAsync(app.Admin, HttpMethod.Post, "api/customers/customerproduct", ProductBody(category, "乙" + _u, 0, customer));
        // Maps product name to status for this customer's library. The names carry _u, so the
        // dictionary keys cannot clash.
        async Task<Dictionary<string, int>> StatusesAsync() =>
            (await app.Admin.GetJsonAsync($"api/customers/customerproduct/list?customerGid={customer}&s={system}"))["dataSource"]
                .ToDictionary(r => (string)r["productName"], r => (int)r["customerProductStatusId"]);

        // Submitting the library moves both entries to status 30 and creates exactly one approval
        // row in workflow 4 for this customer.
        Assert.Equal(200, (int)(await app.Admin.GetJsonAsync("api/customers/customerproduct/Approval?customerGid=" + customer))["code"]);
        Assert.All((await StatusesAsync()).Values, s => Assert.Equal(30, s));
        var customerId = await Db.ScalarAsync<int>(app, "SELECT \"Id\" FROM \"Customer\" WHERE \"Gid\" = @g", ("g", Guid.Parse(customer)));
        Assert.Equal(1L, await Db.ScalarAsync<long>(app, "SELECT count(*) FROM \"WorkflowApproval\" WHERE \"WorkflowId\" = 4 AND \"EntityId\" = @c", ("c", customerId)));
        // Submitting again with nothing newly added is refused with the add-products-first
        // message.
        Assert.Equal("请先添加商品信息", (string)(await app.Admin.GetJsonAsync("api/customers/customerproduct/Approval?customerGid=" + customer))["msg"]);

        var rows = (await app.Admin.GetJsonAsync($"api/customers/customerproduct/list?customerGid={customer}&s={system}"))["dataSource"];
        var first = (int)rows.Single(r => (string)r["productName"] == "甲" + _u)["id"];
        var second = (int)rows.Single(r => (string)r["productName"] == "乙" + _u)["id"];
        // Builds a JSON object keyed by link id, for example {"12":true,"13":false}, and escapes
        // it for the query string.
        var json = Uri.EscapeDataString($"{{\"{first}\":true,\"{second}\":false}}");
        // The batch pass gives status 40 to each entry marked true and status 10 to each entry
        // marked false.
        Assert.Equal(200, (int)(await app.Admin.GetJsonAsync($"api/customers/customerproduct/BatchAuditPass?customerGid={customer}&jsonData={json}"))["code"]);
        var statuses = await StatusesAsync();
        Assert.Equal(40, statuses["甲" + _u]);
        Assert.Equal(10, statuses["乙" + _u]);

        // Cancelling the audit puts the second entry at 50. Passing it afterwards brings it to 40.
        await app.Admin.GetJsonAsync("api/customers/customerproduct/AuditCancel?customerProductId=" + second);
        Assert.Equal(50, (await StatusesAsync())["乙" + _u]);
        await app.Admin.GetJsonAsync("api/customers/customerproduct/AuditPass?customerProductId=" + second);
        Assert.Equal(40, (await StatusesAsync())["乙" + _u]);

        // An empty object, %7B%7D, is refused with 400. Submitting the library of an unknown
        // customer gives 404.
        Assert.Equal(400, (int)(await app.Admin.GetJsonAsync($"api/customers/customerproduct/BatchAuditPass?customerGid={customer}&jsonData=%7B%7D"))["code"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync($"api/customers/customerproduct/Approval?customerGid={Guid.NewGuid():N}"))["code"]);
    }

    [Fact]
    public async Task CustomerAttributes_AndValues_CreateEditRenameKeyDragDelete()
    {
        var name = "来源" + _u;
        // No Key is sent, so the route gives the attribute the key customer_attribute_{id}. The
        // English locale is checked again after the rename.
        Assert.Equal(200, (int)(await app.Admin.PostJsonAsync("api/customers/customer/attribute", new { Name = name, AttributeControlTypeId = 1, ListDisplay = true, Locales = new[] { new { LanguageId = 2, Name = "Source" } } }))["code"]);
        // Attribute list items carry the id as item1, the name as item2 and the key as item3.
        var attributes = (await app.Admin.GetJsonAsync("api/customers/customer/attribute/list"))["dataSource"];
        var attribute = attributes.Single(a => (string)a["item2"] == name);
        var id = (int)attribute["item1"];
        Assert.Equal($"customer_attribute_{id}", (string)attribute["item3"]);

        Assert.Equal(200, (int)(await app.Admin.PostJsonAsync("api/customers/customer/attribute/value", new { AttributeId = id, Name = "展会" }))["code"]);
        Assert.Equal(200, (int)(await app.Admin.PostJsonAsync("api/customers/customer/attribute/value", new { AttributeId = id, Name = "网络" }))["code"]);
        // Adding a value name the attribute already holds is refused with 409.
        Assert.Equal(409, (int)(await app.Admin.PostJsonAsync("api/customers/customer/attribute/value", new { AttributeId = id, Name = "网络" }))["code"]);
        var values = (await app.Admin.GetJsonAsync($"api/customers/customer/attribute/value/list?attributeId={id}"))["dataSource"];
        // Returns the id of the value whose name is n. Single throws if the name is missing or
        // appears twice.
        int Value(JToken list, string n) => (int)list.Single(v => (string)v["item2"] == n)["item1"];
        var fair = Value(values, "展会");
        var web = Value(values, "网络");
        // The rename is confirmed by fetching the value through its id and the attribute id.
        Assert.Equal(200, (int)(await app.Admin.PutJsonAsync($"api/customers/customer/attribute/value/{web}", new { AttributeId = id, Name = "网站" }))["code"]);
        Assert.Equal("网站", (string)(await app.Admin.GetJsonAsync($"api/customers/customer/attribute/value/{web}?attributeId={id}"))["name"]);
        // The drag body lists ids in the wanted order. With the web value first, it heads the
        // value list afterwards.
        Assert.Equal(200, (int)(await app.Admin.PostJsonAsync("api/customers/customer/attribute/value/drag", new[] { new { Id = web }, new { Id = fair } }))["code"]);
        Assert.Equal("网站", (string)(await app.Admin.GetJsonAsync($"api/customers/customer/attribute/value/list?attributeId={id}"))["dataSource"].First()["item2"]);

        // A customer's stored value follows the attribute to its new key.
        var customerName = "属性客户" + _u;
        // The customer stores "展会" under the attribute's default key, before the key is changed.
        await app.Admin.PostJsonAsync("api/customers/customer", new { CustomerName = customerName, Active = true, Protected = true, Locales = new object[0], Attributes = new[] { new { Key = $"customer_attribute_{id}", Value = "展会" } } });
        var newKey = $"customer_src{_u}";
        // Changing the attribute's key also moves existing customer values, so the list row shows
        // "展会" under the new key column.
        Assert.Equal(200, (int)(await app.Admin.PutJsonAsync($"api/customers/customer/attribute/{id}", new { Name = name, Key = newKey, AttributeControlTypeId = 1, ListDisplay = true, Locales = new object[0] }))["code"]);
        var row = (await app.Admin.GetJsonAsync("api/customers/customer/list?type=1&searchText=" + Uri.EscapeDataString(customerName)))["dataSource"].Single();
        Assert.Equal("展会", (string)row[newKey]);
        var model = await app.Admin.GetJsonAsync("api/customers/customer/attribute/" + id);
        Assert.Equal(newKey, (string)model["key"]);
        // The English locale given at creation is still there after a PUT whose Locales array was
        // empty.
        Assert.Equal("Source", (string)model["locales"].Single(l => (int)l["languageId"] == 2)["name"]);

        var second = "等级" + _u;
        await app.Admin.PostJsonAsync("api/customers/customer/attribute", new { Name = second, Key = $"customer_lv{_u}", AttributeControlTypeId = 4 });
        var secondId = (int)(await app.Admin.GetJsonAsync("api/customers/customer/attribute/list"))["dataSource"].Single(a => (string)a["item2"] == second)["item1"];
        // Dragging the second attribute ahead of the first reverses their order. Only these two
        // ids are compared, because the shared list also holds other tests' attributes.
        Assert.Equal(200, (int)(await app.Admin.PostJsonAsync("api/customers/customer/attribute/drag", new[] { new { Id = secondId }, new { Id = id } }))["code"]);
        var order = (await app.Admin.GetJsonAsync("api/customers/customer/attribute/list"))["dataSource"].Select(a => (int)a["item1"]).Where(i => i == id || i == secondId);
        Assert.Equal(new[] { secondId, id }, order);

        // After one of the two values is deleted, one remains. After the attribute is deleted, it
        // is gone from the list.
        Assert.Equal(200, (int)(await app.Admin.DeleteJsonAsync($"api/customers/customer/attribute/value/{fair}"))["code"]);
        Assert.Single((await app.Admin.GetJsonAsync($"api/customers/customer/attribute/value/list?attributeId={id}"))["dataSource"]);
        Assert.Equal(200, (int)(await app.Admin.DeleteJsonAsync($"api/customers/customer/attribute/{id}"))["code"]);
        Assert.DoesNotContain((await app.Admin.GetJsonAsync("api/customers/customer/attribute/list"))["dataSource"], a => (int)a["item1"] == id);
    }

    [Fact]
    public async Task CustomerAttributes_RefuseBadKeyTakenNameOrKeyAndUnknownIds()
    {
        var name = "唯一" + _u;
        var key = $"customer_u{_u}";
        // An attribute with a known name and key, so the later posts can collide with each of
        // them.
        await app.Admin.PostJsonAsync("api/customers/customer/attribute", new { Name = name, Key = key, AttributeControlTypeId = 4 });
        var id = (int)(await app.Admin.GetJsonAsync("api/customers/customer/attribute/list"))["dataSource"].Single(a => (string)a["item2"] == name)["item1"];

        // Each refusal here is reported through msg: empty name, a key without the "customer_"
        // prefix, a taken name, a taken key, and an empty key on update.
        Assert.Equal("属性名称不能为空", (string)(await app.Admin.PostJsonAsync("api/customers/customer/attribute", new { Name = "" }))["msg"]);
        Assert.Equal("Key必须以“customer_”开头命名", (string)(await app.Admin.PostJsonAsync("api/customers/customer/attribute", new { Name = "k" + _u, Key = "bad" }))["msg"]);
        Assert.Equal("属性名称已存在", (string)(await app.Admin.PostJsonAsync("api/customers/customer/attribute", new { Name = name }))["msg"]);
        Assert.Equal("Key名称已存在", (string)(await app.Admin.PostJsonAsync("api/customers/customer/attribute", new { Name = "k" + _u, Key = key }))["msg"]);
        Assert.Equal("Key不能为空", (string)(await app.Admin.PutJsonAsync($"api/customers/customer/attribute/{id}", new { Name = name, Key = "" }))["msg"]);
        // Updating id 0, fetching an unknown id and deleting an unknown id each give 404.
        Assert.Equal(404, (int)(await app.Admin.PutJsonAsync("api/customers/customer/attribute/0", new { Name = name, Key = key }))["code"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync("api/customers/customer/attribute/999999"))["code"]);
        // Id 0 is not refused. The GET returns a blank model whose name is null.
        Assert.Null((string)(await app.Admin.GetJsonAsync("api/customers/customer/attribute/0"))["name"]);
        Assert.Equal(404, (int)(await app.Admin.DeleteJsonAsync("api/customers/customer/attribute/999999"))["code"]);
        // A drag with an empty list gives 404.
        Assert.Equal(404, (int)(await app.Admin.PostJsonAsync("api/customers/customer/attribute/drag", new object[0]))["code"]);

        // Creating a value needs a known attribute and a non-empty name. Each fails with 404, as
        // do listing for id 0 and updating or deleting an unknown value id.
        Assert.Equal(404, (int)(await app.Admin.PostJsonAsync("api/customers/customer/attribute/value", new { AttributeId = 0, Name = "x" }))["code"]);
        Assert.Equal(404, (int)(await app.Admin.PostJsonAsync("api/customers/customer/attribute/value", new { AttributeId = id, Name = "" }))["code"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync($"api/customers/customer/attribute/value/list?attributeId=0"))["code"]);
        Assert.Equal(404, (int)(await app.Admin.PutJsonAsync("api/customers/customer/attribute/value/999999", new { AttributeId = id, Name = "x" }))["code"]);
        Assert.Equal(404, (int)(await app.Admin.DeleteJsonAsync("api/customers/customer/attribute/value/999999"))["code"]);
    }

    [Fact]
    public async Task CustomerSettings_SaveAndOlderAttributeApi()
    {
        // The customer-number switch is flipped and then restored at the end. The customer test
        // expects generated numbers, and tests in this collection run one at a time on a shared
        // database.
        var settings = (JObject)await app.Admin.GetJsonAsync("api/customers/customer/settings");
        var enabled = (bool)settings["customerNoEnabled"];
        settings["customerNoEnabled"] = !enabled;
        Assert.Equal(200, (int)(await Db.SendAsync(app.Admin, HttpMethod.Post, "api/customers/customer/settings", settings))["code"]);
        Assert.Equal(!enabled, (bool)(await app.Admin.GetJsonAsync("api/customers/customer/settings"))["customerNoEnabled"]);
        // The list header contains a customerNo field exactly when the switch is on.
        var fields = (await app.Admin.GetJsonAsync("api/customers/customer/listpre?type=1"))["headerData"].Select(h => (string)h["field"]);
        Assert.Equal(!enabled, fields.Contains("customerNo"));
        settings["customerNoEnabled"] = enabled;
        await Db.SendAsync(app.Admin, HttpMethod.Post, "api/customers/customer/settings", settings);

        var name = "旧接口" + _u;
        // The older settings routes apply the same prefix rule: "x_customer_" is refused because
        // it does not begin with "customer_".
        Assert.Equal("Key必须以“customer_”开头命名", (string)(await app.Admin.PostJsonAsync("api/customers/customer/settings/PostAttribute", new { Name = name, Key = "x_customer_" }))["msg"]);
        // An empty key falls back to customer_attribute_{id}. Control type 1 is reported with the
        // label "下拉框".
        Assert.Equal(200, (int)(await app.Admin.PostJsonAsync("api/customers/customer/settings/PostAttribute", new { Name = name, Key = "", AttributeControlTypeId = 1 }))["code"]);
        var attribute = (await app.Admin.GetJsonAsync("api/customers/customer/settings/GetAttributeList"))["data"].Single(a => (string)a["name"] == name);
        var id = (int)attribute["id"];
        Assert.Equal($"customer_attribute_{id}", (string)attribute["key"]);
        Assert.Equal("下拉框", (string)attribute["attributeControlType"]);

        // Values are added through a GET with query parameters. Attribute id 0 gives 404.
        Assert.Equal(200, (int)(await app.Admin.GetJsonAsync($"api/customers/customer/settings/AddAttributeValue?customerAttributeId={id}&name=A&isPreSelected=true&displayOrder=1"))["code"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync("api/customers/customer/settings/AddAttributeValue?customerAttributeId=0&name=A"))["code"]);
        var value = (await app.Admin.GetJsonAsync($"api/customers/customer/settings/GetAttribute?id={id}"))["attributeValueList"].Single();
        Assert.True((bool)value["isPreSelected"]);
        // The blank attribute fetched for id 0 has control type 20.
        Assert.Equal(20, (int)(await app.Admin.GetJsonAsync("api/customers/customer/settings/GetAttribute?id=0"))["attributeControlType"]);

        // A PostAttribute that carries an Id updates the existing attribute, here changing its
        // key.
        Assert.Equal(200, (int)(await app.Admin.PostJsonAsync("api/customers/customer/settings/PostAttribute", new { Id = id, Name = name, Key = $"customer_old{_u}", AttributeControlTypeId = 1 }))["code"]);
        Assert.Equal($"customer_old{_u}", (string)(await app.Admin.GetJsonAsync($"api/customers/customer/settings/GetAttribute?id={id}"))["key"]);

        // The value and then the attribute are deleted. Repeating either delete gives 404.
        Assert.Equal(200, (int)(await app.Admin.GetJsonAsync($"api/customers/customer/settings/DeleteAttributeValue?customerAttributeValueId={(int)value["id"]}"))["code"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync($"api/customers/customer/settings/DeleteAttributeValue?customerAttributeValueId={(int)value["id"]}"))["code"]);
        Assert.Equal(200, (int)(await app.Admin.GetJsonAsync($"api/customers/customer/settings/DeleteAttribute?id={id}"))["code"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync($"api/customers/customer/settings/DeleteAttribute?id={id}"))["code"]);
    }

    #region Utilities

    /// <summary>
    /// The create response is ignored. The gid is read from the database by name, which the suffix
    /// makes unique.
    /// </summary>
    private async Task<string> CreateCustomerAsync(string name)
    {
        await app.Admin.PostJsonAsync("api/customers/customer", new { CustomerName = name, Active = true, Protected = true, Locales = new object[0], Attributes = new object[0] });
        return await Db.CustomerGidAsync(app, name);
    }

    private async Task<int> CreateBrandAsync(string name, bool inHouse)
    {
        // The brand number is "B" followed by the name. The search can return other brands whose
        // names contain this one, so Single matches the exact name.
        await app.Admin.PostJsonAsync("api/brands/brand", new { BrandNo = "B" + name, BrandName = name, InHouseBrand = inHouse, Active = true });
        return (int)(await app.Admin.GetJsonAsync("api/brands/brand/list?searchText=" + Uri.EscapeDataString(name)))["dataSource"].Single(b => (string)b["brandName"] == name)["id"];
    }

    /// <summary>Product category through its route; returns its system name and gid.</summary>
    private async Task<(string system, string gid)> CreateCategoryAsync(string name, bool auto)
    {
        // A fresh system name for each call, "i13c" plus 8 hex digits, which is what identifies
        // the category in SQL lookups and in list queries.
        var system = "i13c" + Guid.NewGuid().ToString("N")[..8];
        await app.Admin.PostJsonAsync("api/products/productcategory", new { SystemName = system, Name = name, ProductNameEnable = true, BrandEnable = true, AutoProductNoEnabled = auto, Published = true, SelectParentProductCategory = new string[0] });
        return (system, (await Db.ScalarAsync<Guid>(app, "SELECT \"Gid\" FROM \"ProductCategory\" WHERE \"SystemName\" = @s", ("s", system))).ToString("N"));
    }

    /// <summary>
    /// Some routes take the category's numeric id instead of its system name or gid.
    /// </summary>
    private Task<int> CategoryIdAsync(string system)
        => Db.ScalarAsync<int>(app, "SELECT \"Id\" FROM \"ProductCategory\" WHERE \"SystemName\" = @s", ("s", system));

    /// <summary>The product form as the client sends it; ProductNo is a placeholder the route replaces.</summary>
    private JObject ProductBody(string category, string name, int brandId, string customer) => JObject.FromObject(new
    {
        ProductNo = "tmp" + Guid.NewGuid().ToString("N")[..8],
        ProductCategoryGid = category,
        SelectProductCategory = new[] { category },
        ProductName = name,
        SelectedBrand = new { Value = brandId.ToString() },
        CustomerGid = customer,
        CategoryParas = new { ProductNameEnable = true },
        Published = true,
        Locales = new object[0]
    });

    /// <summary>
    /// Posts a form as the admin.
    /// </summary>
    private Task<JToken> PostFormAsync(string url, params (string name, string value)[] fields) => PostFormAsync(app.Admin, url, fields);

    /// <summary>
    /// Form-encodes the name/value pairs and returns the parsed body without checking the HTTP
    /// status, since the tests read the envelope's code. It is internal static so the supplier
    /// tests can post forms with the same code.
    /// </summary>
    internal static async Task<JToken> PostFormAsync(HttpClient client, string url, params (string name, string value)[] fields)
    {
        var response = await client.PostAsync(url, new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.name, f.value))));
        return JToken.Parse(await response.Content.ReadAsStringAsync());
    }

    private async Task<JToken> UploadAsync(string url, string field, string fileName, byte[] bytes)
    {
        // A single file part with an octet-stream type. The file name goes in the part's
        // disposition, which is where the ".exe" name in the refusal test travels.
        var content = new MultipartFormDataContent();
        var file = new ByteArrayContent(bytes);
        file.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        content.Add(file, field, fileName);
        var response = await app.Admin.PostAsync(url, content);
        return JToken.Parse(await response.Content.ReadAsStringAsync());
    }

    #endregion
}

/// <summary>
/// Suppliers, their contacts, quotations with the Excel price import, and the
/// supplier-product route (which edits customer attributes).
/// </summary>
[Collection("app")]
public class SupplierTests(AppFixture app)
{
    private readonly string _u = Guid.NewGuid().ToString("N")[..8];

    [Fact]
    public async Task Supplier_CreateEditListDetailFilterDelete()
    {
        var name = "供应商" + _u;
        // DisplayOrder 7 and an English locale are checked in the fetched model below.
        Assert.Equal(200, (int)(await app.Admin.PostJsonAsync("api/suppliers/supplier", new { SupplierName = name, Active = true, DisplayOrder = 7, Locales = new[] { new { LanguageId = 2, SupplierName = "Supplier " + _u, Description = "en" } }, Attributes = new object[0] }))["code"]);
        var row = (await app.Admin.GetJsonAsync("api/suppliers/supplier/list?searchText=" + _u))["dataSource"].Single();
        var gid = (string)row["gid"];
        // The generated supplier number begins with "S".
        Assert.StartsWith("S", (string)row["supplierNo"]);

        var model = (JObject)await app.Admin.GetJsonAsync("api/suppliers/supplier/" + gid);
        // countryId comes back as 1 even though the body gave none.
        Assert.Equal(1, (int)model["countryId"]);
        Assert.Equal(7, (int)model["displayOrder"]);
        Assert.Equal("Supplier " + _u, (string)model["locales"].Single(l => (int)l["languageId"] == 2)["supplierName"]);
        // The fetched model, with only the name changed, is the PUT body.
        model["supplierName"] = name + "改";
        Assert.Equal(200, (int)(await Db.SendAsync(app.Admin, HttpMethod.Put, "api/suppliers/supplier/" + gid, model))["code"]);

        var detail = await app.Admin.GetJsonAsync("api/suppliers/supplier/detail/" + gid);
        Assert.Equal(name + "改", (string)detail["supplierName"]);
        // The detail names the creating user by display name.
        Assert.Equal("管理员", (string)detail["realname"]);
        // Two filter routes both answer with the supplier gid as value. supplierfilter is also how
        // CreateSupplierAsync finds gids.
        Assert.Equal(gid, (string)(await app.Admin.GetJsonAsync("api/suppliers/supplier/filter?searchText=" + _u)).Single()["value"]);
        Assert.Equal(gid, (string)(await app.Admin.GetJsonAsync("api/suppliers/supplierfilter?searchText=" + _u)).Single()["value"]);
        Assert.NotEmpty((await app.Admin.GetJsonAsync("api/suppliers/supplier/listpre"))["headerData"]);

        // After the delete, the list totals 0 and the filter returns an empty array.
        Assert.Equal(200, (int)(await app.Admin.DeleteJsonAsync("api/suppliers/supplier/" + gid))["code"]);
        Assert.Equal(0, (int)(await app.Admin.GetJsonAsync("api/suppliers/supplier/list?searchText=" + _u))["total"]);
        Assert.Empty(await app.Admin.GetJsonAsync("api/suppliers/supplierfilter?searchText=" + _u));
    }

    [Fact]
    public async Task Supplier_RefusesEmptyNameAndUnknownGid()
    {
        var unknown = Guid.NewGuid().ToString("N");
        // An empty supplier name is answered with 404, on create and on update.
        Assert.Equal(404, (int)(await app.Admin.PostJsonAsync("api/suppliers/supplier", new { SupplierName = "", Locales = new object[0], Attributes = new object[0] }))["code"]);
        Assert.Equal(404, (int)(await app.Admin.PutJsonAsync("api/suppliers/supplier/" + unknown, new { SupplierName = "x", Locales = new object[0], Attributes = new object[0] }))["code"]);
        Assert.Equal(404, (int)(await app.Admin.PutJsonAsync("api/suppliers/supplier/" + unknown, new { SupplierName = "", Locales = new object[0], Attributes = new object[0] }))["code"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync("api/suppliers/supplier/" + unknown))["code"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync("api/suppliers/supplier/detail/" + unknown))["code"]);
        Assert.Equal(404, (int)(await app.Admin.DeleteJsonAsync("api/suppliers/supplier/" + unknown))["code"]);
        Assert.True((bool)(await app.Admin.GetJsonAsync("api/suppliers/supplier/create"))["active"]);
        // The batch route answers 200 even for an empty body.
        Assert.Equal(200, (int)(await app.Admin.PostJsonAsync("api/suppliers/supplier/batch", new { }))["code"]);
    }

    [Fact]
    public async Task SupplierContacts_CreateEditListDelete()
    {
        var supplier = await CreateSupplierAsync("联系供应商" + _u);
        Assert.True((bool)(await app.Admin.GetJsonAsync($"api/suppliers/suppliercontacts/create?supplierGid={supplier}"))["active"]);
        // Unlike customer contacts, supplier contacts are posted as JSON.
        Assert.Equal(200, (int)(await app.Admin.PostJsonAsync("api/suppliers/suppliercontacts", new { SupplierGid = supplier, SupplierContactsName = "王五", Mobile = "137", Active = true }))["code"]);
        var contact = (string)(await app.Admin.GetJsonAsync("api/suppliers/suppliercontacts/list?supplierGid=" + supplier))["dataSource"].Single()["gid"];

        var model = (JObject)await app.Admin.GetJsonAsync($"api/suppliers/suppliercontacts/{contact}?supplierGid={supplier}");
        Assert.Equal("137", (string)model["mobile"]);
        model["supplierContactsName"] = "赵六";
        Assert.Equal(200, (int)(await Db.SendAsync(app.Admin, HttpMethod.Put, "api/suppliers/suppliercontacts/" + contact, model))["code"]);
        // The edit shows up in the supplier detail's contact list.
        Assert.Equal("赵六", (string)(await app.Admin.GetJsonAsync("api/suppliers/supplier/detail/" + supplier))["supplierContactList"].Single()["supplierContactsName"]);

        Assert.Equal(200, (int)(await app.Admin.DeleteJsonAsync("api/suppliers/suppliercontacts/" + contact))["code"]);
        Assert.Equal(0, (int)(await app.Admin.GetJsonAsync("api/suppliers/suppliercontacts/list?supplierGid=" + supplier))["total"]);
    }

    [Fact]
    public async Task SupplierContacts_NeedKnownSupplierAndContact()
    {
        var supplier = await CreateSupplierAsync("联系错" + _u);
        var unknown = Guid.NewGuid().ToString("N");
        // Each contact route answers 404 for an unknown supplier or contact gid.
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync($"api/suppliers/suppliercontacts/create?supplierGid={unknown}"))["code"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync($"api/suppliers/suppliercontacts/{unknown}?supplierGid={supplier}"))["code"]);
        Assert.Equal(404, (int)(await app.Admin.PostJsonAsync("api/suppliers/suppliercontacts", new { SupplierGid = unknown, SupplierContactsName = "x" }))["code"]);
        Assert.Equal(404, (int)(await app.Admin.PutJsonAsync("api/suppliers/suppliercontacts/" + unknown, new { SupplierContactsName = "x" }))["code"]);
        Assert.Equal(404, (int)(await app.Admin.DeleteJsonAsync("api/suppliers/suppliercontacts/" + unknown))["code"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync("api/suppliers/suppliercontacts/list?supplierGid=" + unknown))["code"]);
    }

    [Fact]
    public async Task SupplierQuotation_PricesExcelImportSubmitSetsCost()
    {
        // The lead supplier with Id 2, created by SQL if it is absent.
        var (supplierId, supplier) = await EnsureLeadSupplierAsync();
        var (system, categoryName, categoryGid) = await CreateCategoryAsync();
        var product = await CreateProductAsync(categoryGid, "Q" + _u);
        // The lead product "P-Lead-1#" is reused if it already exists, so its quotations pile up
        // across runs.
        var leadId = await EnsureLeadProductAsync();
        // Column headers the price import expects: category name, product number, purchase price.
        var header = new[] { "商品分类", "商品编号", "采购价" };

        // An earlier imported lead offer of 500; the hand-entered 15 below is newer and counts.
        var leadCategory = await app.RowsAsync("SELECT c.\"SystemName\", c.\"Name\" FROM \"Product\" p JOIN \"ProductCategory\" c ON c.\"Id\" = p.\"ProductCategoryId\" WHERE p.\"Id\" = @p", ("p", leadId));
        // A quotation with range 0..0 for the lead product's category. Importing one row returns
        // 1, the count of rows imported, and the quotation is then submitted.
        var earlier = await CreateQuotationAsync(supplier, (string)leadCategory[0][0], 0, 0);
        Assert.Equal(1, (int)(await ImportAsync(earlier, Workbook(header, new[] { (string)leadCategory[0][1], "P-Lead-1#", "500" })))["data"]);
        Assert.Equal(200, (int)(await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/submit/{earlier}"))["code"]);

        // The blank form for id 0 lists the new category by system name and currency 1.
        var form = await app.Admin.GetJsonAsync("api/suppliers/supplierquotation/0");
        Assert.Contains(form["productCategoryList"], c => (string)c["value"] == system);
        Assert.Contains(form["currencyList"], c => (string)c["value"] == "1");
        // Range 10..20. The lead offer of 15 added below falls inside it, which is why this submit
        // sets the product cost.
        var quotation = await CreateQuotationAsync(supplier, system, 10, 20);
        // A new quotation is a draft. It appears in the status=10 list with the draft label.
        var row = (await app.Admin.GetJsonAsync("api/suppliers/supplierquotation/list?status=10"))["dataSource"].Single(q => (int)q["id"] == quotation);
        Assert.Equal("草稿", (string)row["supplierQuotationStatusText"]);
        Assert.NotEmpty((await app.Admin.GetJsonAsync("api/suppliers/supplierquotation/listpre"))["headerData"]);

        // An empty quotation cannot be submitted, and a price of 0 is refused.
        Assert.Equal("商品清单不能为空", (string)(await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/submit/{quotation}"))["msg"]);
        Assert.Equal("商品单价必须大于零", (string)(await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/AddProductPrice?supplierQuotationId={quotation}&productId={leadId}&price=0"))["msg"]);
        Assert.Equal(200, (int)(await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/AddProductPrice?supplierQuotationId={quotation}&productId={leadId}&price=15"))["code"]);

        // Three rows: a valid 12.5, an unknown product number, and a zero price. Only the first is
        // imported, so data is 1.
        var workbook = Workbook(header, new[] { categoryName, "Q" + _u, "12.5" }, new[] { categoryName, "NOPE" + _u, "3" }, new[] { categoryName, "Q" + _u, "0" });
        var imported = await ImportAsync(quotation, workbook);
        Assert.Equal(1, (int)imported["data"]);
        var prices = (await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/detail/{quotation}"))["dataSource"];
        // The quotation now holds 2 prices: the hand-entered lead price of 15 and the imported
        // 12.5.
        Assert.Equal(2, prices.Count());
        Assert.Contains(prices, p => (string)p["productNo"] == "Q" + _u);

        // After submit, the status label reads submitted and the product's cost is 12.5.
        Assert.Equal(200, (int)(await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/submit/{quotation}"))["code"]);
        Assert.Equal("已提交", StatusText(await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/detail/{quotation}")));
        Assert.Equal(12.5m, await Db.ScalarAsync<decimal>(app, "SELECT \"ProductCost\" FROM \"Product\" WHERE \"Id\" = @p", ("p", product)));
        // A submitted quotation refuses a further import with 404.
        Assert.Equal(404, (int)(await ImportAsync(quotation, workbook))["code"]);

        // The latest lead offer (15) lies outside 100..200, so this submit leaves costs alone.
        var outside = await CreateQuotationAsync(supplier, system, 100, 200);
        // A price of 50 for the product in the 100..200 quotation. After submit, the cost stays
        // 12.5.
        await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/AddProductPrice?supplierQuotationId={outside}&productId={product}&price=50");
        Assert.Equal(200, (int)(await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/submit/{outside}"))["code"]);
        Assert.Equal(12.5m, await Db.ScalarAsync<decimal>(app, "SELECT \"ProductCost\" FROM \"Product\" WHERE \"Id\" = @p", ("p", product)));
        Assert.True(supplierId > 0);
    }

    [Fact]
    public async Task SupplierQuotation_DraftEditsCancelDeleteAndPickers()
    {
        var supplierName = "报价供应商" + _u;
        var supplier = await CreateSupplierAsync(supplierName);
        // The supplier's numeric id is needed for the link row and for the GetSupplier check.
        var supplierId = await Db.ScalarAsync<int>(app, "SELECT \"Id\" FROM \"Supplier\" WHERE \"Gid\" = @g", ("g", Guid.Parse(supplier)));
        var (system, _, categoryGid) = await CreateCategoryAsync();
        var product = await CreateProductAsync(categoryGid, "D" + _u);
        // Linking the product to the supplier directly makes it selectable in the quotation's
        // product list.
        await app.ExecuteAsync("INSERT INTO \"SupplierProduct\" (\"SupplierId\",\"ProductId\") VALUES (@s,@p)", ("s", supplierId), ("p", product));

        // GetSupplier answers with the numeric id as value, where supplierfilter gives the gid.
        Assert.Equal(supplierId.ToString(), (string)(await app.Admin.GetJsonAsync("api/suppliers/supplierquotation/GetSupplier?search=" + Uri.EscapeDataString(supplierName))).Single()["value"]);
        var quotation = await CreateQuotationAsync(supplier, system, 1, 2);
        // The picker lists the linked product. searchName narrows the list to matches and returns
        // none for an unknown number.
        Assert.Equal("D" + _u, (string)(await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/GetProductList?supplierQuotationId={quotation}")).Single()["productNo"]);
        Assert.Single(await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/GetProductList?supplierQuotationId={quotation}&searchName=D{_u}"));
        Assert.Empty(await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/GetProductList?supplierQuotationId={quotation}&searchName=X{_u}"));

        // A price of 9 gives the detail one row, which its searchText filter keeps or drops.
        await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/AddProductPrice?supplierQuotationId={quotation}&productId={product}&price=9");
        Assert.Equal(1, (int)(await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/detail/{quotation}?searchText=D{_u}"))["total"]);
        Assert.Equal(0, (int)(await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/detail/{quotation}?searchText=X{_u}"))["total"]);
        var price = (int)(await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/detail/{quotation}"))["dataSource"].Single()["id"];
        // Prices are deleted by id. The quotation then totals 0.
        Assert.Equal(200, (int)(await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/DeleteProductPrice?supplierQuotationId={quotation}&supplierProductPriceIds={price}"))["code"]);
        Assert.Equal(0, (int)(await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/detail/{quotation}"))["total"]);

        // A cancelled quotation shows the cancelled label and refuses price deletion with 404.
        Assert.Equal(200, (int)(await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/Cancel/{quotation}"))["code"]);
        Assert.Equal("已作废", StatusText(await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/detail/{quotation}")));
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/DeleteProductPrice?supplierQuotationId={quotation}&supplierProductPriceIds={price}"))["code"]);
        // A cancelled quotation can still be deleted. After that, detail, delete, cancel and
        // submit all give 404.
        Assert.Equal(200, (int)(await app.Admin.DeleteJsonAsync($"api/suppliers/supplierquotation/{quotation}"))["code"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/detail/{quotation}"))["code"]);
        Assert.Equal(404, (int)(await app.Admin.DeleteJsonAsync($"api/suppliers/supplierquotation/{quotation}"))["code"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/Cancel/{quotation}"))["code"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync($"api/suppliers/supplierquotation/submit/{quotation}"))["code"]);
        // Creating a quotation for an unknown supplier gid gives 404.
        Assert.Equal(404, (int)(await CustomerTests.PostFormAsync(app.Admin, "api/suppliers/supplierquotation", ("SelectedSupplier.Value", Guid.NewGuid().ToString("N")), ("SystemName", system)))["code"]);
    }

    [Fact]
    public async Task SupplierProductRoute_EditsCustomerAttributes()
    {
        var name = "供应商品" + _u;
        // The supplier-product route creates a customer attribute. It gets the default
        // customer_attribute_{id} key and shows up in the customer attribute list.
        Assert.Equal(200, (int)(await app.Admin.PostJsonAsync("api/suppliers/supplierproduct", new { Name = name, AttributeControlTypeId = 4 }))["code"]);
        var attribute = (await app.Admin.GetJsonAsync("api/customers/customer/attribute/list"))["dataSource"].Single(a => (string)a["item2"] == name);
        var id = (int)attribute["item1"];
        Assert.Equal($"customer_attribute_{id}", (string)attribute["item3"]);
        Assert.Contains((await app.Admin.GetJsonAsync("api/suppliers/supplierproduct/list"))["dataSource"], a => (int)a["item1"] == id);
        Assert.Equal(name, (string)(await app.Admin.GetJsonAsync($"api/suppliers/supplierproduct/{id}"))["name"]);

        // A PUT through this route changes the key read back through the customer attribute route.
        Assert.Equal(200, (int)(await app.Admin.PutJsonAsync($"api/suppliers/supplierproduct/{id}", new { Name = name + "改", Key = $"customer_sp{_u}", AttributeControlTypeId = 4 }))["code"]);
        Assert.Equal($"customer_sp{_u}", (string)(await app.Admin.GetJsonAsync($"api/customers/customer/attribute/{id}"))["key"]);
        var second = "供应商品二" + _u;
        await app.Admin.PostJsonAsync("api/suppliers/supplierproduct", new { Name = second, Key = $"customer_sp2{_u}", AttributeControlTypeId = 4 });
        var secondId = (int)(await app.Admin.GetJsonAsync("api/suppliers/supplierproduct/list"))["dataSource"].Single(a => (string)a["item2"] == second)["item1"];
        // Dragging here reorders the customer attribute list itself.
        Assert.Equal(200, (int)(await app.Admin.PostJsonAsync("api/suppliers/supplierproduct/drag", new[] { new { Id = secondId }, new { Id = id } }))["code"]);
        Assert.Equal(new[] { secondId, id }, (await app.Admin.GetJsonAsync("api/customers/customer/attribute/list"))["dataSource"].Select(a => (int)a["item1"]).Where(i => i == id || i == secondId));

        // This route keeps the customer attribute rules: prefix, taken name, and empty key on
        // update.
        Assert.Equal("Key必须以“customer_”开头命名", (string)(await app.Admin.PostJsonAsync("api/suppliers/supplierproduct", new { Name = "x" + _u, Key = "supplier_x" }))["msg"]);
        Assert.Equal("属性名称已存在", (string)(await app.Admin.PostJsonAsync("api/suppliers/supplierproduct", new { Name = second }))["msg"]);
        Assert.Equal("Key不能为空", (string)(await app.Admin.PutJsonAsync($"api/suppliers/supplierproduct/{id}", new { Name = name }))["msg"]);
        // After the delete, the customer attribute route gives 404 for the id, and deleting again
        // gives 404.
        Assert.Equal(200, (int)(await app.Admin.DeleteJsonAsync($"api/suppliers/supplierproduct/{id}"))["code"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync($"api/customers/customer/attribute/{id}"))["code"]);
        Assert.Equal(404, (int)(await app.Admin.DeleteJsonAsync($"api/suppliers/supplierproduct/{id}"))["code"]);
    }

    #region Utilities

    private static string StatusText(JToken detail) => (string)detail["supplierQuotationStatusText"];

    private async Task<string> CreateSupplierAsync(string name)
    {
        // The create response is ignored. supplierfilter finds the gid, and Single requires the
        // name to match one supplier.
        await app.Admin.PostJsonAsync("api/suppliers/supplier", new { SupplierName = name, Active = true, Locales = new object[0], Attributes = new object[0] });
        return (string)(await app.Admin.GetJsonAsync("api/suppliers/supplierfilter?searchText=" + Uri.EscapeDataString(name))).Single()["value"];
    }

    /// <summary>Supplier 2 is the lead supplier the submit reads; a reference row when no route made it yet.</summary>
    private async Task<(int id, string gid)> EnsureLeadSupplierAsync()
    {
        // Inserts row 2 with an explicit identity value. ON CONFLICT leaves an existing row 2 as
        // it is, so the call can be repeated.
        await app.ExecuteAsync("INSERT INTO \"Supplier\" (\"Id\",\"Gid\",\"SupplierNo\",\"SupplierName\",\"SelfProduced\",\"UserinfoId\",\"CountryId\",\"StateProvinceId\",\"CityId\",\"CityAreaId\",\"Active\",\"Deleted\",\"DisplayOrder\",\"CreatedUtc\",\"ModifiedUtc\") OVERRIDING SYSTEM VALUE " +
            "VALUES (2,@g,'S-LEAD','铅供应商',false,1,1,1,1,0,true,false,0,now(),now()) ON CONFLICT (\"Id\") DO NOTHING", ("g", Guid.NewGuid()));
        // An explicit id does not advance the identity sequence, so the sequence is set to the
        // current maximum. Route-made suppliers then keep getting free ids.
        await app.ExecuteAsync("SELECT setval(pg_get_serial_sequence('\"Supplier\"','Id'), (SELECT max(\"Id\") FROM \"Supplier\"))");
        return (2, (await Db.ScalarAsync<Guid>(app, "SELECT \"Gid\" FROM \"Supplier\" WHERE \"Id\" = 2")).ToString("N"));
    }

    private async Task<int> EnsureLeadProductAsync()
    {
        // ScalarAsync returns 0 when no row matches, which is the case the id > 0 test catches.
        var id = await Db.ScalarAsync<int>(app, "SELECT \"Id\" FROM \"Product\" WHERE \"ProductNo\" = 'P-Lead-1#' AND NOT \"Deleted\"");
        if (id > 0)
            return id;
        var (_, _, category) = await CreateCategoryAsync();
        return await CreateProductAsync(category, "P-Lead-1#");
    }

    /// <summary>Product category without automatic numbers; returns system name, name and gid.</summary>
    private async Task<(string system, string name, string gid)> CreateCategoryAsync()
    {
        // One suffix makes both the system name and the display name unique. The display name is
        // what import sheets use in the category column.
        var suffix = Guid.NewGuid().ToString("N")[..8];
        var (system, name) = ("i13q" + suffix, "报价分类" + suffix);
        // AutoProductNoEnabled is not sent, so the product numbers given later are kept.
        await app.Admin.PostJsonAsync("api/products/productcategory", new { SystemName = system, Name = name, ProductNameEnable = true, Published = true, SelectParentProductCategory = new string[0] });
        return (system, name, (await Db.ScalarAsync<Guid>(app, "SELECT \"Gid\" FROM \"ProductCategory\" WHERE \"SystemName\" = @s", ("s", system))).ToString("N"));
    }

    /// <summary>A product with a given number through the product route.</summary>
    private async Task<int> CreateProductAsync(string category, string productNo)
    {
        // A multipart form. The indexed names "SelectProductCategory[0]" and
        // "Locales[0].LanguageId" bind to list entries.
        var content = new MultipartFormDataContent
        {
            { new StringContent(productNo), "ProductNo" },
            { new StringContent(category), "ProductCategoryGid" },
            { new StringContent(category), "SelectProductCategory[0]" },
            { new StringContent("商品" + productNo), "ProductName" },
            { new StringContent("true"), "Published" },
            { new StringContent("1"), "Locales[0].LanguageId" },
        };
        var response = await app.Admin.PostAsync("api/products/product", content);
        // The gid comes from data.gid in the response. It is then turned into the numeric id that
        // price and link routes take.
        var gid = (string)JToken.Parse(await response.Content.ReadAsStringAsync())["data"]["gid"];
        return await Db.ScalarAsync<int>(app, "SELECT \"Id\" FROM \"Product\" WHERE \"Gid\" = @g", ("g", Guid.Parse(gid)));
    }

    private async Task<int> CreateQuotationAsync(string supplier, string system, decimal min, decimal max)
    {
        // A fresh description, used only to find the new quotation's id afterwards.
        var description = "Q" + Guid.NewGuid().ToString("N")[..8] + _u;
        // Limits are formatted with the invariant culture so the decimal point stays a dot on any
        // machine, for example 12.5 becomes "12.5".
        var created = await CustomerTests.PostFormAsync(app.Admin, "api/suppliers/supplierquotation", ("SelectedSupplier.Value", supplier), ("SystemName", system), ("CurrencyId", "1"),
            ("AreaMinPrice", min.ToString(System.Globalization.CultureInfo.InvariantCulture)), ("AreaMaxPrice", max.ToString(System.Globalization.CultureInfo.InvariantCulture)), ("Description", description));
        Assert.Equal(200, (int)created["code"]);
        return await Db.ScalarAsync<int>(app, "SELECT \"Id\" FROM \"SupplierQuotation\" WHERE \"Description\" = @d", ("d", description));
    }

    /// <summary>
    /// Writes rows[r][c] to the 1-based cell (r + 1, c + 1), so rows[0][2] lands in C1. All values
    /// are strings.
    /// </summary>
    private static byte[] Workbook(params string[][] rows)
    {
        using var package = new ExcelPackage();
        var sheet = package.Workbook.Worksheets.Add("Sheet1");
        for (var r = 0; r < rows.Length; r++)
            for (var c = 0; c < rows[r].Length; c++)
                sheet.Cells[r + 1, c + 1].Value = rows[r][c];
        return package.GetAsByteArray();
    }

    private async Task<JToken> ImportAsync(int quotation, byte[] workbook)
    {
        // The quotation id travels as a form field next to the file part "Files", which has the
        // xlsx media type.
        var content = new MultipartFormDataContent { { new StringContent(quotation.ToString()), "SupplierQuotationId" } };
        var file = new ByteArrayContent(workbook);
        file.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
        content.Add(file, "Files", "prices.xlsx");
        var response = await app.Admin.PostAsync("api/suppliers/supplierquotation/ImportProduct", content);
        return JToken.Parse(await response.Content.ReadAsStringAsync());
    }

    #endregion
}

/// <summary>
/// Reads straight from the test database (ids of rows the routes made, reference rows).
/// </summary>
internal static class Db
{
    /// <summary>
    /// A null result gives default(T). A value already of type T is returned as it is. Anything
    /// else goes through Convert.ChangeType, for example a long count requested as int.
    /// </summary>
    public static async Task<T> ScalarAsync<T>(AppFixture app, string sql, params (string name, object value)[] parameters)
    {
        var result = await app.ScalarAsync(sql, parameters);
        return result is null ? default : result is T t ? t : (T)Convert.ChangeType(result, typeof(T));
    }

    /// <summary>Sends a Newtonsoft JSON body (the models the routes returned, edited).</summary>
    public static async Task<JToken> SendAsync(HttpClient client, HttpMethod method, string url, JToken body)
    {
        // The token is serialized with ToString and sent as UTF-8 JSON. The reply is parsed
        // whatever its status.
        var response = await client.SendAsync(new HttpRequestMessage(method, url) { Content = new StringContent(body.ToString(), System.Text.Encoding.UTF8, "application/json") });
        return JToken.Parse(await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Picks the newest row with that name that is not deleted, by highest Id, and formats its gid
    /// as 32 hex digits.
    /// </summary>
    public static async Task<string> CustomerGidAsync(AppFixture app, string name)
        => (await ScalarAsync<Guid>(app, "SELECT \"Gid\" FROM \"Customer\" WHERE \"CustomerName\" = @n AND NOT \"Deleted\" ORDER BY \"Id\" DESC LIMIT 1", ("n", name))).ToString("N");
}
