using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Ad;
using Ellevik.Core;
using Ellevik.Data;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace Ellevik.Services.Ad {
	/// <summary>
	/// Advertising service
	/// </summary>
	public partial interface IAdvertisingService
	{
		/// <summary>
		/// Insert advertising
		/// </summary>
		/// <param name="advertising">Advertising</param>
		Task InsertAsync(Core.Domain.Ad.Advertising advertising);

		/// <summary>
		/// Update advertising
		/// </summary>
		/// <param name="advertising">Advertising</param>
		Task UpdateAsync(Core.Domain.Ad.Advertising advertising);

		/// <summary>
		/// Delete advertising
		/// </summary>
		/// <param name="advertising">Advertising</param>
		Task DeleteAsync(Core.Domain.Ad.Advertising advertising);

		/// <summary>
		/// Get advertising by advertising identifier
		/// </summary>
		/// <param name="advertisingId">Advertising identifier</param>
		/// <returns>Advertising</returns>
		Task<Core.Domain.Ad.Advertising> GetEntityByIdAsync(int advertisingId);

		/// <summary>
		/// GetEntityByByGidAsync
		/// </summary>
		/// <param name="gid"> gid</param>
		/// <returns> Task<Advertising></returns>
		Task<Core.Domain.Ad.Advertising> GetEntityByByGidAsync(Guid gid);

		/// <summary>
		/// Gets all advertisings
		/// </summary>
		/// <param name="languageId">Language identifier; 0 to load all records</param>
		/// <param name="advertisingTypeId">advertising type identifier; 0 to load all records</param>
		/// <param name="title">title</param>
		/// <param name="pageIndex">Page index</param>
		/// <param name="pageSize">Page size</param>
		/// <returns>Advertisings</returns>
		Task<IPagedList<Core.Domain.Ad.Advertising>> GetPagedListAsync(int languageId = 0, int advertisingTypeId = 0, string title = null, int pageIndex = 0, int pageSize = int.MaxValue, bool? overridePublished = null);
	}
}
