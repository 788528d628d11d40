/*
 * Runs the account, role, department, profile and menu-module HTTP routes end to end against the
 * shared "app" fixture. Each test makes its own data through the admin client, using unique names
 * so tests sharing one database do not collide. It then checks the outcome through list, detail
 * and login routes, reading the "code" and "msg" fields of each reply. Where no route reaches a
 * column, a test reads or writes the row directly with ScalarAsync or ExecuteAsync. A test that
 * moves a user to another store moves it back before it ends.
 */
using Ellevik.Core.Domain.Account;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ellevik.Tests;

/// <summary>
/// Password sign-in, departments, roles, users, role rights, my profile and
/// the menu modules, each on data made through the routes.
/// </summary>
[Collection("app")]
public class AccountTests(AppFixture app)
{
    /// <summary>
    /// Appends the first 8 hex digits of a new GUID in "N" format (32 hex digits, no hyphens), so
    /// Unique("u") yields a 9-character name such as "u" followed by 8 hex digits.
    /// </summary>
    private static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N")[..8];

    /// <summary>
    /// The upper bound of Random.Next is exclusive, so the suffix runs from 10000000 to 99999998
    /// and every number is 11 digits long with the "139" prefix.
    /// </summary>
    private static string Mobile() => "139" + Random.Shared.Next(10000000, 99999999);

    /// <summary>
    /// Fetches the list route and returns the first "dataSource" row whose field, cast to string,
    /// equals the value, or null when no row matches; numeric fields are therefore compared as
    /// text, which is why callers pass ids through ToString().
    /// </summary>
    private async Task<JToken> FindAsync(string listUrl, string field, string value)
    {
        var list = await app.Admin.GetJsonAsync(listUrl);
        return list["dataSource"].FirstOrDefault(r => (string)r[field] == value);
    }

    /// <summary>
    /// The create reply carries no gid, so the new role is found again by searching the list for
    /// its name; this works only because Unique names make the match exclusive.
    /// </summary>
    private async Task<string> CreateRoleAsync(string name)
    {
        Assert.Equal(200, (int)(await app.Admin.PostJsonAsync("api/account/role", new { RoleName = name }))["code"]);
        return (string)(await FindAsync("api/account/role/list?searchText=" + Uri.EscapeDataString(name), "roleName", name))["gid"];
    }

    /// <summary>
    /// Each role gid goes in as a SelectRoleList entry with a Value field. The realname is always
    /// "R" plus the username, a value later assertions rely on.
    /// </summary>
    private async Task<string> CreateUserAsync(string username, string password, params string[] roleGids)
    {
        var result = await app.Admin.PostJsonAsync("api/account/userinfo", new
        {
            Username = username, Realname = "R" + username, OriginalPassword = password, Mobile = Mobile(), Active = true,
            SelectRoleList = roleGids.Select(g => new { Value = g })
        });
        Assert.Equal(200, (int)result["code"]);
        // Usernames from Unique contain only letters and hex digits, so the search text is placed
        // in the query without escaping.
        return (string)(await FindAsync("api/account/userinfo/list?searchText=" + username, "username", username))["gid"];
    }

    /// <summary>
    /// Signs in on a fresh client and returns that client; the tests then make their signed-in
    /// calls through it, as the "api/auth/user" checks show.
    /// </summary>
    private async Task<HttpClient> LoginAsync(string username, string password)
    {
        var client = app.NewClient();
        var result = await client.PostJsonAsync("api/auth/login", new { LoginName = username, Password = password });
        Assert.Equal(200, (int)result["code"]);
        return client;
    }

    /// <summary>
    /// "$..children[*]" yields every node nested at any depth under a children array, and
    /// Children() adds the top-level entries of the root array. The result is null when no node has
    /// that id, and callers index straight into it.
    /// </summary>
    private static JToken Node(JToken tree, string id)
        => tree.SelectTokens("$..children[*]").Concat(tree.Children()).FirstOrDefault(n => (string)n["id"] == id);

    /// <summary>
    /// Checks that the login reply names the same gid as the admin list, that the session sees the
    /// realname set at creation, and that the stored password row is in the Hashed format.
    /// </summary>
    [Fact]
    public async Task UserMadeThroughTheRoutes_SignsInWithPassword()
    {
        var name = Unique("u");
        var gid = await CreateUserAsync(name, "Pw-1234");

        var client = app.NewClient();
        var result = await client.PostJsonAsync("api/auth/login", new { LoginName = name, Password = "Pw-1234" });
        Assert.Equal(200, (int)result["code"]);
        Assert.Equal(gid, (string)result["data"]["userinfoGuid"]);
        Assert.Equal("R" + name, (string)(await client.GetJsonAsync("api/auth/user"))["realname"]);
        Assert.Equal((int)PasswordFormat.Hashed, await PasswordFormatAsync(name));
    }

    /// <summary>
    /// Joins the password row to its user by username and reads PasswordFormatId; Convert.ToInt32
    /// turns the scalar object into the int compared with the PasswordFormat enum.
    /// </summary>
    private async Task<int> PasswordFormatAsync(string username)
        => Convert.ToInt32(await app.ScalarAsync("SELECT p.\"PasswordFormatId\" FROM \"UserinfoPassword\" p JOIN \"Userinfo\" u ON u.\"Id\" = p.\"UserinfoId\" WHERE u.\"Username\" = @name", ("name", username)));

    /// <summary>
    /// Each refusal has its own reply: an unknown name or mobile gives 404 "用户不存在", a wrong
    /// password gives 404 with a different message, and a user of another store gives 500 with a
    /// hint about the login domain.
    /// </summary>
    [Fact]
    public async Task Login_RefusesUnknownUserWrongPasswordAndUserOfAnotherStore()
    {
        var client = app.NewClient();
        var unknown = await client.PostJsonAsync("api/auth/login", new { LoginName = Unique("none"), Password = "x" });
        Assert.Equal((404, "用户不存在"), ((int)unknown["code"], (string)unknown["msg"]));
        var unknownMobile = await client.PostJsonAsync("api/auth/mobile", new { Mobile = "10000000000" });
        Assert.Equal((404, "用户不存在"), ((int)unknownMobile["code"], (string)unknownMobile["msg"]));

        var name = Unique("u");
        var gid = await CreateUserAsync(name, "Pw-1234");
        var wrong = await client.PostJsonAsync("api/auth/login", new { LoginName = name, Password = "Pw-12345" });
        Assert.Equal((404, "用户名或密码错误"), ((int)wrong["code"], (string)wrong["msg"]));

        await app.ExecuteAsync("UPDATE \"Userinfo\" SET \"StoreId\" = 99 WHERE \"Username\" = @name", ("name", name));
        var otherStore = await client.PostJsonAsync("api/auth/login", new { LoginName = name, Password = "Pw-1234" });
        Assert.Equal((500, "用户不存在，请检查登录域名是否正确"), ((int)otherStore["code"], (string)otherStore["msg"]));
        var mobile = (string)await app.ScalarAsync("SELECT \"Mobile\" FROM \"Userinfo\" WHERE \"Username\" = @name", ("name", name));
        var otherStoreMobile = await client.PostJsonAsync("api/auth/mobile", new { Mobile = mobile });
        Assert.Equal((500, "用户不存在，请检查登录域名是否正确"), ((int)otherStoreMobile["code"], (string)otherStoreMobile["msg"]));
        // None of the failed attempts leaves a session, so the current-user route returns JSON
        // null on this client.
        Assert.Equal(JTokenType.Null, (await client.GetJsonAsync("api/auth/user")).Type);

        // Another store's user is not found by this store's password screens.
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync($"api/account/userinfopassword/{gid}"))["code"]);
        Assert.Equal(404, (int)(await app.Admin.PutJsonAsync($"api/account/userinfopassword/{gid}", new { NewUserinfoPassword = "taken" }))["code"]);
        await app.ExecuteAsync("UPDATE \"Userinfo\" SET \"StoreId\" = 1 WHERE \"Username\" = @name", ("name", name));
        await LoginAsync(name, "Pw-1234");
    }

    /// <summary>
    /// An inactive user passes the login route with code 200, yet gets no current user and a 401
    /// from the personal route.
    /// </summary>
    [Fact]
    public async Task InactiveUser_SignsInButIsNobody()
    {
        var name = Unique("u");
        // Only username, password and Active are sent, so the user has no mobile or realname.
        Assert.Equal(200, (int)(await app.Admin.PostJsonAsync("api/account/userinfo", new { Username = name, OriginalPassword = "p", Active = false }))["code"]);

        var client = await LoginAsync(name, "p");
        Assert.Equal(JTokenType.Null, (await client.GetJsonAsync("api/auth/user")).Type);
        Assert.Equal(System.Net.HttpStatusCode.Unauthorized, (await client.GetAsync("api/personal/info")).StatusCode);
    }

    [Fact]
    public async Task Departments_CreateEditListAndDelete()
    {
        var parentName = Unique("部门");
        Assert.Equal(200, (int)(await app.Admin.PostJsonAsync("api/account/dept", new { DeptName = parentName }))["code"]);
        // The create reply gives no id, so the department is looked up in the list by its unique
        // name.
        var parentId = (int)(await FindAsync("api/account/dept/list", "deptName", parentName))["id"];

        var childName = Unique("小组");
        await app.Admin.PostJsonAsync("api/account/dept", new { DeptName = childName, ParentDeptId = parentId });
        var child = await FindAsync("api/account/dept/list", "deptName", childName);
        Assert.Equal(parentName, (string)child["parentDeptName"]);
        var childId = (int)child["id"];
        // Every field the listpre header declares must appear as a property on a list row; a
        // column added to the header alone fails this check.
        var columns = (await app.Admin.GetJsonAsync("api/account/dept/listpre"))["headerData"].Select(h => (string)h["field"]);
        Assert.All(columns, c => Assert.NotNull(((JObject)child).Property(c)));

        Assert.Equal(200, (int)(await app.Admin.PutJsonAsync($"api/account/dept/{childId}", new { DeptName = childName + "x", ParentDeptId = parentId }))["code"]);
        var edited = await app.Admin.GetJsonAsync($"api/account/dept/{childId}");
        Assert.Equal((childName + "x", parentId), ((string)edited["deptName"], (int)edited["parentDeptId"]));
        // The edit form's parent options hold the id as a string "value", so the comparison uses
        // parentId.ToString().
        Assert.Contains(edited["parentDeptList"], i => (string)i["value"] == parentId.ToString());

        Assert.Equal(200, (int)(await app.Admin.DeleteJsonAsync($"api/account/dept/{childId}"))["code"]);
        // After the delete, the child's id no longer appears in the list; the id is compared as a
        // string, matching how FindAsync compares.
        Assert.Null(await FindAsync("api/account/dept/list", "id", childId.ToString()));
    }

    [Fact]
    public async Task Departments_RefuseEmptyNameMissingIdAndDeleteWithChildrenOrUsers()
    {
        // A name of one space is refused with the same 404 as an empty one.
        var empty = await app.Admin.PostJsonAsync("api/account/dept", new { DeptName = " " });
        Assert.Equal((404, "部门名称不能为空"), ((int)empty["code"], (string)empty["msg"]));
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync("api/account/dept/999999"))["code"]);
        Assert.Equal("部门信息不存在", (string)(await app.Admin.PutJsonAsync("api/account/dept/999999", new { DeptName = "x" }))["msg"]);
        Assert.Equal("部门信息不存在", (string)(await app.Admin.DeleteJsonAsync("api/account/dept/999999"))["msg"]);
        // The create route returns a blank form whose id is 0.
        Assert.Equal(0, (int)(await app.Admin.GetJsonAsync("api/account/dept/create"))["id"]);

        var parentName = Unique("部门");
        await app.Admin.PostJsonAsync("api/account/dept", new { DeptName = parentName });
        var parentId = (int)(await FindAsync("api/account/dept/list", "deptName", parentName))["id"];
        await app.Admin.PostJsonAsync("api/account/dept", new { DeptName = Unique("小组"), ParentDeptId = parentId });
        // The parent now has a child department, so deleting it is refused.
        Assert.Equal("删除失败，请先移除下级部门", (string)(await app.Admin.DeleteJsonAsync($"api/account/dept/{parentId}"))["msg"]);

        // No route puts a user in a department; the user row gets its DeptId directly.
        var deptName = Unique("部门");
        await app.Admin.PostJsonAsync("api/account/dept", new { DeptName = deptName });
        var deptId = (int)(await FindAsync("api/account/dept/list", "deptName", deptName))["id"];
        var user = Unique("u");
        await CreateUserAsync(user, "p");
        await app.ExecuteAsync("UPDATE \"Userinfo\" SET \"DeptId\" = @dept WHERE \"Username\" = @name", ("dept", deptId), ("name", user));
        // Signing in as the user and reading deptName confirms the direct write took effect before
        // the delete is attempted.
        Assert.Equal(deptName, (string)(await (await LoginAsync(user, "p")).GetJsonAsync("api/auth/user"))["deptName"]);
        Assert.Equal("删除失败，请先移除部门所属用户", (string)(await app.Admin.DeleteJsonAsync($"api/account/dept/{deptId}"))["msg"]);
    }

    [Fact]
    public async Task Roles_CreateEditAndDelete()
    {
        // A full round trip: create, read back, rename with a description, delete, then confirm
        // the detail route answers 404.
        var name = Unique("角色");
        var gid = await CreateRoleAsync(name);
        Assert.Equal(name, (string)(await app.Admin.GetJsonAsync($"api/account/role/{gid}"))["roleName"]);

        Assert.Equal(200, (int)(await app.Admin.PutJsonAsync($"api/account/role/{gid}", new { RoleName = name + "x", Description = "d" }))["code"]);
        var edited = await app.Admin.GetJsonAsync($"api/account/role/{gid}");
        Assert.Equal((name + "x", "d"), ((string)edited["roleName"], (string)edited["description"]));

        Assert.Equal(200, (int)(await app.Admin.DeleteJsonAsync($"api/account/role/{gid}"))["code"]);
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync($"api/account/role/{gid}"))["code"]);
    }

    [Fact]
    public async Task Roles_RefuseEmptyOrTakenNameMissingRoleAndTheAdminRole()
    {
        var empty = await app.Admin.PostJsonAsync("api/account/role", new { RoleName = "" });
        Assert.Equal("用户角色名称不能为空", (string)empty["msg"]);

        var name = Unique("角色");
        var gid = await CreateRoleAsync(name);
        Assert.Equal("该角色名称已存在", (string)(await app.Admin.PostJsonAsync("api/account/role", new { RoleName = name }))["msg"]);
        var other = await CreateRoleAsync(Unique("角色"));
        // Renaming a second role to a name already taken is refused the same way as creating a
        // duplicate.
        Assert.Equal("该角色名称已存在", (string)(await app.Admin.PutJsonAsync($"api/account/role/{other}", new { RoleName = name }))["msg"]);

        // A new GUID in "N" format matches no role, giving a well-formed gid that is missing.
        var missing = Guid.NewGuid().ToString("N");
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync($"api/account/role/{missing}"))["code"]);
        Assert.Equal("该用户角色信息不存在", (string)(await app.Admin.PutJsonAsync($"api/account/role/{missing}", new { RoleName = "x" }))["msg"]);
        Assert.Equal("该用户角色信息不存在", (string)(await app.Admin.DeleteJsonAsync($"api/account/role/{missing}"))["msg"]);
        Assert.Equal(0, (int)(await app.Admin.GetJsonAsync("api/account/role/create"))["id"]);

        // The installed admin role (Id 1) belongs to no store (StoreId 0): it is listed, but edit and
        // delete do not find it in the current store.
        var admin = (string)(await FindAsync("api/account/role/list", "roleName", "管理员"))["gid"];
        Assert.Equal("该用户角色信息不存在", (string)(await app.Admin.PutJsonAsync($"api/account/role/{admin}", new { RoleName = "x" }))["msg"]);
        Assert.Equal("该用户角色信息不存在", (string)(await app.Admin.DeleteJsonAsync($"api/account/role/{admin}"))["msg"]);
        Assert.NotNull(await FindAsync("api/account/role/list", "gid", admin));
        Assert.NotNull(await FindAsync("api/account/role/list", "gid", gid));
    }

    [Fact]
    public async Task ModuleController_WorksOnRoles()
    {
        var name = Unique("角色");
        // The module route takes a RoleName and makes a role, and its GET lists roles under
        // "dataSource", so both routes work on the same rows.
        Assert.Equal(200, (int)(await app.Admin.PostJsonAsync("api/account/module", new { RoleName = name }))["code"]);
        var gid = (string)(await app.Admin.GetJsonAsync("api/account/module"))["dataSource"].First(r => (string)r["roleName"] == name)["gid"];
        Assert.Equal("该角色名称已存在", (string)(await app.Admin.PostJsonAsync("api/account/module", new { RoleName = name }))["msg"]);
        // The module detail for a role returns an empty JSON object.
        Assert.Empty((JObject)await app.Admin.GetJsonAsync($"api/account/module/{gid}"));

        Assert.Equal(200, (int)(await app.Admin.PutJsonAsync($"api/account/module/{gid}", new { RoleName = name + "x" }))["code"]);
        // The rename done through the module route shows up through the role route, since both act
        // on the same role.
        Assert.Equal(name + "x", (string)(await app.Admin.GetJsonAsync($"api/account/role/{gid}"))["roleName"]);
        Assert.Equal(200, (int)(await app.Admin.DeleteJsonAsync($"api/account/module/{gid}"))["code"]);
        // A second delete no longer finds the role and returns the role-missing message.
        Assert.Equal("该用户角色信息不存在", (string)(await app.Admin.DeleteJsonAsync($"api/account/module/{gid}"))["msg"]);
    }

    [Fact]
    public async Task Users_CreateEditResetPasswordAndDelete()
    {
        var role1 = await CreateRoleAsync(Unique("角色"));
        var role2 = await CreateRoleAsync(Unique("角色"));
        var name = Unique("u");
        var gid = await CreateUserAsync(name, "first", role1);
        var row = await FindAsync("api/account/userinfo/list?searchText=" + name, "username", name);
        var columns = (await app.Admin.GetJsonAsync("api/account/userinfo/listpre"))["headerData"].Select(h => (string)h["field"]);
        Assert.All(columns, c => Assert.NotNull(((JObject)row).Property(c)));
        var user = await app.Admin.GetJsonAsync($"api/account/userinfo/{gid}");
        // The detail lists the user's roles as "value" entries holding role gids.
        Assert.Equal(new[] { role1 }, user["selectRoleList"].Select(r => (string)r["value"]));
        var client = await LoginAsync(name, "first");

        var put = await app.Admin.PutJsonAsync($"api/account/userinfo/{gid}", new
        {
            Username = name, Realname = "改名", Active = true, SelectRoleList = new[] { new { Value = role1 }, new { Value = role2 } }
        });
        Assert.Equal(200, (int)put["code"]);
        user = await app.Admin.GetJsonAsync($"api/account/userinfo/{gid}");
        Assert.Equal("改名", (string)user["realname"]);
        // Both lists are sorted before comparing, since the order of roles in the reply is not
        // what is tested.
        Assert.Equal(new[] { role1, role2 }.OrderBy(g => g), user["selectRoleList"].Select(r => (string)r["value"]).OrderBy(g => g));
        Assert.True((bool)(await client.GetJsonAsync("api/auth/user"))["requireReLogin"]);

        Assert.Equal(name, (string)(await app.Admin.GetJsonAsync($"api/account/userinfopassword/{gid}"))["username"]);
        Assert.Equal(200, (int)(await app.Admin.PutJsonAsync($"api/account/userinfopassword/{gid}", new { NewUserinfoPassword = "second" }))["code"]);
        // After the admin reset the old password is refused with 404, and the next line signs in
        // with the new one.
        Assert.Equal(404, (int)(await app.NewClient().PostJsonAsync("api/auth/login", new { LoginName = name, Password = "first" }))["code"]);
        await LoginAsync(name, "second");

        Assert.Equal(200, (int)(await app.Admin.DeleteJsonAsync($"api/account/userinfo/{gid}"))["code"]);
        Assert.Null(await FindAsync("api/account/userinfo/list?searchText=" + name, "username", name));
        // Once deleted, the user gets the unknown-user message rather than the wrong-password one.
        Assert.Equal("用户不存在", (string)(await app.NewClient().PostJsonAsync("api/auth/login", new { LoginName = name, Password = "second" }))["msg"]);
    }

    [Fact]
    public async Task Users_RefuseEmptyNameAndMissingUser()
    {
        Assert.Equal("用户名不能为空", (string)(await app.Admin.PostJsonAsync("api/account/userinfo", new { Username = " " }))["msg"]);

        var missing = Guid.NewGuid().ToString("N");
        // A missing gid on the detail route yields a reply with a null username, not a 404 code.
        Assert.Null((string)(await app.Admin.GetJsonAsync($"api/account/userinfo/{missing}"))["username"]);
        // The edit, delete and password routes each answer a missing user with their own message,
        // as asserted below.
        Assert.Equal("该用户信息信息不存在", (string)(await app.Admin.PutJsonAsync($"api/account/userinfo/{missing}", new { Username = "x" }))["msg"]);
        Assert.Equal("该用户信息信息不存在", (string)(await app.Admin.DeleteJsonAsync($"api/account/userinfo/{missing}"))["msg"]);
        Assert.Equal("用户信息不存在", (string)(await app.Admin.GetJsonAsync($"api/account/userinfopassword/{missing}"))["msg"]);
        Assert.Equal("该用户信息信息不存在", (string)(await app.Admin.PutJsonAsync($"api/account/userinfopassword/{missing}", new { NewUserinfoPassword = "x" }))["msg"]);
    }

    [Fact]
    public async Task RoleRights_ShowInTheTreeAndGateANonAdminUser()
    {
        var modules = await app.Admin.GetJsonAsync("api/configuration/moduleconfig/list");
        // finance_bank sits below the top level, so it is found among the nested children.
        var bank = modules.SelectTokens("$..children[*]").First(m => (string)m["moduleSystemName"] == "finance_bank");
        var bankId = (string)bank["id"];
        var readRole = await CreateRoleAsync(Unique("角色"));
        var listRole = await CreateRoleAsync(Unique("角色"));
        var name = Unique("u");
        // The user holds two roles so that each of the two rights can be granted through a
        // different role.
        await CreateUserAsync(name, "p", readRole, listRole);
        var client = await LoginAsync(name, "p");
        // Without any rights the bank list answers with code 403.
        Assert.Equal(403, (int)(await client.GetJsonAsync("api/finance/bank/list"))["code"]);

        // A right is named by its kind and the module id, as in "Read_" followed by the id; the
        // body lists the rights set on the role.
        Assert.Equal(200, (int)(await app.Admin.PutJsonAsync($"api/account/rolemodule/{readRole}", new[] { new { Id = $"Read_{bankId}", IsChecked = true } }))["code"]);
        await app.Admin.PutJsonAsync($"api/account/rolemodule/{listRole}", new[] { new { Id = $"ViewList_{bankId}", IsChecked = true } });

        // The tree for readRole shows only that role's rights: Read is checked and ViewList is
        // not. The bank module and the top-level finance module are half-checked because only some
        // of their children are checked.
        var tree = await app.Admin.GetJsonAsync($"api/account/rolemodule/{readRole}");
        Assert.True((bool)Node(tree, $"Read_{bankId}")["isChecked"]);
        Assert.False((bool)Node(tree, $"ViewList_{bankId}")["isChecked"]);
        Assert.True((bool)Node(tree, bankId)["halfChecked"]);
        Assert.True((bool)Node(tree, (string)modules.First(m => (string)m["moduleSystemName"] == "finance")["id"])["halfChecked"]);
        // With Read from one role and ViewList from the other, the user now gets the bank list.
        Assert.NotNull((await client.GetJsonAsync("api/finance/bank/list"))["list"]);

        // An empty array clears readRole's rights. ViewList still comes from listRole, yet the
        // list answers 403 again, so ViewList alone does not open it.
        await app.Admin.PutJsonAsync($"api/account/rolemodule/{readRole}", Array.Empty<object>());
        Assert.False((bool)Node(await app.Admin.GetJsonAsync($"api/account/rolemodule/{readRole}"), $"Read_{bankId}")["isChecked"]);
        Assert.Equal(403, (int)(await client.GetJsonAsync("api/finance/bank/list"))["code"]);
    }

    [Fact]
    public async Task RoleRights_RefuseAMissingRole()
    {
        // A random gid matches no role, so reading and setting rights both fail.
        var missing = Guid.NewGuid().ToString("N");
        Assert.Equal(404, (int)(await app.Admin.GetJsonAsync($"api/account/rolemodule/{missing}"))["code"]);
        Assert.Equal("信息不存在", (string)(await app.Admin.PutJsonAsync($"api/account/rolemodule/{missing}", Array.Empty<object>()))["msg"]);
    }

    [Fact]
    public async Task MyProfileAndPassword()
    {
        var name = Unique("u");
        var gid = await CreateUserAsync(name, "old");
        var client = await LoginAsync(name, "old");

        var put = await client.PutJsonAsync($"api/personal/info/{gid}", new { Mobile = "13712345678", Email = "me@example.cn", IdNumber = "110", Realname = "不改" });
        Assert.Equal(200, (int)put["code"]);
        var info = await client.GetJsonAsync("api/personal/info");
        Assert.Equal((name, "R" + name, "13712345678", "me@example.cn", "110"),
            ((string)info["username"], (string)info["realname"], (string)info["mobile"], (string)info["email"], (string)info["idNumber"]));

        // Changing the password is a GET with the old and new passwords in the query string.
        Assert.Equal(200, (int)(await client.GetJsonAsync($"api/personal/info/setpassword/{gid}?oldPassword=old&newPassword=new"))["code"]);
        Assert.Equal(404, (int)(await app.NewClient().PostJsonAsync("api/auth/login", new { LoginName = name, Password = "old" }))["code"]);
        await LoginAsync(name, "new");
        // The password set through the profile route is also stored in the Hashed format.
        Assert.Equal((int)PasswordFormat.Hashed, await PasswordFormatAsync(name));
    }

    [Fact]
    public async Task MyProfile_RefusesOtherUsersAndAWrongOldPassword()
    {
        var name = Unique("u");
        var gid = await CreateUserAsync(name, "old");
        var otherGid = await CreateUserAsync(Unique("u"), "p");
        var client = await LoginAsync(name, "old");

        // A signed-in user may not edit another user's profile, nor a gid that matches no one;
        // both give 404.
        Assert.Equal(404, (int)(await client.PutJsonAsync($"api/personal/info/{otherGid}", new { Mobile = "1" }))["code"]);
        Assert.Equal(404, (int)(await client.PutJsonAsync($"api/personal/info/{Guid.NewGuid():N}", new { Mobile = "1" }))["code"]);
        Assert.Equal(404, (int)(await client.GetJsonAsync($"api/personal/info/setpassword/{otherGid}?oldPassword=p&newPassword=x"))["code"]);
        // A wrong old password is refused with its own message, and the sign-in that follows
        // proves the password is still "old".
        Assert.Equal("原密码错误", (string)(await client.GetJsonAsync($"api/personal/info/setpassword/{gid}?oldPassword=bad&newPassword=x"))["msg"]);
        await LoginAsync(name, "old");
    }

    [Fact]
    public async Task MenuModules_CreateEditListAndDelete()
    {
        var systemName = Unique("test_");
        var post = await app.Admin.PostJsonAsync("api/configuration/moduleconfig", new
        {
            ModuleName = "测试模块", ModuleSystemName = systemName, ModuleTypeId = 1, ModulePurposeId = 1, ParentModuleId = 0, Active = true,
            TargetUrl = "/pages/test", Locales = new[] { new { LanguageId = 2, ModuleName = "Test module" } }
        });
        Assert.Equal(200, (int)post["code"]);
        var node = (await app.Admin.GetJsonAsync("api/configuration/moduleconfig/list")).First(m => (string)m["moduleSystemName"] == systemName);
        var id = (int)node["id"];
        var module = await app.Admin.GetJsonAsync($"api/configuration/moduleconfig/{id}");
        Assert.Equal(("测试模块", "/pages/test"), ((string)module["moduleName"], (string)module["targetUrl"]));
        Assert.Equal("Test module", (string)module["locales"].First(l => (int)l["languageId"] == 2)["moduleName"]);

        // The edit sends no Locales; only the renamed moduleName is checked afterwards.
        var put = await app.Admin.PutJsonAsync($"api/configuration/moduleconfig/{id}", new
        {
            ModuleName = "改名模块", ModuleSystemName = systemName, ModuleTypeId = 1, ModulePurposeId = 1, Active = true
        });
        Assert.Equal(200, (int)put["code"]);
        Assert.Equal("改名模块", (string)(await app.Admin.GetJsonAsync($"api/configuration/moduleconfig/{id}"))["moduleName"]);

        Assert.Equal(200, (int)(await app.Admin.DeleteJsonAsync($"api/configuration/moduleconfig/{id}"))["code"]);
        // After the delete the system name is gone from the top level of the list.
        Assert.DoesNotContain(await app.Admin.GetJsonAsync("api/configuration/moduleconfig/list"), m => (string)m["moduleSystemName"] == systemName);
    }

    [Fact]
    public async Task MenuModules_RefuseTakenSystemNameAndMissingModule()
    {
        // "dashboard" is a system name already present among the installed modules, so creating it
        // gives 409.
        var taken = await app.Admin.PostJsonAsync("api/configuration/moduleconfig", new { ModuleName = "x", ModuleSystemName = "dashboard" });
        Assert.Equal((409, "模块系统名称已存在"), ((int)taken["code"], (string)taken["msg"]));
        var systemName = Unique("test_");
        await app.Admin.PostJsonAsync("api/configuration/moduleconfig", new { ModuleName = "x", ModuleSystemName = systemName, ModuleTypeId = 1, ModulePurposeId = 1, Active = true });
        var id = (int)(await app.Admin.GetJsonAsync("api/configuration/moduleconfig/list")).First(m => (string)m["moduleSystemName"] == systemName)["id"];
        // Renaming an existing module to a taken system name is refused with the same 409.
        Assert.Equal(409, (int)(await app.Admin.PutJsonAsync($"api/configuration/moduleconfig/{id}", new { ModuleName = "x", ModuleSystemName = "dashboard" }))["code"]);

        Assert.Equal(404, (int)(await app.Admin.PutJsonAsync("api/configuration/moduleconfig/999999", new { ModuleSystemName = Unique("t") }))["code"]);
        Assert.Equal(404, (int)(await app.Admin.DeleteJsonAsync("api/configuration/moduleconfig/999999"))["code"]);
        // The create form comes back with id 0 and the requested parent id filled in.
        var blank = await app.Admin.GetJsonAsync("api/configuration/moduleconfig/create?parentModuleId=" + id);
        Assert.Equal((0, id), ((int)blank["id"], (int)blank["parentModuleId"]));
        // The listpre reply declares exactly three items.
        Assert.Equal(3, (await app.Admin.GetJsonAsync("api/configuration/moduleconfig/listpre"))["items"].Count());
    }
}
