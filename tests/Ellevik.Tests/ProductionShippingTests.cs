/*
 * Integration tests drive production tasks, purchase orders, warehouse stock and shipments over
 * HTTP through the fixture's admin client, checking response codes, messages and a few database
 * columns. Each test builds at least one contract with NewChainAsync, whose confirmation yields a
 * production task; the purchase, stock and shipping steps then hang off that task, its order or
 * its contract. NewChainAsync calls SetupAsync, which seeds reference rows and a fresh product
 * category once per process, behind a static semaphore, and caches the result in a static field
 * that every later chain reuses. Helpers at the end post forms, read SQL scalars and open exported
 * workbooks.
 */
using System.Net.Http.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ellevik.Tests;

/// <summary>
/// Production tasks, purchases, stock and shipping, each on a contract confirmed through its route.
/// </summary>
[Collection("app")]
public class ProductionShippingTests(AppFixture app)
{
    /// <summary>
    /// Admits one caller at a time into SetupAsync, so concurrent first calls cannot both seed a
    /// category. It is static because xUnit builds a new class instance per test.
    /// </summary>
    private static readonly SemaphoreSlim Gate = new(1, 1);
    /// <summary>
    /// Null until SetupAsync finishes its first run. After that it holds the shared category that
    /// every chain, product and list query in this class uses.
    /// </summary>
    private static Setup _setup;

    /// <summary>
    /// The generated category system name, used in list queries as "s", and its numeric id, used by
    /// picker, manufacture and pending-receipt lookups.
    /// </summary>
    private record Setup(string SystemName, int CategoryId);

    /// <summary>
    /// Everything a test needs from one confirmed contract: contract number and gid, the order gid,
    /// the product gid and id, the production task gid and id, and the id of the task's first line.
    /// </summary>
    private record Chain(string ContractNo, string ContractGid, string OrderGid, string ProductGid, int ProductId, string ProductionGid, int ProductionId, int ProductionProductId);

    /// <summary>
    /// Dates go out as yyyy-MM-dd, the form every date route here receives. Today and Later, thirty
    /// days on, fall on the accepted side of the past and future checks.
    /// </summary>
    private static string Today => DateTime.Today.ToString("yyyy-MM-dd");
    private static string Later => DateTime.Today.AddDays(30).ToString("yyyy-MM-dd");
    /// <summary>
    /// Appends the first 8 hex digits of a new GUID in "N" format, so Unique("K-") gives "K-"
    /// followed by eight hex characters. Names and numbers therefore do not collide between runs on
    /// the same database.
    /// </summary>
    private static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N")[..8];

    #region Jobs

    /// <summary>
    /// A fresh task for 8 units shows up in the list, Get, detail and summary routes. Its line can
    /// then be edited to 6, and a second line can be added and deleted.
    /// </summary>
    [Fact]
    public async Task ProductionTask_IsCreatedByConfirmation_AndItsLinesCanBeEdited()
    {
        var c = await NewChainAsync(8);
        var admin = app.Admin;

        var list = await admin.GetJsonAsync($"api/pm/production/list?s={_setup.SystemName}");
        Assert.Contains(list["dataSource"], t => (string)t["gid"] == c.ProductionGid && (string)t["productionStatus"] == "待生产");
        var task = await admin.GetJsonAsync($"api/pm/production/Get?productionGid={c.ProductionGid}");
        // Get returns the line quantity as a string, while detail and summary return decimals.
        // Each assertion casts to the shape its route sends.
        Assert.Equal("8", (string)task["rows"][0]["salesQuantity"]);
        var detail = await admin.GetJsonAsync($"api/pm/production/detail/{c.ProductionGid}");
        Assert.Equal(8m, (decimal)detail["totalQuantity"]);
        var summary = await admin.GetJsonAsync($"api/pm/production/summary?s={_setup.SystemName}&selectedIds={c.ProductionId}");
        Assert.Equal(8m, (decimal)summary["quantityTotal"]);

        // Post updates an existing line, located by its Id within the task Gid. The Get that
        // follows confirms the stored quantity is 6, not the original 8.
        Assert.Equal(200, (int)(await admin.PostJsonAsync("api/pm/productionproduct/Post", new { Id = c.ProductionProductId, Gid = c.ProductionGid, Quantity = 6 }))["code"]);
        Assert.Equal(6m, (decimal)(await admin.GetJsonAsync($"api/pm/productionproduct/Get?productionGuid={c.ProductionGid}&productionProductId={c.ProductionProductId}"))["quantity"]);
        // The picker lists the category's products that can be added to the task. The chain's own
        // product must be among them.
        var picker = await admin.GetJsonAsync($"api/pm/productionproduct/GetList?productionGuid={c.ProductionGid}&productCategoryId={_setup.CategoryId}");
        Assert.Contains(picker["dataSource"], p => (string)p["productGid"] == c.ProductGid);
        // PostList takes a dictionary from product gid to quantity, so this adds one more line of
        // 2 units of the same product.
        Assert.Equal(200, (int)(await admin.PostJsonAsync("api/pm/productionproduct/PostList", new { Gid = c.ProductionGid, ProductionDic = new Dictionary<string, decimal> { [c.ProductGid] = 2 } }))["code"]);
        // PostList does not return the new line's id. Because ids grow, the highest
        // ProductionProduct id on this task is the line just added.
        var added = await ScalarAsync("select max(\"Id\") from \"ProductionProduct\" where \"ProductionId\" = @p", ("p", c.ProductionId));
        Assert.Equal(200, (int)(await admin.GetJsonAsync($"api/pm/productionproduct/Delete?productionProductId={added}"))["code"]);
        // A deleted line answers Get with code 404 in the body.
        Assert.Equal(404, (int)(await admin.GetJsonAsync($"api/pm/productionproduct/Get?productionGuid={c.ProductionGid}&productionProductId={added}"))["code"]);
    }

    /// <summary>
    /// Unknown task gids, a line id of 0, an empty pick dictionary and a zero quantity are each
    /// refused.
    /// </summary>
    [Fact]
    public async Task ProductionLines_RefuseUnknownTasksEmptyPicksAndBadQuantities()
    {
        var c = await NewChainAsync(3);
        var admin = app.Admin;
        var unknown = Guid.NewGuid().ToString("N");

        Assert.Equal(404, (int)(await admin.GetJsonAsync($"api/pm/production/Get?productionGid={unknown}"))["code"]);
        Assert.Equal(404, (int)(await admin.GetJsonAsync($"api/pm/production/detail/{unknown}"))["code"]);
        // No line has Id 0, so the update finds nothing and returns 404 even though the task gid
        // is valid.
        Assert.Equal(404, (int)(await admin.PostJsonAsync("api/pm/productionproduct/Post", new { Id = 0, Gid = c.ProductionGid, Quantity = 1 }))["code"]);
        // An empty dictionary is refused with a message before any quantity is checked. A quantity
        // of 0 gets a different message on the next line.
        Assert.Equal("请勾选商品信息", (string)(await admin.PostJsonAsync("api/pm/productionproduct/PostList", new { Gid = c.ProductionGid, ProductionDic = new Dictionary<string, decimal>() }))["msg"]);
        Assert.Equal("数量必须大于零", (string)(await admin.PostJsonAsync("api/pm/productionproduct/PostList", new { Gid = c.ProductionGid, ProductionDic = new Dictionary<string, decimal> { [c.ProductGid] = 0 } }))["msg"]);
    }

    /// <summary>
    /// Setting a planned date moves a task to status 20, either singly or in a batch, and a
    /// materials request creates a purchase order with the requested quantity.
    /// </summary>
    [Fact]
    public async Task PlanProduction_AndRequestMaterials()
    {
        var admin = app.Admin;
        var planned = await NewChainAsync(5);
        // The first planning call succeeds. The same call on the same task is then refused on the
        // next lines, so planning is accepted only from the task's starting status.
        Assert.Equal(200, (int)(await admin.GetJsonAsync($"api/pm/production/SetPlannedCompletionDate?productionGid={planned.ProductionGid}&planCompletedDate={Later}"))["code"]);
        Assert.Equal(20, (int)(await admin.GetJsonAsync($"api/pm/production/detail/{planned.ProductionGid}"))["productionStatusId"]);
        Assert.Equal("当前生产任务不可操作", (string)(await admin.GetJsonAsync($"api/pm/production/SetPlannedCompletionDate?productionGid={planned.ProductionGid}&planCompletedDate={Later}"))["msg"]);

        var batch = await NewChainAsync(5);
        // BatchPlannedCompletionDate takes task ids rather than gids. Here the list holds a single
        // id.
        Assert.Equal(200, (int)(await admin.GetJsonAsync($"api/pm/production/BatchPlannedCompletionDate?productionIds={batch.ProductionId}&planCompletedDate={Later}"))["code"]);
        Assert.Equal(20, (int)(await admin.GetJsonAsync($"api/pm/production/detail/{batch.ProductionGid}"))["productionStatusId"]);

        var requested = await NewChainAsync(5);
        // Requests 4 units against a 5-unit task. The purchase line carries the requested 4, not
        // the task quantity.
        var purchase = await RequestMaterialsAsync(requested, 4);
        var lines = await admin.GetJsonAsync($"api/purchases/purchase/Get2?purchaseGuid={purchase}");
        Assert.Equal("4", (string)lines["purchaseProducts"][0]["purchaseQuantity"]);
    }

    /// <summary>
    /// Unparsable and past planned dates, a negative request quantity and an unknown task are each
    /// refused.
    /// </summary>
    [Fact]
    public async Task Planning_RefusesBadAndPastDates()
    {
        var c = await NewChainAsync(2);
        var admin = app.Admin;
        var past = DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd");

        // "soon" cannot be parsed as a date, which yields the format message rather than the
        // past-date one.
        Assert.Equal("日期格式不正确", (string)(await admin.GetJsonAsync($"api/pm/production/SetPlannedCompletionDate?productionGid={c.ProductionGid}&planCompletedDate=soon"))["msg"]);
        Assert.Equal("预计完成日期不能早于今天", (string)(await admin.GetJsonAsync($"api/pm/production/SetPlannedCompletionDate?productionGid={c.ProductionGid}&planCompletedDate={past}"))["msg"]);
        Assert.Equal("预计完成日期不能早于今天", (string)(await admin.GetJsonAsync($"api/pm/production/BatchPlannedCompletionDate?productionIds={c.ProductionId}&planCompletedDate={past}"))["msg"]);
        var negative = await admin.PostJsonAsync("api/pm/production/PostOrderPurchasing", new { Gid = c.ProductionGid, PlannedCompletionDate = Later, JsonData = $"{{\"{c.ProductionProductId}\":-1}}" });
        Assert.Equal("申购数量不能小于零", (string)negative["msg"]);
        // A random gid matches no task, and the reply is 404 even though the JsonData is an empty
        // object.
        Assert.Equal(404, (int)(await admin.PostJsonAsync("api/pm/production/PostOrderPurchasing", new { Gid = Guid.NewGuid().ToString("N"), PlannedCompletionDate = Later, JsonData = "{}" }))["code"]);
    }

    /// <summary>
    /// Output can be reported against a task. Completion needs stock, succeeds once, and locks the
    /// lines. Dated and batch completion book output, and tasks can be marked exported.
    /// </summary>
    [Fact]
    public async Task ReportOutput_CompleteProduction_AndMarkExported()
    {
        var admin = app.Admin;
        var c = await NewChainAsync(4);
        // The lowest manufacture step in the shared category. SetupAsync inserts it.
        var manufacture = await ManufactureAsync();

        // Both strings are JSON objects keyed by production line id: one reports a locked quantity
        // of "1", the other names the production line "L1". The detail then shows 1 unit in stock
        // on that line.
        var output = await admin.PostJsonAsync("api/pm/production/PostOrderProducing", new
        {
            Gid = c.ProductionGid,
            ManufactureId = manufacture,
            LockQuantityString = $"{{\"{c.ProductionProductId}\":\"1\"}}",
            ProductionLineString = $"{{\"{c.ProductionProductId}\":\"L1\"}}"
        });
        Assert.Equal(200, (int)output["code"]);
        Assert.Equal("1", (string)(await admin.GetJsonAsync($"api/pm/production/detail/{c.ProductionGid}"))["productionProductList"]["dataSource"][0]["inStockQuantity"]);

        // Completion is refused with a stock message until the next line books 10 units of the
        // task's product into the warehouse.
        Assert.Equal("库存数量不足", (string)(await admin.GetJsonAsync($"api/pm/production/CompletedProduction?productionGid={c.ProductionGid}"))["msg"]);
        await PostFormAsync("api/warehouses/warehouseproduct/Post", ("ProductId", c.ProductId.ToString()), ("Quantity", "10"));
        Assert.Equal(200, (int)(await admin.GetJsonAsync($"api/pm/production/CompletedProduction?productionGid={c.ProductionGid}"))["code"]);
        // A second completion of the same task is refused. So is changing or deleting its lines
        // afterwards.
        Assert.Equal("错误：任务已完成或取消", (string)(await admin.GetJsonAsync($"api/pm/production/CompletedProduction?productionGid={c.ProductionGid}"))["msg"]);
        Assert.Equal("生产单已完成，不能修改数量", (string)(await admin.PostJsonAsync("api/pm/productionproduct/Post", new { Id = c.ProductionProductId, Gid = c.ProductionGid, Quantity = 1 }))["msg"]);
        Assert.Equal("生产单已完成，不能修改数量", (string)(await admin.GetJsonAsync($"api/pm/productionproduct/Delete?productionProductId={c.ProductionProductId}"))["msg"]);

        var dated = await NewChainAsync(3);
        // Completing by date sets status 30 and books the task's 3 units into stock, which the
        // warehouse Get then reports.
        Assert.Equal(200, (int)(await admin.GetJsonAsync($"api/pm/production/SetCompletedDate?productionGid={dated.ProductionGid}&completedDate={Today}"))["code"]);
        Assert.Equal(30, (int)(await admin.GetJsonAsync($"api/pm/production/detail/{dated.ProductionGid}"))["productionStatusId"]);
        var stock = await admin.GetJsonAsync($"api/warehouses/warehouseproduct/Get?productId={dated.ProductId}");
        Assert.Equal(3m, (decimal)stock[0]["quantity"]);

        var batch = await NewChainAsync(2);
        Assert.Equal(200, (int)(await admin.GetJsonAsync($"api/pm/production/BatchCompletedDate?productionIds={batch.ProductionId}&completedDate={Today}"))["code"]);
        // setexported takes a comma-separated id list, here the batch task and the dated task from
        // above.
        Assert.Equal(200, (int)(await admin.GetJsonAsync($"api/pm/production/setexported?productionIds={batch.ProductionId},{dated.ProductionId}"))["code"]);
        var list = await admin.GetJsonAsync($"api/pm/production/list?s={_setup.SystemName}");
        // The category list holds every task made in this run, so the row is found by gid, not by
        // position.
        var row = list["dataSource"].First(t => (string)t["gid"] == batch.ProductionGid);
        Assert.True((bool)row["exported"]);
        Assert.Equal("已完成", (string)row["productionStatus"]);
    }

    /// <summary>
    /// Completing 3 units of a product whose BOM needs 2 of a part takes 3 × 2 = 6 parts out of a
    /// stock of 10, leaving 4. The 3 finished units go into stock.
    /// </summary>
    [Fact]
    public async Task Completion_TakesTheBomComponentsOutOfStock()
    {
        var admin = app.Admin;
        var c = await NewChainAsync(3);
        var partNo = Unique("PART-");
        await PostProductAsync(partNo);
        // PostProductAsync's reply is not used here, so the part's numeric id is read back by its
        // unique product number.
        var part = await ScalarAsync("select \"Id\" from \"Product\" where \"ProductNo\" = @n", ("n", partNo));
        var slot = Unique("slot");
        // The slot sits on a category of its own, so the shared category's tasks stay without BOM.
        Assert.Equal(200, (int)(await admin.PostJsonAsync("api/products/productcategory", new { SystemName = slot, Name = "PS " + slot, Published = true, SelectParentProductCategory = Array.Empty<string>(), Locales = Array.Empty<object>() }))["code"]);
        // The category route does not return the new gid, so it is found in the list by its unique
        // name.
        var category = (string)(await admin.GetJsonAsync("api/products/productcategory/list")).First(x => (string)x["name"] == "PS " + slot)["gid"];
        Assert.Equal(200, (int)(await admin.PostJsonAsync("api/products/productcategory/bom", new { ParentProductCategoryGid = category, Name = slot, ProductCategorySystemName = _setup.SystemName, BasicConfig = false, Locales = Array.Empty<object>() }))["code"]);
        // The BOM definition is read back by its name, which is the unique slot string.
        var bom = (int)(await admin.GetJsonAsync($"api/products/productcategory/bom/list?productCategoryGid={category}"))["data"].First(b => (string)b["name"] == slot)["id"];
        // The BOM row is written straight to the table. It says each unit of the chain's product
        // (ParentProductId) uses Number = 2 of the part, under the BOM definition just created.
        await app.ExecuteAsync("insert into \"ProductBom\" (\"Key\",\"Number\",\"ProductId\",\"ProductCategoryBomId\",\"ParentProductId\") values (@k, 2, @p, @b, @c)", ("k", slot), ("p", part), ("b", bom), ("c", c.ProductId));
        // Ten parts in stock. With 2 per unit, completing the 3-unit task leaves exactly 4.
        await PostFormAsync("api/warehouses/warehouseproduct/Post", ("ProductId", part.ToString()), ("Quantity", "10"));

        Assert.Equal(200, (int)(await admin.GetJsonAsync($"api/pm/production/SetCompletedDate?productionGid={c.ProductionGid}&completedDate={Today}"))["code"]);
        Assert.Equal(4m, (decimal)(await admin.GetJsonAsync($"api/warehouses/warehouseproduct/Get?productId={part}"))[0]["quantity"]);
        Assert.Equal(3m, (decimal)(await admin.GetJsonAsync($"api/warehouses/warehouseproduct/Get?productId={c.ProductId}"))[0]["quantity"]);
    }

    /// <summary>
    /// Output with an unknown step or no production data is refused, as are a completion date 3
    /// days ahead and an unparsable batch date.
    /// </summary>
    [Fact]
    public async Task Output_RefusesUnknownStepsMissingInfoAndFutureDates()
    {
        var c = await NewChainAsync(2);
        var admin = app.Admin;
        var manufacture = await ManufactureAsync();
        var future = DateTime.Today.AddDays(3).ToString("yyyy-MM-dd");

        // ManufactureId -1 matches no step. The step check comes before the check for missing
        // production data, which the next call triggers with a real step.
        Assert.Equal("生产工序不存在", (string)(await admin.PostJsonAsync("api/pm/production/PostOrderProducing", new { Gid = c.ProductionGid, ManufactureId = -1 }))["msg"]);
        Assert.Equal("请填写生产信息", (string)(await admin.PostJsonAsync("api/pm/production/PostOrderProducing", new { Gid = c.ProductionGid, ManufactureId = manufacture }))["msg"]);
        Assert.Equal("实际完成日期不能晚于今天", (string)(await admin.GetJsonAsync($"api/pm/production/SetCompletedDate?productionGid={c.ProductionGid}&completedDate={future}"))["msg"]);
        Assert.Equal("日期格式不正确", (string)(await admin.GetJsonAsync($"api/pm/production/BatchCompletedDate?productionIds={c.ProductionId}&completedDate=x"))["msg"]);
    }

    /// <summary>
    /// Each production export returns a URL to an xlsx file that opens with a non-empty sheet.
    /// Unknown tasks and categories give 404.
    /// </summary>
    [Fact]
    public async Task ProductionSheets_AreRealWorkbooks()
    {
        var c = await NewChainAsync(6);
        var admin = app.Admin;
        var s = _setup.SystemName;

        // The plain exports return the URL as the whole body. Their sheet must hold a cell
        // beginning with "BAT-", the prefix NewChainAsync gives product numbers.
        await AssertWorkbookAsync(await admin.GetJsonAsync($"api/pm/production/export/{c.ProductionGid}"), "BAT-");
        await AssertWorkbookAsync(await admin.GetJsonAsync($"api/pm/production/ExportSummarize?s={s}&selectedIds={c.ProductionId}"), "BAT-");
        // The custom exports wrap the URL in "data", and only the presence of a non-empty sheet is
        // checked. Both saoType values are exercised on the single-task export.
        await AssertWorkbookAsync((await admin.GetJsonAsync($"api/pm/production/exportcustom/{c.ProductionGid}?saoType=sao"))["data"], null);
        await AssertWorkbookAsync((await admin.GetJsonAsync($"api/pm/production/exportcustom/{c.ProductionGid}?saoType=autocount"))["data"], null);
        await AssertWorkbookAsync((await admin.GetJsonAsync($"api/pm/production/exportCustomSummarize?s={s}&selectedIds={c.ProductionId}&saoType=sao"))["data"], null);
        Assert.Equal(404, (int)(await admin.GetJsonAsync($"api/pm/production/export/{Guid.NewGuid():N}"))["code"]);
        Assert.Equal(404, (int)(await admin.GetJsonAsync($"api/pm/production/ExportSummarize?s=no-such-category&selectedIds=1"))["code"]);
    }

    /// <summary>
    /// A purchase order created from a materials request shows up in the list, the form, the detail
    /// and the summary. Unknown gids and categories give 404.
    /// </summary>
    [Fact]
    public async Task PurchaseOrders_ListDetailAndSummary()
    {
        var admin = app.Admin;
        var c = await NewChainAsync(5);
        var purchase = await RequestMaterialsAsync(c, 3);
        var s = _setup.SystemName;

        var list = await admin.GetJsonAsync($"api/purchases/purchase/list?s={s}");
        Assert.Contains(list["dataSource"], p => (string)p["gid"] == purchase && (string)p["purchaseStatusText"] == "待采购");
        Assert.NotNull(await admin.GetJsonAsync($"api/purchases/purchase/listpre?s={s}"));
        // The form echoes the type it was asked for (3) and lists the requested 3 units, as a
        // decimal here rather than the string Get2 returns.
        var form = await admin.GetJsonAsync($"api/purchases/purchase/{purchase}?type=3&costCurrencyId=2");
        Assert.Equal(3m, (decimal)form["purchaseProductList"][0]["purchaseQuantity"]);
        Assert.Equal(3, (int)form["type"]);
        var detail = await admin.GetJsonAsync($"api/purchases/purchase/detail/{purchase}");
        Assert.Equal(3m, (decimal)detail["totalQuantity"]);
        var lineId = await PurchaseLineAsync(purchase);
        // The summary's selectedIds here are purchase line ids. One id gives one row.
        var summary = await admin.GetJsonAsync($"api/purchases/purchase/summary?s={s}&selectedIds={lineId}");
        Assert.Single(summary["purchaseProductList"]["dataSource"]);
        Assert.Equal(404, (int)(await admin.GetJsonAsync($"api/purchases/purchase/{Guid.NewGuid():N}"))["code"]);
        Assert.Equal(404, (int)(await admin.GetJsonAsync($"api/purchases/purchase/list?s=no-such-category"))["code"]);
    }

    /// <summary>
    /// A purchase is started, scheduled and completed. A second purchase is received with prices in
    /// another currency, and the test then checks what the order stores.
    /// </summary>
    [Fact]
    public async Task RunAPurchase_StartScheduleAndReceive()
    {
        var admin = app.Admin;
        var c = await NewChainAsync(5);
        var purchase = await RequestMaterialsAsync(c, 3);

        // Starting the purchase changes its status text, which the detail then reports.
        Assert.Equal(200, (int)(await admin.PostJsonAsync("api/purchases/purchase/StartPurchase", new { Gid = purchase, PlannedCompletionDate = Later }))["code"]);
        Assert.Equal("采购中", (string)(await admin.GetJsonAsync($"api/purchases/purchase/detail/{purchase}"))["purchaseStatus"]);
        // This Post is sent the order gid from the chain, not the purchase gid, together with a
        // supervisor planned date.
        Assert.Equal(200, (int)(await admin.PostJsonAsync("api/purchases/purchase/Post", new { Gid = c.OrderGid, SupervisorPlannedCompletionDate = Later }))["code"]);
        Assert.Equal(200, (int)(await admin.PostJsonAsync("api/purchases/purchase/CompletedPurchase", new { Gid = purchase, CompletedDate = Today }))["code"]);
        Assert.Equal("已完成", (string)(await admin.GetJsonAsync($"api/purchases/purchase/detail/{purchase}"))["purchaseStatus"]);

        var priced = await RequestMaterialsAsync(await NewChainAsync(5), 2);
        await admin.PostJsonAsync("api/purchases/purchase/StartPurchase", new { Gid = priced, PlannedCompletionDate = Later });
        // The priced-receipt form gives the id of the purchase's single line, which the receipt
        // body below refers to.
        var form = await admin.GetJsonAsync($"api/purchases/purchaseprice/{priced}");
        var line = (int)form["purchaseProductList"][0]["id"];
        // Costs in MYR (rate 0.65) on a USD contract (rate 7.2): the order keeps that currency and rate.
        Task<JToken> ReceiveAsync(string date) => admin.PostJsonAsync("api/purchases/purchaseprice/completedPurchase", new
        {
            Gid = priced,
            CompletedDate = date,
            Type = 3,
            CostCurrencyId = 3,
            PurchaseProductList = new[] { new Dictionary<string, object> { ["id"] = line, ["inStorageQuantity"] = 2, ["productCost"] = 72 } }
        });
        // A refused completion date stores nothing, so the retry takes the goods in once.
        Assert.Equal("完成日期不能晚于今天", (string)(await ReceiveAsync(Later))["msg"]);
        // Receives 2 units at cost 72 in currency 3 with type 3.
        Assert.Equal(200, (int)(await ReceiveAsync(Today))["code"]);
        // InStorageQuantity is exactly 2, not 4: the earlier refused attempt left no received
        // quantity behind.
        Assert.Equal(2m, await ScalarAsync("select \"InStorageQuantity\" from \"PurchaseProduct\" where \"Id\" = @i", ("i", line)));
        Assert.Equal("已完成", (string)(await admin.GetJsonAsync($"api/purchases/purchase/detail/{priced}"))["purchaseStatus"]);
        // An SQL template whose {0} string.Format fills with a column name. The subquery maps the
        // purchase gid to its order id.
        var order = "select {0} from \"Order\" where \"Id\" = (select \"OrderId\" from \"Purchase\" where \"Gid\" = @g)";
        // The purchase gid arrives in "N" form, and Guid.Parse turns it into a Guid for the uuid
        // column. It is boxed to object to fit the parameter tuple.
        var g = ("g", (object)Guid.Parse(priced));
        // The order now carries the receipt's cost currency, 3.
        Assert.Equal(3, await ScalarAsync(string.Format(order, "\"CostCurrencyId\""), g));
        // Read through app.ScalarAsync directly, because the local ScalarAsync runs
        // Convert.ToInt32, which would round the rate to an integer.
        var rate = (decimal)await app.ScalarAsync(string.Format(order, "\"CostCurrencyRate\""), g);
        // 0.65 / 7.2 = 0.090277…, which rounds to 0.0903 at four places.
        Assert.Equal(0.0903m, Math.Round(rate, 4));
        // The expected total is cost 72 times 5, the sales quantity this chain was built with,
        // rather than the 2 received, converted at the stored rate: 72 × 5 × 0.65 / 7.2 = 32.50.
        Assert.Equal(Math.Round(72 * 5 * rate, 2), (decimal)await app.ScalarAsync(string.Format(order, "\"OrderTotalCostMoney\""), g));
    }

    /// <summary>
    /// Completing a purchase that has not started, starting it twice, and dates on the wrong side
    /// of today are each refused. So is an order Post with no planned date.
    /// </summary>
    [Fact]
    public async Task Purchase_RefusesRepeatedStartsWrongStatesAndBadDates()
    {
        var admin = app.Admin;
        var purchase = await RequestMaterialsAsync(await NewChainAsync(5), 1);
        var past = DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd");

        // Both completion routes refuse a purchase that has not been started, with the same state
        // message. The priced route does so even with an empty line list.
        Assert.Equal("采购单状态不匹配，请刷新重试", (string)(await admin.PostJsonAsync("api/purchases/purchase/CompletedPurchase", new { Gid = purchase, CompletedDate = Today }))["msg"]);
        Assert.Equal("采购单状态不匹配，请刷新重试", (string)(await admin.PostJsonAsync("api/purchases/purchaseprice/completedPurchase", new { Gid = purchase, PurchaseProductList = Array.Empty<object>() }))["msg"]);
        Assert.Equal("预计完成日期不能早于今天", (string)(await admin.PostJsonAsync("api/purchases/purchase/StartPurchase", new { Gid = purchase, PlannedCompletionDate = past }))["msg"]);
        Assert.Equal(200, (int)(await admin.PostJsonAsync("api/purchases/purchase/StartPurchase", new { Gid = purchase, PlannedCompletionDate = Later }))["code"]);
        // After a successful start, a second start hits the same state check.
        Assert.Equal("采购单状态不匹配，请刷新重试", (string)(await admin.PostJsonAsync("api/purchases/purchase/StartPurchase", new { Gid = purchase, PlannedCompletionDate = Later }))["msg"]);
        Assert.Equal("完成日期不能晚于今天", (string)(await admin.PostJsonAsync("api/purchases/purchase/CompletedPurchase", new { Gid = purchase, CompletedDate = Later }))["msg"]);
        // Without SupervisorPlannedCompletionDate the Post is refused for the missing date.
        Assert.Equal("请选择预计完成日期", (string)(await admin.PostJsonAsync("api/purchases/purchase/Post", new { Gid = purchase }))["msg"]);
    }

    [Fact]
    public async Task PurchaseExports_AreRealWorkbooks()
    {
        var admin = app.Admin;
        var purchase = await RequestMaterialsAsync(await NewChainAsync(5), 2);
        // The summary exports select purchases by numeric id, so it is read from the table by gid.
        var purchaseId = await ScalarAsync("select \"Id\" from \"Purchase\" where \"Gid\" = @g", ("g", Guid.Parse(purchase)));
        var s = _setup.SystemName;

        await AssertWorkbookAsync(await admin.GetJsonAsync($"api/purchases/purchase/export/{purchase}"), "BAT-");
        await AssertWorkbookAsync(await admin.GetJsonAsync($"api/purchases/purchase/exportSummarize?s={s}&selectedIds={purchaseId}"), "BAT-");
        await AssertWorkbookAsync((await admin.GetJsonAsync($"api/purchases/purchase/exportcustom/{purchase}?s={s}"))["data"], null);
        await AssertWorkbookAsync((await admin.GetJsonAsync($"api/purchases/purchase/exportCustomSummarize?s={s}&selectedIds={purchaseId}"))["data"], null);
        // The custom single export looks up the category given in "s", and an unknown one gives
        // 404.
        Assert.Equal(404, (int)(await admin.GetJsonAsync($"api/purchases/purchase/exportcustom/{purchase}?s=no-such-category"))["code"]);
    }

    /// <summary>
    /// Stock can be booked by hand and listed. Completing a task books its output and writes a
    /// history entry.
    /// </summary>
    [Fact]
    public async Task StockLevels_AndHistory()
    {
        var admin = app.Admin;
        var c = await NewChainAsync(4);

        // This route replies with the product id as a bare JSON number, so the token casts
        // straight to int.
        Assert.Equal(c.ProductId, (int)await PostFormAsync("api/warehouses/warehouseproduct/Post", ("ProductId", c.ProductId.ToString()), ("Quantity", "7")));
        var rows = await admin.GetJsonAsync($"api/warehouses/warehouseproduct/Get?productId={c.ProductId}");
        Assert.Equal(7m, (decimal)rows[0]["quantity"]);
        // Product id 0 has no stock rows, and the reply is 404.
        Assert.Equal(404, (int)(await admin.GetJsonAsync("api/warehouses/warehouseproduct/Get?productId=0"))["code"]);
        var list = await admin.GetJsonAsync($"api/warehouses/warehouseproduct/list?s={_setup.SystemName}");
        Assert.Contains(list["dataSource"], p => (string)p["gid"] == c.ProductGid);
        Assert.NotNull(await admin.GetJsonAsync($"api/warehouses/warehouseproduct/listpre?s={_setup.SystemName}"));

        // Completion books the output into warehouse 1 and writes the history.
        await admin.GetJsonAsync($"api/pm/production/SetCompletedDate?productionGid={c.ProductionGid}&completedDate={Today}");
        // The hand-booked 7 units and the completed 4 units sit in different rows, so the
        // completion's row is picked by its quantity of 4 rather than by position.
        var stocked = (await admin.GetJsonAsync($"api/warehouses/warehouseproduct/Get?productId={c.ProductId}")).First(r => (decimal)r["quantity"] == 4m);
        // History is looked up by stock row id. The expected entry holds the 4 units booked by
        // completion, with the expected real name.
        var history = await admin.GetJsonAsync($"Get?warehouseProductId={(int)stocked["id"]}");
        Assert.Equal("管理员", (string)history[0]["realname"]);
        Assert.Equal(4m, (decimal)history[0]["quantity"]);
    }

    /// <summary>
    /// Goods from a started purchase show as pending and can be received into stock. Future dates,
    /// zero quantities and unknown lines are refused.
    /// </summary>
    [Fact]
    public async Task ReceivePurchasedGoods_IntoStock()
    {
        var admin = app.Admin;
        var c = await NewChainAsync(5);
        var purchase = await RequestMaterialsAsync(c, 3);
        await admin.PostJsonAsync("api/purchases/purchase/StartPurchase", new { Gid = purchase, PlannedCompletionDate = Later });
        var line = await PurchaseLineAsync(purchase);

        // Rows under contentName use PascalCase keys (Id, PurchaseQuantity, Quantity), unlike the
        // camelCase of the other routes. The row is found by purchase line id.
        var pending = await admin.GetJsonAsync($"GetDetail?productCategoryId={_setup.CategoryId}");
        var row = pending["contentName"].First(r => (int)r["Id"] == line);
        Assert.Equal("3", (string)row["PurchaseQuantity"]);
        // InStorageQuantityDic[line] is form binding for a dictionary from purchase line id to
        // quantity. Here all 3 units are received.
        var received = await PostFormAsync("PurchaseWarehousing", ("CompletedDate", Today), ($"InStorageQuantityDic[{line}]", "3"));
        Assert.Equal(200, (int)received["code"]);
        // After receipt the same row reports a Quantity of 3.
        Assert.Equal("3", (string)(await admin.GetJsonAsync($"GetDetail?productCategoryId={_setup.CategoryId}"))["contentName"].First(r => (int)r["Id"] == line)["Quantity"]);

        Assert.Equal("入库日期不能晚于今天", (string)(await PostFormAsync("PurchaseWarehousing", ("CompletedDate", Later), ($"InStorageQuantityDic[{line}]", "1")))["msg"]);
        Assert.Equal("入库数量不能小于零", (string)(await PostFormAsync("PurchaseWarehousing", ("CompletedDate", Today), ($"InStorageQuantityDic[{line}]", "0")))["msg"]);
        // Line id 0 matches no purchase line, which gives a message rather than a 404 code.
        Assert.Equal("商品入库错误", (string)(await PostFormAsync("PurchaseWarehousing", ("CompletedDate", Today), ("InStorageQuantityDic[0]", "1")))["msg"]);
    }

    /// <summary>
    /// A shipping plan made on a contract reaches the payment list and the logistics detail. A
    /// second plan is refused, and edits change freight and the forwarder's inland currency.
    /// Deletion then empties the list.
    /// </summary>
    [Fact]
    public async Task ContractShippingPlan()
    {
        var admin = app.Admin;
        var c = await NewChainAsync(6);

        var form = await admin.GetJsonAsync($"api/contract/shipping/create?contractGid={c.ContractGid}");
        // Delivery type 1 is one of the rows SetupAsync seeds.
        Assert.Contains(form["deliveryTypeList"], d => (string)d["value"] == "1");
        var plan = await PostFormAsync("api/contract/shipping", ShippingForm(c.ContractGid, "120"));
        Assert.Equal(200, (int)plan["code"]);
        var shipping = (await admin.GetJsonAsync($"api/contract/shipping/list?contractGid={c.ContractGid}"))["list"].Single();
        Assert.Equal("Klang", (string)shipping["portOfDestination"]);
        var payments = await admin.GetJsonAsync($"api/finance/payment/list?contractGid={c.ContractGid}");
        // The plan's receivable freight of 120 shows up as freightPremium on one of the contract's
        // payment rows.
        Assert.Contains(payments["items"], p => (decimal)p["freightPremium"] == 120m);
        var gid = (string)shipping["gid"];
        var detail = await admin.GetJsonAsync($"api/ship/logistics/detail/{gid}");
        // The plan's first container carries the whole 6-unit order line.
        Assert.Equal(6m, (decimal)detail["logisticsContainerList"][0]["logisticsContainerProductList"][0]["quantity"]);

        // The contract already holds one plan, so a second one is refused with a message.
        Assert.Equal("发货信息已存在：不分批发货只能添加一条发货信息", (string)(await PostFormAsync("api/contract/shipping", ShippingForm(c.ContractGid, "1")))["msg"]);
        var editForm = await admin.GetJsonAsync($"api/contract/shipping/{gid}?contractGid={c.ContractGid}");
        // The edit reuses the base form, changes freight to 150, and adds a forwarder and the
        // userinfoId the edit form returns. Append yields a sequence, so ToArray makes it an array
        // again for params.
        var edit = ShippingForm(c.ContractGid, "150").Append(("FreightForwarderId", (await ForwarderAsync()).ToString())).Append(("UserinfoId", (string)editForm["userinfoId"])).ToArray();
        Assert.Equal(200, (int)(await SendFormAsync(HttpMethod.Put, $"api/contract/shipping/{gid}", edit))["code"]);
        Assert.Contains((await admin.GetJsonAsync($"api/finance/payment/list?contractGid={c.ContractGid}"))["items"], p => (decimal)p["freightPremium"] == 150m);
        // A second edit changes the forwarder's inland currency in place.
        var inland = edit.Select(f => f.Item1 == "CurrencyIdOfInland" ? (f.Item1, "2") : f).ToArray();
        Assert.Equal(200, (int)(await SendFormAsync(HttpMethod.Put, $"api/contract/shipping/{gid}", inland))["code"]);
        // Single asserts that the repeated edits left exactly one forwarder mapping on the
        // shipment.
        var mapping = (int)(await admin.GetJsonAsync($"api/ship/logistics/detail/{gid}"))["logisticsFreightForwarderList"].Single()["logisticsFreightForwarderId"];
        Assert.Equal(2, (int)(await admin.GetJsonAsync($"api/ship/logistics/GetConfirmreceipt?logisticsFreightForwarderId={mapping}"))["currencyIdOfInland"]);
        Assert.Equal(200, (int)(await admin.DeleteJsonAsync($"api/contract/shipping/{gid}"))["code"]);
        Assert.Empty((await admin.GetJsonAsync($"api/contract/shipping/list?contractGid={c.ContractGid}"))["list"]);
        // A random contract gid gives 404 from the create form.
        Assert.Equal(404, (int)(await admin.GetJsonAsync($"api/contract/shipping/create?contractGid={Guid.NewGuid():N}"))["code"]);
    }

    /// <summary>
    /// A shipment with an attached file can be created from the logistics desk, listed, read two
    /// ways and deleted.
    /// </summary>
    [Fact]
    public async Task ShipmentDesk()
    {
        var admin = app.Admin;
        var c = await NewChainAsync(3);
        var forwarder = await ForwarderAsync();

        // Multipart is used because the request carries a file part, "Files" named packing.txt,
        // made from UTF-8 bytes of a u8 literal. FreightForwarderList[0].Value binds the first
        // forwarder of a list.
        using var content = new MultipartFormDataContent
        {
            { new StringContent(c.ContractGid), "ContractGid" }, { new StringContent("1"), "DeliveryTypeId" },
            { new StringContent("2"), "CurrencyId" }, { new StringContent("1"), "CurrencyIdOfInland" },
            { new StringContent("50"), "ReceivableFreight" }, { new StringContent("40"), "EstimatedFreight" },
            { new StringContent("3"), "EstimatedInland" }, { new StringContent("2"), "EstimatedPremium" },
            { new StringContent(Later), "OrderShipDate" }, { new StringContent("Ningbo"), "PlaceOfDispatch" },
            { new StringContent("Klang"), "PortOfDestination" }, { new StringContent(forwarder.ToString()), "FreightForwarderList[0].Value" },
            { new ByteArrayContent("packing list"u8.ToArray()), "Files", "packing.txt" }
        };
        // The admin client's PostAsync is used directly, since the JSON helper cannot send
        // multipart content. The body is parsed by hand.
        var posted = JToken.Parse(await (await admin.PostAsync("api/ship/logistics/Post2", content)).Content.ReadAsStringAsync());
        Assert.Equal(200, (int)posted["code"]);

        var list = await admin.GetJsonAsync("api/ship/logistics/list?type=1");
        // The type=1 list spans all contracts, so the shipment is matched by place of dispatch and
        // this chain's unique contract number.
        var gid = (string)list["dataSource"].First(l => (string)l["placeOfDispatch"] == "Ningbo" && (string)l["contractNo"] == c.ContractNo)["gid"];
        Assert.NotNull(await admin.GetJsonAsync("api/ship/logistics/listpre?type=1"));
        var shown = await admin.GetJsonAsync($"api/ship/logistics/{gid}");
        Assert.Equal("Ningbo", (string)shown["placeOfDispatch"]);
        // A non-empty docFileUrl shows the uploaded file was stored with the shipment.
        Assert.False(string.IsNullOrEmpty((string)shown["docFileUrl"]));
        Assert.Equal(gid, (string)(await admin.GetJsonAsync($"api/ship/logistics/Get2?logisticsGuid={gid}&contractGid={c.ContractGid}"))["gid"]);
        Assert.Single((await admin.GetJsonAsync($"api/ship/logistics/detail/{gid}"))["logisticsFreightForwarderList"]);
        Assert.Equal(200, (int)(await admin.GetJsonAsync($"api/ship/logistics/Delete2?logisticsGuid={gid}"))["code"]);
        Assert.Equal(404, (int)(await admin.GetJsonAsync($"api/ship/logistics/{gid}"))["code"]);
        // Get2 for the deleted gid with a random contract gid also gives 404.
        Assert.Equal(404, (int)(await admin.GetJsonAsync($"api/ship/logistics/Get2?logisticsGuid={gid}&contractGid={Guid.NewGuid():N}"))["code"]);
    }

    /// <summary>
    /// A shipment moves through expected date, loading submission, container filling, loading and
    /// sailing dates. Repair operations then step its status back, and a contract log entry is
    /// written.
    /// </summary>
    [Fact]
    public async Task LoadingAndSailingMilestones()
    {
        var admin = app.Admin;
        var c = await NewChainAsync(4);
        // A plan with zero receivable freight is enough to create a shipment with one container
        // holding the 4-unit line.
        await PostFormAsync("api/contract/shipping", ShippingForm(c.ContractGid, "0"));
        var gid = (string)(await admin.GetJsonAsync($"api/contract/shipping/list?contractGid={c.ContractGid}"))["list"][0]["gid"];

        Assert.Equal(200, (int)(await admin.GetJsonAsync($"api/ship/logistics/SetExpectedLoadingDate?logisticsGuid={gid}&expectedLoadingDate={Later}"))["code"]);
        Assert.NotNull((await admin.GetJsonAsync($"api/ship/logistics/GetExpectedLoadingDate?logisticsGuid={gid}"))["expectedLoadingDate"].Value<DateTime?>());
        Assert.Equal(200, (int)(await admin.GetJsonAsync($"api/ship/logistics/SubmitLoading?logisticsGuid={gid}"))["code"]);

        var container = (int)(await admin.GetJsonAsync($"api/ship/logistics/detail/{gid}"))["logisticsContainerList"][0]["logisticsContainerId"];
        var loading = await admin.GetJsonAsync($"api/ship/logistics/GetLoadingContainerProduct?logisticsGuid={gid}&logisticsContainerId={container}");
        var line = loading["logisticsContainerProductList"][0];
        Assert.Equal(4m, (decimal)line["salesQuantity"]);
        // Fills the container with its number, seal and all 4 units of the order line, using the
        // orderProductId the loading form supplied.
        var posted = await PostFormAsync("api/ship/logistics/PostLoadingContainerProduct", ("Gid", gid), ("LogisticsContainerId", container.ToString()),
            ("ContainerNo", "CONT1234567"), ("SealNo", "S1"), ("LogisticsContainerProductList[0].OrderProductId", (string)line["orderProductId"]),
            ("LogisticsContainerProductList[0].SalesQuantity", "4"), ("LogisticsContainerProductList[0].ShippedQuantity", "4"));
        Assert.Equal(200, (int)posted["code"]);
        Assert.Equal("CONT1234567", (string)(await admin.GetJsonAsync($"api/ship/logistics/GetLoadingContainerProduct?logisticsGuid={gid}&logisticsContainerId={container}"))["containerNo"]);

        // Setting the loading date after filling the container moves the shipment to status 80.
        Assert.Equal(200, (int)(await admin.GetJsonAsync($"api/ship/logistics/SetLoadingDate?logisticsGuid={gid}&loadingDate={Today}"))["code"]);
        var loaded = await admin.GetJsonAsync($"api/ship/logistics/detail/{gid}");
        Assert.Equal(80, (int)loaded["logisticsStatusId"]);
        Assert.Equal(200, (int)(await admin.GetJsonAsync($"api/ship/logistics/SetShippingDate?logisticsGuid={gid}&shippingDate={Today}"))["code"]);
        Assert.Equal("已完成", (string)(await admin.GetJsonAsync($"api/ship/logistics/detail/{gid}"))["logisticsStatusText"]);
        // Container products can still be removed after sailing, and the detail then lists no
        // containers.
        Assert.Equal(200, (int)(await admin.GetJsonAsync($"api/ship/logistics/DeleteLoadingContainerProduct?logisticsGuid={gid}&logisticsContainerId={container}"))["code"]);
        Assert.Empty((await admin.GetJsonAsync($"api/ship/logistics/detail/{gid}"))["logisticsContainerList"]);

        // Repair operations move the shipment back before loading, refresh the stats and log it on the contract.
        foreach (var (type, status) in new[] { (22, 20), (21, 10) })
        {
            // The shipment is addressed by the logisticsNo read from the detail taken right after
            // loading.
            Assert.Equal(200, (int)(await admin.PostJsonAsync("api/common/operationexchandler", new { OperateType = type, LogisticsNo = (string)loaded["logisticsNo"] }))["code"]);
            Assert.Equal(status, (int)(await admin.GetJsonAsync($"api/ship/logistics/detail/{gid}"))["logisticsStatusId"]);
        }
        // The contract log must hold an entry ending in the expected text.
        Assert.Contains((await admin.GetJsonAsync("api/contract/log/list?contractGid=" + c.ContractGid))["dataSource"], l => ((string)l["fullMessage"]).EndsWith("退回到待安排"));
    }

    /// <summary>
    /// Expected dates in the past, and loading or sailing dates in the future, are refused. So are
    /// zero or oversized loading quantities, and loading steps without containers.
    /// </summary>
    [Fact]
    public async Task Milestones_RefuseMissingContainersBadQuantitiesAndDates()
    {
        var admin = app.Admin;
        var c = await NewChainAsync(2);
        await PostFormAsync("api/contract/shipping", ShippingForm(c.ContractGid, "0"));
        var gid = (string)(await admin.GetJsonAsync($"api/contract/shipping/list?contractGid={c.ContractGid}"))["list"][0]["gid"];
        var past = DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd");
        var container = (int)(await admin.GetJsonAsync($"api/ship/logistics/detail/{gid}"))["logisticsContainerList"][0]["logisticsContainerId"];

        Assert.Equal("预计发货日期不能早于今天", (string)(await admin.GetJsonAsync($"api/ship/logistics/SetExpectedLoadingDate?logisticsGuid={gid}&expectedLoadingDate={past}"))["msg"]);
        Assert.Equal("实际发货日期不能晚于今天", (string)(await admin.GetJsonAsync($"api/ship/logistics/SetLoadingDate?logisticsGuid={gid}&loadingDate={Later}"))["msg"]);
        Assert.Equal("实际开船日期不能晚于今天", (string)(await admin.GetJsonAsync($"api/ship/logistics/SetShippingDate?logisticsGuid={gid}&shippingDate={Later}"))["msg"]);
        (string, string)[] Loading(string shipped) => [("Gid", gid), ("LogisticsContainerId", container.ToString()), ("LogisticsContainerProductList[0].OrderProductId", "1"),
            ("LogisticsContainerProductList[0].SalesQuantity", "2"), ("LogisticsContainerProductList[0].ShippedQuantity", shipped)];
        Assert.Equal("请填写实发货数量", (string)(await PostFormAsync("api/ship/logistics/PostLoadingContainerProduct", Loading("0")))["msg"]);
        // Shipping 3 of 2 unloaded units is refused.
        Assert.Equal("实发货数量不能大于未装柜数量", (string)(await PostFormAsync("api/ship/logistics/PostLoadingContainerProduct", Loading("3")))["msg"]);
        Assert.Equal(200, (int)(await admin.GetJsonAsync($"api/ship/logistics/DeleteLoadingContainerProduct?logisticsGuid={gid}&logisticsContainerId={container}"))["code"]);
        // With the container contents deleted, both submitting the loading and setting the loading
        // date are refused with their messages.
        Assert.Equal("请先填写预装柜信息", (string)(await admin.GetJsonAsync($"api/ship/logistics/SubmitLoading?logisticsGuid={gid}"))["msg"]);
        Assert.Equal("请先添加装柜信息", (string)(await admin.GetJsonAsync($"api/ship/logistics/SetLoadingDate?logisticsGuid={gid}&loadingDate={Today}"))["msg"]);
    }

    /// <summary>
    /// A forwarder mapping made with the shipping plan can have its costs confirmed. A duplicate
    /// mapping is refused, and a deleted mapping can be added again.
    /// </summary>
    [Fact]
    public async Task ForwarderCosts_AndReceipt()
    {
        var admin = app.Admin;
        var c = await NewChainAsync(2);
        var forwarder = await ForwarderAsync();
        await PostFormAsync("api/contract/shipping", ShippingForm(c.ContractGid, "0").Append(("FreightForwarderId", forwarder.ToString())).ToArray());
        var gid = (string)(await admin.GetJsonAsync($"api/contract/shipping/list?contractGid={c.ContractGid}"))["list"][0]["gid"];
        var mapping = (int)(await admin.GetJsonAsync($"api/ship/logistics/detail/{gid}"))["logisticsFreightForwarderList"][0]["logisticsFreightForwarderId"];

        Assert.Equal(forwarder, (int)(await admin.GetJsonAsync($"api/ship/logistics/GetConfirmreceipt?logisticsFreightForwarderId={mapping}"))["freightForwarderId"]);
        // Confirms freight 70, premium 4, inland 3 in currency 1, and other costs of 1. The
        // shipping list then shows the 70 as freight.
        Assert.Equal(200, (int)(await admin.GetJsonAsync($"api/ship/logistics/SetConfirmreceipt?logisticsFreightForwarderId={mapping}&logisticsGuid={gid}&freight=70&premium=4&currencyIdOfInland=1&inland=3&other=1"))["code"]);
        var receipt = await admin.GetJsonAsync($"api/ship/logistics/GetConfirmreceipt?logisticsFreightForwarderId={mapping}");
        Assert.Equal(70m, (decimal)receipt["freight"]);
        Assert.Equal(3m, (decimal)receipt["inland"]);
        Assert.Contains((await admin.GetJsonAsync($"api/contract/shipping/list?contractGid={c.ContractGid}"))["list"], l => (decimal)l["freight"] == 70m);

        // Mapping id 0 asks for a new mapping, but this forwarder is already mapped to the
        // shipment, so it is refused.
        Assert.Equal("贷代信息已存在，不能重复添加", (string)(await admin.GetJsonAsync($"api/ship/logistics/SetConfirmreceipt?logisticsFreightForwarderId=0&logisticsGuid={gid}&freightForwarderId={forwarder}&freight=1"))["msg"]);
        // Id 0 returns an empty form whose id is 0, not a 404.
        Assert.Equal(0, (int)(await admin.GetJsonAsync("api/ship/logistics/GetConfirmreceipt?logisticsFreightForwarderId=0"))["logisticsFreightForwarderId"]);
        Assert.Equal(200, (int)(await admin.GetJsonAsync($"api/ship/logistics/DeleteLogisticsFreightForwarder?logisticsFreightForwarderId={mapping}"))["code"]);
        Assert.Empty((await admin.GetJsonAsync($"api/ship/logistics/detail/{gid}"))["logisticsFreightForwarderList"]);
        // With the old mapping deleted, the same id-0 request now creates a mapping, and the
        // shipment again has exactly one.
        Assert.Equal(200, (int)(await admin.GetJsonAsync($"api/ship/logistics/SetConfirmreceipt?logisticsFreightForwarderId=0&logisticsGuid={gid}&freightForwarderId={forwarder}&freight=9"))["code"]);
        Assert.Single((await admin.GetJsonAsync($"api/ship/logistics/detail/{gid}"))["logisticsFreightForwarderList"]);
        Assert.Equal("物流信息不存在", (string)(await admin.GetJsonAsync($"api/ship/logistics/SetConfirmreceipt?logisticsFreightForwarderId=0&logisticsGuid={Guid.NewGuid():N}"))["msg"]);
        // Deleting mapping id 0 finds nothing and gives 404.
        Assert.Equal(404, (int)(await admin.GetJsonAsync("api/ship/logistics/DeleteLogisticsFreightForwarder?logisticsFreightForwarderId=0"))["code"]);
    }

    #endregion

    #region Chain

    /// <summary>
    /// Customer, product, contract, order, order line, payment term, submit, confirm, all through
    /// the routes; returns the production task the confirmation creates.
    /// </summary>
    private async Task<Chain> NewChainAsync(int quantity)
    {
        // Runs the one-off setup first, since everything below uses its category.
        var setup = await SetupAsync();
        var admin = app.Admin;

        var productNo = Unique("BAT-");
        var product = (string)(await PostProductAsync(productNo))["data"]["gid"];
        var customerName = Unique("Cust ");
        Assert.Equal(200, (int)(await admin.PostJsonAsync("api/customers/customer", new { CustomerNo = Unique("C-"), CustomerName = customerName, Active = true }))["code"]);
        // The customer route does not return the new gid, so it is found in the filter list's
        // text/value pairs by its unique name.
        var customer = (string)(await admin.GetJsonAsync("api/customers/customer/filter")).First(x => (string)x["text"] == customerName)["value"];
        var contractNo = Unique("K-");
        // The contract is priced in USD. Its gid comes back under data.
        var contract = (string)(await admin.PostJsonAsync("api/contracts/contract", new
        {
            ContractNo = contractNo, ContractName = "shipping test", CurrencyId = await CurrencyIdAsync("USD"), TradeTermsId = 4,
            SelectedCustomer = new { Value = customer }
        }))["data"]["gid"];
        Assert.Equal(200, (int)(await admin.PostJsonAsync("api/orders/order", new { ContractGid = contract, SystemName = setup.SystemName, SelfProduced = false, PlannedCompletionDate = Later }))["code"]);
        // The order is read back from the contract's order list, where this new contract holds
        // only the order just posted.
        var order = (string)(await admin.GetJsonAsync($"api/orders/order/contractorder/{contract}"))["dataList"][0]["orderGid"];
        Assert.Equal(200, (int)(await admin.PostJsonAsync("api/orders/orderproduct", new { OrderGid = order, ProductGid = product, ContractPrice = 50, SalesQuantity = quantity }))["code"]);
        // totalMoney is read after the order line is added, and it becomes the payment row's
        // FreightPremium.
        var total = (decimal)(await admin.GetJsonAsync($"api/contracts/contract/{contract}"))["totalMoney"];
        Assert.Equal(200, (int)(await PostFormAsync("api/finance/payment", ("ContractGid", contract), ("PaymentMethodId", "1"), ("ProgressPaymentId", "1"), ("FreightPremium", total.ToString()), ("Deadline", "30")))["code"]);
        // Takes the first product row listed for this just-created customer in the shared category
        // and approves it before the contract audit.
        var customerProduct = (int)(await admin.GetJsonAsync($"api/customers/customerproduct/list?customerGid={customer}&s={setup.SystemName}"))["dataSource"][0]["id"];
        Assert.Equal(200, (int)(await admin.GetJsonAsync($"api/customers/customerproduct/AuditPass?customerProductId={customerProduct}"))["code"]);
        Assert.Equal(200, (int)(await admin.GetJsonAsync($"api/contracts/contract/audit/{contract}"))["code"]);
        var confirmed = await admin.GetJsonAsync($"api/contracts/contract/confirmation/{contract}");
        // Includes the whole reply in the failure message, so a refused confirmation shows its
        // reason.
        Assert.True(200 == (int)confirmed["code"], confirmed.ToString());

        // Takes the first row of the category's task list as the task this confirmation just
        // created.
        var task = (await admin.GetJsonAsync($"api/pm/production/list?s={setup.SystemName}"))["dataSource"][0];
        var taskGid = (string)task["gid"];
        // The task's first line id, which the line edits and JsonData keys refer to.
        var line = (int)(await admin.GetJsonAsync($"api/pm/production/Get?productionGid={taskGid}"))["rows"][0]["id"];
        var productId = await ScalarAsync("select \"Id\" from \"Product\" where \"ProductNo\" = @n", ("n", productNo));
        // The task id arrives as a string and is parsed.
        return new Chain(contractNo, contract, order, product, productId, taskGid, int.Parse((string)task["id"]), line);
    }

    /// <summary>
    /// Once per run: reference rows with no API, a category of its own with columns for the production and
    /// purchase sheets, and the lead-price offers of suppliers 1 and 2 that contract confirmation reads.
    /// </summary>
    private async Task<Setup> SetupAsync()
    {
        // Held until the finally block releases it, so a second caller waits here and then sees
        // the cached _setup.
        await Gate.WaitAsync();
        try
        {
            if (_setup != null)
                return _setup;
            var admin = app.Admin;
            await app.EnsurePaymentTermsAsync();
            // Seeds fixed-id reference rows. "overriding system value" lets explicit ids go into
            // identity columns, and "on conflict do nothing" makes reruns harmless. setval then
            // moves each identity sequence to the highest id, so later inserts without an id do
            // not collide with the seeded rows.
            await app.ExecuteAsync("""
                insert into "Warehouse" ("Id","WarehouseNo","WarehouseName") overriding system value values (1,'W1','Main') on conflict do nothing;
                insert into "DeliveryType" ("Id","Name","Active") overriding system value values (1,'FCL',true),(2,'Air',true),(3,'LCL',true) on conflict do nothing;
                insert into "FreightForwarder" ("Id","Name","Active","DisplayOrder","Deleted") overriding system value values (1,'HK Forwarder',true,1,false) on conflict do nothing;
                select setval(pg_get_serial_sequence('"Warehouse"', 'Id'), (select max("Id") from "Warehouse"));
                select setval(pg_get_serial_sequence('"DeliveryType"', 'Id'), (select max("Id") from "DeliveryType"));
                select setval(pg_get_serial_sequence('"FreightForwarder"', 'Id'), (select max("Id") from "FreightForwarder"));
                """);

            // A new category per process, so lists filtered by "s" hold only this run's tasks,
            // purchases and stock.
            var systemName = Unique("pst");
            var category = await admin.PostJsonAsync("api/products/productcategory", new { SystemName = systemName, Name = "PS " + systemName, Published = true, SelectParentProductCategory = Array.Empty<string>(), Locales = Array.Empty<object>() });
            Assert.Equal(200, (int)category["code"]);
            // Three text attributes, each with a key, on the new category.
            foreach (var (name, key) in new[] { ("Model", "product_model"), ("Size", "product_size"), ("Pole", "product_pole") })
                await admin.PostJsonAsync("api/products/productcategory/attribute", new { ProductCategorySystemName = systemName, Name = name, Key = key, AttributeControlTypeId = 1, Locales = Array.Empty<object>() });
            // Columns of the production sheet (type 9) and of the purchase sheet (type 11).
            var form = await admin.GetJsonAsync($"api/configuration/productdisplayfieldsettings/create?systemName={systemName}&productDisplayFieldTypeId=9");
            var categoryId = (int)form["productCategoryId"];
            // Every attribute the form offers becomes a column on both sheet types.
            foreach (var attribute in form["productAttributeList"].Select(a => (int)a["value"]))
                foreach (var type in new[] { 9, 11 })
                    await admin.PostJsonAsync("api/configuration/productdisplayfieldsettings", new { ProductDisplayFieldTypeId = type, ProductAttributeId = attribute, ProductCategoryId = categoryId, SourceType = "Attribute", Width = "auto" });
            // Ties the category to a production type, using it as both the product and the order
            // category, with CategoryBomId 0.
            await app.ExecuteAsync("insert into \"ProductionType\" (\"ProductionTypeName\",\"ProductCategoryId\",\"OrderCategoryId\",\"CategoryBomId\",\"SelfProduction\",\"DisplayOrder\") values ('Assembly', @c, @c, 0, true, 1)", ("c", categoryId));
            // One top-level manufacture step (parent 0) for the category. ManufactureAsync picks
            // it up.
            await app.ExecuteAsync("insert into \"Manufacture\" (\"ManufactureName\",\"ProductCategoryId\",\"ParentManufactureId\",\"Deleted\",\"DisplayOrder\") values ('Final assembly', @c, 0, false, 1)", ("c", categoryId));

            // Assigned before LeadOffersAsync runs, because that method reaches PostProductAsync
            // and reads _setup.SystemName.
            _setup = new Setup(systemName, categoryId);
            await LeadOffersAsync();
            return _setup;
        }
        finally
        {
            Gate.Release();
        }
    }

    /// <summary>
    /// Submitted quotations of suppliers 1 and 2 offering product P-Lead-1#.
    /// </summary>
    private async Task LeadOffersAsync()
    {
        var admin = app.Admin;
        await PostProductAsync("P-Lead-1#");
        // Keeps posting suppliers until rows with Id 1 and 2 both exist, since the quotations
        // below are made for those two ids.
        while (await ScalarAsync("select count(*) from \"Supplier\" where \"Id\" in (1, 2)") < 2)
            await admin.PostJsonAsync("api/suppliers/supplier", new { SupplierName = Unique("Sup "), Active = true, Locales = Array.Empty<object>() });
        foreach (var id in new[] { 2, 1 })
        {
            var supplier = (Guid)await app.ScalarAsync("select \"Gid\" from \"Supplier\" where \"Id\" = @i", ("i", id));
            var description = Unique("lead ");
            // Each quotation is in USD for the shared category, with a price range of 0 to 100000
            // and a unique description.
            await PostFormAsync("api/suppliers/supplierquotation", ("SelectedSupplier.Value", supplier.ToString("N")), ("SystemName", _setup.SystemName),
                ("CurrencyId", (await CurrencyIdAsync("USD")).ToString()), ("AreaMinPrice", "0"), ("AreaMaxPrice", "100000"), ("Description", description));
            // The quotation is found in the list by its unique description, because the post does
            // not return its id.
            var quotation = (int)(await admin.GetJsonAsync("api/suppliers/supplierquotation/list"))["dataSource"].First(q => (string)q["description"] == description)["id"];
            // min picks the oldest product with this number, since the number is not unique across
            // runs.
            var lead = await ScalarAsync("select min(\"Id\") from \"Product\" where \"ProductNo\" = 'P-Lead-1#'");
            // Offers the lead product at 2.5 on this quotation, then submits it.
            Assert.Equal(200, (int)(await admin.GetJsonAsync($"api/suppliers/supplierquotation/AddProductPrice?supplierQuotationId={quotation}&productId={lead}&price=2.5"))["code"]);
            Assert.Equal(200, (int)(await admin.GetJsonAsync($"api/suppliers/supplierquotation/submit/{quotation}"))["code"]);
        }
    }

    private async Task<JToken> PostProductAsync(string productNo)
    {
        // Finds the shared category's gid by its "PS " name. The reply is returned whole so
        // callers can read data.gid.
        var category = (string)(await app.Admin.GetJsonAsync("api/products/productcategory/list")).First(c => (string)c["name"] == "PS " + _setup.SystemName)["gid"];
        // The product is posted as a form rather than JSON: the category appears both as the main
        // category and as the first selected one, and the product number doubles as its name.
        return await SendFormAsync(HttpMethod.Post, "api/products/product", ("ProductCategoryGid", category), ("SelectProductCategory[0]", category),
            ("Locales[0].LanguageId", "1"), ("Locales[0].ProductName", productNo), ("ProductNo", productNo), ("ProductName", productNo),
            ("Price", "100"), ("Published", "true"));
    }

    /// <summary>PostOrderPurchasing: a purchase order for the task's line; returns its gid.</summary>
    private async Task<string> RequestMaterialsAsync(Chain c, decimal quantity)
    {
        var result = await app.Admin.PostJsonAsync("api/pm/production/PostOrderPurchasing", new { Gid = c.ProductionGid, PlannedCompletionDate = Later, JsonData = $"{{\"{c.ProductionProductId}\":{quantity}}}" });
        Assert.Equal(200, (int)result["code"]);
        var list = await app.Admin.GetJsonAsync($"api/purchases/purchase/list?s={_setup.SystemName}");
        // Takes the first purchase in the category list as the one just created.
        return (string)list["dataSource"][0]["gid"];
    }

    /// <summary>
    /// The id of the purchase's first line, from Get2.
    /// </summary>
    private async Task<int> PurchaseLineAsync(string purchase)
        => (int)(await app.Admin.GetJsonAsync($"api/purchases/purchase/Get2?purchaseGuid={purchase}"))["purchaseProducts"][0]["id"];

    private async Task<int> ManufactureAsync()
        => await ScalarAsync("select min(\"Id\") from \"Manufacture\" where \"ProductCategoryId\" = @c", ("c", _setup.CategoryId));

    /// <summary>
    /// The lowest forwarder id. Forwarder 1 is seeded by SetupAsync.
    /// </summary>
    private async Task<int> ForwarderAsync()
        => await ScalarAsync("select min(\"Id\") from \"FreightForwarder\"");

    /// <summary>
    /// Looks up a currency id by its code, taking the lowest id if several share the code.
    /// </summary>
    private async Task<int> CurrencyIdAsync(string code)
        => await ScalarAsync("select min(\"Id\") from \"Currency\" where \"CurrencyCode\" = @c", ("c", code));

    /// <summary>
    /// A plan form with fixed delivery type 2, freight in currency 2 and inland costs in currency
    /// 1. Only the receivable freight varies between callers.
    /// </summary>
    private static (string, string)[] ShippingForm(string contract, string receivableFreight) =>
    [
        ("ContractGid", contract), ("DeliveryTypeId", "2"), ("CurrencyId", "2"), ("CurrencyIdOfInland", "1"),
        ("ReceivableFreight", receivableFreight), ("PlaceOfDispatch", "Shanghai"), ("PortOfDestination", "Klang"),
        ("OrderShipDate", Later), ("EstimatedFreight", "80"), ("EstimatedPremium", "5")
    ];

    #endregion

    #region Helpers

    private Task<JToken> PostFormAsync(string url, params (string, string)[] fields) => SendFormAsync(HttpMethod.Post, url, fields);

    private async Task<JToken> SendFormAsync(HttpMethod method, string url, params (string, string)[] fields)
    {
        // Sends the fields URL-encoded, as form binding expects. Repeated or indexed keys such as
        // Locales[0].LanguageId pass through as given.
        using var request = new HttpRequestMessage(method, url) { Content = new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2))) };
        var text = await (await app.Admin.SendAsync(request)).Content.ReadAsStringAsync();
        // An empty body becomes a JSON null token instead of a parse exception, so callers still
        // get a token.
        return string.IsNullOrEmpty(text) ? JValue.CreateNull() : JToken.Parse(text);
    }

    /// <summary>Fetches an exported file by the path in its URL and opens it as a workbook.</summary>
    private async Task AssertWorkbookAsync(JToken result, string expectedText)
    {
        // The export must reply with a JSON string, the file URL. Otherwise the whole token
        // appears in the failure message.
        Assert.True(result.Type == JTokenType.String, result.ToString());
        var url = (string)result;
        Assert.False(string.IsNullOrEmpty(url));
        var path = url[url.IndexOf(url.Contains("/files/") ? "/files/" : "/uploadfile/", StringComparison.Ordinal)..];
        var response = await app.Admin.GetAsync(path);
        Assert.True(response.IsSuccessStatusCode, path);
        // EPPlus reads the downloaded stream as an xlsx package. Only the first worksheet is
        // checked.
        using var package = new OfficeOpenXml.ExcelPackage(await response.Content.ReadAsStreamAsync());
        var sheet = package.Workbook.Worksheets[0];
        // Dimension is null on an empty sheet, so this asserts that at least one cell holds data.
        Assert.NotNull(sheet.Dimension);
        if (expectedText != null)
            Assert.Contains(sheet.Cells[sheet.Dimension.Address].Select(cell => cell.Text), text => text.StartsWith(expectedText));
    }

    /// <summary>
    /// Converts the SQL result to int with Convert.ToInt32, which suits ids and counts. Decimal
    /// rates are read through app.ScalarAsync instead.
    /// </summary>
    private async Task<int> ScalarAsync(string sql, params (string name, object value)[] parameters)
        => Convert.ToInt32(await app.ScalarAsync(sql, parameters));

    #endregion
}
