using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Localization;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Services.Localization;

/// <summary>
/// 本地化服务接口
/// </summary>
public partial interface ILocalizationService
{
    /// <summary>
    /// 按名称获取当前工作语言的资源值，没有时返回名称本身
    /// </summary>
    /// <param name="resourceKey">资源名称</param>
    Task<string> GetResourceAsync(string resourceKey);

    /// <summary>
    /// 获取某语言的全部资源（名称 → 值）
    /// </summary>
    /// <param name="languageId">语言Id</param>
    Task<Dictionary<string, string>> GetResourceValuesAsync(int languageId);

    /// <summary>
    /// 获取实体属性的本地化值
    /// </summary>
    /// <param name="entity">实体</param>
    /// <param name="keySelector">属性选择</param>
    /// <param name="languageId">语言Id（空或 0 为当前工作语言）</param>
    /// <param name="returnDefaultValue">没有本地化值时是否返回实体属性值</param>
    /// <param name="ensureTwoPublishedLanguages">是否仅在启用两种以上语言时读取本地化值</param>
    /// <param name="includeGlobalInfo">没有该语言的值时是否读取通用（语言Id为 0）的值</param>
    Task<TPropType> GetLocalizedAsync<TEntity, TPropType>(TEntity entity, Expression<Func<TEntity, TPropType>> keySelector,
        int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true, bool includeGlobalInfo = false)
        where TEntity : BaseEntity, ILocalizedEntity;

    /// <summary>
    /// 获取实体属性的本地化值
    /// </summary>
    /// <param name="entity">实体</param>
    /// <param name="keySelector">属性选择</param>
    /// <param name="returnDefaultValueIfNotFound">没有本地化值时是否返回实体属性值</param>
    Task<TPropType> GetLocalizedAsync<TEntity, TPropType>(TEntity entity, Expression<Func<TEntity, TPropType>> keySelector,
        bool returnDefaultValueIfNotFound)
        where TEntity : BaseEntity, ILocalizedEntity;

    /// <summary>
    /// 获取枚举值的本地化文本（资源 Enums.类型名.值名，没有时为描述）
    /// </summary>
    /// <param name="enumValue">枚举值</param>
    Task<string> GetLocalizedEnumAsync<TEnum>(TEnum enumValue) where TEnum : struct, Enum;

    /// <summary>
    /// 枚举下拉列表（文本为本地化文本，值为整数值）
    /// </summary>
    /// <param name="addDefaultItem">是否在最前加"请选择"（值为 0）</param>
    /// <param name="selectedValue">选中的值</param>
    Task<IList<SelectListItem>> ToSelectListAsync<TEnum>(bool addDefaultItem = false, string selectedValue = null) where TEnum : struct, Enum;

    /// <summary>
    /// 导出语言资源为 XML
    /// </summary>
    /// <param name="language">语言</param>
    Task<string> ExportResourcesToXmlAsync(Language language);

    /// <summary>
    /// 从 XML 导入语言资源
    /// </summary>
    /// <param name="language">语言</param>
    /// <param name="xmlStreamReader">XML 读取器</param>
    /// <param name="updateExistingResources">是否更新已有资源</param>
    Task ImportResourcesFromXmlAsync(Language language, StreamReader xmlStreamReader, bool updateExistingResources = true);
}
