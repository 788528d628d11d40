/*
 * Accepts a multipart upload of images, stores each one through the picture service and returns
 * the Gid of every stored picture. It follows the same sequence as the document upload but reports
 * Gids instead of numeric ids.
 */
using Ellevik.Api.Framework.Controllers;
using Ellevik.Services.Media;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Controllers.Media
{

    /// <summary>
    /// 图片接口
    /// </summary>
    [Route("api/media/[controller]")]
    public class PictureController : BaseAuthorizeController
    {
        #region --Fields--
        private readonly IPictureService _pictureService;
        #endregion

        #region --Constructor--
        public PictureController(IPictureService pictureService)
        {
            this._pictureService = pictureService;
        }
        #endregion

        [HttpPost]
        [DisableRequestSizeLimit]
        public async Task<IActionResult> Post(List<IFormFile> files)
        {
            // A total of 0 covers both no files and only empty files; either is rejected before
            // any picture is stored.
            var size = files.Sum(f => f.Length);
            if (size <= 0)
            {
                return Error(ResponseCode.InternalServerError, "请选择需要上传的图片");
            }

            var pictureGuids = new List<string>();
            foreach (var formFile in files)
            {
                var picture = await _pictureService.InsertPictureAsync(formFile);
                if (picture != null)
                {
                    // Format "N" writes the Guid as 32 hex digits without hyphens. Nulls from the
                    // service are dropped, so the count may differ from the number of uploaded
                    // files.
                    pictureGuids.Add(picture.Gid.ToString("N"));
                }
            }
            return Json(pictureGuids);
        }
    }
}
