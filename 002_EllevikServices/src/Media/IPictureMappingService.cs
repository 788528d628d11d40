using Ellevik.Core.Domain.Media;
using Ellevik.Core;
using Ellevik.Data;
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace Ellevik.Services.Media {
	/// <summary>
	/// Links pictures to any entity through its runtime type name plus its Id, so one table serves
	/// every entity type.
	/// </summary>
	public partial interface IPictureMappingService
	{
		Task InsertAsync(PictureMapping pictureMapping);

		Task<PictureMapping> InsertAsync(BaseEntity entity, IFormFile formFile, int pictureTypeId = 0, string defaultFileName = "", string virtualPath = "");

		Task UpdateAsync(PictureMapping pictureMapping);

		Task DeleteAsync(PictureMapping pictureMapping);

		Task DeleteByPictureIdAsync(int pictureId);

		Task<PictureMapping> GetEntityByIdAsync(int id);

		Task<PictureMapping> GetPictureMappingByGidAsync(System.Guid gid);

		/// <summary>
		/// Buffers the whole upload in memory.
		/// </summary>
		Task<byte[]> GetPictureMappingBitsAsync(IFormFile file);

		/// <summary>
		/// Returns the first picture's Id as text, not a URL. Returns an empty string when the
		/// entity has no pictures.
		/// </summary>
		Task<string> GetDefaultPictureUrlAsync(BaseEntity entity);

		Task<IList<PictureMapping>> GetListAsync(BaseEntity entity);
	}
}
