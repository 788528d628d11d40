using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Account;

public record DeptModel : BaseEllevikEntityModel
{
    /// <summary>
    /// اسم القسم
    /// </summary>
    public string? DeptName { get; set; }

    /// <summary>
    /// القسم الرئيسي
    /// </summary>
    public int ParentDeptId { get; set; }
    
    /// <summary>
    /// ترجمة كافة اللغات الموجودة
    /// </summary>
    public IList<DeptLocalizedModel>? Locales { get; set; }

    /// <summary>
    /// الأقسام
    /// </summary>
    public IEnumerable<SelectListItem>? ParentDeptList { get; set; }

    /// <summary>
    /// Both lists start empty, not null, so a new department can be iterated and rendered without
    /// null checks.
    /// </summary>
    public DeptModel()
    {
        Locales = new List<DeptLocalizedModel>();
        ParentDeptList = Array.Empty<SelectListItem>();
    }
}
