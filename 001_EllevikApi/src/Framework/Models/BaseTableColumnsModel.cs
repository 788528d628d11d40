namespace Ellevik.Api.Framework.Models;

/// <summary>
/// 表格列模型基类
/// </summary>
public partial record BaseTableColumnsModel : BaseEllevikModel
{
}
