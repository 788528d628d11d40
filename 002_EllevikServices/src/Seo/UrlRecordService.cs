/*
 * Keeps slug records that map an entity name, entity id and language to URL slugs. SaveSlugAsync
 * leaves one slug active per entity and language, and the GetSeName overloads read the active slug
 * or turn a name into one. ValidateSeNameAsync builds a slug from the name when none is given,
 * then adds a numeric suffix until GetBySlugAsync finds no other entity holding it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Seo;
using Ellevik.Data;

namespace Ellevik.Services.Seo;

/// <summary>
/// SEO Url跳转服务
/// </summary>
public partial class UrlRecordService : IUrlRecordService
{
    #region Fields

    /// <summary>
    /// Slug 最大长度（与表列一致）
    /// </summary>
    private const int SlugMaxLength = 50;

    private readonly IRepository<UrlRecord> _urlRecordRepository;

    #endregion

    #region Ctor

    public UrlRecordService(IRepository<UrlRecord> urlRecordRepository)
    {
        _urlRecordRepository = urlRecordRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// 删除Url跳转对象列表
    /// </summary>
    public virtual async Task DeleteUrlRecordsAsync(IList<UrlRecord> urlRecords)
    {
        await _urlRecordRepository.DeleteAsync(urlRecords);
    }

    /// <summary>
    /// 根据Id集合查找Url跳转对象列表
    /// </summary>
    public virtual async Task<IList<UrlRecord>> GetUrlRecordsByIdsAsync(int[] urlRecordIds)
    {
        return await _urlRecordRepository.GetByIdsAsync(urlRecordIds);
    }

    /// <summary>
    /// 添加Url跳转对象
    /// </summary>
    public virtual async Task InsertUrlRecordAsync(UrlRecord urlRecord)
    {
        await _urlRecordRepository.InsertAsync(urlRecord);
    }

    /// <summary>
    /// 根据Slug获取Url跳转对象（有效的优先）
    /// </summary>
    public virtual async Task<UrlRecord> GetBySlugAsync(string slug)
    {
        if (string.IsNullOrEmpty(slug))
            return null;

        // Active records sort first because true orders above false when descending, so an
        // inactive record is returned only when no active one has this slug.
        return await _urlRecordRepository.Table
            .Where(ur => ur.Slug == slug)
            .OrderByDescending(ur => ur.Active).ThenBy(ur => ur.Id)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// 获取分页Url跳转对象列表
    /// </summary>
    public virtual async Task<IPagedList<UrlRecord>> GetAllUrlRecordsAsync(string slug = "", int? languageId = null, bool? isActive = null, int pageIndex = 0, int pageSize = int.MaxValue)
    {
        // Each filter is added only when its argument is given, so the defaults list every record;
        // the slug filter is a substring match.
        var query = _urlRecordRepository.Table;
        if (!string.IsNullOrWhiteSpace(slug))
            query = query.Where(ur => ur.Slug.Contains(slug));
        if (languageId.HasValue)
            query = query.Where(ur => ur.LanguageId == languageId.Value);
        if (isActive.HasValue)
            query = query.Where(ur => ur.Active == isActive.Value);

        return await query.OrderBy(ur => ur.Slug).ThenBy(ur => ur.Id).ToPagedListAsync(pageIndex, pageSize);
    }

    /// <summary>
    /// 获取实体相关联的有效Slug，没有时为空字符串
    /// </summary>
    public virtual async Task<string> GetActiveSlugAsync(int entityId, string entityName, int languageId = 0)
    {
        return await _urlRecordRepository.Table
            .Where(ur => ur.EntityId == entityId && ur.EntityName == entityName && ur.LanguageId == languageId && ur.Active)
            .OrderBy(ur => ur.Id)
            .Select(ur => ur.Slug)
            .FirstOrDefaultAsync() ?? string.Empty;
    }

    /// <summary>
    /// 保存Slug记录：该Slug设为有效，实体同语言的其它Slug设为无效；Slug为空时全部设为无效
    /// </summary>
    public virtual async Task SaveSlugAsync<T>(T entity, string slug, int languageId = 0) where T : BaseEntity, ISlugSupported
    {
        var entityName = typeof(T).Name;
        var urlRecords = await _urlRecordRepository.Table
            .Where(ur => ur.EntityId == entity.Id && ur.EntityName == entityName && ur.LanguageId == languageId)
            .ToListAsync();

        // Only records whose active flag is wrong are written. With "a" active and "b" inactive,
        // saving "b" makes two updates, and saving "b" again changes nothing.
        foreach (var urlRecord in urlRecords.Where(ur => ur.Active != (ur.Slug == slug)))
        {
            urlRecord.Active = urlRecord.Slug == slug;
            await _urlRecordRepository.UpdateAsync(urlRecord);
        }

        // The comparison is exact, after loading, so a slug that differs only in case from a
        // stored one is added as a new active record.
        if (!string.IsNullOrWhiteSpace(slug) && urlRecords.All(ur => ur.Slug != slug))
        {
            await InsertUrlRecordAsync(new UrlRecord
            {
                EntityId = entity.Id,
                EntityName = entityName,
                Slug = slug,
                Active = true,
                LanguageId = languageId
            });
        }
    }

    /// <summary>
    /// 获取实体的安全命名空间
    /// </summary>
    public virtual async Task<string> GetSeNameAsync<T>(T entity, int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true)
        where T : BaseEntity, ISlugSupported
    {
        return await GetSeNameAsync(entity.Id, typeof(T).Name, languageId, returnDefaultValue, ensureTwoPublishedLanguages);
    }

    /// <summary>
    /// 获取实体的安全命名空间：先取该语言的Slug，没有且 returnDefaultValue 时取语言 0 的Slug
    /// （Slug 不按已发布语言数区分，ensureTwoPublishedLanguages 不影响结果）
    /// </summary>
    public virtual async Task<string> GetSeNameAsync(int entityId, string entityName,
        int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true)
    {
        // Example: languageId 2 with no active slug falls back to the language-0 slug when
        // returnDefaultValue is true. A null languageId is treated as 0, so no second lookup is
        // made.
        var result = await GetActiveSlugAsync(entityId, entityName, languageId ?? 0);
        if (string.IsNullOrEmpty(result) && returnDefaultValue && (languageId ?? 0) != 0)
            result = await GetActiveSlugAsync(entityId, entityName);

        return result;
    }

    /// <summary>
    /// 由名称生成Slug：小写，空格变"-"，只保留字母数字、"-"与"_"
    /// </summary>
    public virtual Task<string> GetSeNameAsync(string name, bool convertNonWesternChars, bool allowUnicodeCharsInUrls)
    {
        if (string.IsNullOrEmpty(name))
            return Task.FromResult(name);

        // Example: " Café Au Lait! " is lowered and trimmed. With convertNonWesternChars, FormD
        // splits é into e plus a combining accent and the filter drops the accent. Spaces then
        // become hyphens and "!" is removed, giving "cafe-au-lait".
        name = name.Trim().ToLowerInvariant();
        if (convertNonWesternChars)
            name = new string(name.Normalize(NormalizationForm.FormD)
                .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray());

        var sb = new StringBuilder();
        foreach (var c in name.Replace(' ', '-'))
        {
            // Without allowUnicodeCharsInUrls only ASCII letters and digits pass; with it, other
            // letters and digits, such as CJK characters, are kept too.
            if ((c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '_'
                || (allowUnicodeCharsInUrls && char.IsLetterOrDigit(c)))
                sb.Append(c);
        }

        var result = sb.ToString();
        // One Replace can leave a pair, as "a---b" becomes "a--b", so the loop repeats until no
        // double hyphen remains before the ends are trimmed of hyphens.
        while (result.Contains("--"))
            result = result.Replace("--", "-");

        return Task.FromResult(result.Trim('-'));
    }

    /// <summary>
    /// 验证实体自定义SEO字段，确保唯一性
    /// </summary>
    public virtual async Task<string> ValidateSeNameAsync<T>(T entity, string seName, string name, bool ensureNotEmpty = true) where T : BaseEntity, ISlugSupported
    {
        return await ValidateSeNameAsync(entity.Id, typeof(T).Name, seName, name, ensureNotEmpty);
    }

    /// <summary>
    /// 验证实体自定义SEO字段：未提供时由名称生成；已被其它实体使用时加"-2"、"-3"……
    /// </summary>
    public virtual async Task<string> ValidateSeNameAsync(int entityId, string entityName, string seName, string name, bool ensureNotEmpty)
    {
        if (string.IsNullOrWhiteSpace(seName) && !string.IsNullOrWhiteSpace(name))
            seName = name;

        // The limit is SlugMaxLength - 6 = 44, which leaves room for a suffix of up to six
        // characters such as "-99999".
        seName = CommonHelper.EnsureMaximumLength(await GetSeNameAsync(seName, true, true) ?? string.Empty, SlugMaxLength - 6);

        if (string.IsNullOrEmpty(seName))
        {
            if (!ensureNotEmpty)
                return seName;

            // With nothing usable from either argument, the slug becomes the lowercased entity
            // name and id, for example "product-15" for entity Product with Id 15.
            seName = $"{entityName}-{entityId}".ToLowerInvariant();
        }

        var candidate = seName;
        for (var i = 2; ; i++)
        {
            var urlRecord = await GetBySlugAsync(candidate);
            // A slug already owned by this entity is accepted, so re-saving keeps it. If
            // "red-chair" belongs to another entity, the loop tries "red-chair-2", then
            // "red-chair-3", always adding the suffix to the base rather than to the last
            // candidate.
            if (urlRecord == null || (urlRecord.EntityId == entityId && urlRecord.EntityName == entityName))
                return candidate;

            candidate = $"{seName}-{i}";
        }
    }

    #endregion
}
