/*
 * Runs the content back office and the public site API end to end through the shared app fixture.
 * Each test creates records with the Admin client and reads them back, then checks what a client
 * from NewClient sees on the api/site routes. Names and slugs come from Unique so runs against the
 * same data do not collide. Most endpoints report failures inside the JSON body, so AssertCode
 * checks the body's code and msg, and SendFormAsync hands multipart responses back as JSON. A
 * language switch on a client carries over to that client's later requests, so the one test that
 * switches Admin restores zh in a finally block.
 */
using System.Net;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using Xunit;

namespace Ellevik.Tests;

/// <summary>
/// Ads, news, topics, cloud files, uploads, localization and the public site area.
/// </summary>
[Collection("app")]
public class ContentSiteTests(AppFixture app)
{
    /// <summary>
    /// Appends the first 8 of the 32 hex digits of a fresh GUID to the prefix, so Unique("banner-")
    /// gives something like "banner-3f9a1c07". Tests share one app and its stored data, so every
    /// name, slug and system name they create goes through this to avoid duplicate-name refusals
    /// from earlier runs or other tests.
    /// </summary>
    private static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N")[..8];

    /// <summary>
    /// Fixed file contents sent wherever an endpoint needs a picture file: ad pictures, topic item
    /// pictures and the picture upload endpoint.
    /// </summary>
    private static readonly byte[] Png = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC");

    /// <summary>
    /// Sends one multipart request and returns the parsed body. The HTTP status is never checked,
    /// so callers assert on the body's code instead.
    /// </summary>
    private static async Task<JToken> SendFormAsync(HttpClient client, HttpMethod method, string url,
        Dictionary<string, string> fields, params (string field, string name, byte[] bytes)[] files)
    {
        // Every text field becomes its own part named by the dictionary key. Keys such as
        // "Locales[0].Title" are sent as they are, so the server's form binding can build indexed
        // lists from them.
        var form = new MultipartFormDataContent();
        foreach (var (k, v) in fields)
            form.Add(new StringContent(v), k);
        // Each file part carries both the form field name and a file name. Several tuples with the
        // same field name, as in the upload test, send several files under one field.
        foreach (var (field, name, bytes) in files)
            form.Add(new ByteArrayContent(bytes), field, name);
        var response = await client.SendAsync(new HttpRequestMessage(method, url) { Content = form });
        var text = await response.Content.ReadAsStringAsync();
        // An empty body becomes a JSON null token instead of going to JToken.Parse, which would
        // throw on empty text. A test that then indexes ["code"] on it fails at that indexing.
        return string.IsNullOrEmpty(text) ? JValue.CreateNull() : JToken.Parse(text);
    }

    /// <summary>Finds a node of a tree list (children in "children") by one field.</summary>
    private static JToken FindInTree(JToken nodes, string field, string value)
    {
        // Any non-array input ends the search, and that includes a node without "children", whose
        // indexer gives null. This is how leaves stop the recursion.
        if (nodes is not JArray array) return null;
        foreach (var node in array)
        {
            // The search is depth first: a node is checked before its children, and the first
            // match wins. With duplicate values only the earliest one in that order is returned,
            // which is why callers search by names made with Unique.
            if ((string)node[field] == value) return node;
            var found = FindInTree(node["children"], field, value);
            if (found != null) return found;
        }
        // Null here makes the callers' ["id"] or ["gid"] indexing throw, so a record that was not
        // created fails the test at that point.
        return null;
    }

    /// <summary>
    /// Checks the body's "code" field, not the HTTP status. Validation and not-found errors in this
    /// API come back as 404, 400 or 500 in this field. With msg left null only the code is
    /// compared.
    /// </summary>
    private static void AssertCode(int code, JToken result, string msg = null)
    {
        Assert.Equal(code, (int)result["code"]);
        if (msg != null) Assert.Equal(msg, (string)result["msg"]);
    }

    private async Task<int> NewAdvertisingTypeAsync(string name, string slug)
    {
        // Creates the type, then reads the whole flat type list and takes the first entry whose
        // name matches. This only works while names are unique, which Unique provides.
        AssertCode(200, await app.Admin.PostJsonAsync("api/ad/advertisingtype", new { AdvertisingTypeName = name, PictureWidth = 100, PictureHeight = 50, Slug = slug }));
        return (int)(await app.Admin.GetJsonAsync("api/ad/advertisingtype/list")).First(t => (string)t["advertisingTypeName"] == name)["id"];
    }

    private async Task<int> NewNewsCategoryAsync(string name, string slug, bool published)
    {
        // "0" is sent as the parent selection, and one extra locale with LanguageId 2 gets the
        // name plus "-en". The news test reads that name back after switching the site to en, so
        // LanguageId 2 is the en language here.
        AssertCode(200, await app.Admin.PostJsonAsync("api/newscenter/newscategory", new
        {
            NewsCategoryName = name, Published = published, SeName = slug, SelectParentNewsCategory = new[] { "0" },
            Locales = new[] { new { LanguageId = 2, NewsCategoryName = name + "-en" } }
        }));
        // The category list is a tree, so the new category is found by name at any depth instead
        // of by position.
        return (int)FindInTree(await app.Admin.GetJsonAsync("api/newscenter/newscategory/list"), "newsCategoryName", name)["id"];
    }

    private async Task<int> NewTopicAsync(string title, string slug, bool published)
    {
        // Unlike news categories, the parent selection here is an empty array. The LanguageId 2
        // locale title ends in "-en", and the topic test expects exactly that after switching to
        // en.
        AssertCode(200, await app.Admin.PostJsonAsync("api/topics/topic", new
        {
            Title = title, Description = "介绍", Slug = slug, Published = published, SelectParentTopic = Array.Empty<string>(),
            Locales = new[] { new { LanguageId = 2, Title = title + "-en", Description = "About" } }
        }));
        return (int)FindInTree(await app.Admin.GetJsonAsync("api/topics/topic/list"), "title", title)["id"];
    }

    #region Ads

    [Fact, Trait("Category", "WebSite")]
    public async Task Ads_MadeInTheBackOffice_AreShownOnTheSiteBySlug()
    {
        // The type name and slug are unique, so the filtered admin list and the site list below
        // can each hold only the ad made in this test, and Single holds.
        var typeName = Unique("横幅");
        var slug = Unique("banner-");
        var typeId = await NewAdvertisingTypeAsync(typeName, slug);
        Assert.Equal(slug, (string)(await app.Admin.GetJsonAsync($"api/ad/advertisingtype/{typeId}"))["slug"]);

        var title = Unique("促销");
        // Ads are created as multipart forms with the picture in the "Files" field, and
        // "Published" is sent as the text "true" for the form binder.
        AssertCode(200, await SendFormAsync(app.Admin, HttpMethod.Post, "api/ad/advertising", new()
        {
            ["Title"] = title, ["Lang"] = "zh", ["AdvertisingTypeId"] = typeId.ToString(), ["TargetUrl"] = "/promo", ["Published"] = "true"
        }, ("Files", "ad.png", Png)));
        var row = (await app.Admin.GetJsonAsync($"api/ad/advertising/list?lang=zh&advertisingtypeid={typeId}"))["dataSource"].Single();
        Assert.Equal(title, (string)row["title"]);
        Assert.Equal(typeName, (string)row["advertisingTypeName"]);

        // An unauthenticated client from NewClient reads ads by the type's slug, which shows that
        // publishing in the back office is enough to reach the site.
        var ads = await app.NewClient().GetJsonAsync($"api/site/advertising/{slug}");
        var ad = ads.Single();
        Assert.Equal(title, (string)ad["title"]);
        Assert.Equal("/promo", (string)ad["targetUrl"]);
        // The leading slash is trimmed so the picture path resolves relative to the client's base
        // address and not from the host root. A 200 proves the uploaded bytes were stored where
        // the returned URL points.
        var picture = await app.NewClient().GetAsync(((string)ad["pictureUrl"]).TrimStart('/'));
        Assert.Equal(HttpStatusCode.OK, picture.StatusCode);

        var gid = (string)row["gid"];
        // The update sends the gid both in the route and in the form. It sends no file, so an ad
        // can be edited without re-uploading its picture.
        AssertCode(200, await SendFormAsync(app.Admin, HttpMethod.Put, $"api/ad/advertising/{gid}", new()
        {
            ["Gid"] = gid, ["Title"] = title + "2", ["Lang"] = "zh", ["AdvertisingTypeId"] = typeId.ToString(), ["Published"] = "true"
        }));
        Assert.Equal(title + "2", (string)(await app.Admin.GetJsonAsync($"api/ad/advertising/{gid}"))["title"]);
        AssertCode(200, await app.Admin.DeleteJsonAsync($"api/ad/advertising/{gid}"));
        // After the delete, the slug still belongs to a live type, so the site returns an empty
        // list and not the error seen for unknown slugs in the next test.
        Assert.Empty(await app.NewClient().GetJsonAsync($"api/site/advertising/{slug}"));
    }

    [Fact, Trait("Category", "WebSite")]
    public async Task Ads_RefuseEmptyOrDuplicateNamesAndMissingRecords()
    {
        var name = Unique("类型");
        var typeId = await NewAdvertisingTypeAsync(name, Unique("t-"));
        // A name of a single space is refused as empty, so names are trimmed or checked for
        // whitespace before the emptiness check.
        AssertCode(404, await app.Admin.PostJsonAsync("api/ad/advertisingtype", new { AdvertisingTypeName = " " }), "广告分类名称不能为空");
        AssertCode(404, await app.Admin.PostJsonAsync("api/ad/advertisingtype", new { AdvertisingTypeName = name }), "该广告分类名称已存在");
        var other = await NewAdvertisingTypeAsync(Unique("类型"), Unique("t-"));
        // Renaming a second type to the first type's name is refused with the same message as a
        // duplicate create, so uniqueness is checked on update too.
        AssertCode(404, await app.Admin.PutJsonAsync($"api/ad/advertisingtype/{other}", new { Id = other, AdvertisingTypeName = name }), "该广告分类名称已存在");
        // Reading and updating a nonexistent id give different messages, and deleting one that is
        // already gone gives a third. The msg arguments pin each exact text.
        AssertCode(404, await app.Admin.GetJsonAsync("api/ad/advertisingtype/999999"), "该广告分类不存在或已删除");
        AssertCode(404, await app.Admin.PutJsonAsync("api/ad/advertisingtype/999999", new { AdvertisingTypeName = Unique("x") }), "该广告分类不存在");
        AssertCode(200, await app.Admin.DeleteJsonAsync($"api/ad/advertisingtype/{typeId}"));
        AssertCode(404, await app.Admin.DeleteJsonAsync($"api/ad/advertisingtype/{typeId}"), "该广告分类信息不存在");

        AssertCode(404, await SendFormAsync(app.Admin, HttpMethod.Post, "api/ad/advertising", new() { ["Title"] = "", ["Lang"] = "zh" }), "标题不能为空");
        var missing = Guid.NewGuid().ToString("N");
        AssertCode(404, await SendFormAsync(app.Admin, HttpMethod.Put, $"api/ad/advertising/{missing}", new() { ["Title"] = "x" }), "该广告信息不存在");
        AssertCode(404, await app.Admin.DeleteJsonAsync($"api/ad/advertising/{missing}"), "该广告信息不存在");
        // The public site reports an unknown slug with body code 400, while the admin endpoints
        // above use 404 for the same situation.
        AssertCode(400, await app.NewClient().GetJsonAsync($"api/site/advertising/{Unique("none-")}"), "该广告信息不存在或已删除");
    }

    #endregion

    #region News

    [Fact, Trait("Category", "WebSite")]
    public async Task News_MadeInTheBackOffice_IsListedOnTheSiteInTheSiteLanguage()
    {
        var categoryName = Unique("公司新闻");
        var slug = Unique("news-");
        // The category is published, so its slug works on the public news list below.
        var categoryId = await NewNewsCategoryAsync(categoryName, slug, true);
        Assert.Equal(slug, (string)(await app.Admin.GetJsonAsync($"api/newscenter/newscategory/{categoryId}"))["seName"]);

        var zhTitle = Unique("新品发布");
        var enTitle = Unique("Launch");
        // One article per language goes into the same category, so the language the site uses
        // decides which of the two a list returns.
        foreach (var (title, lang) in new[] { (zhTitle, "zh"), (enTitle, "en") })
            AssertCode(200, await app.Admin.PostJsonAsync("api/newscenter/news", new
            {
                Title = title, Lang = lang, ShortContent = "摘要", AllContent = "正文", Published = true, SelectNewsCategory = new[] { categoryId.ToString() }
            }));
        // Filtering the admin list by lang=zh leaves only the zh article, even though both share
        // the category.
        var row = (await app.Admin.GetJsonAsync($"api/newscenter/news/list?lang=zh&newsCategoryId={categoryId}"))["dataSource"].Single();
        Assert.Equal(zhTitle, (string)row["title"]);

        var site = app.NewClient();
        // A fresh site client starts in zh, as the title check shows, and the news list is
        // addressed by the category's slug.
        var list = await site.GetJsonAsync($"api/site/news/list/{slug}");
        Assert.Equal(zhTitle, (string)list["dataSource"].Single()["title"]);
        var gid = (string)list["dataSource"].Single()["gid"];
        // The detail is fetched by the gid taken from the site list, and it carries the full
        // content and the category's default-language name.
        var detail = await site.GetJsonAsync($"api/site/news/{gid}");
        Assert.Equal("正文", (string)detail["allContent"]);
        Assert.Equal(categoryName, (string)detail["newsCategoryName"]);

        // The switch holds for this client's later requests. After it, the same slug lists the en
        // article and the category's "-en" locale name.
        AssertCode(200, await site.GetJsonAsync("api/site/language/switch/en"));
        var enRow = (await site.GetJsonAsync($"api/site/news/list/{slug}"))["dataSource"].Single();
        Assert.Equal(enTitle, (string)enRow["title"]);
        Assert.Equal(categoryName + "-en", (string)enRow["newsCategoryName"]);

        // A partial update with only a title and category is accepted, and the read-back confirms
        // the title changed.
        AssertCode(200, await app.Admin.PutJsonAsync($"api/newscenter/news/{gid}", new { Title = zhTitle + "2", SelectNewsCategory = new[] { categoryId.ToString() } }));
        Assert.Equal(zhTitle + "2", (string)(await app.Admin.GetJsonAsync($"api/newscenter/news/{gid}"))["title"]);
        // The batch endpoint only has to accept an empty body here; nothing that follows depends
        // on it.
        AssertCode(200, await app.Admin.PostJsonAsync("api/newscenter/news/batch", new { }));
        AssertCode(200, await app.Admin.DeleteJsonAsync($"api/newscenter/news/{gid}"));
        // Once deleted, the article is gone from the site detail route as well, with the site's
        // not-found message.
        AssertCode(404, await site.GetJsonAsync($"api/site/news/{gid}"), "该新闻信息不存在或已删除");
    }

    [Fact, Trait("Category", "WebSite")]
    public async Task News_RefusesEmptyFieldsMissingRecordsAndUnpublishedCategories()
    {
        AssertCode(404, await app.Admin.PostJsonAsync("api/newscenter/newscategory", new { NewsCategoryName = " " }), "新闻分类名称不能为空");
        // Only the body code is checked for a nonexistent category read, without its message text.
        AssertCode(404, await app.Admin.GetJsonAsync("api/newscenter/newscategory/999999"));
        AssertCode(404, await app.Admin.PutJsonAsync("api/newscenter/newscategory/999999", new { NewsCategoryName = "x" }), "该新闻分类信息不存在或已删除");
        AssertCode(404, await app.Admin.DeleteJsonAsync("api/newscenter/newscategory/999999"), "该新闻分类信息不存在或已删除");

        var missing = Guid.NewGuid().ToString("N");
        // The create endpoint returns a blank form model whose language defaults to zh.
        Assert.Equal("zh", (string)(await app.Admin.GetJsonAsync("api/newscenter/news/create"))["lang"]);
        AssertCode(404, await app.Admin.GetJsonAsync($"api/newscenter/news/{missing}"), "该新闻信息不存在或已删除");
        AssertCode(404, await app.Admin.PostJsonAsync("api/newscenter/news", new { Title = "" }), "新闻标题不能为空");
        // The update of a nonexistent article sends an empty category selection, and the not-found
        // message still comes back.
        AssertCode(404, await app.Admin.PutJsonAsync($"api/newscenter/news/{missing}", new { Title = "x", SelectNewsCategory = Array.Empty<string>() }), "该新闻信息不存在或已删除");
        AssertCode(404, await app.Admin.DeleteJsonAsync($"api/newscenter/news/{missing}"), "该新闻信息不存在或已删除");

        var hidden = Unique("hidden-");
        // An unpublished category is created so its slug exists but must not be served.
        var hiddenId = await NewNewsCategoryAsync(Unique("草稿分类"), hidden, false);
        // The site gives the same 404 for an unpublished category's slug as for a slug that
        // matches nothing on the next line.
        AssertCode(404, await app.NewClient().GetJsonAsync($"api/site/news/list/{hidden}"));
        AssertCode(404, await app.NewClient().GetJsonAsync($"api/site/news/list/{Unique("none-")}"));
        // The hidden category is deleted so it does not stay behind for other runs.
        AssertCode(200, await app.Admin.DeleteJsonAsync($"api/newscenter/newscategory/{hiddenId}"));
    }

    #endregion

    #region Topics

    [Fact, Trait("Category", "WebSite")]
    public async Task Topic_WithBlocks_IsShownOnTheSiteBySlug_InTheSiteLanguage()
    {
        var title = Unique("关于我们");
        var slug = Unique("about-");
        var topicId = await NewTopicAsync(title, slug, true);
        Assert.Equal(slug, (string)(await app.Admin.GetJsonAsync($"api/topics/topic/{topicId}"))["slug"]);

        // Topic items are posted as multipart forms. The indexed "Locales[0]" keys bind one en
        // locale, and the picture goes in the "Files" field.
        AssertCode(200, await SendFormAsync(app.Admin, HttpMethod.Post, "api/topics/topicitem", new()
        {
            ["TopicId"] = topicId.ToString(), ["Title"] = "历史", ["Subtitle"] = "sub", ["TargetUrl"] = "/h",
            ["Locales[0].LanguageId"] = "2", ["Locales[0].Title"] = "History"
        }, ("Files", "item.png", Png)));
        // The item list is filtered by topic id, and the new topic has exactly one item. The
        // pictureUrl check shows uploaded item pictures are served under /images/.
        var item = (await app.Admin.GetJsonAsync($"api/topics/topicitem/list?topicId={topicId}")).Single();
        Assert.Equal("历史", (string)item["title"]);
        Assert.StartsWith("/images/", (string)item["pictureUrl"]);

        var site = app.NewClient();
        // The site topic page nests its items, so both the page title and the item fields come
        // from one request.
        var page = await site.GetJsonAsync($"api/site/topic/{slug}");
        Assert.Equal(title, (string)page["title"]);
        Assert.Equal("历史", (string)page["items"].Single()["title"]);
        Assert.Equal("/h", (string)page["items"].Single()["targetUrl"]);
        // After switching this client to en, the topic title comes from its "-en" locale and the
        // item title from its locale entry.
        await site.GetJsonAsync("api/site/language/switch/en");
        page = await site.GetJsonAsync($"api/site/topic/{slug}");
        Assert.Equal(title + "-en", (string)page["title"]);
        Assert.Equal("History", (string)page["items"].Single()["title"]);

        var itemId = (int)item["id"];
        // The item update sends no file and repeats the locale. Reading it back needs both the
        // item id and the topic id in the query.
        AssertCode(200, await SendFormAsync(app.Admin, HttpMethod.Put, $"api/topics/topicitem/{itemId}", new()
        {
            ["Id"] = itemId.ToString(), ["TopicId"] = topicId.ToString(), ["Title"] = "沿革", ["Locales[0].LanguageId"] = "2", ["Locales[0].Title"] = "History"
        }));
        Assert.Equal("沿革", (string)(await app.Admin.GetJsonAsync($"api/topics/topicitem/{itemId}?topicId={topicId}"))["title"]);
        AssertCode(200, await app.Admin.DeleteJsonAsync($"api/topics/topicitem/{itemId}"));

        // Unpublishing is a full update: title, slug, parent selection and an empty locale list
        // are sent along with Published = false.
        AssertCode(200, await app.Admin.PutJsonAsync($"api/topics/topic/{topicId}", new
        {
            Id = topicId, Title = title, Slug = slug, Published = false, SelectParentTopic = new[] { "0" }, Locales = Array.Empty<object>()
        }));
        // The unpublished topic now gives the site's not-found message, and the delete that
        // follows removes the test's topic.
        AssertCode(404, await app.NewClient().GetJsonAsync($"api/site/topic/{slug}"), "该栏目页信息不存在或已删除");
        AssertCode(200, await app.Admin.DeleteJsonAsync($"api/topics/topic/{topicId}"));
    }

    [Fact, Trait("Category", "WebSite")]
    public async Task Topics_RefuseMissingRecordsAndUnknownSlugs()
    {
        AssertCode(404, await app.Admin.GetJsonAsync("api/topics/topic/999999"), "该栏目页信息不存在或已删除");
        AssertCode(404, await app.Admin.PutJsonAsync("api/topics/topic/999999", new { Title = "x" }), "该栏目页信息不存在或已删除");
        // The delete error text comes from the shipped resource file.
        AssertCode(404, await app.Admin.DeleteJsonAsync("api/topics/topic/999999"), "栏目标题");
        AssertCode(404, await app.Admin.GetJsonAsync("api/topics/topicitem/999999"), "该栏目页内容信息不存在或已删除");
        AssertCode(404, await SendFormAsync(app.Admin, HttpMethod.Put, "api/topics/topicitem/999999", new() { ["Title"] = "x" }), "该栏目页内容信息不存在或已删除");
        // Topic item deletes of a nonexistent id return the same text as topic deletes. It is the
        // same value the locale tests read under topics.topic.fields.title.
        AssertCode(404, await app.Admin.DeleteJsonAsync("api/topics/topicitem/999999"), "栏目标题");
        AssertCode(404, await app.NewClient().GetJsonAsync($"api/site/topic/{Unique("none-")}"), "该栏目页信息不存在或已删除");
    }

    [Fact, Trait("Category", "WebSite")]
    public async Task TopicConfig_FlatCrud()
    {
        var title = Unique("配置页");
        AssertCode(200, await app.Admin.PostJsonAsync("api/configuration/topicconfig", new { Title = title, Published = true }));
        // The flat config list sits under "topicList", and the new entry is found by its unique
        // title.
        var id = (int)(await app.Admin.GetJsonAsync("api/configuration/topicconfig/list"))["topicList"].First(t => (string)t["title"] == title)["id"];
        Assert.Equal(title, (string)(await app.Admin.GetJsonAsync($"api/configuration/topicconfig/{id}"))["title"]);
        AssertCode(200, await app.Admin.PutJsonAsync($"api/configuration/topicconfig/{id}", new { Title = title + "2", Published = true }));
        Assert.Equal(title + "2", (string)(await app.Admin.GetJsonAsync($"api/configuration/topicconfig/{id}"))["title"]);
        AssertCode(200, await app.Admin.DeleteJsonAsync($"api/configuration/topicconfig/{id}"));

        AssertCode(404, await app.Admin.PostJsonAsync("api/configuration/topicconfig", new { Title = " " }), "栏目页标题不能为空");
        // After the delete, update, delete and read of the same id all return the not-found
        // message. This shows the delete removed the record and did not just hide it.
        AssertCode(404, await app.Admin.PutJsonAsync($"api/configuration/topicconfig/{id}", new { Title = "x" }), "该栏目页信息不存在或已删除");
        AssertCode(404, await app.Admin.DeleteJsonAsync($"api/configuration/topicconfig/{id}"), "该栏目页信息不存在或已删除");
        AssertCode(404, await app.Admin.GetJsonAsync($"api/configuration/topicconfig/{id}"), "该栏目页信息不存在或已删除");
    }

    #endregion

    #region Cloud files and uploads

    [Fact]
    public async Task CloudFiles_CategoryAndFiles_AreListed()
    {
        var categoryName = Unique("资料");
        // The category is tied to a language through SelectLanguage with the code zh, and its list
        // entry reports the display name of that language.
        AssertCode(200, await app.Admin.PostJsonAsync("api/cloudFiles/cloudfilecategory", new
        {
            CloudFileCategoryName = categoryName, Published = true, SelectParentCloudFileCategory = new[] { "0" }, SelectLanguage = new { Value = "zh" }
        }));
        // The category list is a tree and categories are addressed by GUID, so the GUID is read
        // from the found node and used in every later call.
        var category = FindInTree(await app.Admin.GetJsonAsync("api/cloudFiles/cloudfilecategory/list"), "cloudFileCategoryName", categoryName);
        var categoryGuid = (string)category["cloudFileCategoryGuid"];
        Assert.Equal("简体中文", (string)category["languageName"]);
        Assert.Equal(categoryName, (string)(await app.Admin.GetJsonAsync($"api/cloudFiles/cloudfilecategory/{categoryGuid}?lang=zh"))["cloudFileCategoryName"]);

        // Both files go into the new category, so the filtered list below holds exactly these two.
        foreach (var title in new[] { "手册", "图纸" })
            AssertCode(200, await app.Admin.PostJsonAsync("api/cloudFiles/cloudfile", new { Title = title, Published = true, SelectCloudFileCategory = new[] { categoryGuid } }));
        // File rows come back as item1, item2 and item3 fields: a GUID used for later calls, the
        // title, and the category name.
        var files = (await app.Admin.GetJsonAsync($"api/cloudFiles/cloudfile?CloudFileCategoryGuid={categoryGuid}"))["cloudFileList"];
        // The expected order is the reverse of the creation order, so the first row, used below,
        // is the second file created.
        Assert.Equal(new[] { "图纸", "手册" }, files.Select(f => (string)f["item2"]));
        Assert.All(files, f => Assert.Equal(categoryName, (string)f["item3"]));
        Assert.Contains((await app.Admin.GetJsonAsync("api/cloudFiles/cloudfilefilter"))["cloudFileCategoryList"], c => (string)c["value"] == categoryGuid);

        var fileGuid = (string)files[0]["item1"];
        Assert.Equal("图纸", (string)(await app.Admin.GetJsonAsync($"api/cloudFiles/cloudfile/{fileGuid}?lang=zh"))["title"]);
        // Creating a file whose title already exists in the category is refused. The create here
        // also omits Published.
        AssertCode(404, await app.Admin.PostJsonAsync("api/cloudFiles/cloudfile", new { Title = "手册", SelectCloudFileCategory = new[] { categoryGuid } }), "云文件标题已存在");
        AssertCode(200, await app.Admin.PutJsonAsync($"api/cloudFiles/cloudfile/{fileGuid}", new { Title = "图纸2", Published = true, SelectCloudFileCategory = new[] { categoryGuid } }));
        AssertCode(200, await app.Admin.DeleteJsonAsync($"api/cloudFiles/cloudfile/{fileGuid}"));
        // Deleting one of the two files leaves a single row in the category's list.
        Assert.Single((await app.Admin.GetJsonAsync($"api/cloudFiles/cloudfile?CloudFileCategoryGuid={categoryGuid}"))["cloudFileList"]);
        // The category is renamed and then deleted, which leaves nothing from this test behind.
        AssertCode(200, await app.Admin.PutJsonAsync($"api/cloudFiles/cloudfilecategory/{categoryGuid}", new
        {
            CloudFileCategoryName = categoryName + "2", Published = true, SelectParentCloudFileCategory = new[] { "0" }
        }));
        AssertCode(200, await app.Admin.DeleteJsonAsync($"api/cloudFiles/cloudfilecategory/{categoryGuid}"));
    }

    [Fact]
    public async Task CloudFiles_RefuseEmptyNamesAndMissingRecords()
    {
        var missing = Guid.NewGuid().ToString("N");
        AssertCode(404, await app.Admin.PostJsonAsync("api/cloudFiles/cloudfilecategory", new { CloudFileCategoryName = "" }), "云文件分类名称不能为空");
        AssertCode(404, await app.Admin.GetJsonAsync($"api/cloudFiles/cloudfilecategory/{missing}"), "该云文件分类信息不存在或已删除");
        AssertCode(404, await app.Admin.PutJsonAsync($"api/cloudFiles/cloudfilecategory/{missing}", new { CloudFileCategoryName = "x" }), "该云文件分类信息不存在或已删除");
        AssertCode(404, await app.Admin.DeleteJsonAsync($"api/cloudFiles/cloudfilecategory/{missing}"), "该云文件分类信息不存在或已删除");
        AssertCode(404, await app.Admin.PostJsonAsync("api/cloudFiles/cloudfile", new { Title = " " }), "云文件标题不能为空");
        AssertCode(404, await app.Admin.GetJsonAsync($"api/cloudFiles/cloudfile/{missing}"), "该云文件信息不存在或已删除");
        AssertCode(404, await app.Admin.PutJsonAsync($"api/cloudFiles/cloudfile/{missing}", new { Title = "x" }), "该云文件信息不存在或已删除");
        AssertCode(404, await app.Admin.DeleteJsonAsync($"api/cloudFiles/cloudfile/{missing}"), "该云文件信息不存在或已删除");
    }

    [Fact]
    public async Task Uploads_StoreTheFiles_AndSkipRefusedExtensions()
    {
        var name = Unique("doc") + ".txt";
        // Two files are posted in one request, but the response list has a single entry, so the
        // .exe file is skipped and not reported as an error.
        var docs = await SendFormAsync(app.Admin, HttpMethod.Post, "api/media/docfile", new(),
            ("files", name, "hello"u8.ToArray()), ("files", "tool.exe", "MZ"u8.ToArray()));
        Assert.Single(docs);
        // Stored documents are served under files/upload/docfile in a folder named by the current
        // UTC year and month, keeping the uploaded file name, and the stored content matches what
        // was sent.
        var stored = await app.NewClient().GetStringAsync($"files/upload/docfile/{DateTime.UtcNow:yyyyMM}/{name}");
        Assert.Equal("hello", stored);

        var pictures = await SendFormAsync(app.Admin, HttpMethod.Post, "api/media/picture", new(), ("files", "p.png", Png));
        // A picture upload returns an identifier of 32 lowercase hex digits instead of a path.
        Assert.Matches("^[0-9a-f]{32}$", (string)pictures.Single());

        // Empty files are refused with body code 500, and documents and pictures each have their
        // own message.
        AssertCode(500, await SendFormAsync(app.Admin, HttpMethod.Post, "api/media/docfile", new(), ("files", "empty.txt", Array.Empty<byte>())), "请选择需要上传的文件");
        AssertCode(500, await SendFormAsync(app.Admin, HttpMethod.Post, "api/media/picture", new(), ("files", "empty.png", Array.Empty<byte>())), "请选择需要上传的图片");
    }

    #endregion

    #region Localization

    [Fact]
    public async Task UiTexts_FollowTheWorkingLanguage()
    {
        // A client that never switched language gets the zh texts. The two lookups that differ
        // only in the case of "Name" both return the same text.
        var anonymous = await app.NewClient().GetJsonAsync("api/localization/localeresource");
        Assert.Equal("栏目标题", (string)anonymous["topics.topic.fields.title"]);
        Assert.Equal("商品分类不存在", (string)anonymous["products.productCategory.name"]);
        Assert.Equal("商品分类不存在", (string)anonymous["products.productCategory.Name"]);

        var languages = (await app.Admin.GetJsonAsync("api/systems/languageconfig/list"))["dataSource"];
        Assert.Contains(languages, l => (string)l["uniqueSeoCode"] == "en");
        // The language endpoint returns the full text table for a code, and an unknown code is
        // refused there and by the switch endpoint alike.
        Assert.Equal("部门名称", (string)(await app.Admin.GetJsonAsync("api/localization/language/zh"))["account.dept.fields.deptName"]);
        AssertCode(404, await app.Admin.GetJsonAsync("api/localization/language/xx"), "语言类型不存在");
        AssertCode(404, await app.Admin.GetJsonAsync("api/localization/language/switch/xx"), "语言类型不存在");
        // Counts logged rows whose message mentions FormatException, so the switch to en can be
        // checked for not logging that error.
        const string errors = "SELECT count(*) FROM \"Log\" WHERE \"FullMessage\" LIKE '%FormatException%'";
        var logged = await app.ScalarAsync(errors);
        // The Admin client is shared by the whole test collection, so its switch to en is undone
        // in finally even when an assertion inside fails.
        try
        {
            AssertCode(200, await app.Admin.GetJsonAsync("api/localization/language/switch/en"));
            Assert.Equal(logged, await app.ScalarAsync(errors));
            // In en this key has no text, so the property is absent and reads as null.
            Assert.Null((await app.Admin.GetJsonAsync("api/localization/localeresource"))["topics.topic.fields.title"]);
        }
        finally
        {
            AssertCode(200, await app.Admin.GetJsonAsync("api/localization/language/switch/zh"));
        }
        // After switching back, the zh text is served again to the Admin client.
        Assert.Equal("栏目标题", (string)(await app.Admin.GetJsonAsync("api/localization/localeresource"))["topics.topic.fields.title"]);
    }

    [Fact]
    public async Task LocaleStrings_EditImportAndExport()
    {
        var name = Unique("test.fields.");
        // LanguageId 2 is the language queried as lang=en on the next line.
        AssertCode(200, await app.Admin.PostJsonAsync("api/localization/localestringresource", new { LanguageId = 2, ResourceName = name, ResourceValue = "Hello" }));
        var row = (await app.Admin.GetJsonAsync($"api/localization/localestringresource?lang=en&searchText={name}"))["dataSource"].Single();
        var id = (int)row["id"];
        Assert.Equal("Hello", (string)(await app.Admin.GetJsonAsync($"api/localization/localestringresource/{id}?lang=en"))["resourceValue"]);
        // The public site language table shows the new string right away, and after the update
        // below it shows the changed value.
        Assert.Equal("Hello", (string)(await app.NewClient().GetJsonAsync("api/site/language/en"))[name]);

        AssertCode(200, await app.Admin.PutJsonAsync($"api/localization/localestringresource/{id}", new { LanguageId = 2, ResourceName = name, ResourceValue = "Hi" }));
        Assert.Equal("Hi", (string)(await app.NewClient().GetJsonAsync("api/site/language/en"))[name]);

        // Import: the sheet's 名称 / 自定义的值 columns update the existing name and add a new one.
        var added = Unique("test.import.");
        using var package = new ExcelPackage();
        var sheet = package.Workbook.Worksheets.Add("Sheet1");
        // The first row holds the two column headers the import reads. The second row updates the
        // string created above and the third adds a new one.
        sheet.Cells[1, 1].Value = "名称"; sheet.Cells[1, 2].Value = "自定义的值";
        sheet.Cells[2, 1].Value = name; sheet.Cells[2, 2].Value = "Howdy";
        sheet.Cells[3, 1].Value = added; sheet.Cells[3, 2].Value = "Added";
        var imported = await SendFormAsync(app.Admin, HttpMethod.Post, "api/localization/localestringresource/import/en", new(),
            ("Files", "pack.xlsx", package.GetAsByteArray()));
        AssertCode(200, imported);
        // The import reports 2 in "data", matching the two data rows: one update and one addition.
        Assert.Equal(2, (int)imported["data"]);

        var export = await app.Admin.GetAsync("api/localization/localestringresource/export/en");
        // The export is XML made of LocaleResource elements, each with a Name attribute and a
        // Value child element. The dictionary maps one to the other.
        Assert.Equal("application/xml", export.Content.Headers.ContentType.MediaType);
        var xml = System.Xml.Linq.XDocument.Parse(await export.Content.ReadAsStringAsync());
        var values = xml.Descendants("LocaleResource").ToDictionary(e => (string)e.Attribute("Name"), e => (string)e.Element("Value"));
        Assert.Equal("Howdy", values[name]);
        Assert.Equal("Added", values[added]);

        // A duplicate resource name gets body code 500, while empty names and values get 404.
        AssertCode(500, await app.Admin.PostJsonAsync("api/localization/localestringresource", new { LanguageId = 2, ResourceName = name, ResourceValue = "x" }), "资源名称已存在");
        AssertCode(404, await app.Admin.PostJsonAsync("api/localization/localestringresource", new { LanguageId = 2, ResourceName = " ", ResourceValue = "x" }), "字符串资源名称不能为空");
        AssertCode(404, await app.Admin.PostJsonAsync("api/localization/localestringresource", new { LanguageId = 2, ResourceName = "x.y", ResourceValue = "" }), "字符串资源值不能为空");
        // An unknown language code in the list query is refused with its own message.
        AssertCode(404, await app.Admin.GetJsonAsync("api/localization/localestringresource?lang=xx"), "信息为空或已删除");
        AssertCode(200, await app.Admin.DeleteJsonAsync($"api/localization/localestringresource/{id}"));
        // After the delete, both a second delete and an update of the same id report that the
        // string is gone.
        AssertCode(404, await app.Admin.DeleteJsonAsync($"api/localization/localestringresource/{id}"), "字符串资源不存在或已删除");
        AssertCode(404, await app.Admin.PutJsonAsync($"api/localization/localestringresource/{id}", new { ResourceName = "a", ResourceValue = "b" }), "字符串资源不存在或已删除");

        // Clearing a language deletes all its strings; the export then has nothing to give.
        AssertCode(200, await app.Admin.GetJsonAsync("api/localization/localestringresource/clear/en"));
        // The clear call left the en language with no strings, so the export is refused with body
        // code 404.
        AssertCode(404, await app.Admin.GetJsonAsync("api/localization/localestringresource/export/en"), "当前信息为空，没有可以导出的信息");
    }

    #endregion

    #region Site area

    [Fact]
    public async Task SiteGeneral_GivesStoreMenusLanguagesAndTexts_InTheSiteLanguage()
    {
        var menu = Unique("site_menu_");
        // Adds a menu entry whose link is built from the unique system name, so it can be picked
        // out of the site menus with Single. Its LanguageId 2 locale supplies the en title.
        AssertCode(200, await app.Admin.PostJsonAsync("api/configuration/moduleconfig", new
        {
            ModuleName = "关于", ModuleSystemName = menu, TargetUrl = "/" + menu, ModulePurposeId = 2, ModuleTypeId = 1, Active = true,
            Locales = new[] { new { LanguageId = 2, ModuleName = "About" } }
        }));

        var site = app.NewClient();
        // One site request returns the store settings, the menus, the available languages and the
        // UI texts, all in the client's current language.
        var general = await site.GetJsonAsync("api/site/general");
        Assert.Equal("示例科技", (string)general["store"]["storeName"]);
        Assert.Equal("zh", (string)general["store"]["lang"]);
        Assert.Equal("关于", (string)general["menus"].Single(m => (string)m["link"] == "/" + menu)["title"]);
        Assert.Contains(general["languages"], l => (string)l["uniqueCode"] == "en");
        Assert.Equal("栏目标题", (string)general["localeResources"]["topics.topic.fields.title"]);
        Assert.Equal("部门名称", (string)(await site.GetJsonAsync("api/site/language/zh"))["account.dept.fields.deptName"]);

        // After switching this client to en, the store language and the menu title both follow the
        // switch.
        AssertCode(200, await site.GetJsonAsync("api/site/language/switch/en"));
        general = await site.GetJsonAsync("api/site/general");
        Assert.Equal("en", (string)general["store"]["lang"]);
        Assert.Equal("About", (string)general["menus"].Single(m => (string)m["link"] == "/" + menu)["title"]);

        // Unknown language codes are refused both when reading texts and when switching, with the
        // same message as the admin endpoints.
        AssertCode(404, await site.GetJsonAsync("api/site/language/xx"), "语言类型不存在");
        AssertCode(404, await site.GetJsonAsync("api/site/language/switch/xx"), "语言类型不存在");
    }

    [Fact]
    public async Task SiteProducts_ListAndShowPublishedProducts()
    {
        var systemName = Unique("sitecat");
        var categoryName = Unique("电池");
        AssertCode(200, await app.Admin.PostJsonAsync("api/products/productcategory", new
        {
            Name = categoryName, SystemName = systemName, Published = true, SelectParentProductCategory = Array.Empty<string>(), Locales = Array.Empty<object>()
        }));
        // Product categories are found in their tree by name, and the category's gid is what the
        // product form refers to.
        var categoryGid = (string)FindInTree(await app.Admin.GetJsonAsync("api/products/productcategory/list"), "name", categoryName)["gid"];
        var productNo = Unique("SP-");
        // The product is created as a multipart form. The indexed keys bind the category selection
        // and one en locale.
        var created = await SendFormAsync(app.Admin, HttpMethod.Post, "api/products/product", new()
        {
            ["ProductCategoryGid"] = categoryGid, ["SelectProductCategory[0]"] = categoryGid, ["ProductNo"] = productNo, ["ProductName"] = "锂电池",
            ["Description"] = "好电池", ["Published"] = "true", ["Locales[0].LanguageId"] = "2", ["Locales[0].ProductName"] = "Lithium"
        });
        var gid = (string)created["data"]["gid"];

        var site = app.NewClient();
        // The site lists products by the category's system name, and this new category holds just
        // the one product.
        var list = await site.GetJsonAsync($"api/site/product/list/{systemName}");
        Assert.Equal(productNo, (string)list["dataSource"].Single()["productNo"]);
        // An unknown system name gives no error; its list still contains the product.
        Assert.Contains((await site.GetJsonAsync($"api/site/product/list/{Unique("none")}"))["dataSource"], p => (string)p["productNo"] == productNo);
        // The product detail is fetched by the gid from the create response, and in the default
        // language it shows the zh name and description.
        var product = await site.GetJsonAsync($"api/site/product/{gid}");
        Assert.Equal("锂电池", (string)product["productName"]);
        Assert.Equal("好电池", (string)product["description"]);
        AssertCode(404, await site.GetJsonAsync($"api/site/product/{Guid.NewGuid():N}"), "该商品信息不存在或已删除");
    }

    [Fact]
    public async Task Spa_ServesTheHtmlFolderForNonApiPaths_AndLeavesApiAlone()
    {
        // The test host's content root gives the real html folder, so a file written there should
        // be served by the running app.
        var env = app.Factory.Services.GetRequiredService<IWebHostEnvironment>();
        var html = Path.Combine(env.ContentRootPath, "wwwroot", "html");
        var probe = Unique("probe") + ".txt";
        await File.WriteAllTextAsync(Path.Combine(html, probe), "html folder");
        var client = app.NewClient();

        // A file in wwwroot/html is served at the site root under its own name.
        Assert.Equal("html folder", await client.GetStringAsync(probe));
        // A path that is not an API route and matches no file gets index.html, which lets
        // client-side routes load the single-page app.
        var page = await client.GetAsync("some/client/route");
        Assert.Equal(HttpStatusCode.OK, page.StatusCode);
        Assert.Equal(await File.ReadAllTextAsync(Path.Combine(html, "index.html")), await page.Content.ReadAsStringAsync());
        // Unknown API paths are left as a plain 404 and are not answered with the HTML page.
        var api = await client.GetAsync("api/no/such/route");
        Assert.Equal(HttpStatusCode.NotFound, api.StatusCode);
        Assert.NotEqual("text/html", api.Content.Headers.ContentType?.MediaType);
    }

    #endregion
}
