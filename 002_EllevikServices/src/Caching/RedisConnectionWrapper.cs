using System;
using System.Net;
using System.Threading.Tasks;
using Ellevik.Core.Configuration;
using StackExchange.Redis;

namespace Ellevik.Services.Caching;

/// <summary>
/// Represents the Redis connection (one multiplexer, connected on first use)
/// </summary>
public partial class RedisConnectionWrapper : IRedisConnectionWrapper
{
    #region Fields

    private readonly Lazy<Task<ConnectionMultiplexer>> _connection;

    #endregion

    #region Ctor

    public RedisConnectionWrapper(AppSettings appSettings)
    {
        var options = ConfigurationOptions.Parse(appSettings.Get<DistributedCacheConfig>().ConnectionString);
        //flushing the database needs admin commands
        options.AllowAdmin = true;
        _connection = new Lazy<Task<ConnectionMultiplexer>>(() => ConnectionMultiplexer.ConnectAsync(options));
    }

    #endregion

    #region Methods

    /// <summary>
    /// Get the Redis database
    /// </summary>
    public virtual async Task<IDatabase> GetDatabaseAsync()
    {
        return (await _connection.Value).GetDatabase();
    }

    /// <summary>
    /// Get the server of an end point
    /// </summary>
    public virtual async Task<IServer> GetServerAsync(EndPoint endPoint)
    {
        return (await _connection.Value).GetServer(endPoint);
    }

    /// <summary>
    /// Get all end points of the connection
    /// </summary>
    public virtual async Task<EndPoint[]> GetEndPointsAsync()
    {
        return (await _connection.Value).GetEndPoints();
    }

    /// <summary>
    /// Delete all keys of the database on every primary server
    /// </summary>
    public virtual async Task FlushDatabaseAsync()
    {
        var database = await GetDatabaseAsync();
        foreach (var endPoint in await GetEndPointsAsync())
        {
            var server = await GetServerAsync(endPoint);
            if (!server.IsReplica)
                await server.FlushDatabaseAsync(database.Database);
        }
    }

    #endregion
}
