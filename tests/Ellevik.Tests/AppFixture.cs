using System.Net.Http.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace Ellevik.Tests;

/// <summary>
/// Starts the real program once per test run against a fresh PostgreSQL database (connection string
/// through the DataConfig__ConnectionString environment variable), installs it through api/install and
/// signs the admin in. The content root is a temporary copy of App_Data and wwwroot, so the settings
/// file that install saves is not the tracked one.
/// </summary>
public sealed class AppFixture : IAsyncLifetime
{
    private string _root;

    public WebApplicationFactory<Program> Factory { get; private set; }

    /// <summary>Client signed in as the installed admin.</summary>
    public HttpClient Admin { get; private set; }

    public string ConnectionString { get; private set; }

    /// <summary>Port of the exchange-rate page stand-in (stubs/exchange_rate_page.py) that the settings point at.</summary>
    public int StubPort { get; private set; }

    public async Task InitializeAsync()
    {
        var name = "ellevik_test_" + Guid.NewGuid().ToString("N")[..8];
        var server = Environment.GetEnvironmentVariable("ELLEVIK_TEST_SERVER") ?? "Host=localhost;Port=5432;Username=ellevik;Password=ellevik";
        ConnectionString = $"{server};Database={name}";
        Environment.SetEnvironmentVariable("DataConfig__ConnectionString", ConnectionString);
        Environment.SetEnvironmentVariable("DataConfig__DataBaseInitializeComplete", "false");
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        StubPort = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Environment.SetEnvironmentVariable("CommonConfig__ExchangeRatePageUrl", $"http://127.0.0.1:{StubPort}/");

        var api = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../001_EllevikApi"));
        _root = Path.Combine(Path.GetTempPath(), name);
        CopyDirectory(Path.Combine(api, "App_Data"), Path.Combine(_root, "App_Data"));
        CopyDirectory(Path.Combine(api, "wwwroot"), Path.Combine(_root, "wwwroot"));

        Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.UseContentRoot(_root));
        Admin = NewClient();
        var install = await Admin.PostAsJsonAsync("api/install", new { });
        var result = JObject.Parse(await install.Content.ReadAsStringAsync());
        if ((int)result["data"] != 200)
            throw new InvalidOperationException("install failed: " + result);
        await SignInAsync(Admin, "13800000000");

        // Reference currencies that no route creates; the code takes USD as currency 2 (CurrencyType.USD).
        await ExecuteAsync("""
            INSERT INTO "Currency" ("Id","CurrencyName","CurrencyCode","DisplayLocale","CustomFormatting","Rate","CurrencyId","Active","DisplayOrder")
            OVERRIDING SYSTEM VALUE VALUES (2,'美元','USD','en-US','',7.2,0,true,2), (3,'林吉特','MYR','ms-MY','',0.65,0,true,3);
            SELECT setval(pg_get_serial_sequence('"Currency"','Id'), 3);
            """);
    }

    /// <summary>A new client with its own cookies.</summary>
    public HttpClient NewClient() => Factory.CreateClient(new WebApplicationFactoryClientOptions { HandleCookies = true });

    public static async Task<JObject> SignInAsync(HttpClient client, string mobile)
    {
        var response = await client.PostAsJsonAsync("api/auth/mobile", new { Mobile = mobile, ValidateCode = "" });
        return JObject.Parse(await response.Content.ReadAsStringAsync());
    }

    /// <summary>Starts the exchange-rate page stand-in on StubPort; dispose to stop it.</summary>
    public async Task<System.Diagnostics.Process> StartStubAsync()
    {
        var script = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/exchange_rate_page.py"));
        var process = System.Diagnostics.Process.Start("python3", $"{script} {StubPort}");
        using var http = new HttpClient();
        for (var i = 0; i < 50; i++)
        {
            try { await http.GetStringAsync($"http://127.0.0.1:{StubPort}/"); return process; }
            catch (HttpRequestException) { await Task.Delay(100); }
        }
        return process;
    }

    /// <summary>Runs SQL straight against the test database (reference rows that no route creates).</summary>
    public Task ExecuteAsync(string sql, params (string name, object value)[] parameters) => ScalarAsync(sql, parameters);

    /// <summary>A Workflow row with the id the code names (install creates none); inserted once.</summary>
    public async Task EnsureWorkflowAsync(int id, string title)
    {
        await ExecuteAsync("INSERT INTO \"Workflow\" (\"Id\", \"Title\", \"Description\", \"SystemWorkflow\", \"Published\", \"Delete\", \"DisplayOrder\") OVERRIDING SYSTEM VALUE VALUES (@id, @title, '', false, true, false, @id) ON CONFLICT (\"Id\") DO NOTHING",
            ("id", id), ("title", title));
        await ExecuteAsync("SELECT setval(pg_get_serial_sequence('\"Workflow\"', 'Id'), (SELECT MAX(\"Id\") FROM \"Workflow\"))");
    }

    /// <summary>Reads one value straight from the test database (null for no row or a NULL value).</summary>
    public async Task<object> ScalarAsync(string sql, params (string name, object value)[] parameters)
    {
        var value = (await RowsAsync(sql, parameters)).FirstOrDefault()?[0];
        return value is DBNull ? null : value;
    }

    /// <summary>Reads rows straight from the test database (ids and links the routes don't show).</summary>
    public async Task<List<object[]>> RowsAsync(string sql, params (string name, object value)[] parameters)
    {
        await using var connection = new NpgsqlConnection(ConnectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand(sql, connection);
        foreach (var (n, v) in parameters)
            command.Parameters.AddWithValue(n, v);
        var rows = new List<object[]>();
        await using var reader = await command.ExecuteReaderAsync();
        do
        {
            while (await reader.ReadAsync())
            {
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
            }
        } while (await reader.NextResultAsync());
        return rows;
    }

    /// <summary>
    /// Payment methods (1 and 2 need no contract approval) and progress-payment types, which no route
    /// creates; inserted once with these ids.
    /// </summary>
    public Task EnsurePaymentTermsAsync() => ExecuteAsync("""
        INSERT INTO "PaymentMethod" ("Id","PaymentMethodName","Active","DisplayOrder") OVERRIDING SYSTEM VALUE VALUES (1,'T/T',true,1),(2,'L/C',true,2),(3,'D/P',true,3) ON CONFLICT DO NOTHING;
        INSERT INTO "ProgressPayment" ("Id","ProgressPaymentName","Active","DisplayOrder") OVERRIDING SYSTEM VALUE VALUES (1,'定金',true,1),(2,'尾款',true,2),(3,'中期款',true,3),(4,'运费',true,4) ON CONFLICT DO NOTHING;
        SELECT setval(pg_get_serial_sequence('"PaymentMethod"','Id'), 3), setval(pg_get_serial_sequence('"ProgressPayment"','Id'), 4);
        """);

    /// <summary>
    /// In store 1 the first step of a request started by the code (ApprovalWorkflowAsync) goes to user 72
    /// when the submitter has no department (users made through the route have none), whatever the
    /// predefined list says. User 72 is inserted with that id once; returns a client signed in as it.
    /// </summary>
    public async Task<HttpClient> User72Async()
    {
        await ExecuteAsync("INSERT INTO \"Userinfo\" (\"Id\", \"Gid\", \"Realname\", \"Username\", \"Mobile\", \"LanguageId\", \"StoreId\", \"DeptId\", \"PictureId\", \"IsAdmin\", \"IsSystemAccount\", \"RequireReLogin\", \"Active\", \"Deleted\", \"CreatedUtc\", \"LastActivityDateUtc\") OVERRIDING SYSTEM VALUE VALUES (72, @gid, '部门审批72', 'user72', '13972000072', 1, 1, 0, 0, false, false, false, true, false, now(), now()) ON CONFLICT (\"Id\") DO NOTHING",
            ("gid", Guid.NewGuid()));
        await ExecuteAsync("SELECT setval(pg_get_serial_sequence('\"Userinfo\"', 'Id'), (SELECT MAX(\"Id\") FROM \"Userinfo\"))");
        var user72 = NewClient();
        Assert.Equal(200, (int)(await SignInAsync(user72, "13972000072"))["code"]);
        return user72;
    }

    public async Task DisposeAsync()
    {
        Factory?.Dispose();
        NpgsqlConnection.ClearAllPools();
        var builder = new NpgsqlConnectionStringBuilder(ConnectionString);
        var database = builder.Database;
        builder.Database = "postgres";
        await using (var connection = new NpgsqlConnection(builder.ConnectionString))
        {
            await connection.OpenAsync();
            await using var command = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{database}\" WITH (FORCE)", connection);
            await command.ExecuteNonQueryAsync();
        }
        if (Directory.Exists(_root))
            Directory.Delete(_root, true);
    }

    private static void CopyDirectory(string source, string target)
    {
        foreach (var dir in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
            Directory.CreateDirectory(dir.Replace(source, target));
        Directory.CreateDirectory(target);
        foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            File.Copy(file, file.Replace(source, target), true);
    }
}

[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<AppFixture>
{
}
