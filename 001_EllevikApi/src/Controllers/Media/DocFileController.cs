/*
 * Accepts a multipart upload of documents, stores each one through the document service and
 * returns the ids of the stored records as strings. Files are handled one at a time in request
 * order.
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
    /// 文档接口
    /// </summary>
    [Route("api/media/[controller]")]
    public class DocFileController : BaseAuthorizeController
    {
        #region --Fields--
        private readonly IDocFileService _docFileService;
        #endregion

        #region --Constructor--
        public DocFileController(IDocFileService docFileService)
        {
            this._docFileService = docFileService;
        }
        #endregion

        [HttpPost]
        [DisableRequestSizeLimit]
        public async Task<IActionResult> Post(List<IFormFile> files)
        {
            
            // Summing byte lengths means an empty list, or a list of only zero-length files, gives
            // 0 and is rejected. A mix of empty and non-empty files passes.
            var size = files.Sum(f => f.Length);
            if (size <= 0)
            {
                return Error(ResponseCode.InternalServerError, "请选择需要上传的文件");
            }

            var docFileGuids = new List<string>();
            foreach (var formFile in files)
            {
                var docFile = await _docFileService.InsertDocFileAsync(formFile);
                // A null result is skipped, so the returned list can be shorter than the upload
                // and no longer lines up with it by position.
                if (docFile != null)
                {
                    docFileGuids.Add(docFile.Id.ToString());
                }
            }
            return Json(docFileGuids);
        }
    }
}
