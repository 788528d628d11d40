using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Common;
using Ellevik.Core;
using Ellevik.Data;
using Ellevik.Services.Common.Parameters;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace Ellevik.Services.Common;

/// <summary>
/// Generic attribute service
/// </summary>
public partial interface IGenericAttributeRecordService
{
    /// <summary>
    /// Deletes an attribute
    /// </summary>
    /// <param name="attribute">Attribute</param>
    Task DeleteAttributeAsync(GenericAttributeRecord attribute);

    /// <summary>
    /// Deletes an attributes
    /// </summary>
    /// <param name="attributes">Attributes</param>
    Task DeleteAttributesAsync(IList<GenericAttributeRecord> attributes);

    /// <summary>
    /// Inserts an attribute
    /// </summary>
    /// <param name="attribute">Attribute</param>
    Task InsertAttributeAsync(GenericAttributeRecord attribute);

    /// <summary>
    /// Updates the attribute
    /// </summary>
    /// <param name="attribute">Attribute</param>
    Task UpdateAttributeAsync(GenericAttributeRecord attribute);

    /// <summary>
    /// Get attributes
    /// </summary>
    /// <param name="entityId">Entity identifier</param>
    /// <param name="keyGroup">Key group</param>
    /// <returns>Get attributes</returns>
    Task<IList<GenericAttributeRecord>> GetAttributesForEntityAsync(int entityId, string keyGroup);

    /// <summary>
    /// Save attribute value
    /// </summary>
    /// <typeparam name="TPropType">Property type</typeparam>
    /// <param name="entity">Entity</param>
    /// <param name="key">Key</param>
    /// <param name="value">Value</param>
    /// <param name="attributeValueId">Attribute Value Id</param>
    /// <param name="storeId">Store Id</param>
    Task SaveAttributeAsync<TPropType>(BaseEntity entity, string key, TPropType value, int attributeValueId = 0, int storeId = 0);

    /// <summary>
    /// Get an attribute of an entity
    /// </summary>
    /// <typeparam name="TPropType">Value type</typeparam>
    /// <param name="entity">Entity</param>
    /// <param name="key">Key</param>
    /// <param name="storeId">Load a value specific for a certain store; pass 0 to load a value shared for all stores</param>
    /// <param name="defaultValue">Default value</param>
    /// <returns>Attribute</returns>
    Task<TPropType> GetAttributeAsync<TPropType>(BaseEntity entity, string key, int storeId = 0, TPropType defaultValue = default);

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
    Task<TPropType> GetAttributeAsync<TEntity, TPropType>(int entityId, string key, int storeId = 0, TPropType defaultValue = default) where TEntity : BaseEntity;

    /// <summary>
    /// Gets GenericAttribute List
    /// </summary>
    /// <param name="entityId">EntityId</param>
    /// <param name="keyGroup">KeyGroup</param>
    /// <returns>Attributes List</returns>
    Task<Dictionary<string, string>> GetAttributeValuesAsync(int entityId, string keyGroup);

    /// <summary>
    /// Update Keys
    /// </summary>
    /// <param name="keyGroup">keyGroup</param>
    /// <param name="key">key</param>
    /// <param name="original_key">original_key</param>
    Task UpdateKeysAsync(string keyGroup, string key, string original_key);
}
