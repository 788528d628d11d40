using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Localization;

namespace Ellevik.Services.Localization;

/// <summary>
/// 本地化实体服务接口
/// </summary>
public partial interface ILocalizedEntityService
{
    /// <summary>
    /// 获取本地化值，没有时为 null
    /// </summary>
    /// <param name="languageId">语言Id</param>
    /// <param name="entityId">实体Id</param>
    /// <param name="localeKeyGroup">键组（实体类型名）</param>
    /// <param name="localeKey">键（属性名）</param>
    Task<string> GetLocalizedValueAsync(int languageId, int entityId, string localeKeyGroup, string localeKey);

    /// <summary>
    /// 保存本地化值（空值删除）
    /// </summary>
    /// <param name="entity">实体</param>
    /// <param name="keySelector">属性选择</param>
    /// <param name="localeValue">本地化值</param>
    /// <param name="languageId">语言Id</param>
    Task SaveLocalizedValueAsync<T, TPropType>(T entity, Expression<Func<T, TPropType>> keySelector, TPropType localeValue, int languageId)
        where T : BaseEntity, ILocalizedEntity;
}
