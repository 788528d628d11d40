using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Media;
using Ellevik.Core.Infrastructure;
using Ellevik.Data;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;

namespace Ellevik.Services.Media;

/// <summary>
/// 图片服务：上传的图片存为 ~/images/uploaded/&lt;virtualPath&gt;/&lt;Gid&gt;.&lt;扩展名&gt;，并有一行 Picture 指向它。
/// 服务层没有图片缩放，缩略图即原图。
/// </summary>
public partial class PictureService : IPictureService
{
    #region Fields

    /// <summary>
    /// 上传图片的站内根路径
    /// </summary>
    private const string PictureRootPath = "/images/uploaded/";

    /// <summary>
    /// 默认图片的站内路径
    /// </summary>
    private const string DefaultPicturePath = "/images/default-image.png";

    /// <summary>
    /// 允许的图片扩展名
    /// </summary>
    private static readonly string[] _allowedExtensions = { ".bmp", ".gif", ".jpeg", ".jpg", ".png", ".webp", ".svg" };

    private readonly IEllevikFileProvider _fileProvider;
    private readonly IRepository<Picture> _pictureRepository;
    private readonly IRepository<PictureMapping> _pictureMappingRepository;

    #endregion

    #region Ctor

    public PictureService(IEllevikFileProvider fileProvider,
        IRepository<Picture> pictureRepository,
        IRepository<PictureMapping> pictureMappingRepository)
    {
        _fileProvider = fileProvider;
        _pictureRepository = pictureRepository;
        _pictureMappingRepository = pictureMappingRepository;
    }

    #endregion

    #region Utilities

    /// <summary>
    /// 图片的站内路径
    /// </summary>
    protected virtual string GetPicturePath(Picture picture)
    {
        return string.IsNullOrEmpty(picture.VirtualPath)
            ? PictureRootPath + picture.Filename
            : $"{PictureRootPath}{picture.VirtualPath}/{picture.Filename}";
    }

    /// <summary>
    /// 删除图片文件、图片映射与图片行
    /// </summary>
    protected virtual async Task DeletePictureAsync(Picture picture)
    {
        if (picture == null)
            return;

        var path = _fileProvider.MapPath("~" + GetPicturePath(picture));
        if (File.Exists(path))
            File.Delete(path);

        await _pictureMappingRepository.DeleteAsync(await _pictureMappingRepository.Table.Where(pm => pm.PictureId == picture.Id).ToListAsync());
        await _pictureRepository.DeleteAsync(picture);
    }

    #endregion

    #region Methods

    /// <summary>
    /// 按Id获取图片
    /// </summary>
    public virtual async Task<Picture> GetPictureByIdAsync(int pictureId)
    {
        return await _pictureRepository.GetByIdAsync(pictureId, cache => default);
    }

    /// <summary>
    /// 按文件名获取图片
    /// </summary>
    public virtual async Task<Picture> GetPictureByFilenameAsync(string filename)
    {
        if (string.IsNullOrEmpty(filename))
            return null;

        return await _pictureRepository.Table.FirstOrDefaultAsync(p => p.Filename == filename);
    }

    /// <summary>
    /// 保存上传的图片，扩展名不是图片时返回 null。文件名为新 Gid，原文件名存为标题与 Alt 文本
    /// </summary>
    public virtual async Task<Picture> InsertPictureAsync(IFormFile formFile, string defaultFileName = "", string virtualPath = "")
    {
        var fileName = string.IsNullOrEmpty(formFile.FileName) ? defaultFileName : formFile.FileName;
        fileName = _fileProvider.GetFileName(fileName ?? string.Empty);
        var extension = _fileProvider.GetFileExtension(fileName).ToLowerInvariant();
        if (!_allowedExtensions.Contains(extension))
            return null;

        var mimeType = formFile.ContentType;
        if (string.IsNullOrEmpty(mimeType) && !new FileExtensionContentTypeProvider().TryGetContentType(fileName, out mimeType))
            mimeType = "application/octet-stream";

        if (string.IsNullOrEmpty(virtualPath))
            virtualPath = DateTime.UtcNow.ToString("yyyyMM");

        var picture = new Picture
        {
            Gid = Guid.NewGuid(),
            VirtualPath = virtualPath,
            MimeType = mimeType,
            AltAttribute = Path.GetFileNameWithoutExtension(fileName),
            TitleAttribute = fileName
        };
        picture.Filename = picture.Gid.ToString("N") + extension;

        _fileProvider.CreateDirectory(_fileProvider.MapPath($"~{PictureRootPath}{virtualPath}"));
        await using (var stream = new FileStream(_fileProvider.MapPath("~" + GetPicturePath(picture)), FileMode.Create))
            await formFile.CopyToAsync(stream);

        await _pictureRepository.InsertAsync(picture);

        return picture;
    }

    /// <summary>
    /// 获取图片网址
    /// </summary>
    public virtual async Task<string> GetPictureUrlAsync(int pictureId, int targetSize = 0, bool showDefaultPicture = true)
    {
        return (await GetPictureUrlAsync(await GetPictureByIdAsync(pictureId), targetSize, showDefaultPicture)).Url;
    }

    /// <summary>
    /// 获取图片网址与图片；图片为空时为默认图片或空字符串
    /// </summary>
    public virtual Task<(string Url, Picture Picture)> GetPictureUrlAsync(Picture picture, int targetSize = 0, bool showDefaultPicture = true, string storeLocation = null)
    {
        var path = picture != null ? GetPicturePath(picture) : showDefaultPicture ? DefaultPicturePath : null;
        var url = path == null ? string.Empty : (storeLocation ?? string.Empty).TrimEnd('/') + path;

        return Task.FromResult((url, picture));
    }

    /// <summary>
    /// 获取图片原图网址，图片不存在时为空字符串
    /// </summary>
    public virtual async Task<string> GetPicUrlAsync(int pictureId)
    {
        return await GetPictureUrlAsync(pictureId, 0, false);
    }

    /// <summary>
    /// 获取缩略图网址（即原图网址），图片为空时为空字符串
    /// </summary>
    public virtual async Task<string> GetThumbLocalPathAsync(Picture picture, int targetSize = 0)
    {
        return (await GetPictureUrlAsync(picture, targetSize, false)).Url;
    }

    /// <summary>
    /// 按Id删除图片
    /// </summary>
    public virtual async Task DeleteAsync(int pictureId)
    {
        await DeletePictureAsync(await GetPictureByIdAsync(pictureId));
    }

    /// <summary>
    /// 按Gid删除图片
    /// </summary>
    public virtual async Task DeleteAsync(Guid pictureGid)
    {
        await DeletePictureAsync(await _pictureRepository.GetByGuidAsync(pictureGid));
    }

    #endregion
}
