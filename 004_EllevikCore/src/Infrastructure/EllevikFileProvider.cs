/*
 * Maps virtual paths onto the host's content root and web root, and wraps a few System.IO calls.
 * Both roots are fixed at construction. MapPath picks between them by a leading tilde and converts
 * separators for the current platform.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.AspNetCore.Hosting;

namespace Ellevik.Core.Infrastructure;

/// <summary>
/// 物理文件提供者
/// </summary>
public partial class EllevikFileProvider : IEllevikFileProvider
{
    #region Fields

    private readonly string _contentRootPath;
    private readonly string _webRootPath;

    #endregion

    #region Ctor

    public EllevikFileProvider(IWebHostEnvironment webHostEnvironment)
    {
        _contentRootPath = webHostEnvironment.ContentRootPath;
        // An empty or null WebRootPath falls back to a wwwroot folder under the content root.
        _webRootPath = string.IsNullOrEmpty(webHostEnvironment.WebRootPath)
            ? Path.Combine(_contentRootPath, "wwwroot")
            : webHostEnvironment.WebRootPath;
    }

    #endregion

    #region Methods

    /// <summary>
    /// 虚拟路径转物理路径："~/" 开头的映射到网站根目录（wwwroot），其它相对路径映射到内容根目录
    /// </summary>
    public virtual string MapPath(string path)
    {
        // Absolute paths without a tilde pass through unchanged.
        if (!path.StartsWith('~') && Path.IsPathFullyQualified(path))
            return path;

        var root = path.StartsWith('~') ? _webRootPath : _contentRootPath;
        // Leading slashes are trimmed because Path.Combine returns a rooted second argument alone
        // and drops the root. Example: "~/files\a.xlsx" becomes files/a.xlsx under the web root,
        // while "App_Data/x" goes under the content root.
        var relative = path.TrimStart('~').Replace('\\', '/').TrimStart('/');

        return Path.Combine(root, relative.Replace('/', Path.DirectorySeparatorChar));
    }

    /// <summary>
    /// 文件名（含扩展名）
    /// </summary>
    public virtual string GetFileName(string path) => Path.GetFileName(path);

    /// <summary>
    /// 扩展名（含 "."）
    /// </summary>
    public virtual string GetFileExtension(string filePath) => Path.GetExtension(filePath);

    /// <summary>
    /// 枚举目录下匹配的文件
    /// </summary>
    public virtual IEnumerable<string> EnumerateFiles(string directoryPath, string searchPattern, bool topDirectoryOnly = true)
    {
        return Directory.EnumerateFiles(directoryPath, searchPattern,
            topDirectoryOnly ? SearchOption.TopDirectoryOnly : SearchOption.AllDirectories);
    }

    /// <summary>
    /// 创建目录（已存在时不做任何事）
    /// </summary>
    public virtual void CreateDirectory(string path) => Directory.CreateDirectory(path);

    #endregion
}
