using System.Threading.Tasks;

namespace Ellevik.Services.Events;

public partial interface IConsumer<T>
{
    /// <summary>
    /// Handle event
    /// </summary>
    /// <param name="eventMessage">Event message</param>
    Task HandleEventAsync(T eventMessage);
}
