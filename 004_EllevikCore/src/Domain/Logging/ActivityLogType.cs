namespace Ellevik.Core.Domain.Logging;

/// <summary>活动日志类型</summary>
public partial class ActivityLogType : BaseEntity
{
}
