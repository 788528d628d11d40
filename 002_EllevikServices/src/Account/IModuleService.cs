using Ellevik.Core.Domain.Account;
using Ellevik.Core;
using Ellevik.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Services.Account {
	/// <summary>
	/// Module service
	/// </summary>
	public partial interface IModuleService
	{
		/// <summary>
		/// Insert a module
		/// </summary>
		/// <param name="module">The module entity</param>
		Task InsertAsync(Module module);

		/// <summary>
		/// Update a module
		/// </summary>
		/// <param name="module">The module entity</param>
		Task UpdateAsync(Module module);

		/// <summary>
		/// A module: Delete a module
		/// </summary>
		/// <param name="module">The module entity</param>
		Task DeleteAsync(Module module);

		/// <summary>
		/// Gets a module
		/// </summary>
		/// <param name="moduleId">The module entity identifier</param>
		/// <returns>The module entity</returns>
		Task<Module> GetEntityByIdAsync(int moduleId);

		Task<Module> GetModuleBySystemNameAsync(string systemName);

		/// <summary>
		/// Gets all module
		/// </summary>
		/// <returns>The module entities</returns>
		Task<IPagedList<Module>> GetPagedListAsync(ModulePurpose modulePurpose, int moduleTypeId = 0, string searchText = null, int pageIndex = 0, int pageSize = int.MaxValue, bool? overrideActive = null);

		Task<IList<Module>> GetListAsync(ModulePurpose modulePurpose, int parentModuleId = 0, bool? overrideActive = null);
	}
}
