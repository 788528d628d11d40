/*
 * Links uploaded files to a contract, removes a link and lists a contract's files for display.
 * Upload and list resolve the contract from its Gid and answer NotFound if it is missing. Delete
 * instead finds the link by its own Gid, the value the list returns as gid. List rows combine the
 * link with its stored file record and URL.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Contracts;
using Ellevik.Core;
using Ellevik.Services.Contracts;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Media;
using Ellevik.Services.Media;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers
{
    [Route("api/contract/docfile")]
    public class ContractDocFileController: BaseAuthorizeController
    {
        #region

        private readonly IDocFileMappingService _docFileMappingService;
        private readonly IContractService _contractService;
        private readonly IDocFileService _docFileService;

        #endregion

        #region

        public ContractDocFileController(IDocFileMappingService docFileMappingService, 
            IContractService contractService, 
            IDocFileService docFileService)
        {
            this._docFileMappingService = docFileMappingService;
            this._contractService = contractService;
            this._docFileService = docFileService;
        }

        #endregion

        #region API

        /// <summary>
        /// Stores each uploaded file in order and stops at the first one whose insert returns null,
        /// answering InternalServerError. Files stored before that point stay linked, because
        /// nothing here removes them. An empty file list stores nothing and still answers Success.
        /// </summary>
        [HttpPost("{contractGid}")]
        public async Task<IActionResult> Post(string contractGid, List<IFormFile> files)
        {
            var contract = await _contractService.GetContractByGuidAsync(contractGid.ToGuid());
            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }
            
            foreach (var file in files)
            {
                var contractDocFile = await _docFileMappingService.InsertAsync(contract, file, 0, "", "");
                if (contractDocFile == null)
                {
                    return await ErrorAsync(ResponseCode.InternalServerError, "文件上传失败");
                }
            }

            return Success();
        }

        /// <summary>
        /// Deletes a file link found only by its mapping Gid.
        /// </summary>
        [HttpDelete("{fileGid}")]
        public async Task<IActionResult> Delete(string fileGid)
        {
            var docFileMapping = await _docFileMappingService.GetDocFileMappingByGidAsync(fileGid.ToGuid());
            if (docFileMapping == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }

            await _docFileMappingService.DeleteAsync(docFileMapping);

            return Success();
        }

        [HttpGet("list")]
        public async Task<IActionResult> GetList(string contractGid)
        {
            var contract = await _contractService.GetContractByGuidAsync(contractGid.ToGuid());
            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }

            // For each link, the projection loads the file record and asks the file service for
            // its URL. These are two awaited calls per file.
            var contractDocFiles = await (await _docFileMappingService.GetListAsync(contract)).SelectAwait(
            async contractDocFile =>
            {
                var docFile = await _docFileService.GetDocFileByIdAsync(contractDocFile.DocFileId);
                var id = contractDocFile.Id;
                // The "N" format gives 32 hex digits without hyphens, and this is the value
                // clients send back to Delete.
                var gid = contractDocFile.Gid.ToString("N");
                var fileTitle = docFile.TitleAttribute;
                var fileSize = docFile.FileSize;
                var fileUrl = await _docFileService.GetDocFileUrlAsync(docFile);
                var createdUtc = docFile.CreatedUtc.ToLocalTime();

                return new { id, gid, fileTitle, fileSize, fileUrl, createdUtc };
            }).ToListAsync();

            // deletable is true only while the contract is a Draft.
            var data = new
            {
                deletable = contract.ContractStatus == Core.Domain.Contracts.ContractStatus.Draft,
                contractDocFiles
            };

            return Json(data);
        }

        #endregion
    }
}
