/*
 * Provides random salts, salted password hashing, and AES-CBC text encryption whose key and IV are
 * both derived from a passphrase. EncryptText and DecryptText must therefore get the same
 * passphrase, or both must fall back to the configured key.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Ellevik.Core.Domain.Security;

namespace Ellevik.Services.Security;

/// <summary>
/// 加密服务：AES（密钥与向量由加密密钥派生，同一文本得到同一密文，便于比对密码）
/// </summary>
public partial class EncryptionService : IEncryptionService
{
    #region Fields

    private readonly SecuritySettings _securitySettings;

    #endregion

    #region Ctor

    public EncryptionService(SecuritySettings securitySettings)
    {
        _securitySettings = securitySettings;
    }

    #endregion

    #region Utilities

    /// <summary>
    /// 由加密私钥创建 AES（密钥 SHA256，向量 MD5）
    /// </summary>
    protected virtual Aes CreateAes(string encryptionPrivateKey, out byte[] iv)
    {
        if (string.IsNullOrEmpty(encryptionPrivateKey))
            encryptionPrivateKey = _securitySettings.EncryptionKey ?? string.Empty;

        // SHA-256 gives 32 bytes, which is an AES-256 key, and MD5 gives 16 bytes, which is
        // exactly one AES block and is used as the IV.
        var keyBytes = Encoding.UTF8.GetBytes(encryptionPrivateKey);
        iv = MD5.HashData(keyBytes);

        var aes = Aes.Create();
        aes.Key = SHA256.HashData(keyBytes);

        return aes;
    }

    #endregion

    #region Methods

    /// <summary>
    /// 创建盐密钥（随机字节的 Base64）
    /// </summary>
    public virtual string CreateSaltKey(int size)
    {
        // size counts random bytes, not characters: 16 bytes give a 24-character Base64 string.
        return Convert.ToBase64String(RandomNumberGenerator.GetBytes(size));
    }

    /// <summary>
    /// 创建哈希密码：对"密码+盐"按指定算法（如 SHA512）哈希，输出 Base64（SHA512 为 88 字符，放得进 100 长的密码列）
    /// </summary>
    public virtual string CreatePasswordHash(string password, string saltKey, string passwordFormat)
    {
        // The salt is appended after the password. passwordFormat names the hash and is
        // upper-cased, so "sha512" and "SHA512" select the same algorithm.
        var data = Encoding.UTF8.GetBytes(string.Concat(password, saltKey));

        return Convert.ToBase64String(CryptographicOperations.HashData(new HashAlgorithmName(passwordFormat.ToUpperInvariant()), data));
    }

    /// <summary>
    /// 加密文本（Base64）
    /// </summary>
    public virtual string EncryptText(string plainText, string encryptionPrivateKey = "")
    {
        // Null or empty input comes back unchanged. EncryptCbc pads with PKCS7 by default, so 5
        // bytes of UTF-8 produce 16 bytes of ciphertext before Base64.
        if (string.IsNullOrEmpty(plainText))
            return plainText;

        using var aes = CreateAes(encryptionPrivateKey, out var iv);

        return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), iv));
    }

    /// <summary>
    /// 解密文本
    /// </summary>
    public virtual string DecryptText(string cipherText, string encryptionPrivateKey = "")
    {
        if (string.IsNullOrEmpty(cipherText))
            return cipherText;

        using var aes = CreateAes(encryptionPrivateKey, out var iv);

        // Input that isn't valid Base64 makes FromBase64String throw before any decryption.
        return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipherText), iv));
    }

    #endregion
}
