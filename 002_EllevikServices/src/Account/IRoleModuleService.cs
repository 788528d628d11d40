using Ellevik.Core.Domain.Account;
using Ellevik.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Services.Account {
	/// <summary>
	/// RoleModule service
	/// </summary>
	public partial interface IRoleModuleService
	{
		/// <summary>
		/// Insert a roleModule
		/// </summary>
		/// <param name="roleModule">The roleModule entity</param>
		Task InsertRoleModuleAsync(RoleModule roleModule);

		/// <summary>
		/// Update a roleModule
		/// </summary>
		/// <param name="roleModule">The roleModule entity</param>
		Task UpdateRoleModuleAsync(RoleModule roleModule);

		/// <summary>
		/// A roleModule: Delete a roleModule
		/// </summary>
		/// <param name="roleModule">The roleModule entity</param>
		Task DeleteRoleModuleAsync(RoleModule roleModule);

		/// <summary>
		/// Gets a roleModule
		/// </summary>
		/// <param name="roleModuleId">The roleModule entity identifier</param>
		/// <returns>The roleModule entity</returns>
		Task<RoleModule> GetRoleModuleByIdAsync(int roleModuleId);

		/// <summary>
		/// Gets all roleModule
		/// </summary>
		/// <returns>The roleModule entities</returns>
		Task<IList<RoleModule>> GetListAsync(int roleId);

		Task<IList<RoleModule>> GetListAsync(int[] roleIds);

		Task SaveRoleModuleAsync(RoleModule roleModule);

		Task<IList<RoleModule>> GetListByUserinfoIdAsync(int userinfoId);
	}
}
