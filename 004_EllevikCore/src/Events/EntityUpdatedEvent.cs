namespace Ellevik.Core.Events;

/// <summary>
/// 实体已更新事件
/// </summary>
public partial class EntityUpdatedEvent<T> where T : BaseEntity
{
    public EntityUpdatedEvent(T entity)
    {
        Entity = entity;
    }

    /// <summary>
    /// 实体
    /// </summary>
    public T Entity { get; }
}
