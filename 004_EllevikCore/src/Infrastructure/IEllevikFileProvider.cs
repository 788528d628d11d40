using System.Collections.Generic;

namespace Ellevik.Core.Infrastructure;

/// <summary>
/// 文件提供者
/// </summary>
public partial interface IEllevikFileProvider
{
    /// <summary>
    /// 虚拟路径转物理路径："~/" 开头的映射到网站根目录（wwwroot），其它相对路径映射到内容根目录
    /// </summary>
    string MapPath(string path);

    /// <summary>
    /// 文件名（含扩展名）
    /// </summary>
    string GetFileName(string path);

    /// <summary>
    /// 扩展名（含 "."）
    /// </summary>
    string GetFileExtension(string filePath);

    /// <summary>
    /// 枚举目录下匹配的文件
    /// </summary>
    IEnumerable<string> EnumerateFiles(string directoryPath, string searchPattern, bool topDirectoryOnly = true);

    /// <summary>
    /// 创建目录（已存在时不做任何事）
    /// </summary>
    void CreateDirectory(string path);
}
