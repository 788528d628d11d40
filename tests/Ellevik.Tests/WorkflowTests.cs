/*
 * Drives the workflow approval module end to end over HTTP as several signed-in users. The helpers
 * build the pieces in order: a workflow from form posts, users made by the admin client, each
 * signed in on a client of its own, and that workflow's predefined approvers. A request is then
 * started by one user and audited step by step by others. Each test checks the lists, the request
 * detail and the side effects on contracts, orders, customer libraries, customer brands and banks.
 * Titles and names carry a random suffix, so tests sharing the "app" collection and its data find
 * only their own rows through searchText and Single.
 */
using System.Net.Http.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ellevik.Tests;

/// <summary>
/// Workflows and their form fields, predefined approvers, approval requests, audit steps.
/// Workflow actions bind forms (no [FromBody]); approvers are users made through api/account/userinfo,
/// each signed in with its own client.
/// </summary>
[Collection("app")]
public class WorkflowTests(AppFixture app)
{
    /// <summary>
    /// Route prefixes. Actions under Wf and Approval that create or change data take url-encoded
    /// forms through PostFormAsync, while reads and deletes are GET requests with query strings.
    /// </summary>
    private const string Wf = "api/workflows/workflow";
    private const string Approval = "api/workflows/workflow/approval";
    private const string Predefined = "api/workflows/WorkflowPredefinedApproval";

    /// <summary>
    /// Takes the first 8 of the 32 hex digits that the "N" format gives, e.g. "3f2a9c01", which is
    /// short enough for titles and login names yet makes clashes between tests unlikely.
    /// </summary>
    private static string Unique() => Guid.NewGuid().ToString("N")[..8];

    /// <summary>
    /// Posts the pairs as a url-encoded form and parses the JSON reply; pairs with the same key are
    /// all sent, in order.
    /// </summary>
    private static async Task<JToken> PostFormAsync(HttpClient client, string url, params (string, string)[] fields)
    {
        var response = await client.PostAsync(url, new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2))));
        var text = await response.Content.ReadAsStringAsync();
        // An empty body becomes a JSON null token, because JToken.Parse would throw on an empty
        // string.
        return string.IsNullOrEmpty(text) ? JValue.CreateNull() : JToken.Parse(text);
    }

    /// <summary>A user made through api/account/userinfo, signed in with its password on its own client.</summary>
    private async Task<(string Gid, HttpClient Client)> NewUserAsync(string realname)
    {
        // The login name is "wf" plus the suffix, and the password is derived from it, so the
        // login below can rebuild it without storing it.
        var name = "wf" + Unique();
        // "139" plus a number from 10000000 to 99999998 always gives 11 digits. The mobile is what
        // finds the new user in the approval user list below.
        var mobile = "139" + Random.Shared.Next(10000000, 99999999);
        var created = await app.Admin.PostJsonAsync("api/account/userinfo", new { Username = name, Realname = realname, OriginalPassword = "pw" + name, Mobile = mobile, Active = true });
        Assert.Equal(200, (int)created["code"]);
        // The creation reply is only checked for code 200. The user's guid is looked up in the
        // approval candidate list by the unique mobile, and First throws if the user is missing.
        var users = await app.Admin.GetJsonAsync($"{Predefined}/GetApprovalUserList");
        var gid = (string)users["users"].First(u => (string)u["mobile"] == mobile)["userinfoGuid"];
        // A separate client is signed in, so requests made with it act as this user rather than as
        // the admin.
        var client = app.NewClient();
        var login = await client.PostJsonAsync("api/auth/login", new { LoginName = name, Password = "pw" + name });
        Assert.Equal(200, (int)login["code"]);
        return (gid, client);
    }

    /// <summary>A workflow made through the route; its id is read back from GetList.</summary>
    private async Task<int> NewWorkflowAsync(string title)
    {
        // A post without Id creates the workflow (the edit case in DefineWorkflow passes Id). The
        // reply carries no id, so the id is found in GetList by the unique title.
        Assert.Equal(200, (int)(await PostFormAsync(app.Admin, $"{Wf}/Post", ("Title", title), ("Description", "d"), ("DisplayOrder", "5")))["code"]);
        var list = await app.Admin.GetJsonAsync($"{Wf}/GetList");
        return (int)list.First(w => (string)w["title"] == title)["id"];
    }

    /// <summary>
    /// Used for the fixed-id workflows (1, 2, 4 and 8) that the business routes start on their own.
    /// </summary>
    private Task EnsureWorkflowAsync(int id, string title) => app.EnsureWorkflowAsync(id, title);

    /// <summary>Replaces the predefined approvers of a workflow through the routes.</summary>
    private async Task SetApproversAsync(int workflowId, params string[] userGids)
    {
        // Every existing approver is deleted first, so the list ends up being exactly the given
        // users. This matters for the fixed workflows that several tests reconfigure.
        foreach (var old in (await app.Admin.GetJsonAsync($"{Predefined}/Get?workflowId={workflowId}"))["approvalUserList"])
            await app.Admin.GetJsonAsync($"{Predefined}/Delete?id={(int)old["id"]}");
        // Approvers are added one at a time, and the order of the arguments becomes the step
        // order, as PredefinedApprovers_InStepOrder checks.
        foreach (var gid in userGids)
            Assert.Equal(200, (int)(await app.Admin.GetJsonAsync($"{Predefined}/AddApprovalUser?workflowId={workflowId}&userinfoGuid={gid}"))["code"]);
    }

    private async Task<string> StartAsync(HttpClient starter, int workflowId, string title, params (string, string)[] extra)
    {
        // The default fields give currency 1 and money 120.5. These show up later as the "CNY
        // 120.5000" detail field and the 120.5 that GetCurrentAccount prepares.
        var fields = new List<(string, string)> { ("WorkflowId", workflowId.ToString()), ("Title", title), ("Description", "desc"), ("CurrencyId", "1"), ("Money", "120.5") };
        // Extra fields, such as AttributeValues[workflow_attribute_{id}], are appended after the
        // defaults.
        fields.AddRange(extra);
        Assert.Equal(200, (int)(await PostFormAsync(starter, $"{Approval}/Post", fields.ToArray()))["code"]);
        // type=0 lists the requests the caller started. Single needs the title to match exactly
        // one of them, which is why callers pass unique titles.
        var mine = await starter.GetJsonAsync($"{Approval}/list?type=0&searchText={title}");
        return (string)mine["dataSource"].Single()["gid"];
    }

    /// <summary>
    /// Entry 0 of the approval array is the starter. Entry 1 is the first predefined approver and
    /// entry 2 the second, and the id read here is what Audit expects as WorkflowApprovalUserId.
    /// </summary>
    private static async Task<int> StepIdAsync(HttpClient client, string gid, int step)
        => (int)(await client.GetJsonAsync($"{Approval}/detail/{gid}"))["approval"][step]["workflowApprovalUserId"];

    /// <summary>
    /// In these tests a status of 20 passes a step (the detail then shows "Passed"), 30 rejects it
    /// ("Rejected"), and 0 is refused with a message.
    /// </summary>
    private static Task<JToken> AuditAsync(HttpClient client, string gid, int stepId, int status, string remark = "")
        => PostFormAsync(client, $"{Approval}/user/Audit", ("WorkflowApprovalGid", gid), ("WorkflowApprovalUserId", stepId.ToString()), ("WorkflowAuditStatusId", status.ToString()), ("AuditRemark", remark));

    [Fact]
    public async Task DefineWorkflow_WithFormFieldsAndOptions()
    {
        var title = "报销" + Unique();
        var id = await NewWorkflowAsync(title);
        // Posting again with Id updates the same workflow, and the Get that follows reads the new
        // title and display order.
        Assert.Equal(200, (int)(await PostFormAsync(app.Admin, $"{Wf}/Post", ("Id", id.ToString()), ("Title", title + "改"), ("Description", "d2"), ("DisplayOrder", "6")))["code"]);
        var workflow = await app.Admin.GetJsonAsync($"{Wf}/Get?id={id}");
        Assert.Equal(title + "改", (string)workflow["title"]);
        Assert.Equal(6, (int)workflow["displayOrder"]);

        // The attribute is posted with control type 1 and is marked required. The list below
        // reports that type under the control type name the test asserts.
        await PostFormAsync(app.Admin, $"{Wf}/PostWorkflowAttribute", ("WorkflowId", id.ToString()), ("Name", "用途"), ("IsRequired", "true"), ("AttributeControlTypeId", "1"), ("DisplayOrder", "1"));
        var attributes = await app.Admin.GetJsonAsync($"{Wf}/GetWorkflowAttributeList?workflowId={id}");
        var attributeId = (int)attributes.Single()["id"];
        Assert.Equal("下拉框", (string)attributes.Single()["attributeControlTypeName"]);

        // Values are added through GET query strings, and the assertion expects them back in the
        // order added, with display order 1 and then 2.
        await app.Admin.GetJsonAsync($"{Wf}/AddAttributeValue?workflowAttributeId={attributeId}&name=差旅&isPreSelected=true&displayOrder=1");
        await app.Admin.GetJsonAsync($"{Wf}/AddAttributeValue?workflowAttributeId={attributeId}&name=采购&isPreSelected=false&displayOrder=2");
        var attribute = await app.Admin.GetJsonAsync($"{Wf}/GetWorkflowAttribute?workflowAttributeId={attributeId}&workflowId={id}");
        Assert.Equal(new[] { "差旅", "采购" }, attribute["workflowAttributeValueList"].Select(v => (string)v["name"]));

        // The approval form's HTML names the field workflow_attribute_{id}, which is the key
        // StartAsync uses inside AttributeValues[...] to fill it.
        var form = await app.Admin.GetJsonAsync($"{Approval}/Get?workflowId={id}");
        Assert.Contains("workflow_attribute_" + attributeId, (string)form["workflowAttributeHtml"]);
        Assert.Contains("采购", (string)form["workflowAttributeHtml"]);

        // Deleting one of the two values leaves one, and deleting the attribute then empties the
        // workflow's attribute list.
        var valueId = (int)attribute["workflowAttributeValueList"][0]["id"];
        Assert.Equal(200, (int)(await app.Admin.GetJsonAsync($"{Wf}/DeleteAttributeValue?workflowAttributeValueId={valueId}"))["code"]);
        Assert.Single((await app.Admin.GetJsonAsync($"{Wf}/GetWorkflowAttribute?workflowAttributeId={attributeId}&workflowId={id}"))["workflowAttributeValueList"]);
        Assert.Equal(200, (int)(await app.Admin.GetJsonAsync($"{Wf}/DeleteWorkflowAttribute?workflowAttributeId={attributeId}"))["code"]);
        Assert.Empty(await app.Admin.GetJsonAsync($"{Wf}/GetWorkflowAttributeList?workflowId={id}"));

        // The workflow is offered for new requests before it is deleted, and after Delete it is
        // gone from GetList.
        Assert.Contains(await app.Admin.GetJsonAsync($"{Approval}/GetWorkflowList"), w => (int)w["id"] == id);
        Assert.Equal(200, (int)(await app.Admin.GetJsonAsync($"{Wf}/Delete?id={id}"))["code"]);
        Assert.DoesNotContain(await app.Admin.GetJsonAsync($"{Wf}/GetList"), w => (int)w["id"] == id);
    }

    [Fact]
    public async Task MissingWorkflowAttributeOrValue_AreNotFound_AndATitleIsRequired()
    {
        // Every unknown id, and attribute id 0 paired with an unknown workflow, is expected to
        // give 404 with the same message.
        foreach (var url in new[]
        {
            $"{Wf}/GetWorkflowAttributeList?workflowId=999999",
            $"{Wf}/GetWorkflowAttribute?workflowAttributeId=0&workflowId=999999",
            $"{Wf}/DeleteWorkflowAttribute?workflowAttributeId=999999",
            $"{Wf}/AddAttributeValue?workflowAttributeId=999999&name=x",
            $"{Wf}/DeleteAttributeValue?workflowAttributeValueId=999999",
            $"{Approval}/Get?workflowId=999999",
        })
        {
            var result = await app.Admin.GetJsonAsync(url);
            Assert.Equal(404, (int)result["code"]);
            Assert.Equal("对象不存在", (string)result["msg"]);
        }

        // With no Title, the post fails with 500 and a message naming the Title field.
        var blank = await PostFormAsync(app.Admin, $"{Wf}/Post", ("Description", "no title"));
        Assert.Equal(500, (int)blank["code"]);
        Assert.Contains("Title", (string)blank["msg"]);
    }

    [Fact]
    public async Task PredefinedApprovers_InStepOrder_AndDeleted()
    {
        var id = await NewWorkflowAsync("审批人" + Unique());
        var (a, _) = await NewUserAsync("甲");
        var (b, _) = await NewUserAsync("乙");
        // The candidate list holds users (found here by guid and realname) and a roles1 list that
        // includes role 1.
        var candidates = await app.Admin.GetJsonAsync($"{Predefined}/GetApprovalUserList");
        Assert.Contains(candidates["users"], u => (string)u["userinfoGuid"] == a && (string)u["realname"] == "甲");
        Assert.Contains(candidates["roles1"], r => (int)r["id"] == 1);

        await SetApproversAsync(id, a, b);
        // Predefined/Get returns the approvers in the order they were added, and the workflow's
        // own Get lists the same users by realname.
        var approvers = (await app.Admin.GetJsonAsync($"{Predefined}/Get?workflowId={id}"))["approvalUserList"];
        Assert.Equal(new[] { a, b }, approvers.Select(u => (string)u["userinfoGuid"]));
        Assert.Equal(new[] { "甲", "乙" }, (await app.Admin.GetJsonAsync($"{Wf}/Get?id={id}"))["approvalUserList"].Select(u => (string)u["realname"]));

        // Delete takes the predefined row's id, not the user guid, so removing the first entry
        // leaves only b.
        await app.Admin.GetJsonAsync($"{Predefined}/Delete?id={(int)approvers[0]["id"]}");
        Assert.Equal(new[] { b }, (await app.Admin.GetJsonAsync($"{Predefined}/Get?workflowId={id}"))["approvalUserList"].Select(u => (string)u["userinfoGuid"]));
    }

    [Fact]
    public async Task UnsavedWorkflow_IsRefused_AndARoleStepHasNoUserToStore()
    {
        var (a, _) = await NewUserAsync("丙");
        // Workflow id 0 counts as unsaved: adding a user and adding a role both give the same
        // refusal message, and for the user the code is 404.
        var unsaved = await app.Admin.GetJsonAsync($"{Predefined}/AddApprovalUser?workflowId=0&userinfoGuid={a}");
        Assert.Equal(404, (int)unsaved["code"]);
        Assert.Equal("请先保存工作流信息", (string)unsaved["msg"]);
        Assert.Equal("请先保存工作流信息", (string)(await app.Admin.GetJsonAsync($"{Predefined}/AddApprovalRole?workflowId=0&roleId=1"))["msg"]);

        // A role step is stored with UserinfoId 0, which the table's user foreign key refuses.
        var id = await NewWorkflowAsync("角色" + Unique());
        var role = await app.Admin.GetJsonAsync($"{Predefined}/AddApprovalRole?workflowId={id}&roleId=1");
        Assert.Equal(500, (int)role["code"]);
        Assert.Contains("FK_WorkflowPredefinedApproval_UserinfoId_Userinfo_Id", (string)role["msg"]);
    }

    [Fact]
    public async Task RequestPassesFromApproverToApprover_UntilFinished()
    {
        var id = await NewWorkflowAsync("付款" + Unique());
        // The attribute uses control type 4, and its value is posted by StartAsync under the key
        // workflow_attribute_{attributeId}.
        await PostFormAsync(app.Admin, $"{Wf}/PostWorkflowAttribute", ("WorkflowId", id.ToString()), ("Name", "用途"), ("AttributeControlTypeId", "4"), ("DisplayOrder", "1"));
        var attributeId = (int)(await app.Admin.GetJsonAsync($"{Wf}/GetWorkflowAttributeList?workflowId={id}")).Single()["id"];
        var (a, clientA) = await NewUserAsync("一审");
        var (b, clientB) = await NewUserAsync("二审");
        // The starter is a third user who is not an approver, so what the starter sees differs
        // from what either approver sees.
        var (_, starter) = await NewUserAsync("申请人");
        await SetApproversAsync(id, a, b);

        var title = "差旅" + Unique();
        var gid = await StartAsync(starter, id, title, ($"AttributeValues[workflow_attribute_{attributeId}]", "去上海"));
        // Only the current step's approver has the request in GetMyApproval; b sees it only after
        // a passes.
        Assert.Single((await clientA.GetJsonAsync($"{Approval}/GetMyApproval?searchText={title}"))["dataSource"]);
        Assert.Empty((await clientB.GetJsonAsync($"{Approval}/GetMyApproval?searchText={title}"))["dataSource"]);
        Assert.Single((await clientA.GetJsonAsync($"{Approval}/list?type=1&workflowStatusId=1&searchText={title}"))["dataSource"]);

        // Opening the detail as a moves a's entry from list status 1 to 10. The status-1 check
        // above must therefore come before this read.
        var detail = await clientA.GetJsonAsync($"{Approval}/detail/{gid}");
        Assert.Empty((await clientA.GetJsonAsync($"{Approval}/list?type=1&workflowStatusId=1&searchText={title}"))["dataSource"]);
        Assert.Single((await clientA.GetJsonAsync($"{Approval}/list?type=1&workflowStatusId=10&searchText={title}"))["dataSource"]);
        Assert.Contains(detail["fields"], f => (string)f["name"] == "用途" && (string)f["value"] == "去上海");
        // The money field is formatted with the currency code and four decimals, and the approval
        // entries are the starter followed by two approvers.
        Assert.Contains(detail["fields"], f => (string)f["name"] == "付款总额" && (string)f["value"] == "CNY 120.5000");
        Assert.Equal(new[] { "发起人", "审批人", "审批人" }, detail["approval"].Select(s => (string)s["flowType"]));
        // a passes its own step (entry 1) with status 20.
        Assert.Equal(200, (int)(await AuditAsync(clientA, gid, (int)detail["approval"][1]["workflowApprovalUserId"], 20, "同意"))["code"]);

        // a's entry now lists under status 20, and the request has moved on to b.
        Assert.Single((await clientA.GetJsonAsync($"{Approval}/list?type=1&workflowStatusId=20&searchText={title}"))["dataSource"]);
        Assert.Single((await clientB.GetJsonAsync($"{Approval}/GetMyApproval?searchText={title}"))["dataSource"]);
        Assert.Equal(200, (int)(await AuditAsync(clientB, gid, await StepIdAsync(clientB, gid, 2), 20, "可以"))["code"]);

        // After b passes the last step, the starter's detail shows the request finished, no longer
        // offers cancel, and marks both approver entries Passed.
        detail = await starter.GetJsonAsync($"{Approval}/detail/{gid}");
        Assert.True((bool)detail["finished"]);
        Assert.False((bool)detail["actionCancel"]);
        Assert.Equal(new[] { "Passed", "Passed" }, detail["approval"].Skip(1).Take(2).Select(s => (string)s["workflowAuditStatus"]));
        // A closing entry is added after the steps, and the starter's list text reports the
        // outcome.
        Assert.Equal("已完结", (string)detail["approval"].Last()["flowType"]);
        Assert.Contains("通过", (string)(await starter.GetJsonAsync($"{Approval}/list?type=0&searchText={title}"))["dataSource"][0]["approvalStatusText"]);
    }

    [Fact]
    public async Task RejectAtTheFirstStep_EndsTheRequest_NotPassed()
    {
        var id = await NewWorkflowAsync("驳回" + Unique());
        var (a, clientA) = await NewUserAsync("一审");
        var (b, clientB) = await NewUserAsync("二审");
        var (_, starter) = await NewUserAsync("申请人");
        await SetApproversAsync(id, a, b);
        var title = "采购" + Unique();
        var gid = await StartAsync(starter, id, title);

        // A rejection with status 30 at the first step ends the request at once.
        Assert.Equal(200, (int)(await AuditAsync(clientA, gid, await StepIdAsync(clientA, gid, 1), 30, "不行"))["code"]);

        // b never receives it, and the detail marks step 1 Rejected and the request finished.
        Assert.Empty((await clientB.GetJsonAsync($"{Approval}/GetMyApproval?searchText={title}"))["dataSource"]);
        var detail = await starter.GetJsonAsync($"{Approval}/detail/{gid}");
        Assert.True((bool)detail["finished"]);
        Assert.Equal("Rejected", (string)detail["approval"][1]["workflowAuditStatus"]);
        Assert.Contains("驳回", (string)(await starter.GetJsonAsync($"{Approval}/list?type=0&searchText={title}"))["dataSource"][0]["approvalStatusText"]);
    }

    [Fact]
    public async Task OnlyTheAssignedApprover_WithADecision_MayAudit()
    {
        var id = await NewWorkflowAsync("权限" + Unique());
        var (a, clientA) = await NewUserAsync("一审");
        var (_, starter) = await NewUserAsync("申请人");
        await SetApproversAsync(id, a);
        var gid = await StartAsync(starter, id, "权限" + Unique());
        // The step belongs to a, and each attempt below is refused without changing the request.
        var stepId = await StepIdAsync(clientA, gid, 1);

        // The starter may not audit a step assigned to someone else: code 500 with a permission
        // message.
        var other = await AuditAsync(starter, gid, stepId, 20);
        Assert.Equal(500, (int)other["code"]);
        Assert.Equal("当前用户没有审核权限", (string)other["msg"]);
        // A status of 0 means no decision and is refused, an unknown step id gets its own message,
        // and an unknown request gid gives 404.
        Assert.Equal("请选择批复结果", (string)(await AuditAsync(clientA, gid, stepId, 0))["msg"]);
        Assert.Equal("审核流程信息不存在", (string)(await AuditAsync(clientA, gid, 999999, 20))["msg"]);
        Assert.Equal(404, (int)(await AuditAsync(clientA, Guid.NewGuid().ToString("N"), stepId, 20))["code"]);
        // None of the refused attempts finished the request.
        Assert.False((bool)(await starter.GetJsonAsync($"{Approval}/detail/{gid}"))["finished"]);
    }

    [Fact]
    public async Task CancelByTheStarterOnly()
    {
        var id = await NewWorkflowAsync("撤销" + Unique());
        var (a, clientA) = await NewUserAsync("一审");
        var (_, starter) = await NewUserAsync("申请人");
        await SetApproversAsync(id, a);
        var gid = await StartAsync(starter, id, "撤销" + Unique());
        // Before any audit, the starter's detail offers cancel.
        Assert.True((bool)(await starter.GetJsonAsync($"{Approval}/detail/{gid}"))["actionCancel"]);

        // An approver trying to cancel is refused with code 500.
        var refused = await clientA.GetJsonAsync($"{Approval}/cancel/{gid}");
        Assert.Equal(500, (int)refused["code"]);
        Assert.Equal("没有权限", (string)refused["msg"]);

        Assert.Equal(200, (int)(await starter.GetJsonAsync($"{Approval}/cancel/{gid}"))["code"]);
        // After cancelling, the detail is marked canceled, a closing entry is added, and the
        // approver's step shows a cancelled status text.
        var detail = await starter.GetJsonAsync($"{Approval}/detail/{gid}");
        Assert.True((bool)detail["canceled"]);
        Assert.Equal("已取消", (string)detail["approval"].Last()["flowType"]);
        Assert.Equal("已撤销", (string)detail["approval"][1]["approvalStatusText"]);
        // A cancelled request also refuses the payment preparation route with a message that the
        // process is over.
        Assert.Equal("审批流程已结束", (string)(await clientA.GetJsonAsync($"{Approval}/GetCurrentAccount?workflowApprovalGuid={gid}"))["msg"]);
    }

    [Fact]
    public async Task StartWithoutPositiveMoney_IsRefused()
    {
        var id = await NewWorkflowAsync("金额" + Unique());
        // A money of 0 is refused with 500. StartAsync always sends 120.5, so it does not hit this
        // rule.
        var result = await PostFormAsync(app.Admin, $"{Approval}/Post", ("WorkflowId", id.ToString()), ("Title", "零"), ("Money", "0"));
        Assert.Equal(500, (int)result["code"]);
        Assert.Equal("付款总额必须大于零", (string)result["msg"]);
    }

    [Fact]
    public async Task MyApprovals_ShowEveryonesWithTheWorkflowListRight()
    {
        var id = await NewWorkflowAsync("全部" + Unique());
        var (a, _) = await NewUserAsync("一审");
        var (_, starter) = await NewUserAsync("申请人");
        await SetApproversAsync(id, a);
        var title = "全部" + Unique();
        await StartAsync(starter, id, title);

        // The admin (user 1) has every right, so also the view-list right of the workflow module.
        Assert.Single((await app.Admin.GetJsonAsync($"{Approval}/GetMyApproval?searchText={title}"))["dataSource"]);
        // The starter is neither the approver nor holds that right, so its GetMyApproval list is
        // empty.
        Assert.Empty((await starter.GetJsonAsync($"{Approval}/GetMyApproval?searchText={title}"))["dataSource"]);
    }

    [Fact]
    public async Task PayFromAStep_PreparesTheAmount()
    {
        await EnsureWorkflowAsync(8, "客户品牌"); // keeps the new workflow off the ids the code names
        var id = await NewWorkflowAsync("付款" + Unique());
        var (a, clientA) = await NewUserAsync("出纳");
        var (_, starter) = await NewUserAsync("申请人");
        await SetApproversAsync(id, a);
        var gid = await StartAsync(starter, id, "付款" + Unique());

        // GetCurrentAccount prepares a payment for the request's money (120.5 from StartAsync) and
        // marks it as not income, and an unknown gid gives 404.
        var prepared = await clientA.GetJsonAsync($"{Approval}/GetCurrentAccount?workflowApprovalGuid={gid}");
        Assert.Equal(120.5m, (decimal)prepared["money"]);
        Assert.False((bool)prepared["isAccountIncome"]);
        Assert.Equal(404, (int)(await clientA.GetJsonAsync($"{Approval}/GetCurrentAccount?workflowApprovalGuid={Guid.NewGuid():N}"))["code"]);

        // The approver pays from a bank: the step passes and the bank pays out the amount.
        var bankId = Convert.ToInt32(await app.ScalarAsync("INSERT INTO \"Bank\" (\"BankName\",\"BankAccount\",\"Money\",\"CurrencyId\") VALUES (@n,'6222000044445555',1000,1) RETURNING \"Id\"", ("n", "付款" + Unique())));
        // The bank with a balance of 1000 and the non-income account type are written straight to
        // the database, and RETURNING "Id" yields each new id for the form below.
        var typeId = Convert.ToInt32(await app.ScalarAsync("INSERT INTO \"CurrentAccountType\" (\"CurrentAccountTypeName\",\"IsAccountIncome\",\"IncomeExpenditureTypeId\",\"ReturnProduction\",\"Active\",\"DisplayOrder\") VALUES (@n,false,22,false,true,1) RETURNING \"Id\"", ("n", "付款" + Unique())));
        var step = await StepIdAsync(clientA, gid, 1);
        // The step id goes in the query string and the payment fields go in the form. An empty Gid
        // is sent along with them.
        var paid = await PostFormAsync(clientA, $"{Approval}/PostCurrentAccount?workflowApprovalUserId={step}", ("CurrentAccountTypeId", typeId.ToString()), ("BankId", bankId.ToString()), ("Money", "120.5"), ("CurrencyCode", "CNY"), ("Gid", ""));
        // The reply is passed as the assertion message, so a failure shows the server's error.
        Assert.True(200 == (int)paid["code"], paid.ToString());
        // The bank pays out the amount: 1000 − 120.5 = 879.5.
        Assert.Equal(879.5m, Convert.ToDecimal(await app.ScalarAsync("SELECT \"Money\" FROM \"Bank\" WHERE \"Id\" = @id", ("id", bankId))));
        // a is the only approver, so paying from its step also finishes the request.
        Assert.True((bool)(await clientA.GetJsonAsync($"{Approval}/detail/{gid}"))["finished"]);

        // Started without money, the step has nothing to pay.
        var free = await PostFormAsync(starter, $"{Approval}/Post", ("WorkflowId", id.ToString()), ("Title", "无金额" + Unique()));
        // A request started by the starter with no Money field is accepted here, unlike the
        // explicit 0 in StartWithoutPositiveMoney_IsRefused.
        Assert.Equal(200, (int)free["code"]);
        // The first listed request whose title matches is taken as the one just started.
        var freeGid = (string)(await starter.GetJsonAsync($"{Approval}/list?type=0&searchText=无金额"))["dataSource"][0]["gid"];
        // With no amount to pay, preparing the payment is refused with a message.
        Assert.Equal("支出金额必须大于零", (string)(await clientA.GetJsonAsync($"{Approval}/GetCurrentAccount?workflowApprovalGuid={freeGid}"))["msg"]);
    }

    /// <summary>A customer of the sales user, made through api/customers/customer; returns its gid.</summary>
    private static async Task<string> NewCustomerAsync(HttpClient sales, string name)
    {
        // The customer is created by the sales client. The filter route returns its gid as
        // "value", and Single needs the name to match exactly one customer.
        await sales.PostJsonAsync("api/customers/customer", new { CustomerName = name, Active = true });
        return (string)(await sales.GetJsonAsync($"api/customers/customer/filter?searchText={name}")).Single()["value"];
    }

    /// <summary>Category, customer, contract and one order of the sales user; returns the contract and order gids.</summary>
    private async Task<(string Contract, string Order, string Category, string Customer)> NewContractWithOrderAsync(HttpClient sales)
    {
        var category = "wfcat" + Unique();
        // The category is made by the admin, and its SystemName is what the order below refers to.
        await app.Admin.PostJsonAsync("api/products/productcategory", new { SystemName = category, Name = category, Published = true, SelectParentProductCategory = Array.Empty<string>(), Locales = Array.Empty<object>() });
        var customerGid = await NewCustomerAsync(sales, "WfCust" + Unique());
        // The contract points at the customer through SelectedCustomer.Value, and its gid comes
        // from the creation reply.
        var contract = await sales.PostJsonAsync("api/contracts/contract", new { ContractNo = "WFC" + Unique(), ContractName = "wf", SelectedCustomer = new { Value = customerGid }, CurrencyId = 1 });
        var contractGid = (string)contract["data"]["gid"];
        // The order is tied to the contract by gid. Its own gid is read back from the contract's
        // order list, which must hold exactly that one order.
        Assert.Equal(200, (int)(await sales.PostJsonAsync("api/orders/order", new { ContractGid = contractGid, SystemName = category, SelfProduced = true, PlannedCompletionDate = "2027-01-10" }))["code"]);
        var orderGid = (string)(await sales.GetJsonAsync($"api/orders/order/contractorder/{contractGid}"))["dataList"].Single()["orderGid"];
        return (contractGid, orderGid, category, customerGid);
    }

    /// <summary>
    /// Submits a contract whose order holds one product. The product is new to the customer, or (viaLibrary)
    /// in the customer's library sent for approval (workflow 4); either way it is not approved, so workflow 1 starts.
    /// </summary>
    private async Task<(string Contract, string Approval, string Customer, string Category)> SubmitContractAsync(HttpClient sales, bool viaLibrary = false)
    {
        var (contractGid, orderGid, category, customerGid) = await NewContractWithOrderAsync(sales);
        // The category's gid is found by name in the admin's category list, because the product
        // form needs the gid.
        var categoryGid = (string)(await app.Admin.GetJsonAsync("api/products/productcategory/list")).First(c => (string)c["name"] == category)["gid"];
        var productNo = "WFP" + Unique();
        // The product is posted as multipart form data with one locale for language 1. Its gid is
        // read from the reply's data.
        var product = await app.Admin.PostAsync("api/products/product", new MultipartFormDataContent
        {
            { new StringContent(categoryGid), "SelectProductCategory" }, { new StringContent(productNo), "ProductNo" },
            { new StringContent(productNo), "ProductName" }, { new StringContent("true"), "Published" },
            { new StringContent("1"), "Locales[0].LanguageId" }, { new StringContent(productNo), "Locales[0].ProductName" },
        });
        var productGid = (string)JToken.Parse(await product.Content.ReadAsStringAsync())["data"]["gid"];
        // Picking the line also puts the product in the customer's library.
        await sales.PostJsonAsync("api/orders/orderproduct", new { OrderGid = orderGid, ProductGid = productGid, ContractPrice = 0, SalesQuantity = 1 });
        // With viaLibrary, the customer's library is first sent for approval through workflow 4,
        // which is made sure to exist beforehand.
        if (viaLibrary)
        {
            await EnsureWorkflowAsync(4, "客户商品审批");
            Assert.Equal(200, (int)(await sales.GetJsonAsync($"api/customers/customerproduct/Approval?customerGid={customerGid}"))["code"]);
        }

        // Submitting the contract for audit starts the workflow-1 request. That request is then
        // found among the sales user's own requests by the contract number.
        Assert.Equal(200, (int)(await sales.GetJsonAsync($"api/contracts/contract/audit/{contractGid}"))["code"]);
        var contractNo = (string)(await sales.GetJsonAsync($"api/contracts/contract/detail/{contractGid}"))["contractNo"];
        var gid = (string)(await sales.GetJsonAsync($"{Approval}/list?type=0&searchText={contractNo}"))["dataSource"].Single()["gid"];
        return (contractGid, gid, customerGid, category);
    }

    /// <summary>
    /// Returns the contract's status as text, which the tests compare against the status strings
    /// they expect.
    /// </summary>
    private static async Task<string> ContractStatusAsync(HttpClient client, string contractGid)
        => (string)(await client.GetJsonAsync($"api/contracts/contract/detail/{contractGid}"))["contractStatus"];

    [Fact]
    public async Task Workflow8_LastStepLinksTheCustomerBrand()
    {
        await EnsureWorkflowAsync(8, "客户品牌");
        var user72 = await app.User72Async();
        var (b, clientB) = await NewUserAsync("品牌审批");
        var (_, sales) = await NewUserAsync("业务员");
        // Approvers are replaced on the shared workflow 8, and b holds both predefined entries.
        await SetApproversAsync(8, b, b); // the first entry stands for the step that goes to user 72

        var brandName = "WfBrand" + Unique();
        await app.Admin.PostJsonAsync("api/brands/brand", new { BrandNo = brandName, BrandName = brandName, Active = true });
        // The brand's id is read back from the brand list by its unique name, because the apply
        // form needs it as SelectedBrand.Value.
        var brandId = (int)(await app.Admin.GetJsonAsync($"api/brands/brand/list?searchText={brandName}"))["dataSource"].Single()["id"];
        var customerName = "WfCust" + Unique();
        var customerGid = await NewCustomerAsync(sales, customerName);

        // Applying for the brand starts a workflow-8 request, which is found by the customer name
        // among the sales user's requests.
        var apply = await sales.PostJsonAsync("api/customers/customerbrand/apply", new { CustomerGid = customerGid, SelectedBrand = new { Value = brandId.ToString(), Text = brandName }, Description = "新品牌" });
        Assert.Equal(200, (int)apply["code"]);
        var gid = (string)(await sales.GetJsonAsync($"{Approval}/list?type=0&searchText={customerName}"))["dataSource"].Single()["gid"];

        // Passing step 1 alone links nothing. The brand appears in the customer's list only after
        // b passes the last step.
        Assert.Equal(200, (int)(await AuditAsync(user72, gid, await StepIdAsync(user72, gid, 1), 20))["code"]);
        Assert.Empty((await sales.GetJsonAsync($"api/customers/customerbrand/list?customerGid={customerGid}"))["data"]);
        Assert.Equal(200, (int)(await AuditAsync(clientB, gid, await StepIdAsync(clientB, gid, 2), 20))["code"]);

        var brands = (await sales.GetJsonAsync($"api/customers/customerbrand/list?customerGid={customerGid}"))["data"];
        // The linked brand's name comes back in the field item2.
        Assert.Equal(brandName, (string)brands.Single()["item2"]);

        // A rejected request links nothing.
        var otherName = "WfBrand" + Unique();
        // A second brand request is made for the same customer. The new request is the one whose
        // gid differs from the first.
        await app.Admin.PostJsonAsync("api/brands/brand", new { BrandNo = otherName, BrandName = otherName, Active = true });
        var otherId = (int)(await app.Admin.GetJsonAsync($"api/brands/brand/list?searchText={otherName}"))["dataSource"].Single()["id"];
        Assert.Equal(200, (int)(await sales.PostJsonAsync("api/customers/customerbrand/apply", new { CustomerGid = customerGid, SelectedBrand = new { Value = otherId.ToString(), Text = otherName }, Description = "新品牌" }))["code"]);
        var rejected = (string)(await sales.GetJsonAsync($"{Approval}/list?type=0&searchText={customerName}"))["dataSource"].First(a => (string)a["gid"] != gid)["gid"];
        // Rejecting at step 1 leaves the customer's brand list holding only the first brand.
        Assert.Equal(200, (int)(await AuditAsync(user72, rejected, await StepIdAsync(user72, rejected, 1), 30))["code"]);
        Assert.Equal(brandName, (string)(await sales.GetJsonAsync($"api/customers/customerbrand/list?customerGid={customerGid}"))["data"].Single()["item2"]);
    }

    [Fact]
    public async Task Workflow1_LastPassApprovesTheContract_ARejectReturnsItToDraft()
    {
        await EnsureWorkflowAsync(1, "合同审批");
        var user72 = await app.User72Async();
        var (b, clientB) = await NewUserAsync("合同审批");
        var (_, sales) = await NewUserAsync("业务员");
        // Workflow 1 is reconfigured the same way as workflow 8, and SubmitContractAsync starts
        // its requests.
        await SetApproversAsync(1, b, b); // the first entry stands for the step that goes to user 72

        var (passed, passedGid, customer, category) = await SubmitContractAsync(sales, viaLibrary: true);
        var library = $"api/customers/customerproduct/list?customerGid={customer}&s={category}";
        // Through the library route, the customer's product has status 30 while the contract is
        // under audit.
        Assert.Equal(30, (int)(await sales.GetJsonAsync(library))["dataSource"].Single()["customerProductStatusId"]);
        Assert.Equal("审核中", await ContractStatusAsync(sales, passed));
        // After the first pass the contract keeps its in-audit status. The last pass changes the
        // contract status and moves the library product to status 40.
        await AuditAsync(user72, passedGid, await StepIdAsync(user72, passedGid, 1), 20);
        Assert.Equal("审核中", await ContractStatusAsync(sales, passed));
        await AuditAsync(clientB, passedGid, await StepIdAsync(clientB, passedGid, 2), 20);
        Assert.Equal("待执行", await ContractStatusAsync(sales, passed));
        Assert.Equal(40, (int)(await sales.GetJsonAsync(library))["dataSource"].Single()["customerProductStatusId"]);

        // The second contract skips the library route, and a rejection at the first step sets it
        // to 草稿.
        var (rejected, rejectedGid, _, _) = await SubmitContractAsync(sales);
        await AuditAsync(user72, rejectedGid, await StepIdAsync(user72, rejectedGid, 1), 30);
        Assert.Equal("草稿", await ContractStatusAsync(sales, rejected));
    }

    [Fact]
    public async Task CancellingAContractRequest_TakesTheContractBackToDraft()
    {
        await EnsureWorkflowAsync(1, "合同审批");
        // The returned client is not used, and only the call itself is needed before the contract
        // is submitted.
        await app.User72Async();
        var (b, _) = await NewUserAsync("合同审批");
        var (_, sales) = await NewUserAsync("业务员");
        await SetApproversAsync(1, b, b);

        var (contract, gid, _, _) = await SubmitContractAsync(sales);
        // The sales user started the contract request, so it may cancel it, and the contract goes
        // back to 草稿.
        Assert.Equal(200, (int)(await sales.GetJsonAsync($"{Approval}/cancel/{gid}"))["code"]);
        Assert.Equal("草稿", await ContractStatusAsync(sales, contract));
    }

    [Fact]
    public async Task Workflow2_LastStepSetsTheOrderToExecuting_OrBackToEnquiry()
    {
        await EnsureWorkflowAsync(2, "订单审批");
        var user72 = await app.User72Async();
        var (b, clientB) = await NewUserAsync("订单审批");
        var (_, sales) = await NewUserAsync("业务员");
        await SetApproversAsync(2, b, b); // the first entry stands for the step that goes to user 72

        // Each call builds a fresh contract with an order and sends the order for approval. That
        // sets the order to status 30 and starts a workflow-2 request, which is found by the order
        // number.
        async Task<(string Order, string Approval)> SubmitOrderAsync()
        {
            var (_, orderGid, _, _) = await NewContractWithOrderAsync(sales);
            Assert.Equal(200, (int)(await sales.GetJsonAsync($"api/orders/order/Approval?orderGuid={orderGid}"))["code"]);
            var order = await sales.GetJsonAsync($"api/orders/order/detail/{orderGid}");
            Assert.Equal(30, (int)order["orderStatusId"]);
            var list = await sales.GetJsonAsync($"{Approval}/list?type=0&searchText={(string)order["orderNo"]}");
            return (orderGid, (string)list["dataSource"].Single()["gid"]);
        }

        var (passed, passedGid) = await SubmitOrderAsync();
        // Two passes move the order to status 40.
        await AuditAsync(user72, passedGid, await StepIdAsync(user72, passedGid, 1), 20);
        await AuditAsync(clientB, passedGid, await StepIdAsync(clientB, passedGid, 2), 20);
        Assert.Equal(40, (int)(await sales.GetJsonAsync($"api/orders/order/detail/{passed}"))["orderStatusId"]);

        var (rejected, rejectedGid) = await SubmitOrderAsync();
        // A rejection at the first step sets the order to status 10.
        await AuditAsync(user72, rejectedGid, await StepIdAsync(user72, rejectedGid, 1), 30);
        Assert.Equal(10, (int)(await sales.GetJsonAsync($"api/orders/order/detail/{rejected}"))["orderStatusId"]);
    }
}
