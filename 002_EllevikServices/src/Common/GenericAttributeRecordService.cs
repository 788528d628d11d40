using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Common;
using Ellevik.Data;
using Ellevik.Services.Common.Parameters;

namespace Ellevik.Services.Common;

/// <summary>
/// Generic attribute service
/// </summary>
public class GenericAttributeRecordService : IGenericAttributeRecordService
{
    #region Fields

    private readonly IRepository<GenericAttributeRecord> _genericAttributeRecordRepository;
    private readonly IShortTermCacheManager _shortTermCacheManager;

    #endregion

    #region Ctor

    public GenericAttributeRecordService(IRepository<GenericAttributeRecord> genericAttributeRecordRepository,
        IShortTermCacheManager shortTermCacheManager)
    {
        _genericAttributeRecordRepository = genericAttributeRecordRepository;
        _shortTermCacheManager = shortTermCacheManager;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Deletes an attribute
    /// </summary>
    /// <param name="attribute">Attribute</param>
    public virtual async Task DeleteAttributeAsync(GenericAttributeRecord attribute)
    {
        await _genericAttributeRecordRepository.DeleteAsync(attribute);
    }

    /// <summary>
    /// Deletes an attributes
    /// </summary>
    /// <param name="attributes">Attributes</param>
    public virtual async Task DeleteAttributesAsync(IList<GenericAttributeRecord> attributes)
    {
        await _genericAttributeRecordRepository.DeleteAsync(attributes);
    }


    /// <summary>
    /// Inserts an attribute
    /// </summary>
    /// <param name="attribute">Attribute</param>
    public virtual async Task InsertAttributeAsync(GenericAttributeRecord attribute)
    {
        if (attribute is null)
        {
            throw new ArgumentNullException(nameof(attribute));
        }
        // Every insert stamps ModifiedUtc, replacing any value the caller set.
        attribute.ModifiedUtc = DateTime.UtcNow;
        await _genericAttributeRecordRepository.InsertAsync(attribute);
    }

    /// <summary>
    /// Updates the attribute
    /// </summary>
    /// <param name="attribute">Attribute</param>
    public virtual async Task UpdateAttributeAsync(GenericAttributeRecord attribute)
    {
        if (attribute is null)
        {
            throw new ArgumentNullException(nameof(attribute));
        }

        // Updates also overwrite ModifiedUtc with the current UTC time.
        attribute.ModifiedUtc = DateTime.UtcNow;
        await _genericAttributeRecordRepository.UpdateAsync(attribute);
    }


    /// <summary>
    /// Get attributes
    /// </summary>
    /// <param name="entityId">Entity identifier</param>
    /// <param name="keyGroup">Key group</param>
    /// <returns>Get attributes</returns>
    public virtual async Task<IList<GenericAttributeRecord>> GetAttributesForEntityAsync(int entityId, string keyGroup)
    {
        var query = _genericAttributeRecordRepository.Table.Where(ga =>
            ga.EntityId == entityId && ga.KeyGroup == keyGroup);

        // The query runs only on a cache miss. Results are cached per entityId and keyGroup.
        return await _shortTermCacheManager.GetAsync(async () => await query.ToListAsync(),
            EllevikCommonDefaults.GenericAttributeCacheKey, entityId, keyGroup);
    }

    /// <summary>
    /// Save attribute value
    /// </summary>
    /// <typeparam name="TPropType">Property type</typeparam>
    /// <param name="entity">Entity</param>
    /// <param name="key">Key</param>
    /// <param name="value">Value</param>
    /// <param name="attributeValueId">Attribute Value Id</param>
    /// <param name="storeId">Store Id</param>
    public virtual async Task SaveAttributeAsync<TPropType>(BaseEntity entity,
        string key, TPropType value,
        int attributeValueId = 0, int storeId = 0)
    {
        ArgumentNullException.ThrowIfNull(entity, nameof(entity));
        ArgumentNullException.ThrowIfNull(key, nameof(key));
        // The key group is the runtime type name, so a subclass instance reads and writes a
        // different group from its base type.
        var keyGroup = entity.GetType().Name;

        // The store match is exact. Store 0 holds the shared value and is not used as a fallback
        // for other stores.
        var props = (await GetAttributesForEntityAsync(entity.Id, keyGroup)).Where(x => x.StoreId == storeId).ToList();
        // Keys compare case-insensitively. If several keys differ only by case, the first one
        // returned wins.
        var prop = props.FirstOrDefault(ga => ga.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase));
        var valueStr = value.To<string>();


        if (prop is not null)
        {
            // An empty or whitespace value removes the attribute rather than storing a blank.
            if (string.IsNullOrWhiteSpace(valueStr))
            {
                await DeleteAttributeAsync(prop);
            }
            else
            {
                prop.Value = valueStr;
                prop.AttributeValueId = attributeValueId;
                await UpdateAttributeAsync(prop);
            }
        }
        else
        {
            // There is nothing to store, so no blank row is created.
            if (string.IsNullOrWhiteSpace(valueStr))
                return;
            prop = new GenericAttributeRecord
            {
                EntityId = entity.Id,
                Key = key,
                KeyGroup = keyGroup,
                Value = valueStr,
                AttributeValueId = attributeValueId,
                StoreId = storeId
            };
            await InsertAttributeAsync(prop);
        }
    }

    /// <summary>
    /// Get an attribute of an entity
    /// </summary>
    /// <typeparam name="TPropType">Value type</typeparam>
    /// <param name="entity">Entity</param>
    /// <param name="key">Key</param>
    /// <param name="storeId">Load a value specific for a certain store; pass 0 to load a value shared for all stores</param>
    /// <param name="defaultValue">Default value</param>
    /// <returns>Attribute</returns>
    public virtual async Task<TPropType> GetAttributeAsync<TPropType>(BaseEntity entity, string key,
        int storeId = 0, TPropType defaultValue = default)
    {
        if (entity == null)
            throw new ArgumentNullException(nameof(entity));

        var keyGroup = entity.GetType().Name;

        var attributes = await GetAttributesForEntityAsync(entity.Id, keyGroup);

        if (attributes is null)
            return defaultValue;
        attributes = attributes.Where(x => x.StoreId == storeId).ToList();

        if (!attributes.Any())
            return defaultValue;

        var prop = attributes.FirstOrDefault(ga =>
            ga.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase));

        // A stored empty value reads as the default, which matches how saving an empty value
        // deletes the row.
        if (prop is null || string.IsNullOrEmpty(prop.Value))
            return defaultValue;

        return prop.Value.To<TPropType>();
    }

    /// <summary>
    /// Get an attribute of an entity
    /// </summary>
    /// <typeparam name="TEntity">Entity type</typeparam>
    /// <typeparam name="TPropType">Value type</typeparam>
    /// <param name="entityId">Entity identifier</param>
    /// <param name="key">Key</param>
    /// <param name="storeId">Load a value specific for a certain store; pass 0 to load a value shared for all stores</param>
    /// <param name="defaultValue">Default value</param>
    /// <returns>Attribute</returns>
    public virtual async Task<TPropType> GetAttributeAsync<TEntity, TPropType>(int entityId,
        string key, int storeId = 0, TPropType defaultValue = default) where TEntity : BaseEntity
    {
        // This instance only supplies the type name used as the key group. TEntity needs a public
        // parameterless constructor, or Activator throws.
        var entity = (TEntity)Activator.CreateInstance(typeof(TEntity));
        entity.Id = entityId;
        return await GetAttributeAsync(entity, key, storeId, defaultValue);
    }

    /// <summary>
    /// Gets GenericAttribute List
    /// </summary>
    /// <param name="entityId">EntityId</param>
    /// <param name="keyGroup">KeyGroup</param>
    /// <returns>Attributes List</returns>
    public virtual async Task<Dictionary<string, string>> GetAttributeValuesAsync(int entityId,
        string keyGroup)
    {
        var dic = new Dictionary<string, string>();
        foreach (var attribute in await GetAttributesForEntityAsync(entityId, keyGroup))
        {
            // Records from all stores are merged. For a key seen more than once, the first in
            // query order is kept and the rest are dropped. Keys here compare case-sensitively.
            if (!dic.ContainsKey(attribute.Key))
            {
                dic.Add(attribute.Key, attribute.Value);
            }
        }

        return dic;
    }

    /// <summary>
    /// Update Keys
    /// </summary>
    /// <param name="keyGroup">keyGroup</param>
    /// <param name="key">key</param>
    /// <param name="original_key">original_key</param>
    public virtual async Task UpdateKeysAsync(string keyGroup, string key, string original_key)
    {
        // This renames the key for every entity and every store in the group, not for one entity.
        // Callers name the group in lower case ("contract") while records keep the entity name
        // ("Contract"), so the group is compared without case.
        var attributeRecords = await _genericAttributeRecordRepository.Table
            .Where(m => m.KeyGroup.ToLower() == keyGroup.ToLower())
            .Where(m => m.Key.Equals(original_key))
            .OrderBy(m => m.Id)
            .ToListAsync();
        foreach (var attributeRecord in attributeRecords)
        {
            attributeRecord.Key = key;
        }

        await _genericAttributeRecordRepository.UpdateAsync(attributeRecords);
    }

    #endregion
}
