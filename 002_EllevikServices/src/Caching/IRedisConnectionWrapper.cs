using System.Net;
using System.Threading.Tasks;
using StackExchange.Redis;

namespace Ellevik.Services.Caching;

/// <summary>
/// Represents the Redis connection
/// </summary>
public partial interface IRedisConnectionWrapper
{
    /// <summary>
    /// Get the Redis database
    /// </summary>
    Task<IDatabase> GetDatabaseAsync();

    /// <summary>
    /// Get the server of an end point
    /// </summary>
    Task<IServer> GetServerAsync(EndPoint endPoint);

    /// <summary>
    /// Get all end points of the connection
    /// </summary>
    Task<EndPoint[]> GetEndPointsAsync();

    /// <summary>
    /// Delete all keys of the database
    /// </summary>
    Task FlushDatabaseAsync();
}
