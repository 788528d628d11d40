using System.Threading.Tasks;

namespace Ellevik.Core.Events;

/// <summary>
/// 事件发布
/// </summary>
public partial interface IEventPublisher
{
    /// <summary>
    /// 发布事件（异步）
    /// </summary>
    Task PublishAsync<TEvent>(TEvent @event);

    /// <summary>
    /// 发布事件（同步）
    /// </summary>
    void Publish<TEvent>(TEvent @event);
}
