/*
 * Delivers an event to the consumers registered for its type, resolving them from the engine's
 * service container on each publish and calling them one after another. PublishAsync awaits each
 * handler, while Publish blocks on each handler's task. An exception from a handler is caught and
 * handed to the logger, and it never reaches the caller.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core.Events;
using Ellevik.Core.Infrastructure;
using Ellevik.Services.Logging;

namespace Ellevik.Services.Events;

/// <summary>
/// Represents event publisher
/// </summary>
public class EventPublisher : IEventPublisher
{
    /// <summary>
    /// Publish event for async processing
    /// </summary>
    /// <typeparam name="TEvent">Type of event</typeparam>
    /// <param name="event">Event</param>
    public virtual async Task PublishAsync<TEvent>(TEvent @event)
    {
        // ToList takes a snapshot of the resolved consumers before the loop starts.
        var consumers = EngineContext.Current.ResolveAll<IConsumer<TEvent>>().ToList();
        foreach (var consumer in consumers)
        {
            try
            {
                await consumer.HandleEventAsync(@event);
            }
            catch (Exception exception)
            {
                // The inner try with an empty catch stops a failure in resolving the logger or
                // writing the entry from escaping the publish call.
                try
                {
                    var logger = EngineContext.Current.Resolve<ILogger>();
                    if (logger == null)
                        return;

                    await logger.ErrorAsync(exception.Message, exception);
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// Publish event for sync processing
    /// </summary>
    /// <typeparam name="TEvent">Type of event</typeparam>
    /// <param name="event">Event</param>
    public virtual void Publish<TEvent>(TEvent @event)
    {
        var consumers = EngineContext.Current.ResolveAll<IConsumer<TEvent>>().ToList();
        foreach (var consumer in consumers)
        {
            try
            {
                // Wait blocks the calling thread until the handler finishes. A handler failure
                // arrives wrapped in an AggregateException, so the message logged is that
                // wrapper's message.
                consumer.HandleEventAsync(@event).Wait();
            }
            catch (Exception exception)
            {
                try
                {
                    var logger = EngineContext.Current.Resolve<ILogger>();
                    if (logger == null)
                        return;

                    logger.Error(exception.Message, exception);
                }
                catch
                {
                }
            }
        }
    }
}
