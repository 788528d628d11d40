/*
 * Drives the catalog routes end to end through app.Admin. Helpers create categories, attributes,
 * options, BOM slots and multipart product forms, and each test makes its own rows under Unique
 * names so the tests sharing the collection don't collide. Most refusals come back in the JSON
 * body's code and msg fields, not the HTTP status, so assertions read those fields. Apart from
 * products, rows are found again by listing after each create. CreateBatteryAsync combines the
 * helpers into one category with two attributes, a BOM slot and two products, and several tests
 * reuse it.
 */
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using Xunit;

namespace Ellevik.Tests;

/// <summary>
/// Brands, product categories, category attributes and options, category BOM, product grid
/// columns, products and their Excel export.
/// </summary>
[Collection("app")]
public class ProductTests(AppFixture app)
{
    /// <summary>
    /// Route prefixes. Ids, gids and query strings are appended at each call.
    /// </summary>
    private const string Category = "api/products/productcategory";
    private const string Attribute = "api/products/productcategory/attribute";
    private const string Bom = "api/products/productcategory/bom";
    private const string DisplayField = "api/configuration/productdisplayfieldsettings";
    private const string Product = "api/products/product";

    /// <summary>
    /// ToString("N") gives 32 hex digits with no hyphens and [..8] keeps the first eight, so
    /// Unique("bat") gives something like "bat3f9a0c12". That keeps names clear of the
    /// duplicate-name checks and of rows left by other tests.
    /// </summary>
    private static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N")[..8];

    /// <summary>
    /// Checks the body's code field, not the HTTP status. The whole response text is the failure
    /// message, so a refused call shows its msg in the test output.
    /// </summary>
    private static void AssertOk(JToken result) => Assert.True((int)result["code"] == 200, result.ToString());

    /// <summary>
    /// Depth-first search of a category tree for an exact match on the name field, descending into
    /// each node's children array. A null node list counts as empty. It returns null when nothing
    /// matches, which tests use to assert that a category is gone.
    /// </summary>
    private static JToken Find(JToken nodes, string name)
    {
        foreach (var node in nodes ?? new JArray())
        {
            if ((string)node["name"] == name)
                return node;
            // The pattern `is { } found` both checks for non-null and binds the match, so the
            // first hit at any depth ends the search.
            if (node["children"] is JArray children && Find(children, name) is { } found)
                return found;
        }
        return null;
    }

    /// <summary>Creates a category through the route and returns its gid.</summary>
    private async Task<string> CreateCategoryAsync(string systemName, Dictionary<string, object> extra = null, string parentGid = null, string englishName = null)
    {
        // SystemName and Name both get systemName, and the lookup at the end depends on this
        // because it searches the tree by name.
        var body = new Dictionary<string, object>
        {
            ["SystemName"] = systemName,
            ["Name"] = systemName,
            ["Published"] = true,
            ["ProductNameEnable"] = true,
            ["SelectParentProductCategory"] = parentGid == null ? Array.Empty<string>() : new[] { parentGid },
            ["Locales"] = englishName == null ? Array.Empty<object>() : new object[] { new { LanguageId = 2, Name = englishName } }
        };
        // Extra fields add to or replace the defaults, e.g. AutoProductNoEnabled and BrandEnable
        // for the battery category.
        foreach (var (name, value) in extra ?? new Dictionary<string, object>())
            body[name] = value;
        AssertOk(await app.Admin.PostJsonAsync(Category, body));
        // The gid comes from the full tree list by name, so the name must be unique across the
        // tree. If Find returns null, indexing it throws NullReferenceException.
        return (string)Find(await app.Admin.GetJsonAsync($"{Category}/list"), systemName)["gid"];
    }

    private async Task<JToken> CreateAttributeAsync(string systemName, string categoryGid, string name, string key, int controlType)
    {
        AssertOk(await app.Admin.PostJsonAsync(Attribute, new { ProductCategorySystemName = systemName, AttributeControlTypeId = controlType, Name = name, Key = key, ListDisplay = true, Locales = Array.Empty<object>() }));
        // Returns the whole listed row so callers can read its gid and the key the server stored,
        // which can differ from the key sent (see Attribute_KeysOptionsAndOrder).
        return (await app.Admin.GetJsonAsync($"{Attribute}/list?productCategoryGid={categoryGid}"))["data"].First(a => (string)a["name"] == name);
    }

    private async Task<int> CreateBomAsync(string parentGid, string componentSystemName, string name)
    {
        AssertOk(await app.Admin.PostJsonAsync(Bom, new { ParentProductCategoryGid = parentGid, Name = name, ProductCategorySystemName = componentSystemName, BasicConfig = true, Locales = Array.Empty<object>() }));
        // BOM routes address rows by numeric id while categories use gids, so the new slot's id is
        // read from the parent's BOM list by name.
        return (int)(await app.Admin.GetJsonAsync($"{Bom}/list?productCategoryGid={parentGid}"))["data"].First(b => (string)b["name"] == name)["id"];
    }

    /// <summary>Sends the product form (multipart, as the edit screen posts it).</summary>
    private async Task<JToken> SendProductAsync(HttpMethod method, string url, IDictionary<string, string> fields)
    {
        var form = new MultipartFormDataContent();
        // Each field becomes a named string part, which lets indexed names like Attributes[0].Key
        // bind to lists. A null value is sent as an empty string.
        foreach (var (name, value) in fields)
            form.Add(new StringContent(value ?? ""), name);
        var response = await app.Admin.SendAsync(new HttpRequestMessage(method, url) { Content = form });
        // Unlike the Http helpers, this parses the body directly, so an empty reply would throw
        // here.
        return JToken.Parse(await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// The category gid goes in both as ProductCategoryGid and as the first SelectProductCategory
    /// entry. The locale-2 name is the product name plus " EN", which the product edit-form test
    /// reads back.
    /// </summary>
    private static Dictionary<string, string> ProductForm(string categoryGid, string productNo, string name) => new()
    {
        ["ProductCategoryGid"] = categoryGid,
        ["SelectProductCategory[0]"] = categoryGid,
        ["ProductNo"] = productNo,
        ["ProductName"] = name,
        ["Published"] = "true",
        ["CategoryParas.ProductNameEnable"] = "true",
        ["Locales[0].LanguageId"] = "2",
        ["Locales[0].ProductName"] = name + " EN"
    };

    /// <summary>
    /// A battery category with a dropdown and a text attribute and a BOM slot for plates, one plate
    /// product and one battery built from it.
    /// </summary>
    private async Task<(string slug, string gid, string plateSlug, string plateNo, string batteryGid, string attributeGid)> CreateBatteryAsync()
    {
        var slug = Unique("bat");
        var plateSlug = Unique("plate");
        // Only the battery category turns on automatic numbering and brands. The plate category
        // keeps the defaults.
        var gid = await CreateCategoryAsync(slug, new Dictionary<string, object> { ["AutoProductNoEnabled"] = true, ["BrandEnable"] = true });
        var plateGid = await CreateCategoryAsync(plateSlug);
        // The voltage attribute gets an explicit key, which the product tests use as the list
        // column name. Capacity gets an empty key, so the server generates one, which is read back
        // further down.
        var voltage = await CreateAttributeAsync(slug, gid, "电压", slug + "_product_voltage", 1);
        await CreateAttributeAsync(slug, gid, "容量", "", 4);
        // Adds the single option 12V to the voltage attribute. The option route takes the
        // attribute's numeric id, not its gid, hence AttributeIdAsync.
        AssertOk(await app.Admin.PostJsonAsync($"{Attribute}/value", new { AttributeId = await AttributeIdAsync(voltage), Name = "12V", Locales = Array.Empty<object>() }));
        // The option id is kept as a string because it goes into a multipart field. It is the only
        // option, so index 0 is it.
        var optionId = (string)(await app.Admin.GetJsonAsync($"{Attribute}/value/list?productCategoryAttributeGid={voltage["gid"]}"))["data"][0]["id"];
        // The slot under the battery category draws its components from the plate category.
        var bomId = await CreateBomAsync(gid, plateSlug, "极板");

        // The plate number is made unique because a repeated product number is refused (see
        // Product_RefusesMissingAndDuplicateNumbersAndUnknownGid).
        var plateNo = Unique("PL-");
        // The plate is posted first so its gid can fill the battery's BOM field.
        var plate = await SendProductAsync(HttpMethod.Post, Product, ProductForm(plateGid, plateNo, "板"));
        AssertOk(plate);

        // The capacity attribute's generated key is only known after listing the attributes again.
        var capacityKey = (string)(await app.Admin.GetJsonAsync($"{Attribute}/list?productCategoryGid={gid}"))["data"].First(a => (string)a["name"] == "容量")["key"];
        // ProductNo "any" is sent even though the category numbers products itself. The detail
        // test expects a number that starts with P and the category id, which shows the server
        // replaced it.
        var form = ProductForm(gid, "any", "电池");
        // Entry 0 is the dropdown, carrying both its chosen value and the option's text and id.
        // Entry 1 is a plain text value.
        form["Attributes[0].Key"] = (string)voltage["key"];
        form["Attributes[0].Value"] = "12V";
        form["Attributes[0].ControlType"] = "DropdownList";
        form["Attributes[0].Values[0].Text"] = "12V";
        form["Attributes[0].Values[0].Value"] = optionId;
        form["Attributes[1].Key"] = capacityKey;
        form["Attributes[1].Value"] = "60Ah";
        form["Attributes[1].ControlType"] = "TextBox";
        // Key is the component category's system name, which the product list also uses as the
        // column holding the plate's number. ProductGid links the slot to the plate product.
        form["Boms[0].Key"] = plateSlug;
        form["Boms[0].ProductCategoryBomId"] = bomId.ToString();
        form["Boms[0].ProductGid"] = (string)plate["data"]["gid"];
        form["Boms[0].ControlType"] = "modal";
        var battery = await SendProductAsync(HttpMethod.Post, Product, form);
        AssertOk(battery);
        // These values let the tests reach the list by slug, the plate column by plateSlug and the
        // option attribute by its gid.
        return (slug, gid, plateSlug, plateNo, (string)battery["data"]["gid"], (string)voltage["gid"]);
    }

    /// <summary>The attribute's numeric id, which the option form carries.</summary>
    private async Task<int> AttributeIdAsync(JToken attribute)
        => (int)(await app.Admin.GetJsonAsync($"{Attribute}/value/0?productCategoryAttributeGid={attribute["gid"]}"))["attributeId"];

    #region Brands

    [Fact]
    public async Task Brand_CreateEditFilterDelete()
    {
        var name = Unique("品牌");
        AssertOk(await app.Admin.PostJsonAsync("api/brands/brand", new { BrandNo = "B1", BrandName = name, Active = true, Locales = new[] { new { LanguageId = 2, BrandName = name + " EN" } } }));
        // Single() fails if the search matches more than one row, and the unique name rules that
        // out.
        var row = (await app.Admin.GetJsonAsync($"api/brands/brand/list?searchText={name}"))["dataSource"].Single();
        var id = (int)row["id"];

        // The update changes the number, the name and the locale-2 name together, and the id
        // appears in both the route and the body.
        AssertOk(await app.Admin.PutJsonAsync($"api/brands/brand/{id}", new { Id = id, BrandNo = "B2", BrandName = name + "x", Active = true, Locales = new[] { new { LanguageId = 2, BrandName = name + " EN2" } } }));
        var brand = await app.Admin.GetJsonAsync($"api/brands/brand/{id}");
        Assert.Equal("B2", (string)brand["brandNo"]);
        Assert.Equal(name + " EN2", (string)brand["locales"].First(l => (int)l["languageId"] == 2)["brandName"]);
        // Searching the filter route for the new name proves the rename. Its items carry the id as
        // a string in value.
        Assert.Contains(await app.Admin.GetJsonAsync($"api/brands/brand/filter?searchText={name}x"), i => (string)i["value"] == id.ToString());

        AssertOk(await app.Admin.DeleteJsonAsync($"api/brands/brand/{id}"));
        // Once the brand is deleted, reading, updating and deleting it again all report 404 in the
        // body code.
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync($"api/brands/brand/{id}"))["code"]);
        Assert.Equal(404, (int)(await app.Admin.PutJsonAsync($"api/brands/brand/{id}", new { Id = id, BrandName = "x" }))["code"]);
        Assert.Equal(404, (int)(await app.Admin.DeleteJsonAsync($"api/brands/brand/{id}"))["code"]);
    }

    [Fact]
    public async Task Brand_RefusesEmptyAndDuplicateNames()
    {
        Assert.Equal(400, (int)(await app.Admin.PostJsonAsync("api/brands/brand", new { BrandNo = "B", BrandName = "", Locales = Array.Empty<object>() }))["code"]);
        var name = Unique("品牌");
        AssertOk(await app.Admin.PostJsonAsync("api/brands/brand", new { BrandNo = "B", BrandName = name, Locales = Array.Empty<object>() }));
        // A trailing space still counts as the same name, so the comparison ignores it.
        var duplicate = await app.Admin.PostJsonAsync("api/brands/brand", new { BrandNo = "B", BrandName = name + " ", Locales = Array.Empty<object>() });
        Assert.Equal("品牌名称已存在", (string)duplicate["msg"]);
    }

    [Fact]
    public async Task EnglishWorkingLanguage_ShowsEnglishBrandAndCategoryNames()
    {
        var name = Unique("品牌");
        AssertOk(await app.Admin.PostJsonAsync("api/brands/brand", new { BrandNo = "B", BrandName = name, Active = true, Locales = new[] { new { LanguageId = 2, BrandName = "Brand " + name } } }));
        var slug = Unique("cat");
        await CreateCategoryAsync(slug, englishName: "Category " + slug);

        // The language switch stays in effect for app.Admin until it is switched back. The finally
        // block restores zh even when an assertion fails, so later tests that compare Chinese
        // names still hold.
        AssertOk(await app.Admin.GetJsonAsync("api/localization/language/switch/en"));
        try
        {
            Assert.Equal("Brand " + name, (string)(await app.Admin.GetJsonAsync($"api/brands/brand/list?searchText={name}"))["dataSource"][0]["brandName"]);
            Assert.NotNull(Find(await app.Admin.GetJsonAsync($"{Category}/list"), "Category " + slug));
        }
        finally
        {
            AssertOk(await app.Admin.GetJsonAsync("api/localization/language/switch/zh"));
        }
        // Back in zh, the same search shows the base brand name again.
        Assert.Equal(name, (string)(await app.Admin.GetJsonAsync($"api/brands/brand/list?searchText={name}"))["dataSource"][0]["brandName"]);
    }

    #endregion

    #region Categories

    [Fact]
    public async Task Category_TreeEditAndDelete_ChildrenFirst()
    {
        var parentSlug = Unique("p");
        var parent = await CreateCategoryAsync(parentSlug, englishName: "Parent EN");
        var childSlug = Unique("c");
        var child = await CreateCategoryAsync(childSlug, parentGid: parent);

        // The child shows up as the parent's only child in the tree.
        Assert.Equal(child, (string)Find(await app.Admin.GetJsonAsync($"{Category}/list"), parentSlug)["children"].Single()["gid"]);
        var model = await app.Admin.GetJsonAsync($"{Category}/{parent}");
        Assert.Equal("Parent EN", (string)model["locales"].First(l => (int)l["languageId"] == 2)["name"]);
        // The child's edit form lists exactly the parent's gid as its selected parent.
        Assert.Equal(new[] { parent }, (await app.Admin.GetJsonAsync($"{Category}/{child}"))["selectParentProductCategory"].ToObject<string[]>());
        // A category put below its own child keeps its place.
        AssertOk(await app.Admin.PutJsonAsync($"{Category}/{parent}", new { Gid = parent, SystemName = parentSlug, Name = parentSlug, Published = true, SelectParentProductCategory = new[] { parent, child }, Locales = Array.Empty<object>() }));
        Assert.NotNull(Find(await app.Admin.GetJsonAsync($"{Category}/list"), parentSlug));

        // This body leaves out Gid, unlike the parent update above, so the gid in the route
        // identifies the row. The renamed child is still found in the tree.
        AssertOk(await app.Admin.PutJsonAsync($"{Category}/{child}", new { SystemName = childSlug, Name = childSlug + "x", Published = true, SelectParentProductCategory = Array.Empty<string>(), Locales = Array.Empty<object>() }));
        Assert.NotNull(Find(await app.Admin.GetJsonAsync($"{Category}/list"), childSlug + "x"));
        // An unpublished child still holds its parent back.
        AssertOk(await app.Admin.PutJsonAsync($"{Category}/{child}", new { SystemName = childSlug, Name = childSlug, Published = false, SelectParentProductCategory = new[] { parent }, Locales = Array.Empty<object>() }));

        // A parent with any child can't be deleted. Only after the child goes does the parent's
        // delete succeed.
        Assert.Equal("请先删除下级分类信息", (string)(await app.Admin.DeleteJsonAsync($"{Category}/{parent}"))["msg"]);
        AssertOk(await app.Admin.DeleteJsonAsync($"{Category}/{child}"));
        AssertOk(await app.Admin.DeleteJsonAsync($"{Category}/{parent}"));
        // Find returning null shows the parent is gone from the tree.
        Assert.Null(Find(await app.Admin.GetJsonAsync($"{Category}/list"), parentSlug));
    }

    [Fact]
    public async Task Category_RefusesEmptyNameAndUnknownGid()
    {
        Assert.Equal(400, (int)(await app.Admin.PostJsonAsync(Category, new { SystemName = "x", Name = "", SelectParentProductCategory = Array.Empty<string>(), Locales = Array.Empty<object>() }))["code"]);
        var slug = Unique("dup");
        await CreateCategoryAsync(slug);
        // A different SystemName with an existing Name is still refused, so uniqueness is checked
        // on Name.
        Assert.Equal("商品分类名称已存在", (string)(await app.Admin.PostJsonAsync(Category, new { SystemName = "x", Name = slug, SelectParentProductCategory = Array.Empty<string>(), Locales = Array.Empty<object>() }))["msg"]);
        // A fresh GUID in N format gives a gid that no row has.
        var missing = Guid.NewGuid().ToString("N");
        Assert.Equal("该商品分类信息不存在或已删除", (string)(await app.Admin.GetJsonAsync($"{Category}/{missing}"))["msg"]);
        Assert.Equal("该商品分类信息不存在或已删除", (string)(await app.Admin.PutJsonAsync($"{Category}/{missing}", new { Name = "x", SelectParentProductCategory = Array.Empty<string>(), Locales = Array.Empty<object>() }))["msg"]);
        // The delete route's not-found message is worded differently from the read and update
        // routes, so it is asserted on its own.
        Assert.Equal("该商品分类信息不存在", (string)(await app.Admin.DeleteJsonAsync($"{Category}/{missing}"))["msg"]);
    }

    #endregion

    #region Attributes and options

    [Fact]
    public async Task Attribute_KeysOptionsAndOrder()
    {
        var slug = Unique("a");
        var gid = await CreateCategoryAsync(slug);
        // The key sent has capitals and a space, and the server stores it lower-cased with the
        // space removed. For slug "a0f3c9b12", "product_Color a0f3c9b12" becomes
        // "product_colora0f3c9b12".
        var first = await CreateAttributeAsync(slug, gid, "颜色", "product_Color " + slug, 1);
        Assert.Equal("product_color" + slug, (string)first["key"]);
        var second = await CreateAttributeAsync(slug, gid, "尺寸", "", 4);
        // An empty key is replaced by "product_category_attribute_" and the attribute's numeric
        // id, e.g. id 57 gives product_category_attribute_57.
        Assert.Equal("product_category_attribute_" + await AttributeIdAsync(second), (string)second["key"]);

        var form = await app.Admin.GetJsonAsync($"{Attribute}/{first["gid"]}");
        Assert.Equal("颜色", (string)form["name"]);

        // Drag takes the rows in their new order. Sending second and then first reverses the order
        // of creation.
        AssertOk(await app.Admin.PostJsonAsync($"{Attribute}/drag", new[] { new { Gid = (string)second["gid"] }, new { Gid = (string)first["gid"] } }));
        Assert.Equal(new[] { "尺寸", "颜色" }, (await app.Admin.GetJsonAsync($"{Attribute}/list?productCategoryGid={gid}"))["data"].Select(a => (string)a["name"]));

        var values = $"{Attribute}/value";
        AssertOk(await app.Admin.PostJsonAsync(values, new { AttributeId = await AttributeIdAsync(first), Name = "红", Locales = new[] { new { LanguageId = 2, Name = "Red" } } }));
        AssertOk(await app.Admin.PostJsonAsync(values, new { AttributeId = await AttributeIdAsync(first), Name = "蓝", Locales = Array.Empty<object>() }));
        // Adding the same option name twice is refused with 409 in the body code.
        Assert.Equal(409, (int)(await app.Admin.PostJsonAsync(values, new { AttributeId = await AttributeIdAsync(first), Name = "蓝", Locales = Array.Empty<object>() }))["code"]);
        var list = (await app.Admin.GetJsonAsync($"{values}/list?productCategoryAttributeGid={first["gid"]}"))["data"];
        // The list is still in creation order here, so index 0 is the first option and index 1 the
        // second.
        int red = (int)list[0]["id"], blue = (int)list[1]["id"];
        Assert.Equal("Red", (string)(await app.Admin.GetJsonAsync($"{values}/{red}?productCategoryAttributeGid={first["gid"]}"))["locales"].First(l => (int)l["languageId"] == 2)["name"]);

        // Renaming one option to another's name is refused with the duplicate-option message. A
        // new name is accepted on the next line.
        Assert.Equal("属性值已存在", (string)(await app.Admin.PutJsonAsync($"{values}/{red}", new { AttributeId = await AttributeIdAsync(first), Name = "蓝", Locales = Array.Empty<object>() }))["msg"]);
        AssertOk(await app.Admin.PutJsonAsync($"{values}/{red}", new { AttributeId = await AttributeIdAsync(first), Name = "绿", Locales = Array.Empty<object>() }));
        AssertOk(await app.Admin.PostJsonAsync($"{values}/drag", new[] { new { Id = blue }, new { Id = red } }));
        // After the drag, the second option comes first and the renamed first option follows.
        Assert.Equal(new[] { "蓝", "绿" }, (await app.Admin.GetJsonAsync($"{values}/list?productCategoryAttributeGid={first["gid"]}"))["data"].Select(v => (string)v["name"]));
        AssertOk(await app.Admin.DeleteJsonAsync($"{values}/{blue}"));
        // Deleting the same option a second time returns the not-found message.
        Assert.Equal("属性值不存在或已删除", (string)(await app.Admin.DeleteJsonAsync($"{values}/{blue}"))["msg"]);

        AssertOk(await app.Admin.DeleteJsonAsync($"{Attribute}/{second["gid"]}"));
        // Deleting the text attribute leaves only the colour attribute in the list.
        Assert.Single((await app.Admin.GetJsonAsync($"{Attribute}/list?productCategoryGid={gid}"))["data"]);
    }

    [Fact]
    public async Task Attribute_RefusesBadKeysNamesAndUnknownRows()
    {
        var slug = Unique("a");
        var gid = await CreateCategoryAsync(slug);
        var attribute = await CreateAttributeAsync(slug, gid, "颜色", "product_color" + slug, 1);
        // Builds an attribute body for this category with the given name and key. Each call below
        // changes just one field from a valid body.
        object Body(string name, string key) => new { ProductCategorySystemName = slug, AttributeControlTypeId = 4, Name = name, Key = key, Locales = Array.Empty<object>() };

        // The bad key prefix, the empty name, the duplicate name and the duplicate key each bring
        // back their own msg.
        Assert.Equal("Key必须以“product_”开头命名", (string)(await app.Admin.PostJsonAsync(Attribute, Body("重量", "weight")))["msg"]);
        Assert.Equal("属性名称不能为空", (string)(await app.Admin.PostJsonAsync(Attribute, Body("", "product_w")))["msg"]);
        Assert.Equal("属性名称已存在", (string)(await app.Admin.PostJsonAsync(Attribute, Body("颜色", "product_w")))["msg"]);
        Assert.Equal("Key名称已存在", (string)(await app.Admin.PostJsonAsync(Attribute, Body("重量", "product_color" + slug)))["msg"]);
        // An unknown category system name is refused with 400.
        Assert.Equal(400, (int)(await app.Admin.PostJsonAsync(Attribute, new { ProductCategorySystemName = Unique("none"), Name = "x", Key = "", Locales = Array.Empty<object>() }))["code"]);

        // On update a whitespace-only key is refused, whereas an empty key on create is filled in
        // by the server.
        Assert.Equal("Key不能为空", (string)(await app.Admin.PutJsonAsync($"{Attribute}/{attribute["gid"]}", Body("颜色", " ")))["msg"]);
        Assert.Equal("Key必须以“product_”开头命名", (string)(await app.Admin.PutJsonAsync($"{Attribute}/{attribute["gid"]}", Body("颜色", "color")))["msg"]);
        Assert.Equal("属性信息不存在或已删除", (string)(await app.Admin.PutJsonAsync($"{Attribute}/{Guid.NewGuid():N}", Body("颜色", "product_x")))["msg"]);
        Assert.Equal("属性信息不存在或已删除", (string)(await app.Admin.DeleteJsonAsync($"{Attribute}/{Guid.NewGuid():N}"))["msg"]);
        Assert.Equal(400, (int)(await app.Admin.GetJsonAsync($"{Attribute}/create?productCategoryGid={Guid.NewGuid():N}"))["code"]);
        // Attribute id 0 matches no attribute, so adding an option to it is refused with 400.
        Assert.Equal(400, (int)(await app.Admin.PostJsonAsync($"{Attribute}/value", new { AttributeId = 0, Name = "x", Locales = Array.Empty<object>() }))["code"]);
    }

    [Fact]
    public async Task Attribute_KeyRename_RewritesStoredProductValuesAndColumns()
    {
        var (slug, _, _, _, batteryGid, attributeGid) = await CreateBatteryAsync();
        // AttributeIdAsync reads only the gid field, so a JObject holding the gid is enough.
        var attribute = new JObject { ["gid"] = attributeGid };
        // Adds a column of display-field type 1 for the voltage attribute to the battery's
        // category, taking the category's numeric id from the product detail.
        AssertOk(await app.Admin.PostJsonAsync(DisplayField, new { ProductCategoryId = (int)(await app.Admin.GetJsonAsync($"{Product}/detail/{batteryGid}"))["categoryId"], ProductDisplayFieldTypeId = 1, SourceType = "Attribute", ProductAttributeId = await AttributeIdAsync(attribute), Width = "auto" }));

        var newKey = "product_volt_" + slug;
        AssertOk(await app.Admin.PutJsonAsync($"{Attribute}/{attributeGid}", new { AttributeControlTypeId = 1, Name = "电压", Key = newKey, ListDisplay = true, Locales = Array.Empty<object>() }));

        // The stored 12V value is now listed under newKey, which shows that existing product
        // values were rewritten along with the attribute.
        var row = (await app.Admin.GetJsonAsync($"{Product}/list/{slug}"))["dataSource"].Single();
        Assert.Equal("12V", (string)row[newKey]);
        // The column added above now refers to the renamed key.
        Assert.Equal(newKey, (string)(await app.Admin.GetJsonAsync($"{DisplayField}/list?s={slug}&productDisplayFieldTypeId=1"))["data"].Single()["referencedKey"]);
    }

    #endregion

    #region BOM

    [Fact]
    public async Task Bom_CreateEditOrderDelete()
    {
        var slug = Unique("b");
        var gid = await CreateCategoryAsync(slug);
        var partSlug = Unique("part");
        await CreateCategoryAsync(partSlug);
        // Two slots under one parent can draw on the same component category as long as their
        // names differ.
        var first = await CreateBomAsync(gid, partSlug, "外壳");
        var second = await CreateBomAsync(gid, partSlug, "端子");

        // Reading a slot needs the parent's gid in the query. BasicConfig is true because
        // CreateBomAsync sends it.
        var model = await app.Admin.GetJsonAsync($"{Bom}/{first}?parentProductCategoryGid={gid}");
        Assert.Equal(partSlug, (string)model["productCategorySystemName"]);
        Assert.True((bool)model["basicConfig"]);

        // The update sets MustSelect and a fixed quantity of 6 and adds a locale-2 name. The route
        // id picks the row, and no parent gid is sent.
        AssertOk(await app.Admin.PutJsonAsync($"{Bom}/{first}", new { Name = "外壳2", ProductCategorySystemName = partSlug, MustSelect = true, FiexdQuantityEnable = true, FiexdQuantity = 6, Locales = new[] { new { LanguageId = 2, Name = "Case" } } }));
        model = await app.Admin.GetJsonAsync($"{Bom}/{first}?parentProductCategoryGid={gid}");
        Assert.Equal(6, (int)model["fiexdQuantity"]);
        Assert.Equal("Case", (string)model["locales"].First(l => (int)l["languageId"] == 2)["name"]);

        // Sending the second slot first reverses the order in the parent's list.
        AssertOk(await app.Admin.PostJsonAsync($"{Bom}/drag", new[] { new { Id = second }, new { Id = first } }));
        Assert.Equal(new[] { "端子", "外壳2" }, (await app.Admin.GetJsonAsync($"{Bom}/list?productCategoryGid={gid}"))["data"].Select(b => (string)b["name"]));

        AssertOk(await app.Admin.DeleteJsonAsync($"{Bom}/{second}"));
        // After the delete only the renamed first slot is left.
        Assert.Equal("外壳2", (string)(await app.Admin.GetJsonAsync($"{Bom}/list?productCategoryGid={gid}"))["data"].Single()["name"]);
    }

    [Fact]
    public async Task Bom_RefusesEmptyNameAndUnknownRows()
    {
        var slug = Unique("b");
        var gid = await CreateCategoryAsync(slug);
        // The BOM routes reply with the same empty-name message text that the attribute routes
        // use.
        Assert.Equal("属性名称不能为空", (string)(await app.Admin.PostJsonAsync(Bom, new { ParentProductCategoryGid = gid, Name = "", ProductCategorySystemName = slug, Locales = Array.Empty<object>() }))["msg"]);
        // An unknown component system name is reported as 500 in the body code.
        Assert.Equal(500, (int)(await app.Admin.PostJsonAsync(Bom, new { ParentProductCategoryGid = gid, Name = "x", ProductCategorySystemName = Unique("none"), Locales = Array.Empty<object>() }))["code"]);
        // A whitespace-only name counts as empty.
        Assert.Equal("属性名称不能为空", (string)(await app.Admin.PutJsonAsync($"{Bom}/1", new { Name = " ", Locales = Array.Empty<object>() }))["msg"]);
        // int.MaxValue serves as an id that no slot has, for both update and delete.
        Assert.Equal("属性信息不存在或已删除", (string)(await app.Admin.PutJsonAsync($"{Bom}/{int.MaxValue}", new { Name = "x", Locales = Array.Empty<object>() }))["msg"]);
        Assert.Equal("属性信息不存在或已删除", (string)(await app.Admin.DeleteJsonAsync($"{Bom}/{int.MaxValue}"))["msg"]);
        // A non-numeric id and an unknown parent gid both come back as 500 in the body code.
        Assert.Equal(500, (int)(await app.Admin.GetJsonAsync($"{Bom}/abc?parentProductCategoryGid={gid}"))["code"]);
        Assert.Equal(500, (int)(await app.Admin.GetJsonAsync($"{Bom}/create?parentProductCategoryGid={Guid.NewGuid():N}"))["code"]);
    }

    #endregion

    #region Display fields

    [Fact]
    public async Task DisplayFields_ColumnsFromAttributesAndBom()
    {
        var slug = Unique("d");
        var gid = await CreateCategoryAsync(slug);
        var partSlug = Unique("part");
        await CreateCategoryAsync(partSlug);
        var attribute = await CreateAttributeAsync(slug, gid, "型号", "product_model" + slug, 4);
        var bomId = await CreateBomAsync(gid, partSlug, "外壳");

        // The blank form for type 2, looked up by the category's system name, carries the
        // category's numeric id and the attribute and BOM choices for that category.
        var blank = await app.Admin.GetJsonAsync($"{DisplayField}/create?systemName={slug}&productDisplayFieldTypeId=2");
        var categoryId = (int)blank["productCategoryId"];
        Assert.Equal("订单", (string)blank["productDisplayFieldTypeName"]);
        Assert.Contains(blank["productAttributeList"], i => (string)i["text"] == "型号");
        Assert.Contains(blank["productCategoryBomList"], i => (string)i["value"] == bomId.ToString());

        // Each column names one source. Attribute columns take ProductAttributeId and BOM columns
        // take ProductCategoryBomId. Width is a string, either a number or "auto".
        AssertOk(await app.Admin.PostJsonAsync(DisplayField, new { ProductCategoryId = categoryId, ProductDisplayFieldTypeId = 2, SourceType = "Attribute", ProductAttributeId = await AttributeIdAsync(attribute), Width = "80" }));
        AssertOk(await app.Admin.PostJsonAsync(DisplayField, new { ProductCategoryId = categoryId, ProductDisplayFieldTypeId = 2, SourceType = "BOM", ProductCategoryBomId = bomId, Width = "auto" }));
        var list = (await app.Admin.GetJsonAsync($"{DisplayField}/list?s={slug}&productDisplayFieldTypeId=2"))["data"];
        // A BOM column's text is the slot name plus a fixed suffix, and its referencedKey is the
        // component category's system name, the same key the product list uses for BOM values.
        Assert.Equal(new[] { "型号", "外壳编号" }, list.Select(c => (string)c["text"]));
        Assert.Equal(new[] { "product_model" + slug, partSlug }, list.Select(c => (string)c["referencedKey"]));
        // Columns belong to one display-field type, so type 1 has none for this category.
        Assert.Empty((await app.Admin.GetJsonAsync($"{DisplayField}/list?s={slug}&productDisplayFieldTypeId=1"))["data"]);
        int attributeColumn = (int)list[0]["id"], bomColumn = (int)list[1]["id"];

        var column = await app.Admin.GetJsonAsync($"{DisplayField}/{bomColumn}");
        Assert.Equal("BOM", (string)column["sourceType"]);
        // Only the width changes. The other fields repeat the column's current values.
        AssertOk(await app.Admin.PutJsonAsync($"{DisplayField}/{attributeColumn}", new { Id = attributeColumn, ProductCategoryId = categoryId, ProductDisplayFieldTypeId = 2, ProductAttributeId = await AttributeIdAsync(attribute), Key = "product_model" + slug, Width = "120", SourceType = "Attribute" }));
        AssertOk(await app.Admin.PostJsonAsync($"{DisplayField}/drag", new[] { new { Id = bomColumn }, new { Id = attributeColumn } }));
        list = (await app.Admin.GetJsonAsync($"{DisplayField}/list?s={slug}&productDisplayFieldTypeId=2"))["data"];
        // After the drag the BOM column comes first, and the attribute column keeps its new width
        // of 120.
        Assert.Equal(new[] { bomColumn, attributeColumn }, list.Select(c => (int)c["id"]));
        Assert.Equal("120", (string)list[1]["width"]);

        AssertOk(await app.Admin.DeleteJsonAsync($"{DisplayField}/{bomColumn}"));
        Assert.Equal(404, (int)(await app.Admin.DeleteJsonAsync($"{DisplayField}/{bomColumn}"))["code"]);
        // Once the column is deleted, deleting or updating it again returns 404 in the body code.
        Assert.Equal(404, (int)(await app.Admin.PutJsonAsync($"{DisplayField}/{bomColumn}", new { Width = "1", SourceType = "BOM" }))["code"]);
        // The listpre route offers categories by system name in the value field of
        // productCategorieList.
        Assert.Contains((await app.Admin.GetJsonAsync($"{DisplayField}/listpre"))["productCategorieList"], c => (string)c["value"] == slug);
    }

    #endregion

    #region Products and export

    [Fact]
    public async Task Product_CreateWithAttributesAndBom_ListDetailEditDelete()
    {
        var (slug, gid, plateSlug, plateNo, batteryGid, _) = await CreateBatteryAsync();

        var detail = await app.Admin.GetJsonAsync($"{Product}/detail/{batteryGid}");
        // Automatic numbering replaced the "any" that was sent with P, the category id and a dash,
        // so category 12 gives numbers starting "P12-".
        Assert.StartsWith($"P{(int)detail["categoryId"]}-", (string)detail["productNo"]);
        // The detail shows the BOM value as the plate's number, not its gid.
        Assert.Equal(plateNo, (string)detail["productBoms"].Single()["value"]);
        // Attribute values come back in the order the attributes are listed: voltage, then
        // capacity.
        Assert.Equal(new[] { "12V", "60Ah" }, detail["productAttributes"].Select(a => (string)a["value"]));

        // The grid headers use attribute keys as field names, and the rows on the next lines are
        // keyed the same way.
        var headers = (await app.Admin.GetJsonAsync($"{Product}/listpre/{slug}"))["headerData"].Select(h => (string)h["field"]).ToList();
        var voltageKey = slug + "_product_voltage";
        Assert.Contains(voltageKey, headers);
        var row = (await app.Admin.GetJsonAsync($"{Product}/list/{slug}"))["dataSource"].Single();
        Assert.Equal("12V", (string)row[voltageKey]);
        // The BOM column is keyed by the component category's system name and holds the plate's
        // number.
        Assert.Equal(plateNo, (string)row[plateSlug]);
        Assert.Equal("电池", (string)row["productName"]);

        var form = await app.Admin.GetJsonAsync($"{Product}/{batteryGid}");
        Assert.Equal("12V", (string)form["attributes"].First(a => (string)a["key"] == voltageKey)["value"]);
        Assert.Equal("电池 EN", (string)form["locales"].First(l => (int)l["languageId"] == 2)["productName"]);

        var brandName = Unique("品牌");
        AssertOk(await app.Admin.PostJsonAsync("api/brands/brand", new { BrandNo = "B", BrandName = brandName, Active = true, Locales = Array.Empty<object>() }));
        var brandId = (string)(await app.Admin.GetJsonAsync($"api/brands/brand/list?searchText={brandName}"))["dataSource"][0]["id"];
        // The edit keeps the number the server assigned, sets a brand by its id, and sends voltage
        // as an empty TextBox value to clear it.
        var edit = ProductForm(gid, (string)detail["productNo"], "电池2");
        edit["Gid"] = batteryGid;
        edit["SelectedBrand.Value"] = brandId;
        edit["Attributes[0].Key"] = voltageKey;
        edit["Attributes[0].Value"] = "";
        edit["Attributes[0].ControlType"] = "TextBox";
        AssertOk(await SendProductAsync(HttpMethod.Put, $"{Product}/{batteryGid}", edit));
        // The list filters by brand and searches by product number. Single() proves exactly one
        // row matches both.
        row = (await app.Admin.GetJsonAsync($"{Product}/list/{slug}?brandId={brandId}&searchText={detail["productNo"]}"))["dataSource"].Single();
        Assert.Equal("电池2", (string)row["productName"]);
        Assert.Equal(brandName, (string)row["brandName"]);
        // An unknown brand id gives an empty list instead of an error.
        Assert.Empty((await app.Admin.GetJsonAsync($"{Product}/list/{slug}?brandId={int.MaxValue}"))["dataSource"]);
        // The cleared attribute reads as null, which is also what a missing property gives when
        // cast to string.
        Assert.Null((string)row[voltageKey]);

        AssertOk(await app.Admin.DeleteJsonAsync($"{Product}/{batteryGid}"));
        Assert.Empty((await app.Admin.GetJsonAsync($"{Product}/list/{slug}"))["dataSource"]);
        // Once the product is deleted, its detail is reported as 500 in the body code.
        Assert.Equal(500, (int)(await app.Admin.GetJsonAsync($"{Product}/detail/{batteryGid}"))["code"]);
    }

    [Fact]
    public async Task Product_AutoCreateBomToggle_CreatesTheComponentOnlyWhenOn()
    {
        var slug = Unique("t");
        var gid = await CreateCategoryAsync(slug);
        var labelSlug = Unique("label");
        await CreateCategoryAsync(labelSlug, new Dictionary<string, object> { ["AutoProductNoEnabled"] = true });
        // The slot is created with AutoCreate set, and its component category numbers products
        // itself.
        AssertOk(await app.Admin.PostJsonAsync(Bom, new { ParentProductCategoryGid = gid, Name = "标签", ProductCategorySystemName = labelSlug, AutoCreate = true, Locales = Array.Empty<object>() }));
        var bomId = (int)(await app.Admin.GetJsonAsync($"{Bom}/list?productCategoryGid={gid}"))["data"].Single()["id"];
        // With AutoCreate on, the create form gives this slot the control type "toggle".
        Assert.Equal("toggle", (string)(await app.Admin.GetJsonAsync($"{Product}/create?s={slug}"))["boms"].Single()["controlType"]);

        // Posts a new product with the toggle set to the given text and returns that slot as the
        // product's edit form shows it.
        async Task<JToken> PostAsync(string toggle)
        {
            var form = ProductForm(gid, Unique("T-"), "带标签");
            form["Boms[0].Key"] = labelSlug;
            form["Boms[0].ProductCategoryBomId"] = bomId.ToString();
            form["Boms[0].ControlType"] = "toggle";
            form["Boms[0].Value"] = toggle;
            var result = await SendProductAsync(HttpMethod.Post, Product, form);
            AssertOk(result);
            return (await app.Admin.GetJsonAsync($"{Product}/{result["data"]["gid"]}"))["boms"].Single();
        }

        var on = await PostAsync("true");
        Assert.True((bool)on["value"]);
        // With the toggle on, the slot links to a new product whose detail shows the label
        // category's system name.
        Assert.Equal(labelSlug, (string)(await app.Admin.GetJsonAsync($"{Product}/detail/{on["productGid"]}"))["systemName"]);
        var off = await PostAsync("false");
        Assert.False((bool)off["value"]);
        // With the toggle off, the slot's productGid is an empty string and no product is linked.
        Assert.Equal("", (string)off["productGid"]);
    }

    [Fact]
    public async Task Product_RefusesMissingAndDuplicateNumbersAndUnknownGid()
    {
        var gid = await CreateCategoryAsync(Unique("m"));
        var number = Unique("NO-");
        AssertOk(await SendProductAsync(HttpMethod.Post, Product, ProductForm(gid, number, "甲")));

        // The same number is refused with 400 even under a different name.
        var duplicate = await SendProductAsync(HttpMethod.Post, Product, ProductForm(gid, number, "乙"));
        Assert.Equal(400, (int)duplicate["code"]);
        Assert.Equal("商品编号已存在", (string)duplicate["msg"]);
        // Under this category's default settings an empty product number is refused.
        Assert.Equal(400, (int)(await SendProductAsync(HttpMethod.Post, Product, ProductForm(gid, "", "丙")))["code"]);

        var missing = Guid.NewGuid().ToString("N");
        var edit = ProductForm(gid, Unique("NO-"), "丁");
        // An unknown gid is reported as 500 in the body code for update, edit form and delete
        // alike.
        Assert.Equal(500, (int)(await SendProductAsync(HttpMethod.Put, $"{Product}/{missing}", edit))["code"]);
        Assert.Equal(500, (int)(await app.Admin.GetJsonAsync($"{Product}/{missing}"))["code"]);
        Assert.Equal(500, (int)(await app.Admin.DeleteJsonAsync($"{Product}/{missing}"))["code"]);
    }

    [Fact]
    public async Task Product_ExportToExcel_WritesTheListedRows()
    {
        var (slug, _, _, plateNo, batteryGid, _) = await CreateBatteryAsync();
        var productNo = (string)(await app.Admin.GetJsonAsync($"{Product}/detail/{batteryGid}"))["productNo"];

        // The raw GetAsync is used because the reply is a workbook, not JSON.
        var response = await app.Admin.GetAsync($"{Product}/export/{slug}");
        Assert.Equal("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", response.Content.Headers.ContentType.MediaType);
        using var package = new ExcelPackage(new MemoryStream(await response.Content.ReadAsByteArrayAsync()));
        var sheet = package.Workbook.Worksheets[0];
        // Row 1 holds the title: the category's system name followed by a fixed suffix. Data
        // starts at row 3, with the product number in column 1 and the name in column 2.
        Assert.Equal(slug + "商品列表", sheet.Cells[1, 1].Text);
        Assert.Equal(productNo, sheet.Cells[3, 1].Text);
        Assert.Equal("电池", sheet.Cells[3, 2].Text);
        // The test doesn't fix the order of the other columns, so the plate number and voltage are
        // searched across every used column of row 3.
        var values = Enumerable.Range(1, sheet.Dimension.End.Column).Select(c => sheet.Cells[3, c].Text).ToList();
        Assert.Contains(plateNo, values);
        Assert.Contains("12V", values);
        // A last used row of 3 means exactly one data row, the battery, because the category was
        // created just for this test.
        Assert.Equal(3, sheet.Dimension.End.Row);
        Assert.True(sheet.Column(1).Width >= 6);
    }

    #endregion
}
