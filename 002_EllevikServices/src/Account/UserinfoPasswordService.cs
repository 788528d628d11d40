/*
 * Stores and replaces one password row per userinfo through a repository, encoding the plain
 * password as clear text, encrypted text or a salted hash according to the requested format.
 * SetUserinfoPasswordAsync looks up the current row by userinfo id, then either builds and inserts
 * a new row or overwrites the existing one in place. Only the overwrite path also loads the
 * userinfo and marks it as needing to log in again. Encryption, salt creation and hashing are
 * delegated to the encryption service, with the hash algorithm taken from the userinfo settings.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;

using Ellevik.Core.Domain.Account;
using Ellevik.Data;
using Ellevik.Services.Security;

namespace Ellevik.Services.Account; 

/// <summary>
/// Userinfo password service
/// </summary>
public class UserinfoPasswordService : IUserinfoPasswordService {
    #region Fields

    /// <summary>
    /// The userinfo password repository
    /// </summary>
    private readonly IRepository<UserinfoPassword> _userinfoPasswordRepository;
    /// <summary>
    /// Used only when an existing password is replaced, to flag the owning userinfo for re-login.
    /// </summary>
    private readonly IUserinfoService _userinfoService;
    /// <summary>
    /// Supplies encryption, salt generation and hashing for the Encrypted and Hashed formats.
    /// </summary>
    private readonly IEncryptionService _encryptionService;
    /// <summary>
    /// Provides the configured hash algorithm name; a null value falls back to the service default.
    /// </summary>
    private readonly UserinfoSettings _userinfoSettings;

    #endregion Fields

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="UserinfoPasswordService" /> class
    /// </summary>
    /// <param name="userinfoPasswordRepository">The userinfo password repository</param>
    public UserinfoPasswordService(
        IRepository<UserinfoPassword> userinfoPasswordRepository,
        IUserinfoService userinfoService,
        IEncryptionService encryptionService,
        UserinfoSettings userinfoSettings
    ) {
        _userinfoPasswordRepository = userinfoPasswordRepository;
        _userinfoService = userinfoService;
        _encryptionService = encryptionService;
        _userinfoSettings = userinfoSettings;
    }

    #endregion Constructor

    #region Methods

    /// <summary>
    /// Insert a userinfo password
    /// </summary>
    /// <param name="userinfoPassword">The userinfo password entity</param>
    public virtual async Task InsertUserinfoPasswordAsync(UserinfoPassword userinfoPassword) {
        await _userinfoPasswordRepository.InsertAsync(userinfoPassword);
    }

    /// <summary>
    /// Update a userinfo password
    /// </summary>
    /// <param name="userinfoPassword">The userinfo password entity</param>
    public virtual async Task UpdateUserinfoPasswordAsync(UserinfoPassword userinfoPassword) {
        await _userinfoPasswordRepository.UpdateAsync(userinfoPassword);
    }

    /// <summary>
    /// Gets a userinfo password
    /// </summary>
    /// <param name="userinfoId">Userinfo identifier</param>
    /// <returns>Userinfo password</returns>
    public virtual async Task<UserinfoPassword> GetUserinfoPasswordByUserinfoIdAsync(int userinfoId) {
        // Id 0 short-circuits to null without querying, so setting a password for id 0 always
        // takes the insert path.
        if (userinfoId == 0)
            return null;

        // Assumes at most one password row per userinfo, since the lookup is a single-row query
        // keyed on UserinfoId.
        return await _userinfoPasswordRepository.Table.SingleOrDefaultAsync(r => r.UserinfoId == userinfoId);
    }

    /// <summary>
    /// Set a userinfo password
    /// </summary>
    /// <param name="userinfoId">Userinfo identifier</param>
    /// <param name="password">Passsord</param>
    /// <param name="passwordFormat">Password format</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task SetUserinfoPasswordAsync(int userinfoId, string password, PasswordFormat passwordFormat = PasswordFormat.Hashed) {
        //get current userinfo password
        var userinfoPassword = await GetUserinfoPasswordByUserinfoIdAsync(userinfoId);

        // No stored row means a first-time password: build a new entity, while an existing row is
        // reused so its identity is kept.
        if (userinfoPassword is null) {
            //new up 
            userinfoPassword = new UserinfoPassword {
                UserinfoId = userinfoId,
                PasswordFormat = passwordFormat,
                CreatedUtc = DateTime.UtcNow
            };

            switch (passwordFormat) {
                case PasswordFormat.Clear:
                userinfoPassword.Password = password;
                break;
                case PasswordFormat.Encrypted:
                userinfoPassword.Password = _encryptionService.EncryptText(password, "");
                break;
                case PasswordFormat.Hashed: {
                // A fresh salt is generated on every set, so hashing the same password twice
                // yields different stored values.
                var saltKey = _encryptionService.CreateSaltKey(EllevikUserinfoServicesDefaults.PasswordSaltKeySize);
                userinfoPassword.PasswordSalt = saltKey;
                // The salt saved on the row must be the one passed to the hash, or later
                // verification against PasswordSalt cannot reproduce the hash.
                userinfoPassword.Password = _encryptionService.CreatePasswordHash(password, saltKey, _userinfoSettings.HashedPasswordFormat ?? EllevikUserinfoServicesDefaults.DefaultHashedPasswordFormat);
            }
                break;
            }
            // Returning right after the insert keeps a first-time password from triggering the
            // re-login flag below.
            await InsertUserinfoPasswordAsync(userinfoPassword);
            return;
        } else {
            userinfoPassword.PasswordFormat = passwordFormat;
            // CreatedUtc is reset on replacement, so it records when the current password was set
            // rather than when the row was first made.
            userinfoPassword.CreatedUtc = DateTime.UtcNow;

            switch (passwordFormat) {
                case PasswordFormat.Clear:
                userinfoPassword.Password = password;
                break;
                case PasswordFormat.Encrypted:
                userinfoPassword.Password = _encryptionService.EncryptText(password, "");
                break;
                case PasswordFormat.Hashed: {
                var saltKey = _encryptionService.CreateSaltKey(EllevikUserinfoServicesDefaults.PasswordSaltKeySize);
                userinfoPassword.PasswordSalt = saltKey;
                userinfoPassword.Password = _encryptionService.CreatePasswordHash(password, saltKey, _userinfoSettings.HashedPasswordFormat ?? EllevikUserinfoServicesDefaults.DefaultHashedPasswordFormat);
            }
                break;
                default:
                break;
            }
            // The password row is saved before the userinfo is touched; for example,
            // SetUserinfoPasswordAsync(5, "pw") on an existing row rewrites salt and hash, saves,
            // then marks userinfo 5 for re-login.
            await UpdateUserinfoPasswordAsync(userinfoPassword);
            var uinf = await _userinfoService.GetUserinfoByIdAsync(userinfoId);
            // Forces the userinfo to sign in again with the new password.
            uinf.RequireReLogin = true;
            await _userinfoService.UpdateUserinfoAsync(uinf);
        }
    }

    #endregion Methods
}
