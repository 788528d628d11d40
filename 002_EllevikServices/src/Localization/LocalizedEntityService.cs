/*
 * Reads and writes entity property translations as LocalizedProperty rows. Each row is identified
 * by entity id, language id, key group (the entity type name) and key (the member name). Reads
 * return the stored text or null. Saves delete, update or insert a row depending on whether the
 * new value is blank and whether a row already exists.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Localization;
using Ellevik.Data;

namespace Ellevik.Services.Localization;

/// <summary>
/// 本地化实体服务
/// </summary>
public partial class LocalizedEntityService : ILocalizedEntityService
{
    #region Fields

    private readonly IRepository<LocalizedProperty> _localizedPropertyRepository;

    #endregion

    #region Ctor

    public LocalizedEntityService(IRepository<LocalizedProperty> localizedPropertyRepository)
    {
        _localizedPropertyRepository = localizedPropertyRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// 获取本地化值，没有时为 null
    /// </summary>
    public virtual async Task<string> GetLocalizedValueAsync(int languageId, int entityId, string localeKeyGroup, string localeKey)
    {
        // All four keys must match exactly; when no row exists, the result is null.
        return await _localizedPropertyRepository.Table
            .Where(lp => lp.LanguageId == languageId && lp.EntityId == entityId && lp.LocaleKeyGroup == localeKeyGroup && lp.LocaleKey == localeKey)
            .Select(lp => lp.LocaleValue)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// 保存本地化值：空值删除已有行，否则新增或更新
    /// </summary>
    public virtual async Task SaveLocalizedValueAsync<T, TPropType>(T entity, Expression<Func<T, TPropType>> keySelector, TPropType localeValue, int languageId)
        where T : BaseEntity, ILocalizedEntity
    {
        // Any member expression is accepted here, fields included. GetLocalizedAsync only reads
        // properties, so a field key saved here is never read back by it.
        if (keySelector.Body is not MemberExpression member)
            throw new ArgumentException($"Expression '{keySelector}' refers to a method, not a property.");

        var localeKeyGroup = typeof(T).Name;
        var localeKey = member.Member.Name;
        // Values of every property type are stored as text and converted back to the property type
        // when read.
        var value = localeValue.To<string>();

        var prop = await _localizedPropertyRepository.Table
            .FirstOrDefaultAsync(lp => lp.EntityId == entity.Id && lp.LanguageId == languageId
                && lp.LocaleKeyGroup == localeKeyGroup && lp.LocaleKey == localeKey);

        // A blank or whitespace-only value deletes an existing row and never inserts one; for
        // example, saving "  " with no stored row does nothing. An equal value causes no write.
        if (prop != null)
        {
            if (string.IsNullOrWhiteSpace(value))
                await _localizedPropertyRepository.DeleteAsync(prop);
            else if (prop.LocaleValue != value)
            {
                prop.LocaleValue = value;
                await _localizedPropertyRepository.UpdateAsync(prop);
            }
        }
        else if (!string.IsNullOrWhiteSpace(value))
        {
            await _localizedPropertyRepository.InsertAsync(new LocalizedProperty
            {
                EntityId = entity.Id,
                LanguageId = languageId,
                LocaleKeyGroup = localeKeyGroup,
                LocaleKey = localeKey,
                LocaleValue = value
            });
        }
    }

    #endregion
}
