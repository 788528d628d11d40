using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Domain.Stores;

namespace Ellevik.Services.Customers;

/// <summary>
/// Represents default values related to customer services
/// </summary>
public static partial class EllevikCustomerProductDefaults
{
    /// <summary>
    /// Gets a key to cache the customer product list
    /// </summary>
    public static CacheKey CustomerProductListCacheKey => new("Ellevik.customerproduct.list.{0}-{1}", CustomerProductListPrefix);

    /// <summary>
    /// Gets a key pattern to clear cache
    /// </summary>
    public static string CustomerProductListPrefix => "Ellevik.customerproduct.list.{0}";
}
