namespace Ellevik.Core.Domain.Logging;

/// <summary>活动日志</summary>
public partial class ActivityLog : BaseEntity
{
    /// <summary>实体名称</summary>
    public string EntityName { get; set; }

    /// <summary>说明</summary>
    public string Comment { get; set; }

    /// <summary>IP地址</summary>
    public string IpAddress { get; set; }
}
