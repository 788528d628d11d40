namespace Ellevik.Core.Domain.Common;

/// <summary>
/// 排序方式
/// </summary>
public enum SortType
{
    /// <summary>
    /// 默认
    /// </summary>
    Default = 0,

    /// <summary>
    /// 标识升序
    /// </summary>
    IdAsc = 1,

    /// <summary>
    /// 标识降序
    /// </summary>
    IdDesc = 2,

    /// <summary>
    /// 创建时间升序
    /// </summary>
    CreatedOnAsc = 3,

    /// <summary>
    /// 创建时间降序
    /// </summary>
    CreatedOnDesc = 4,

    /// <summary>
    /// 修改时间降序
    /// </summary>
    ModifiedOnDes = 5,

    /// <summary>
    /// 执行开始日期升序
    /// </summary>
    ExecutionStartDateAsc = 6,

    /// <summary>
    /// 执行开始日期降序
    /// </summary>
    LaunchDateDESC = 7,

    /// <summary>
    /// 完成日期降序
    /// </summary>
    FinishDateDesc = 8,

    /// <summary>
    /// 订单日期降序
    /// </summary>
    OrderDateDesc = 9,

    /// <summary>
    /// 显示顺序升序
    /// </summary>
    DisplayOrder = 10,

    /// <summary>
    /// 显示顺序降序
    /// </summary>
    DisplayOrderDesc = 11,

    /// <summary>
    /// 名称升序
    /// </summary>
    NameAsc = 12,

    /// <summary>
    /// 推荐
    /// </summary>
    Recommend = 13
}
