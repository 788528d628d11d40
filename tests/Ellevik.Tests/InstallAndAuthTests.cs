using Newtonsoft.Json.Linq;
using Xunit;

namespace Ellevik.Tests;

/// <summary>
/// J01-J03: install, sign-in, who-am-I and log-out.
/// </summary>
[Collection("app")]
public class InstallAndAuthTests(AppFixture app)
{
    [Fact]
    public async Task Install_IsDone_AndASecondInstallIsRefused()
    {
        Assert.True((bool)(await app.Admin.GetJsonAsync("api/install"))["data"]);

        var again = await app.Admin.PostJsonAsync("api/install", new { });
        Assert.Equal(500, (int)again["data"]);
        Assert.Equal("数据库已安装", (string)again["msg"]);
    }

    [Fact]
    public async Task MobileSignIn_WhoAmI_LogOut()
    {
        var client = app.NewClient();
        var signIn = await AppFixture.SignInAsync(client, "13800000000");
        Assert.Equal(200, (int)signIn["code"]);

        var user = await client.GetJsonAsync("api/auth/user");
        Assert.Equal("管理员", (string)user["realname"]);

        await client.PostAsync("api/auth/logout", null);
        Assert.Equal(JTokenType.Null, (await client.GetJsonAsync("api/auth/user")).Type);
    }

    [Fact]
    public async Task Login_WithWrongPassword_IsRefused()
    {
        var result = await app.NewClient().PostJsonAsync("api/auth/login", new { LoginName = "admin", Password = "wrong" });
        Assert.Equal(404, (int)result["code"]);
    }

    [Fact]
    public async Task Routes_NeedASignedInUser()
    {
        var response = await app.NewClient().GetAsync("api/account/dept/list");
        Assert.Equal(System.Net.HttpStatusCode.Unauthorized, response.StatusCode);
    }
}
