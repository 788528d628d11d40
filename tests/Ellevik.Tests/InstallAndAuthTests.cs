/*
 * Checks that install has run and a second install is refused, that a mobile sign-in followed by
 * log-out leaves no user, and that an anonymous client gets 401. The Collection("app") attribute
 * makes xUnit share one fixture across classes in that collection and run them one after another.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ellevik.Tests;

/// <summary>
/// Install, mobile sign-in and log-out.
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
    public async Task MobileSignIn_ThenLogOut_LeavesNobodySignedIn()
    {
        var client = app.NewClient();
        var signIn = await AppFixture.SignInAsync(client, "13800000000");
        Assert.Equal("管理员", (string)signIn["data"]["realname"]);

        await client.PostAsync("api/auth/logout", null);
        // After log-out the user route answers with an empty body or JSON null, and Http.Parse
        // turns either into a Null token.
        Assert.Equal(JTokenType.Null, (await client.GetJsonAsync("api/auth/user")).Type);
    }

    [Fact]
    public async Task Routes_NeedASignedInUser()
    {
        var response = await app.NewClient().GetAsync("api/account/dept/list");
        Assert.Equal(System.Net.HttpStatusCode.Unauthorized, response.StatusCode);
    }
}
