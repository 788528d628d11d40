using Ellevik.Core.Domain.Brands;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core;
using Ellevik.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Services.Brands {
	/// <summary>
	/// Represents the brand service
	/// </summary>
	public partial interface IBrandService
	{
		/// <summary>
		/// Insert a brand
		/// </summary>
		/// <param name="entity">Brand</param>
		Task InsertAsync(Brand entity);

		/// <summary>
		/// Insert a brand by name
		/// </summary>
		/// <param name="customerId">Customer identifier</param>
		/// <param name="brandName">Brand name</param>
		Task InsertAsync(int customerId, string brandName);

		/// <summary>
		/// Update a brand
		/// </summary>
		/// <param name="entity">Brand</param>
		Task UpdateAsync(Brand entity);

		/// <summary>
		/// Delete a brand
		/// </summary>
		/// <param name="entity">Brand</param>
		Task DeleteAsync(Brand entity);

		/// <summary>
		/// Get a brand by identifier
		/// </summary>
		/// <param name="id">Brand identifier</param>
		/// <returns>Brand</returns>
		Task<Brand> GetEntityByIdAsync(int id);

		/// <summary>
		/// Get a brand by name
		/// </summary>
		/// <param name="brandName">Brand name</param>
		/// <returns>Brand</returns>
		Task<Brand> GetBrandByNameAsync(string brandName);

		/// <summary>
		/// Get brands
		/// </summary>
		/// <param name="customerId">Customer identifier</param>
		/// <param name="searchName">Search text</param>
		/// <param name="onlyPublished">Whether to load only active brands</param>
		/// <returns>Brands</returns>
		Task<IList<Brand>> GetListAsync(int customerId = 0, string searchName = "", bool onlyPublished = true);

		/// <summary>
		/// Get paged brands
		/// </summary>
		/// <param name="customerId">Customer identifier; 0 to load brands of all customers</param>
		/// <param name="searchText">Search text</param>
		/// <param name="pageIndex">Page index</param>
		/// <param name="pageSize">Page size</param>
		/// <param name="onlyPublished">Whether to load only active brands</param>
		/// <returns>Brands</returns>
		Task<IPagedList<Brand>> GetPagedListAsync(int customerId = 0, string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue, bool onlyPublished = true);

		/// <summary>
		/// Get brands by identifiers
		/// </summary>
		/// <param name="brandIds">Brand identifiers</param>
		/// <returns>Brands</returns>
		Task<IList<Brand>> GetListAsync(int[] brandIds);
	}
}
