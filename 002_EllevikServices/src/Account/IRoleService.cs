using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Account;
using Ellevik.Core;
using Ellevik.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace Ellevik.Services.Account {
	/// <summary>
	/// Role service
	/// </summary>
	public partial interface IRoleService
	{
		/// <summary>
		/// Insert a role
		/// </summary>
		/// <param name="role">The role entity</param>
		Task InsertRoleAsync(Role role);

		/// <summary>
		/// Update a role
		/// </summary>
		/// <param name="role">The role entity</param>
		Task UpdateRoleAsync(Role role);

		/// <summary>
		/// A role: Delete a role
		/// </summary>
		/// <param name="role">The role entity</param>
		Task DeleteRoleAsync(Role role);

		/// <summary>
		/// Gets a role
		/// </summary>
		/// <param name="roleId">The role entity identifier</param>
		/// <returns>The role entity</returns>
		Task<Role> GetRoleByIdAsync(int roleId);

		/// <summary>
		/// Gets a role by GUID
		/// </summary>
		/// <param name="roleGuid">Role GUID</param>
		/// <returns>A task that represents the asynchronous operation. The task result contains the role</returns>
		Task<Role> GetRoleByGuidAsync(Guid roleGuid);

		Task<Role> GetRoleByNameAsync(int storeId, string roleName);

		/// <summary>
		/// Gets all role
		/// </summary>
		/// <returns>The role entities</returns>
		Task<IPagedList<Role>> GetPagedListAsync(int storeId = 0, string searchText = null, int pageIndex = 0, int pageSize = int.MaxValue);

		/// <summary>
		/// Get user roles by identifiers
		/// </summary>
		/// <param name="roleGuids">role guids</param>
		/// <returns>User roles</returns>
		Task<IList<Role>> TransferRoleByGuids(IEnumerable<string> roleGuids);
	}
}
