/*
 * Declares create, update, delete, lookup by identifier or by name, and a list query for
 * advertising types.
 */
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Ad;
using Ellevik.Core;
using Ellevik.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace Ellevik.Services.Ad {
	/// <summary>
	/// Advertising type service
	/// </summary>
	public partial interface IAdvertisingTypeService
	{
		Task InsertAsync(AdvertisingType advertisingType);

		Task UpdateAsync(AdvertisingType advertisingType);

		Task DeleteAsync(AdvertisingType advertisingType);

		Task<AdvertisingType> GetEntityByIdAsync(int advertisingTypeId);

		Task<AdvertisingType> GetEntityByNameAsync(string advertisingTypeName);

		/// <summary>
		/// Returns the whole matching list rather than a paged list, and the search text is
		/// optional.
		/// </summary>
		Task<IList<AdvertisingType>> GetListAsync(string searchText = "");
	}
}
