namespace Ellevik.Core.Events;

/// <summary>
/// 实体已新增事件
/// </summary>
public partial class EntityInsertedEvent<T> where T : BaseEntity
{
    public EntityInsertedEvent(T entity)
    {
        Entity = entity;
    }

    /// <summary>
    /// 实体
    /// </summary>
    public T Entity { get; }
}
