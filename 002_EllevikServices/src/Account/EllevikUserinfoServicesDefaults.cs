using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Account;

namespace Ellevik.Services.Account;

/// <summary>
/// Represents default values related to userinfo services
/// </summary>
public static class EllevikUserinfoServicesDefaults {
    /// <summary>
    /// Gets a password salt key size
    /// </summary>
    public static int PasswordSaltKeySize => 5;

    /// <summary>
    /// Gets a Userinfo username length
    /// </summary>
    public static int UserinfoUsernameLength => 100;

    /// <summary>
    /// Gets a default value specifying the password format
    /// </summary>
    public static string DefaultHashedPasswordFormat => "SHA512";

    /// <summary>
    /// Gets a name of the userinfo attribute
    /// </summary>
    public static string UserinfoAttributePrefix => "userinfo_attribute_";

    #region Caching defaults
    #region Userinfo

    /// <summary>
    /// Gets a key for Userinfo by system name
    /// </summary>
    /// <remarks>
    /// {0} : system name
    /// </remarks>
    public static CacheKey UserinfoBySystemNameCacheKey => new("Ellevik.userinfo.bysystemname.{0}");

    /// <summary>
    /// Gets a key for Userinfo by GUID
    /// </summary>
    /// <remarks>
    /// {0} : userinfo GUID
    /// </remarks>
    public static CacheKey UserinfoByGuidCacheKey => new("Ellevik.userinfo.byguid.{0}");

    /// <summary>
    /// Gets a key for Userinfos by userinfo attribute
    /// </summary>
    /// <remarks>
    /// {0} : userinfo attribute identifier
    /// </remarks>
    public static CacheKey UserinfoAttributeValuesByAttributeCacheKey => new("Ellevik.userinfoattributevalue.byattribute.{0}");

    #endregion

    #region Userinfo roles

    /// <summary>
    /// Gets a key for Userinfo roles by userinfo identifier
    /// </summary>
    /// <remarks>
    /// {0} : userinfo role identifier
    /// </remarks>
    public static CacheKey UserinfoRolesAllCacheKey => new("Ellevik.userinforole.all.{0}", EllevikEntityCacheDefaults<Role>.AllPrefix);

    /// <summary>
    /// Gets a key for Userinfo role by system name
    /// </summary>
    /// <remarks>
    /// {0} : system name
    /// </remarks>
    public static CacheKey UserinfoRolesBySystemNameCacheKey => new("Ellevik.userinforole.bysystemname.{0}", UserinfoRolesBySystemNamePrefix);

    /// <summary>
    /// Gets a prefix cache key for Userinfo roles
    /// </summary>
    public static string UserinfoRolesBySystemNamePrefix => "Ellevik.userinforole.bysystemname.";

    /// <summary>
    /// Gets a key to cache a value indicating whether a userinfo is in a passed userinfo role
    /// </summary>
    /// <remarks>
    /// {0} : userinfo id
    /// {1} : userinfo role id
    /// </remarks>
    public static CacheKey UserinfoRoleIdsCacheKey => new("Ellevik.userinfo.userinforole.ids.{0}-{1}", UserinfoUserinfoRolesPrefix);

    #endregion

    #region Userinfos roles

    /// <summary>
    /// Gets a key for Userinfo roles by userinfo identifier
    /// </summary>
    /// <remarks>
    /// {0} : userinfo identifier
    /// {1} : show hidden records?
    /// </remarks>
    public static CacheKey UserinfoRolesCacheKey => new("Ellevik.userinfo.userinforole.{0}-{1}", UserinfoUserinfoRolesByUserinfoPrefix, UserinfoUserinfoRolesPrefix);

    /// <summary>
    /// Gets a key pattern to clear cache
    /// </summary>
    public static string UserinfoUserinfoRolesPrefix => "Ellevik.userinfo.userinforole.";

    /// <summary>
    /// Gets a key pattern to clear cache
    /// </summary>
    public static string UserinfoUserinfoRolesByUserinfoPrefix => "Ellevik.userinfo.userinforole.{0}";

    #endregion

    #region Userinfo addresses

    /// <summary>
    /// Gets a key for cached userinfo address identifiers list of userinfo
    /// </summary>
    /// <remarks>
    /// {0} : userinfo identifier
    /// </remarks>
    public static CacheKey UserinfoAddressesCacheKey => new("Ellevik.userinfo.addresses.{0}", UserinfoAddressesPrefix);

    /// <summary>
    /// Gets a key for a userinfo address
    /// </summary>
    /// <remarks>
    /// {0} : userinfo id
    /// {1} : address id
    /// </remarks>
    public static CacheKey UserinfoAddressCacheKey => new("Ellevik.userinfo.addresses.address.{0}-{1}", UserinfoAddressesByUserinfoPrefix, UserinfoAddressesPrefix);

    /// <summary>
    /// Key for userinfo's addresses caching
    /// </summary>
    public static string UserinfoAddressesPrefix => "Ellevik.userinfo.addresses.";

    /// <summary>
    /// Gets a key pattern to clear cache
    /// </summary>
    public static string UserinfoAddressesByUserinfoPrefix => "Ellevik.userinfo.addresses.{0}";

    #endregion

    #region Userinfo passwords

    /// <summary>
    /// Gets a key for  the number of user passwords according to the password minimal lifetime
    /// </summary>
    /// <remarks>
    /// {0} : user id
    /// </remarks>
    public static CacheKey UserinfoPasswordLifetimeCacheKey => new("Ellevik.userinfopassword.lifetime.{0}");

    #endregion

    #endregion
}
