namespace Ellevik.Services.Security;

/// <summary>
/// 加密/解密文本接口
/// </summary>
public partial interface IEncryptionService
{
    /// <summary>
    /// 创建盐密钥
    /// </summary>
    /// <param name="size">密钥大小</param>
    /// <returns>盐(SALT)密钥</returns>
    string CreateSaltKey(int size);

    /// <summary>
    /// 创建哈希密码
    /// </summary>
    /// <param name="password">密码</param>
    /// <param name="saltKey">盐(SALT)密钥</param>
    /// <param name="passwordFormat">密码格式</param>
    /// <returns>密码哈希值</returns>
    string CreatePasswordHash(string password, string saltKey, string passwordFormat);

    /// <summary>
    /// 加密文本
    /// </summary>
    /// <param name="plainText">纯文本</param>
    /// <param name="encryptionPrivateKey">加密私钥</param>
    /// <returns>加密文本</returns>
    string EncryptText(string plainText, string encryptionPrivateKey = "");

    /// <summary>
    /// 解密文本
    /// </summary>
    /// <param name="cipherText">加密文本</param>
    /// <param name="encryptionPrivateKey">加密私钥</param>
    /// <returns>解密文本</returns>
    string DecryptText(string cipherText, string encryptionPrivateKey = "");
}
