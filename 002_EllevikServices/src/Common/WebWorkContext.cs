using System;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Events;
using Ellevik.Services.Account;
using Ellevik.Services.Auth;
using Ellevik.Services.Localization;
using Microsoft.AspNetCore.Http;

namespace Ellevik.Services.Common;

/// <summary>
/// Represents the work context of the current request
/// </summary>
public partial class WebWorkContext : IWorkContext
{
    #region Fields

    /// <summary>
    /// Name of the cookie holding the site working language code
    /// </summary>
    private const string SiteLanguageCookieName = ".Ellevik.SiteLanguage";

    private readonly IAuthService _authService;
    private readonly IUserinfoService _userinfoService;
    private readonly ILanguageService _languageService;
    private readonly IStoreContext _storeContext;
    private readonly IEventPublisher _eventPublisher;
    private readonly IHttpContextAccessor _httpContextAccessor;

    private Userinfo _cachedUserinfo;
    private Language _cachedLanguage;
    private Language _cachedSiteLanguage;

    #endregion

    #region Ctor

    public WebWorkContext(IAuthService authService,
        IUserinfoService userinfoService,
        ILanguageService languageService,
        IStoreContext storeContext,
        IEventPublisher eventPublisher,
        IHttpContextAccessor httpContextAccessor)
    {
        _authService = authService;
        _userinfoService = userinfoService;
        _languageService = languageService;
        _storeContext = storeContext;
        _eventPublisher = eventPublisher;
        _httpContextAccessor = httpContextAccessor;
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Get an active language by Id
    /// </summary>
    protected virtual async Task<Language> GetActiveLanguageAsync(int languageId)
    {
        var language = languageId > 0 ? await _languageService.GetLanguageByIdAsync(languageId) : null;

        return language?.Active == true ? language : null;
    }

    /// <summary>
    /// Get the default language: the store's default language, else the first active language
    /// </summary>
    protected virtual async Task<Language> GetDefaultLanguageAsync()
    {
        return await GetActiveLanguageAsync((await _storeContext.GetCurrentStoreAsync())?.DefaultLanguageId ?? 0)
            ?? await _languageService.GetLanguageByCodeAsync();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Get the current (signed in) user
    /// </summary>
    public virtual async Task<Userinfo> GetCurrentUserinfoAsync()
    {
        return _cachedUserinfo ??= await _authService.GetAuthUserinfoAsync();
    }

    /// <summary>
    /// Get the working language of the back office: the user's language, else the default language
    /// </summary>
    public virtual async Task<Language> GetWorkingLanguageAsync()
    {
        if (_cachedLanguage != null)
            return _cachedLanguage;

        var userinfo = await GetCurrentUserinfoAsync();
        _cachedLanguage = await GetActiveLanguageAsync(userinfo?.LanguageId ?? 0) ?? await GetDefaultLanguageAsync();

        return _cachedLanguage;
    }

    /// <summary>
    /// Set the working language of the back office (saved on the user)
    /// </summary>
    public virtual async Task SetWorkingLanguageAsync(Language language)
    {
        var userinfo = await GetCurrentUserinfoAsync();
        if (userinfo != null)
        {
            userinfo.LanguageId = language?.Id ?? 0;
            await _userinfoService.UpdateUserinfoAsync(userinfo);
            await _eventPublisher.PublishAsync(new UserinfoChangeWorkingLanguageEvent { Userinfo = userinfo });
        }

        _cachedLanguage = language;
    }

    /// <summary>
    /// Get the working language of the public site: the language in the cookie, else the default language
    /// </summary>
    public virtual async Task<Language> GetSiteWorkingLanguageAsync()
    {
        if (_cachedSiteLanguage != null)
            return _cachedSiteLanguage;

        var code = _httpContextAccessor.HttpContext?.Request.Cookies[SiteLanguageCookieName];
        var language = string.IsNullOrEmpty(code) ? null : await _languageService.GetLanguageByCodeAsync(code);
        _cachedSiteLanguage = language?.Active == true ? language : await GetDefaultLanguageAsync();

        return _cachedSiteLanguage;
    }

    /// <summary>
    /// Set the working language of the public site (kept in a cookie)
    /// </summary>
    public virtual Task SetSiteWorkingLanguageAsync(Language language)
    {
        _httpContextAccessor.HttpContext?.Response.Cookies.Append(SiteLanguageCookieName, language.UniqueCode,
            new CookieOptions { HttpOnly = true, Expires = DateTimeOffset.UtcNow.AddYears(1) });
        _cachedSiteLanguage = language;

        return Task.CompletedTask;
    }

    #endregion
}
