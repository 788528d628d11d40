using StackExchange.Redis;
using Xunit;

namespace Ellevik.Tests;

/// <summary>
/// The cache jobs with the distributed cache on Redis: cached entries land in redis-server and clearcache
/// empties them. Runs in a test run of its own (.ci/run) with DistributedCacheConfig__Enabled=true and
/// DistributedCacheConfig__DistributedCacheType=Redis, since the engine is one per process.
/// </summary>
[Collection("app")]
[Trait("Category", "Redis")]
public class RedisCacheTests(AppFixture app)
{
    [Fact]
    public async Task CachedEntriesAreInRedis_AndClearCacheEmptiesThem()
    {
        await using var redis = await ConnectionMultiplexer.ConnectAsync("127.0.0.1:6379,allowAdmin=true");
        var server = redis.GetServer(redis.GetEndPoints()[0]);
        await app.Admin.GetJsonAsync("api/localization/localeresource");
        Assert.NotEmpty(server.Keys(pattern: "Ellevik*"));

        Assert.Equal(200, (int)(await app.Admin.GetJsonAsync("api/systems/common/clearcache"))["code"]);
        Assert.Empty(server.Keys(pattern: "Ellevik*"));
    }
}
