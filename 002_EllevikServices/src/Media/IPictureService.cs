using System;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Media;
using Microsoft.AspNetCore.Http;

namespace Ellevik.Services.Media;

/// <summary>
/// 图片服务接口
/// </summary>
public partial interface IPictureService
{
    /// <summary>
    /// 按Id获取图片
    /// </summary>
    /// <param name="pictureId">图片Id</param>
    Task<Picture> GetPictureByIdAsync(int pictureId);

    /// <summary>
    /// 按文件名获取图片
    /// </summary>
    /// <param name="filename">文件名</param>
    Task<Picture> GetPictureByFilenameAsync(string filename);

    /// <summary>
    /// 保存上传的图片，不是图片文件时返回 null
    /// </summary>
    /// <param name="formFile">上传文件</param>
    /// <param name="defaultFileName">上传文件没有文件名时使用的文件名</param>
    /// <param name="virtualPath">子目录（默认为 yyyyMM）</param>
    Task<Picture> InsertPictureAsync(IFormFile formFile, string defaultFileName = "", string virtualPath = "");

    /// <summary>
    /// 获取图片网址
    /// </summary>
    /// <param name="pictureId">图片Id</param>
    /// <param name="targetSize">目标尺寸（0 为原图）</param>
    /// <param name="showDefaultPicture">图片不存在时是否返回默认图片</param>
    Task<string> GetPictureUrlAsync(int pictureId, int targetSize = 0, bool showDefaultPicture = true);

    /// <summary>
    /// 获取图片网址与图片
    /// </summary>
    /// <param name="picture">图片</param>
    /// <param name="targetSize">目标尺寸（0 为原图）</param>
    /// <param name="showDefaultPicture">图片为空时是否返回默认图片</param>
    /// <param name="storeLocation">站点地址（为空时返回站内路径）</param>
    Task<(string Url, Picture Picture)> GetPictureUrlAsync(Picture picture, int targetSize = 0, bool showDefaultPicture = true, string storeLocation = null);

    /// <summary>
    /// 获取图片原图网址，图片不存在时为空字符串
    /// </summary>
    /// <param name="pictureId">图片Id</param>
    Task<string> GetPicUrlAsync(int pictureId);

    /// <summary>
    /// 获取缩略图网址
    /// </summary>
    /// <param name="picture">图片</param>
    /// <param name="targetSize">目标尺寸（0 为原图）</param>
    Task<string> GetThumbLocalPathAsync(Picture picture, int targetSize = 0);

    /// <summary>
    /// 按Id删除图片（文件、图片映射与图片行）
    /// </summary>
    /// <param name="pictureId">图片Id</param>
    Task DeleteAsync(int pictureId);

    /// <summary>
    /// 按Gid删除图片（文件、图片映射与图片行）
    /// </summary>
    /// <param name="pictureGid">图片Gid</param>
    Task DeleteAsync(Guid pictureGid);
}
