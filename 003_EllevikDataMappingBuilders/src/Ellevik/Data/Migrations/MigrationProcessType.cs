namespace Ellevik.Data.Migrations;

/// <summary>
/// 迁移执行时机
/// </summary>
public enum MigrationProcessType
{
    /// <summary>
    /// 不限
    /// </summary>
    NoMatter,

    /// <summary>
    /// 安装时
    /// </summary>
    Installation,

    /// <summary>
    /// 更新时
    /// </summary>
    Update
}
