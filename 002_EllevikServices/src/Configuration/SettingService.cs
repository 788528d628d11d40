/*
 * Keeps each settings-class property as its own Setting row named "classname.propertyname" in
 * lowercase, tagged with a store Id where 0 means the shared value. Every read goes through
 * GetAllSettingsAsync, which loads the whole table into the static cache once, and lookups then
 * filter that list in memory. Writes go to the repository and then call ClearCacheAsync, whose
 * prefix also covers the all-settings key, so the next read reloads the table. Whole-class saves
 * pass clearCache as false for each property and clear once at the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Configuration;
using Ellevik.Core.Domain.Configuration;
using Ellevik.Data;

namespace Ellevik.Services.Configuration;

/// <summary>
/// 设置服务：设置类的每个属性存为一行，名称为"设置类名.属性名"（小写）
/// </summary>
public partial class SettingService : ISettingService
{
    #region Fields

    private readonly IRepository<Setting> _settingRepository;
    private readonly IStaticCacheManager _staticCacheManager;

    /// <summary>
    /// 全部设置的缓存键
    /// </summary>
    private static CacheKey SettingsAllCacheKey => new("Ellevik.setting.all", EllevikEntityCacheDefaults<Setting>.Prefix);

    #endregion

    #region Ctor

    public SettingService(IRepository<Setting> settingRepository,
        IStaticCacheManager staticCacheManager)
    {
        _settingRepository = settingRepository;
        _staticCacheManager = staticCacheManager;
    }

    #endregion

    #region Utilities

    /// <summary>
    /// 按类型转换后保存设置值（新增或更新）
    /// </summary>
    protected virtual async Task SetSettingAsync(Type type, string key, object value, int storeId, bool clearCache)
    {
        // Lowercasing here matches GetSettingAsync, so "OrderSettings.MinTotal" and
        // "ordersettings.mintotal" reach the same row.
        key = key.Trim().ToLowerInvariant();
        // The converter comes from the declared type, not the value's runtime type, and the
        // invariant culture keeps 1.5 stored as "1.5" whatever the server culture. A null
        // conversion result is stored as an empty string.
        var valueStr = TypeDescriptor.GetConverter(type).ConvertToInvariantString(value) ?? string.Empty;

        // The lookup matches the exact store Id with no shared fallback, so saving for store 3
        // adds a store-3 row and leaves the shared row untouched.
        var setting = await GetSettingAsync(key, storeId);
        if (setting != null)
        {
            setting.Value = valueStr;
            // The return stops the insert below from adding a second row with the same name and
            // store.
            await UpdateSettingAsync(setting, clearCache);
            return;
        }

        // With clearCache false, the cached list does not hold this new row until the caller
        // clears the cache.
        await _settingRepository.InsertAsync(new Setting { Name = key, Value = valueStr, StoreId = storeId });
        if (clearCache)
            await ClearCacheAsync();
    }

    /// <summary>
    /// 可读写且能与字符串互转的属性
    /// </summary>
    protected static IEnumerable<PropertyInfo> GetSettingProperties(Type type)
    {
        // Properties whose type cannot be converted from a string are left out of both loading and
        // saving, so they are never persisted.
        return type.GetProperties().Where(p => p.CanRead && p.CanWrite
            && TypeDescriptor.GetConverter(p.PropertyType).CanConvertFrom(typeof(string)));
    }

    #endregion

    #region Methods

    /// <summary>
    /// 按Id获取设置
    /// </summary>
    public virtual async Task<Setting> GetSettingByIdAsync(int settingId)
    {
        return await _settingRepository.GetByIdAsync(settingId, cache => default);
    }

    /// <summary>
    /// 更新设置
    /// </summary>
    public virtual async Task UpdateSettingAsync(Setting setting, bool clearCache = true)
    {
        // clearCache false lets batch callers clear the cache once at the end instead of once per
        // row.
        await _settingRepository.UpdateAsync(setting);
        if (clearCache)
            await ClearCacheAsync();
    }

    /// <summary>
    /// 删除设置
    /// </summary>
    public virtual async Task DeleteSettingAsync(Setting setting)
    {
        await _settingRepository.DeleteAsync(setting);
        await ClearCacheAsync();
    }

    /// <summary>
    /// 删除设置列表
    /// </summary>
    public virtual async Task DeleteSettingsAsync(IList<Setting> settings)
    {
        await _settingRepository.DeleteAsync(settings);
        await ClearCacheAsync();
    }

    /// <summary>
    /// 按名称获取设置；loadSharedValueIfNotFound 时站点没有则取共享（站点 0）的值
    /// </summary>
    public virtual async Task<Setting> GetSettingAsync(string key, int storeId = 0, bool loadSharedValueIfNotFound = false)
    {
        // Returning early on a null or empty key avoids calling Trim on null.
        if (string.IsNullOrEmpty(key))
            return null;

        key = key.Trim().ToLowerInvariant();
        var settings = await GetAllSettingsAsync();

        // An exact store match wins. The shared row is tried only when asked for and the store Id
        // is above 0, because with store Id 0 the first lookup already is the shared one. For
        // example, with rows for store 0 and store 2, store 5 gets the store-0 row with fallback
        // and null without it.
        return settings.FirstOrDefault(s => s.Name == key && s.StoreId == storeId)
            ?? (loadSharedValueIfNotFound && storeId > 0 ? settings.FirstOrDefault(s => s.Name == key && s.StoreId == 0) : null);
    }

    /// <summary>
    /// 按名称获取设置值，没有时为默认值
    /// </summary>
    public virtual async Task<T> GetSettingByKeyAsync<T>(string key, T defaultValue = default, int storeId = 0, bool loadSharedValueIfNotFound = false)
    {
        var setting = await GetSettingAsync(key, storeId, loadSharedValueIfNotFound);

        // A missing row yields defaultValue, but an existing row with an empty value is still
        // passed to To<T>.
        return setting == null ? defaultValue : setting.Value.To<T>();
    }

    /// <summary>
    /// 保存设置值
    /// </summary>
    public virtual async Task SetSettingAsync<T>(string key, T value, int storeId = 0, bool clearCache = true)
    {
        await SetSettingAsync(typeof(T), key, value, storeId, clearCache);
    }

    /// <summary>
    /// 获取全部设置（经静态缓存）
    /// </summary>
    public virtual async Task<IList<Setting>> GetAllSettingsAsync()
    {
        var key = _staticCacheManager.PrepareKeyForDefaultCache(SettingsAllCacheKey);

        // This is a single query over the whole table, ordered by name then store Id, and every
        // name lookup scans the resulting list.
        return await _staticCacheManager.GetAsync<IList<Setting>>(key, async () =>
            await _settingRepository.Table.OrderBy(s => s.Name).ThenBy(s => s.StoreId).ToListAsync());
    }

    /// <summary>
    /// 设置是否存在
    /// </summary>
    public virtual async Task<bool> SettingExistsAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0)
        where T : ISettings, new()
    {
        // Existence is checked for the exact store only; a shared row does not count for a store
        // above 0.
        return await GetSettingAsync(GetSettingKey(settings, keySelector), storeId) != null;
    }

    /// <summary>
    /// 加载设置类
    /// </summary>
    public virtual async Task<T> LoadSettingAsync<T>(int storeId = 0) where T : ISettings, new()
    {
        return (T)await LoadSettingAsync(typeof(T), storeId);
    }

    /// <summary>
    /// 加载设置类：按属性读取设置行（站点没有时取共享值），没有的属性保持默认
    /// </summary>
    public virtual async Task<ISettings> LoadSettingAsync(Type type, int storeId = 0)
    {
        // The non-generic overload needs a parameterless constructor and has no new() constraint
        // to enforce it. Properties without a row keep their initializer values.
        var settings = Activator.CreateInstance(type);

        foreach (var prop in GetSettingProperties(type))
        {
            // The fallback lets a store-specific row override the shared one, with the shared
            // value used otherwise.
            var setting = await GetSettingAsync($"{type.Name}.{prop.Name}", storeId, true);
            if (setting == null)
                continue;

            var converter = TypeDescriptor.GetConverter(prop.PropertyType);
            // A stored string that no longer converts is skipped, and the property keeps its
            // default instead of throwing.
            if (!converter.IsValid(setting.Value))
                continue;

            prop.SetValue(settings, converter.ConvertFromInvariantString(setting.Value));
        }

        // The result is null if the type does not implement ISettings.
        return settings as ISettings;
    }

    /// <summary>
    /// 保存设置类的全部属性
    /// </summary>
    public virtual async Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : ISettings, new()
    {
        // The name comes from typeof(T), so a subclass passed as its base type is saved only with
        // the base class's properties and name.
        foreach (var prop in GetSettingProperties(typeof(T)))
            await SetSettingAsync(prop.PropertyType, $"{typeof(T).Name}.{prop.Name}", prop.GetValue(settings), storeId, false);

        await ClearCacheAsync();
    }

    /// <summary>
    /// 保存设置类的一个属性
    /// </summary>
    public virtual async Task SaveSettingAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0, bool clearCache = true)
        where T : ISettings, new()
    {
        var value = keySelector.Compile()(settings);
        await SetSettingAsync(typeof(TPropType), GetSettingKey(settings, keySelector), value, storeId, clearCache);
    }

    /// <summary>
    /// 按站点保存或删除设置类的一个属性
    /// </summary>
    public virtual async Task SaveSettingOverridablePerStoreAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector,
        bool overrideForStore, int storeId = 0, bool clearCache = true) where T : ISettings, new()
    {
        // Store 0 always saves because it holds the base value. For another store, turning the
        // override off deletes that store's row, so loads fall back to the shared value.
        if (overrideForStore || storeId == 0)
            await SaveSettingAsync(settings, keySelector, storeId, clearCache);
        else
            await DeleteSettingAsync(settings, keySelector, storeId);
    }

    /// <summary>
    /// 删除设置类的全部设置
    /// </summary>
    public virtual async Task DeleteSettingAsync<T>() where T : ISettings, new()
    {
        // The trailing dot keeps "ordersettings." from matching rows of a class such as
        // "ordersettingsextra". Rows for every store are removed.
        var prefix = $"{typeof(T).Name}.".ToLowerInvariant();
        var settings = (await GetAllSettingsAsync()).Where(s => s.Name.StartsWith(prefix)).ToList();

        // The cache is cleared even when no rows matched.
        await DeleteSettingsAsync(settings);
    }

    /// <summary>
    /// 删除设置类一个属性的设置
    /// </summary>
    public virtual async Task DeleteSettingAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0)
        where T : ISettings, new()
    {
        var setting = await GetSettingAsync(GetSettingKey(settings, keySelector), storeId);
        if (setting != null)
            await DeleteSettingAsync(setting);
    }

    /// <summary>
    /// 清除设置缓存
    /// </summary>
    public virtual async Task ClearCacheAsync()
    {
        // SettingsAllCacheKey is built with this prefix, so this removal also drops the cached
        // full list.
        await _staticCacheManager.RemoveByPrefixAsync(EllevikEntityCacheDefaults<Setting>.Prefix);
    }

    /// <summary>
    /// 设置名称："设置类名.属性名"（小写）
    /// </summary>
    public virtual string GetSettingKey<TSettings, T>(TSettings settings, Expression<Func<TSettings, T>> keySelector)
        where TSettings : ISettings, new()
    {
        // Only a selector whose body is a property access passes. A method call, a field, or a
        // boxing conversion throws.
        if (keySelector.Body is not MemberExpression { Member: PropertyInfo propInfo })
            throw new ArgumentException($"Expression '{keySelector}' refers to a method, not a property.");

        // This uses the same "type name dot property name" pattern as LoadSettingAsync, so both
        // paths address the same rows.
        return $"{typeof(TSettings).Name}.{propInfo.Name}".ToLowerInvariant();
    }

    #endregion
}
