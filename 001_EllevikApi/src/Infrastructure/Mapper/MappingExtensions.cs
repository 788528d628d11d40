/*
 * Converts between entities, API models and settings through the shared mapper, either creating a
 * new destination or filling an existing one; which members move depends on the registered maps.
 */
using Ellevik.Api.Framework.Models;
using Ellevik.Core;
using Ellevik.Core.Configuration;

namespace Ellevik.Api.Infrastructure.Mapper;

/// <summary>
/// 实体、模型与设置之间的映射扩展
/// </summary>
public static partial class MappingExtensions
{
    #region Utilities

    /// <summary>
    /// 映射为新对象
    /// </summary>
    private static TDestination Map<TDestination>(object source)
    {
        // Maps from the source's runtime type, so the map for the actual derived class is used; a
        // null source throws at GetType.
        return (TDestination)AutoMapperConfiguration.Mapper.Map(source, source.GetType(), typeof(TDestination));
    }

    /// <summary>
    /// 映射到已有对象
    /// </summary>
    private static TDestination MapTo<TDestination>(object source, TDestination destination)
    {
        // The destination's runtime type picks the map too, and the destination is returned after
        // being filled.
        return (TDestination)AutoMapperConfiguration.Mapper.Map(source, destination, source.GetType(), destination.GetType());
    }

    #endregion

    #region Methods

    /// <summary>
    /// 模型转为新实体
    /// </summary>
    public static TEntity ToEntity<TEntity>(this BaseEllevikModel model) where TEntity : BaseEntity
    {
        return Map<TEntity>(model);
    }

    /// <summary>
    /// 模型复制到已有实体
    /// </summary>
    public static TEntity ToEntity<TEntity, TModel>(this TModel model, TEntity entity)
        where TEntity : BaseEntity where TModel : BaseEllevikModel
    {
        // With maps made by CreateEntityMap the existing entity keeps its Id and Gid while other
        // matching members are overwritten.
        return MapTo(model, entity);
    }

    /// <summary>
    /// 实体转为新模型
    /// </summary>
    public static TModel ToModel<TModel>(this BaseEntity entity) where TModel : BaseEllevikModel
    {
        return Map<TModel>(entity);
    }

    /// <summary>
    /// 实体复制到已有模型
    /// </summary>
    public static TModel ToModel<TEntity, TModel>(this TEntity entity, TModel model)
        where TEntity : BaseEntity where TModel : BaseEllevikModel
    {
        return MapTo(entity, model);
    }

    /// <summary>
    /// 设置模型复制到已有设置
    /// </summary>
    public static TSettings ToSettings<TSettings, TModel>(this TModel model, TSettings settings)
        where TSettings : ISettings where TModel : ISettingsModel
    {
        // Settings maps have no exclusions, so every matching member of the settings object is
        // overwritten.
        return MapTo(model, settings);
    }

    /// <summary>
    /// 设置转为新设置模型
    /// </summary>
    public static TModel ToSettingsModel<TModel>(this ISettings settings) where TModel : ISettingsModel
    {
        return Map<TModel>(settings);
    }

    #endregion
}
