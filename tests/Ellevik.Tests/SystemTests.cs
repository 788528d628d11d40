/*
 * Integration tests that drive the shared app's admin API over HTTP and check the results in the
 * JSON replies and by direct SQL on the database. Tests seed rows with raw INSERTs (schedule tasks
 * through AddTaskAsync), call endpoints, and assert the "code" field of the JSON body. Tests that
 * need an outside HTTP endpoint start a stub process from the fixture and wrap it in Killer, so
 * the process dies when its using block ends. The scheduler test starts and stops the real task
 * scheduler itself and puts the store URL back afterwards.
 */
using Ellevik.Services.ScheduleTasks;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ellevik.Tests;

/// <summary>
/// Settings, countries, schedule tasks, log, cache.
/// </summary>
[Collection("app")]
public class SystemTests(AppFixture app)
{
    /// <summary>
    /// Inserts a task row with StopOnError off, then finds it in the admin list by name to get the
    /// id the database gave it. If two tests used the same name, First would return whichever row
    /// the list shows first.
    /// </summary>
    private async Task<JToken> AddTaskAsync(string name, string type, int seconds = 0, bool enabled = true)
    {
        await app.ExecuteAsync("INSERT INTO \"ScheduleTask\" (\"ScheduleTaskName\", \"Type\", \"Seconds\", \"Enabled\", \"StopOnError\") VALUES (@n, @t, @s, @e, false)",
            ("n", name), ("t", type), ("s", seconds), ("e", enabled));
        return (await app.Admin.GetJsonAsync("api/scheduletasks/scheduletask/list")).First(t => (string)t["name"] == name);
    }

    [Fact]
    public async Task MediaSettings_AreSavedAndReadBack()
    {
        var settings = (JObject)await app.Admin.GetJsonAsync("api/media/mediasettings");
        // Only one field changes; the whole object read back is posted, so every other setting
        // keeps its current value.
        settings["avatarPictureSize"] = 123;
        Assert.Equal(200, (int)(await app.Admin.PostJsonAsync("api/media/mediasettings", settings))["code"]);
        Assert.Equal(123, (int)(await app.Admin.GetJsonAsync("api/media/mediasettings"))["avatarPictureSize"]);
    }

    [Fact]
    public async Task Countries_AreListedAndPicked()
    {
        await app.ExecuteAsync("INSERT INTO \"Country\" (\"CountryId\", \"CountryName\", \"TwoLetterIsoCode\", \"ThreeLetterIsoCode\", \"Continent\", \"Published\", \"DisplayOrder\") VALUES (0, @n, 'XS', 'XSY', '亚洲', true, 1)",
            ("n", "测试国"));
        // Filter results are picker items whose text is the name followed by the three-letter code
        // in parentheses.
        var picked = await app.Admin.GetJsonAsync("api/directory/country/filter?searchText=测试国");
        Assert.Equal("测试国 (XSY)", (string)picked.Single()["text"]);
        Assert.Equal("测试国", (string)(await app.Admin.GetJsonAsync("api/directory/country/list?searchText=测试国"))["dataSource"].Single()["countryName"]);

        // A whitespace-only name and a delete of id 0 both come back with code 404 in the body.
        Assert.Equal(404, (int)(await app.Admin.PostJsonAsync("api/directory/country", new { CountryName = " " }))["code"]);
        Assert.Equal(404, (int)(await app.Admin.DeleteJsonAsync("api/directory/country/0"))["code"]);
    }

    [Fact]
    public async Task ExchangeRateTask_UpdatesListedCurrencies_AndLogsTheOthers()
    {
        await app.ExecuteAsync("INSERT INTO \"Currency\" (\"CurrencyId\", \"CurrencyName\", \"CurrencyCode\", \"DisplayLocale\", \"CustomFormatting\", \"Rate\", \"Active\", \"DisplayOrder\") VALUES (0, '日元', 'JPY', 'ja-JP', '', 0.05, true, 9)");
        var task = await AddTaskAsync("汇率", "Ellevik.Services.Common.ExchangeRateTask, Ellevik.Services");
        // The task runs while the stub process is up, and the using kills the stub as soon as the
        // runnow call returns.
        using (new Killer(await app.StartStubAsync()))
            Assert.Equal(200, (int)(await app.Admin.GetJsonAsync($"api/scheduletasks/scheduletask/runnow?id={task["id"]}"))["code"]);

        // The rate seeded as 0.05 must read 0.046 after the run.
        Assert.Equal(0.046m, await app.ScalarAsync("SELECT \"Rate\" FROM \"Currency\" WHERE \"CurrencyCode\" = 'JPY'"));
        // The run must also have written a log entry with this failure text. Its detail is then
        // fetched by id.
        var logs = await app.Admin.GetJsonAsync("api/systems/log/list?searchText=人民币汇率获取失败");
        var log = logs["dataSource"].First();
        Assert.Contains("人民币", (string)(await app.Admin.GetJsonAsync($"api/systems/log/detail/{log["id"]}"))["shortMessage"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync("api/systems/log/detail/0"))["code"]);
    }

    [Fact]
    public async Task RunTask_NeedsNoSignIn_AndUnknownTypesAreNotFound()
    {
        await AddTaskAsync("清除缓存", "Ellevik.Services.Caching.ClearCacheTask, Ellevik.Services");
        var client = app.NewClient();
        // A fresh client with no sign-in posts the assembly-qualified type name as form data.
        var run = await client.PostAsync("api/scheduletasks/scheduletask/runtask",
            new FormUrlEncodedContent(new Dictionary<string, string> { ["taskType"] = "Ellevik.Services.Caching.ClearCacheTask, Ellevik.Services" }));
        Assert.Equal(200, (int)JToken.Parse(await run.Content.ReadAsStringAsync())["code"]);
        // A set lastSuccessTime shows that the run was recorded on the stored task row.
        Assert.NotNull((await app.Admin.GetJsonAsync("api/scheduletasks/scheduletask/list")).First(t => (string)t["name"] == "清除缓存")["lastSuccessTime"].Value<DateTime?>());

        var unknown = await client.PostAsync("api/scheduletasks/scheduletask/runtask",
            new FormUrlEncodedContent(new Dictionary<string, string> { ["taskType"] = "Nope" }));
        Assert.Equal(404, (int)JToken.Parse(await unknown.Content.ReadAsStringAsync())["code"]);
        // An unknown id on runnow gives 500, while an unknown type on runtask gives 404.
        Assert.Equal(500, (int)(await app.Admin.GetJsonAsync("api/scheduletasks/scheduletask/runnow?id=0"))["code"]);
    }

    [Fact]
    public async Task Scheduler_RunsEnabledTasksOnTheirInterval()
    {
        await AddTaskAsync("保持在线", "Ellevik.Services.Common.KeepAliveTask, Ellevik.Services", seconds: 1);
        // The original URL is kept so the finally block can restore it for other tests.
        var url = (string)await app.ScalarAsync("SELECT \"Url\" FROM \"Store\" WHERE \"Id\" = 1");
        // Points the store at the stub, so requests that use the store URL reach the stub.
        await app.ExecuteAsync("UPDATE \"Store\" SET \"Url\" = @u WHERE \"Id\" = 1", ("u", $"http://127.0.0.1:{app.StubPort}"));
        using var stub = new Killer(await app.StartStubAsync());
        // What the engine start does once the database is installed (after api/install/restart).
        var scheduler = app.Factory.Services.GetRequiredService<ITaskScheduler>();
        await scheduler.InitializeAsync();
        scheduler.StartScheduler();
        try
        {
            JToken task = null;
            // Polls up to 50 times at 200 ms, about 10 seconds in all. Task starts as null, so the
            // condition holds and the loop runs at least once.
            for (var i = 0; i < 50 && task?["lastSuccessTime"].Value<DateTime?>() == null; i++)
            {
                await Task.Delay(200);
                task = (await app.Admin.GetJsonAsync("api/scheduletasks/scheduletask/list")).First(t => (string)t["name"] == "保持在线");
            }
            Assert.NotNull(task["lastSuccessTime"].Value<DateTime?>());
        }
        finally
        {
            // Runs even when the assertion fails, so the scheduler stops before the URL is put
            // back.
            scheduler.StopScheduler();
            await app.ExecuteAsync("UPDATE \"Store\" SET \"Url\" = @u WHERE \"Id\" = 1", ("u", url));
        }
    }

    [Fact]
    public async Task KeepAlivePath_IsAnsweredEmpty_AndClearCacheWorks()
    {
        var response = await app.NewClient().GetAsync("keepalive/index");
        Assert.Equal(200, (int)response.StatusCode);
        // The keepalive path answers an anonymous client with 200 and an empty body.
        Assert.Equal("", await response.Content.ReadAsStringAsync());

        Assert.Equal(200, (int)(await app.Admin.GetJsonAsync("api/systems/common/clearcache"))["code"]);
    }

    private sealed class Killer(System.Diagnostics.Process process) : IDisposable
    {
        /// <summary>
        /// Kills the process before releasing its handle.
        /// </summary>
        public void Dispose() { process.Kill(); process.Dispose(); }
    }
}
