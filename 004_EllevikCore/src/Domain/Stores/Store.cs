namespace Ellevik.Core.Domain.Stores;

/// <summary>站点</summary>
public partial class Store : BaseEntity
{
    /// <summary>站点名称</summary>
    public string StoreName { get; set; }

    /// <summary>站点网址</summary>
    public string Url { get; set; }

    /// <summary>是否启用SSL</summary>
    public bool SslEnabled { get; set; }

    /// <summary>主机名（逗号分隔）</summary>
    public string Hosts { get; set; }

    /// <summary>默认语言Id</summary>
    public int DefaultLanguageId { get; set; }

    /// <summary>公司名称</summary>
    public string CompanyName { get; set; }

    /// <summary>公司地址</summary>
    public string CompanyAddress { get; set; }

    /// <summary>公司电话</summary>
    public string CompanyPhoneNumber { get; set; }

    /// <summary>电子邮箱</summary>
    public string Email { get; set; }

    /// <summary>ICP备案号</summary>
    public string ICP { get; set; }
}
