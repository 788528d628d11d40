namespace Ellevik.Core.Events;

/// <summary>
/// 实体已删除事件
/// </summary>
public partial class EntityDeletedEvent<T> where T : BaseEntity
{
    public EntityDeletedEvent(T entity)
    {
        Entity = entity;
    }

    /// <summary>
    /// 实体
    /// </summary>
    public T Entity { get; }
}
