/*
 * Attaches uploaded files to a customer, removes attachments and lists them with display data.
 * Uploads go through the mapping service, which takes the customer entity and the form file.
 * Attachments are then addressed by the mapping's integer id, and listing joins each mapping to
 * its document to read title, size, URL and creation time.
 */
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Models.Customers;
using Ellevik.Core.Domain.Customers;
using Ellevik.Services.Customers;
using Ellevik.Services.Media;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Controllers
{
    [Route("api/customers/customer/docfile")]
    public class CustomerDocFileController : BaseAuthorizeController
    {
        #region fields

        private ICustomerService _customerService;
        private IDocFileMappingService _docFileMappingService;
        private IDocFileService _docFileService;

        #endregion

        #region ctor

        public CustomerDocFileController(ICustomerService customerService,
            IDocFileMappingService docFileMappingService,
            IDocFileService docFileService)
        {
            _customerService = customerService;
            _docFileMappingService = docFileMappingService;
            _docFileService = docFileService;
        }

        #endregion

        /// <summary>
        /// Files are stored one by one in upload order, and the first failure ends the request with
        /// an error while files stored before it stay in place. An empty files list stores nothing
        /// and still succeeds.
        /// </summary>
        [HttpPost("{customerGid}")]
        public async Task<IActionResult> Post(string customerGid, List<IFormFile> files)
        {
            var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());
            if (customer == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }

            foreach (var file in files)
            {
                if (await _docFileMappingService.InsertAsync(customer, file) == null)
                {
                    return await ErrorAsync(ResponseCode.InternalServerError, "文件上传失败");
                }
            }

            return Success();
        }

        /// <summary>
        /// Deletes by the mapping's numeric id alone, without resolving or checking a customer.
        /// </summary>
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var docMapping = await _docFileMappingService.GetEntityByIdAsync(id);
            if (docMapping == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }

            await _docFileMappingService.DeleteAsync(docMapping);

            return Success();
        }

        [HttpGet("list")]
        public async Task<IActionResult> GetList(string customerGid)
        {
            var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());
            if (customer == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }

            var docfiles = await _docFileMappingService.GetListAsync(customer);

            // Each mapping is resolved to its document in turn via SelectAwait. timeStamp is the
            // document's CreatedUtc converted with ToLocalTime to the server's local time zone.
            var list = await docfiles.SelectAwait(async customerDocFile =>
           {
               var docFile = await _docFileService.GetDocFileByIdAsync(customerDocFile.DocFileId);
               return new
               {
                   id = customerDocFile.Id,
                   title = docFile.TitleAttribute,
                   fileSize = docFile.FileSize,
                   url = await _docFileService.GetDocFileUrlAsync(docFile),
                   timeStamp = docFile.CreatedUtc.ToLocalTime()
               };
           }).ToListAsync();

            return Json(new { list });
        }
    }
}
