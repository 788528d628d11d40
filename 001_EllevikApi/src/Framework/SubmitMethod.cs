namespace Ellevik.Api.Framework;

/// <summary>
/// 提交方式
/// </summary>
public enum SubmitMethod
{
    /// <summary>
    /// 新增
    /// </summary>
    Create,

    /// <summary>
    /// 编辑
    /// </summary>
    Edit,

    /// <summary>
    /// 提交
    /// </summary>
    Submit
}
