using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Data;

namespace Ellevik.Services.Account {
    /// <summary>
    /// Module service
    /// </summary>
    public class ModuleService : IModuleService {
        #region Fields

        /// <summary>
        /// The module repository
        /// </summary>
        private readonly IRepository<Module> _moduleRepository;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleService" /> class
        /// </summary>
        /// <param name="moduleRepository">The module repository</param>
        public ModuleService(IRepository<Module> moduleRepository) {
            _moduleRepository = moduleRepository;
        }

        #endregion Constructor


        #region Methods

        /// <summary>
        /// Insert a module
        /// </summary>
        /// <param name="module">The module entity</param>
        public virtual async Task InsertAsync(Module module) {
            await _moduleRepository.InsertAsync(module);
        }

        /// <summary>
        /// Update a module
        /// </summary>
        /// <param name="module">The module entity</param>
        public virtual async Task UpdateAsync(Module module) {
            await _moduleRepository.UpdateAsync(module);
        }

        /// <summary>
        /// A module: Delete a module
        /// </summary>
        /// <param name="module">The module entity</param>
        public virtual async Task DeleteAsync(Module module) {
            await _moduleRepository.DeleteAsync(module);
        }

        /// <summary>
        /// Gets a module
        /// </summary>
        /// <param name="moduleId">The module entity identifier</param>
        /// <returns>The module entity</returns>
        public virtual async Task<Module> GetEntityByIdAsync(int moduleId) {
            return await _moduleRepository.GetByIdAsync(moduleId, cache => default);
        }

        /// <summary>
        /// Returns null when no module has this system name. If several share it, it returns
        /// whichever row the query yields first.
        /// </summary>
        public virtual async Task<Module> GetModuleBySystemNameAsync(string systemName) {
            return await _moduleRepository.Table.Where(m => m.ModuleSystemName == systemName).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Gets all module
        /// </summary>
        /// <returns>The module entities</returns>
        public virtual async Task<IPagedList<Module>> GetPagedListAsync(ModulePurpose modulePurpose, int moduleTypeId = 0, string searchText = null, int pageIndex = 0, int pageSize = int.MaxValue, bool? overrideActive = null) {
            // The purpose filter is always applied. A moduleTypeId of 0 or less means modules of
            // every type.
            var query = _moduleRepository.Table.Where(m => m.ModulePurposeId == (int)modulePurpose);
            if (moduleTypeId > 0) {
                query = query.Where(m => m.ModuleTypeId == moduleTypeId);
            }
            // A null overrideActive returns active and inactive modules alike.
            if (overrideActive.HasValue) {
                query = query.Where(m => m.Active == overrideActive.Value);
            }
            // Null or empty search text skips the name filter.
            if (!string.IsNullOrEmpty(searchText)) {
                query = query.Where(m => m.ModuleName.Contains(searchText));
            }
            // Ordering is applied before paging, so page boundaries follow DisplayOrder.
            query = query.OrderBy(m => m.DisplayOrder);

            query.ToString();

            // With the default pageSize of int.MaxValue, every match comes back in one page.
            return await query.ToPagedListAsync(pageIndex, pageSize);
        }

        /// <summary>
        /// A parentModuleId of 0 or less disables the parent filter. The result is then every
        /// module of the purpose, not only top-level ones.
        /// </summary>
        public virtual async Task<IList<Module>> GetListAsync(ModulePurpose modulePurpose, int parentModuleId = 0, bool? overrideActive = null) {
            var query = _moduleRepository.Table.Where(m => m.ModulePurposeId == (int)modulePurpose);
            if (parentModuleId > 0) {
                query = query.Where(m => m.ParentModuleId == parentModuleId);
            }
            if (overrideActive.HasValue) {
                query = query.Where(m => m.Active == overrideActive.Value);
            }
            query = query.OrderBy(m => m.DisplayOrder);
            return await query.ToListAsync();
        }

        #endregion Methods
    }
}
