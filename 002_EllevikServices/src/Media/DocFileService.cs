/*
 * Stores uploaded documents on disk under the docfile upload folder and keeps one DocFile row for
 * each stored file through the repository. An upload is checked against an extension allow list
 * and its name is cleaned and shortened. A MIME type is filled in from the extension when the
 * request gave none. The file is then written into a dated or caller-given subfolder before its
 * row is inserted. Deletion removes the disk file and then the row, and the URL method rebuilds
 * the web path from the same VirtualPath and Filename fields that the upload set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ellevik.Core.Domain.Media;
using Ellevik.Core;
using Ellevik.Core.Infrastructure;
using Ellevik.Data;
using Microsoft.AspNetCore.Http;
using Ellevik.Core.Utility;
using System.Linq.Expressions;
using System.Threading.Tasks;
using static Ellevik.Core.CommonHelper;
using Ellevik.Core.Caching;
namespace Ellevik.Services.Media
{
    public class DocFileService : IDocFileService
    {
        /// <summary>
        /// File-system helper used to parse names and extensions and to create folders; the disk
        /// paths themselves come from the static DefaultFileProvider.MapPath.
        /// </summary>
        private IEllevikFileProvider _fileProvider;
        private readonly IRepository<DocFile> _docFileRepository;
        public DocFileService(IEllevikFileProvider fileProvider,
        IRepository<DocFile> docFileRepository)
        {
            _fileProvider = fileProvider;
            _docFileRepository = docFileRepository;
        }
        public virtual async Task<DocFile> GetDocFileByIdAsync(int docFileId)
        {
            return await _docFileRepository.GetByIdAsync(docFileId, null, true, false);
        }
        public virtual async Task<DocFile> GetDocFileByGuidAsync(Guid docFileGuid)
        {
            return await _docFileRepository.GetByGuidAsync(docFileGuid, cache => null, false);
        }
        /// <summary>
        /// A null record is ignored. The disk file is removed first, and a missing file does not
        /// stop the row from being deleted.
        /// </summary>
        public virtual async Task DeleteDocFileAsync(DocFile docFile)
        {
            if (docFile is null)
                return;
            var path = DefaultFileProvider.MapPath("~/files/upload/docfile/" + docFile.VirtualPath + "/" + docFile.Filename);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            await _docFileRepository.DeleteAsync(docFile, true);
        }
        public virtual async Task InsertDocFileAsync(DocFile docFile)
        {
            await _docFileRepository.InsertAsync(docFile, true);
        }
        /// <summary>
        /// Returns null without writing anything when the extension is not on the allow list;
        /// otherwise it returns the inserted record.
        /// </summary>
        public virtual async Task<DocFile> InsertDocFileAsync(IFormFile formFile, string defaultFileName = "", string virtualPath = "")
        {
            var allowFileExtesionList = new List<string>() { ".bmp", ".gif", ".jpeg", ".jpg", ".png", ".pdf", ".rar", ".zip", ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".txt", ".mp3", ".mp4" };
            var fileName = formFile.FileName;
            // The upload's own name wins; defaultFileName is used only when the upload has no
            // name.
            if (System.String.IsNullOrEmpty(fileName) && !System.String.IsNullOrEmpty(defaultFileName))
            {
                fileName = defaultFileName;
            }
            fileName = _fileProvider.GetFileName(fileName);
            var mimeType = formFile.ContentType;
            // Size is kept in whole kilobytes by integer division, so 1500 bytes becomes 1 and
            // anything under 1024 bytes becomes 0.
            var fileSize = formFile.Length / 1024;
            var fileExtension = _fileProvider.GetFileExtension(fileName);
            // Lower-casing here lets the switch below match names such as photo.JPG.
            if (!string.IsNullOrEmpty(fileExtension))
                fileExtension = fileExtension.ToLowerInvariant();
            var tmpFileName = RegexHelper.FilterSpechars(Path.GetFileNameWithoutExtension(fileName));
            // Only the cleaned stem is cut to 40 characters and the extension is appended
            // afterwards, so a 50-character stem with .docx yields a 45-character name.
            fileName = tmpFileName.Substring(0, tmpFileName.Length > 40 ? 40 : tmpFileName.Length) + fileExtension;
            // The check runs on the rebuilt name, so a name with no extension or with an unlisted
            // one such as .exe is rejected here.
            if (allowFileExtesionList.All(ext => !ext.Equals(fileExtension, StringComparison.CurrentCultureIgnoreCase)))
            {
                return null;
            }
            // The switch only fills a MIME type that the request left empty; a supplied type is
            // kept as sent.
            if (String.IsNullOrEmpty(mimeType))
            {
                switch (fileExtension)
                {
                    case ".bmp":
                        mimeType = "image/bmp";
                        break;
                    case ".gif":
                        mimeType = "image/gif";
                        break;
                    case ".jpg":
                    case ".jpeg":
                        mimeType = "image/jpeg";
                        break;
                    case ".png":
                        mimeType = "image/png";
                        break;
                    case ".pdf":
                        mimeType = "application/pdf";
                        break;
                    case ".rar":
                        mimeType = "application/x-rar-compressed";
                        break;
                    case ".zip":
                        mimeType = "application/zip";
                        break;
                    case ".doc":
                        mimeType = "application/msword";
                        break;
                    case ".docx":
                        mimeType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                        break;
                    case ".xls":
                        mimeType = "application/vnd.ms-excel";
                        break;
                    case ".xlsx":
                        mimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                        break;
                    case ".ppt":
                        mimeType = "application/vnd.ms-powerpoint";
                        break;
                    case ".pptx":
                        mimeType = "application/vnd.openxmlformats-officedocument.presentationml.presentation";
                        break;
                    case ".txt":
                        mimeType = "text/plain";
                        break;
                    case ".mp3":
                        mimeType = "audio/mpeg";
                        break;
                    case ".mp4":
                        mimeType = "video/mp4";
                        break;
                }
            }
            if (System.String.IsNullOrEmpty(virtualPath))
            {
                // With no folder given, files are grouped by upload month: the UTC year in four
                // digits followed by the two-digit month.
                virtualPath = DateTime.UtcNow.ToString("yyyyMM");
            }
            // Makes sure the target folder exists before the free-name probe and the write.
            _fileProvider.CreateDirectory(DefaultFileProvider.MapPath("~/files/upload/docfile/" + virtualPath));
            var path = DefaultFileProvider.MapPath("~/files/upload/docfile/" + virtualPath + "/" + fileName);
            // A name already taken in that folder gets a numbered suffix, so each row keeps its own file.
            var fileStem = fileName.Substring(0, fileName.Length - fileExtension.Length);
            // Suffixes count up until a free name is found: if report.pdf and report_1.pdf exist,
            // the file is saved as report_2.pdf. The stem slice works because by this point the
            // extension is a listed one and ends the name.
            for (var n = 1; File.Exists(path); n++)
            {
                fileName = fileStem + "_" + n + fileExtension;
                path = DefaultFileProvider.MapPath("~/files/upload/docfile/" + virtualPath + "/" + fileName);
            }
            // FileMode.Create would overwrite an existing file, which the probe above avoids. The
            // row is inserted only after the bytes are copied, and it records the final, possibly
            // suffixed name as both Filename and TitleAttribute.
            using (var stream = new FileStream(path, FileMode.Create))
            {
                await formFile.CopyToAsync(stream);
                var doc = new DocFile
                {
                    Filename = fileName,
                    VirtualPath = virtualPath,
                    MimeType = mimeType,
                    TitleAttribute = fileName,
                    FileSize = (int)fileSize,
                    CreatedUtc = System.DateTime.UtcNow
                };
                await InsertDocFileAsync(doc);
                return doc;
            }
        }

        public virtual async Task UpdateDocFileAsync(DocFile docFile)
        {
            await _docFileRepository.UpdateAsync(docFile, true);
        }
        /// <summary>
        /// Reads the whole upload into memory and returns it; nothing is stored.
        /// </summary>
        public virtual async Task<byte[]> GetDocFileBitsAsync(IFormFile file)
        {
            await using var fileStream = file.OpenReadStream();
            await using var ms = new MemoryStream();
            await fileStream.CopyToAsync(ms);
            byte[] fileBytes = ms.ToArray();
            return fileBytes;
        }
        public virtual async Task<string> GetDocFileUrlAsync(DocFile docfile)
        {
            if (docfile is null)
                return "";
            // Builds the site-relative path; an empty VirtualPath drops the middle segment, and a
            // null record yields an empty string.
            return await Task.Run(()=> {
                 return string.IsNullOrEmpty(docfile.VirtualPath) ? "/files/upload/docfile/" + docfile.Filename : "/files/upload/docfile/" + docfile.VirtualPath + "/" + docfile.Filename;
            });
        }
    }
}
