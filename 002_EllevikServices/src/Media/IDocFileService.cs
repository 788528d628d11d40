using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Media;
using Ellevik.Core.Infrastructure;
using Ellevik.Core.Utility;
using Ellevik.Core;
using Ellevik.Data;
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace Ellevik.Services.Media {
	/// <summary>
	/// Keeps each uploaded document as a file under
	/// ~/files/upload/docfile/&lt;virtualPath&gt;/&lt;fileName&gt;, with one DocFile row pointing
	/// at it.
	/// </summary>
	public partial interface IDocFileService
	{
		Task<DocFile> GetDocFileByIdAsync(int docFileId);

		Task<DocFile> GetDocFileByGuidAsync(Guid docFileGuid);

		Task DeleteDocFileAsync(DocFile docFile);

		Task InsertDocFileAsync(DocFile docFile);

		/// <summary>
		/// Returns null, writing nothing, when the extension is not in the allowed list. Otherwise
		/// the file is saved and its row inserted.
		/// </summary>
		Task<DocFile> InsertDocFileAsync(IFormFile formFile, string defaultFileName = "", string virtualPath = "");

		Task UpdateDocFileAsync(DocFile docFile);

		/// <summary>
		/// Buffers the whole upload in memory.
		/// </summary>
		Task<byte[]> GetDocFileBitsAsync(IFormFile file);

		/// <summary>
		/// Returns a site-relative URL, or an empty string for null. An empty VirtualPath means the
		/// file sits directly in the docfile root.
		/// </summary>
		Task<string> GetDocFileUrlAsync(DocFile docfile);
	}
}
