using Ellevik.Core.Caching;

namespace Ellevik.Services.NewsCenter;

/// <summary>
/// The prefix stops after the news id, so clearing it drops that item's counts for every store and
/// approval setting.
/// </summary>
public static class EllevikNewsDefaults {
    /// <summary>
    /// Gets a key to cache news comments number
    /// </summary>
    /// <remarks>
    /// {0} : News id
    /// {1} : Store id
    /// {2} : Approved comments only?
    /// </remarks>
    public static CacheKey NewsCommentsNumberCacheKey =>
        new("Ellevik.newsitem.comments.number.{0}-{1}-{2}", NewsCommentsNumberPrefix);

    /// <summary>
    /// Gets a key pattern to clear cache for news comments number
    /// </summary>
    public static string NewsCommentsNumberPrefix => "Ellevik.newsitem.comments.number.{0}";
}
