/*
 * Reads languages from the Language repository, optionally narrowed to active ones and to those
 * mapped to a store through StoreLanguage rows. GetAllLanguagesAsync is the single query the other
 * lookups build on. Code lookup and the user language list both take their results from it and
 * keep its DisplayOrder-then-Id order. That order decides which language counts as the default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Localization;
using Ellevik.Data;

namespace Ellevik.Services.Localization;

/// <summary>
/// 语言服务
/// </summary>
public partial class LanguageService : ILanguageService
{
    #region Fields

    private readonly IRepository<Language> _languageRepository;
    private readonly IRepository<StoreLanguage> _storeLanguageRepository;

    #endregion

    #region Ctor

    public LanguageService(IRepository<Language> languageRepository,
        IRepository<StoreLanguage> storeLanguageRepository)
    {
        _languageRepository = languageRepository;
        _storeLanguageRepository = storeLanguageRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// 按Id获取语言
    /// </summary>
    public virtual async Task<Language> GetLanguageByIdAsync(int languageId)
    {
        return await _languageRepository.GetByIdAsync(languageId, cache => default);
    }

    /// <summary>
    /// 按代码获取语言；代码为空，或找不到且 returnDefaultIfNotFound 时返回默认语言（显示顺序最前的启用语言）
    /// </summary>
    public virtual async Task<Language> GetLanguageByCodeAsync(string languageCode = null, bool returnDefaultIfNotFound = false)
    {
        // Inactive languages are loaded too, so a code can match a disabled language; only the
        // fallback below is limited to active ones.
        var languages = await GetAllLanguagesAsync(true);
        var language = string.IsNullOrWhiteSpace(languageCode) ? null : languages.FirstOrDefault(l =>
            languageCode.Equals(l.UniqueCode, StringComparison.OrdinalIgnoreCase) ||
            languageCode.Equals(l.LanguageCulture, StringComparison.OrdinalIgnoreCase));

        // With a blank code the first active language is always returned; with an unknown code
        // such as "xx" the result is null unless returnDefaultIfNotFound is true. If no language
        // is active the result is null.
        if (language == null && (string.IsNullOrWhiteSpace(languageCode) || returnDefaultIfNotFound))
            language = languages.FirstOrDefault(l => l.Active);

        return language;
    }

    /// <summary>
    /// 获取全部语言（按显示顺序）
    /// </summary>
    public virtual async Task<IList<Language>> GetAllLanguagesAsync(bool showHidden = false, int storeId = 0)
    {
        var query = _languageRepository.Table;
        if (!showHidden)
            query = query.Where(l => l.Active);
        if (storeId > 0)
            query = query.Where(l => _storeLanguageRepository.Table.Any(sl => sl.LanguageId == l.Id && sl.StoreId == storeId));

        // Ordering by Id after DisplayOrder makes ties stable, so the default language chosen in
        // GetLanguageByCodeAsync does not change between calls.
        return await query.OrderBy(l => l.DisplayOrder).ThenBy(l => l.Id).ToListAsync();
    }

    /// <summary>
    /// 获取用户可选语言（启用的语言）
    /// </summary>
    public virtual async Task<IList<UserLanguage>> GetUserLanguagesAsync()
    {
        // Uses the default arguments, so only active languages are offered and no store filter
        // applies.
        return (await GetAllLanguagesAsync())
            .Select(l => new UserLanguage { LanguageName = l.LanguageName, UniqueCode = l.UniqueCode })
            .ToList();
    }

    #endregion
}
