/*
 * Resolves display text in three ways: named string resources per language, cached as one
 * dictionary per language; per-entity property translations from the localized entity service; and
 * enum labels built from resource names. The working language from the work context is used
 * whenever no language id is given. The service also writes a language's resources to XML and
 * reads them back. After an import it clears every cached resource dictionary, so the next lookup
 * reloads from the repository.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Utility;
using Ellevik.Data;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Services.Localization;

/// <summary>
/// 本地化服务
/// </summary>
public partial class LocalizationService : ILocalizationService
{
    #region Fields

    private readonly ILanguageService _languageService;
    private readonly ILocalizedEntityService _localizedEntityService;
    private readonly IRepository<LocaleStringResource> _localeStringResourceRepository;
    private readonly IStaticCacheManager _staticCacheManager;
    private readonly IWorkContext _workContext;

    /// <summary>
    /// 某语言全部资源的缓存键，{0}：语言Id
    /// </summary>
    private static CacheKey LocaleStringResourcesAllCacheKey =>
        new("Ellevik.localestringresource.all.{0}", EllevikEntityCacheDefaults<LocaleStringResource>.Prefix);

    #endregion

    #region Ctor

    public LocalizationService(ILanguageService languageService,
        ILocalizedEntityService localizedEntityService,
        IRepository<LocaleStringResource> localeStringResourceRepository,
        IStaticCacheManager staticCacheManager,
        IWorkContext workContext)
    {
        _languageService = languageService;
        _localizedEntityService = localizedEntityService;
        _localeStringResourceRepository = localeStringResourceRepository;
        _staticCacheManager = staticCacheManager;
        _workContext = workContext;
    }

    #endregion

    #region Methods

    /// <summary>
    /// 按名称获取当前工作语言的资源值，没有时返回名称本身
    /// </summary>
    public virtual async Task<string> GetResourceAsync(string resourceKey)
    {
        var language = await _workContext.GetWorkingLanguageAsync();
        // When there is no working language, the resources stored under language id 0 are used.
        var resources = await GetResourceValuesAsync(language?.Id ?? 0);

        // A missing name returns the name itself, and a null name looks up the empty string and
        // returns null. GetLocalizedEnumAsync relies on this echo to detect a missing resource.
        return resources.TryGetValue(resourceKey ?? string.Empty, out var value) ? value : resourceKey;
    }

    /// <summary>
    /// 获取某语言的全部资源（名称 → 值，经静态缓存）
    /// </summary>
    public virtual async Task<Dictionary<string, string>> GetResourceValuesAsync(int languageId)
    {
        // One cache entry per language id. The key carries the LocaleStringResource entity prefix,
        // so the prefix removal in ImportResourcesFromXmlAsync clears the entries for all
        // languages.
        var key = _staticCacheManager.PrepareKeyForDefaultCache(LocaleStringResourcesAllCacheKey, languageId);

        return await _staticCacheManager.GetAsync(key, async () =>
        {
            var resources = await _localeStringResourceRepository.Table
                .Where(lsr => lsr.LanguageId == languageId)
                .OrderBy(lsr => lsr.Id)
                .ToListAsync();

            var values = new Dictionary<string, string>();
            // Rows are read in Id order and TryAdd keeps the first, so if two rows share a name
            // the one with the lower Id wins. Name matching is case-sensitive.
            foreach (var resource in resources)
                values.TryAdd(resource.ResourceName, resource.ResourceValue);

            return values;
        });
    }

    /// <summary>
    /// 获取实体属性的本地化值
    /// </summary>
    public virtual async Task<TPropType> GetLocalizedAsync<TEntity, TPropType>(TEntity entity, Expression<Func<TEntity, TPropType>> keySelector,
        int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true, bool includeGlobalInfo = false)
        where TEntity : BaseEntity, ILocalizedEntity
    {
        // Only a direct property access such as e => e.Name is accepted. A field, a method call or
        // a nested expression throws ArgumentException.
        if (keySelector.Body is not MemberExpression { Member: PropertyInfo propInfo })
            throw new ArgumentException($"Expression '{keySelector}' refers to a method, not a property.");

        // Both null and 0 mean the working language. If there is none, languageId stays 0 and the
        // translation lookup below is skipped.
        if ((languageId ?? 0) == 0)
            languageId = (await _workContext.GetWorkingLanguageAsync())?.Id ?? 0;

        var localizedValue = string.Empty;
        // With ensureTwoPublishedLanguages, translations are read only when more than one active
        // language exists. With a single active language, the entity's own property value is used.
        if (languageId > 0 && (!ensureTwoPublishedLanguages || (await _languageService.GetAllLanguagesAsync()).Count > 1))
        {
            // The lookup is keyed by the entity type name and property name, which must match what
            // LocalizedEntityService stores for the same entity and property.
            localizedValue = await _localizedEntityService.GetLocalizedValueAsync(languageId.Value, entity.Id, typeof(TEntity).Name, propInfo.Name);
            // The global row under language id 0 is tried only when the language-specific value is
            // null or empty and includeGlobalInfo is set.
            if (string.IsNullOrEmpty(localizedValue) && includeGlobalInfo)
                localizedValue = await _localizedEntityService.GetLocalizedValueAsync(0, entity.Id, typeof(TEntity).Name, propInfo.Name);
        }

        if (!string.IsNullOrEmpty(localizedValue))
            return localizedValue.To<TPropType>();

        // With returnDefaultValue false and no translation, the result is default(TPropType), for
        // example null for string or 0 for int.
        return returnDefaultValue ? (TPropType)propInfo.GetValue(entity) : default;
    }

    /// <summary>
    /// 获取实体属性的本地化值（当前工作语言）
    /// </summary>
    public virtual async Task<TPropType> GetLocalizedAsync<TEntity, TPropType>(TEntity entity, Expression<Func<TEntity, TPropType>> keySelector,
        bool returnDefaultValueIfNotFound)
        where TEntity : BaseEntity, ILocalizedEntity
    {
        // Passes a null language, so the working language is used; ensureTwoPublishedLanguages
        // stays true and includeGlobalInfo stays false.
        return await GetLocalizedAsync(entity, keySelector, null, returnDefaultValueIfNotFound);
    }

    /// <summary>
    /// 获取枚举值的本地化文本（资源 Enums.类型名.值名，没有时为描述）
    /// </summary>
    public virtual async Task<string> GetLocalizedEnumAsync<TEnum>(TEnum enumValue) where TEnum : struct, Enum
    {
        // For the value Pending of an enum named Status, the name is "Enums.Status.Pending". An
        // undefined numeric value formats as its number, for example "Enums.Status.7".
        var resourceName = $"Enums.{typeof(TEnum).Name}.{enumValue}";
        var result = await GetResourceAsync(resourceName);

        // Absence is detected by the echoed name, so a resource whose value equals its own name
        // also falls back to the description.
        return result == resourceName ? EnumUti.GetDescription(enumValue) : result;
    }

    /// <summary>
    /// 枚举下拉列表（文本为本地化文本，值为整数值）
    /// </summary>
    public virtual async Task<IList<SelectListItem>> ToSelectListAsync<TEnum>(bool addDefaultItem = false, string selectedValue = null) where TEnum : struct, Enum
    {
        var items = new List<SelectListItem>();
        if (addDefaultItem)
            items.Add(new SelectListItem { Text = "请选择", Value = "0" });

        // Value is the Int32 form of each member, so selectedValue must be numeric text such as
        // "2", not the member name.
        foreach (var value in Enum.GetValues<TEnum>())
            items.Add(new SelectListItem { Text = await GetLocalizedEnumAsync(value), Value = Convert.ToInt32(value).ToString() });

        // Selection is an exact string match. A null selectedValue selects nothing; "0" selects
        // both the default item and any member whose value is 0.
        foreach (var item in items)
            item.Selected = item.Value == selectedValue;

        return items;
    }

    /// <summary>
    /// 导出语言资源为 XML：&lt;Language&gt;&lt;LocaleResource Name=".."&gt;&lt;Value&gt;..&lt;/Value&gt;&lt;/LocaleResource&gt;&lt;/Language&gt;
    /// </summary>
    public virtual async Task<string> ExportResourcesToXmlAsync(Language language)
    {
        // Reads straight from the repository rather than the cache and sorts by name, so repeated
        // exports of unchanged data give the same XML.
        var resources = await _localeStringResourceRepository.Table
            .Where(lsr => lsr.LanguageId == language.Id)
            .OrderBy(lsr => lsr.ResourceName)
            .ToListAsync();

        // Null resource values and a null language name are written as empty strings.
        return new XDocument(new XElement("Language", new XAttribute("Name", language.LanguageName ?? string.Empty),
            resources.Select(lsr => new XElement("LocaleResource", new XAttribute("Name", lsr.ResourceName),
                new XElement("Value", lsr.ResourceValue ?? string.Empty))))).ToString();
    }

    /// <summary>
    /// 从 XML 导入语言资源：新名称插入，已有名称在 updateExistingResources 时更新
    /// </summary>
    public virtual async Task ImportResourcesFromXmlAsync(Language language, StreamReader xmlStreamReader, bool updateExistingResources = true)
    {
        // Existing rows are indexed by case-sensitive name. If several rows share a name, only one
        // of them is considered for updates.
        var existing = (await _localeStringResourceRepository.Table.Where(lsr => lsr.LanguageId == language.Id).ToListAsync())
            .GroupBy(lsr => lsr.ResourceName, StringComparer.Ordinal)
            .ToDictionary(g => g.Key, g => g.First(), StringComparer.Ordinal);

        // A name repeated in the XML produces a single new row, holding the value of its last
        // occurrence.
        var toInsert = new Dictionary<string, LocaleStringResource>(StringComparer.Ordinal);
        var toUpdate = new List<LocaleStringResource>();

        foreach (var node in XDocument.Load(xmlStreamReader).Descendants("LocaleResource"))
        {
            // Names are trimmed and nameless entries are skipped. Values are not trimmed, and a
            // missing Value element counts as an empty string.
            var name = node.Attribute("Name")?.Value.Trim();
            if (string.IsNullOrEmpty(name))
                continue;

            var value = node.Element("Value")?.Value ?? string.Empty;
            if (existing.TryGetValue(name, out var resource))
            {
                // Unchanged values are not written. An existing name repeated in the XML updates
                // the same object again, so the last value wins; Distinct below removes the
                // repeated object.
                if (updateExistingResources && resource.ResourceValue != value)
                {
                    resource.ResourceValue = value;
                    toUpdate.Add(resource);
                }
            }
            else
                toInsert[name] = new LocaleStringResource { LanguageId = language.Id, ResourceName = name, ResourceValue = value };
        }

        await _localeStringResourceRepository.InsertAsync(toInsert.Values.ToList(), false);
        await _localeStringResourceRepository.UpdateAsync(toUpdate.Distinct().ToList(), false);

        // Every cached resource dictionary is dropped after the writes, so GetResourceValuesAsync
        // reloads the imported values.
        await _staticCacheManager.RemoveByPrefixAsync(EllevikEntityCacheDefaults<LocaleStringResource>.Prefix);
    }

    #endregion
}
