using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Account;
using Ellevik.Data;

namespace Ellevik.Services.Account {
    /// <summary>
    /// RoleModule service
    /// </summary>
    public class RoleModuleService : IRoleModuleService {
        #region Fields

        /// <summary>
        /// The roleModule repository
        /// </summary>
        private readonly IRepository<RoleModule> _roleModuleRepository;

        /// <summary>
        /// Used only for the join in GetListByUserinfoIdAsync.
        /// </summary>
        private readonly IRepository<UserRole> _userRoleRepository;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RoleModuleService" /> class
        /// </summary>
        /// <param name="roleModuleRepository">The roleModule repository</param>
        public RoleModuleService(IRepository<RoleModule> roleModuleRepository, IRepository<UserRole> userRoleRepository) {
            _roleModuleRepository = roleModuleRepository;
            _userRoleRepository = userRoleRepository;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Insert a roleModule
        /// </summary>
        /// <param name="roleModule">The roleModule entity</param>
        public virtual async Task InsertRoleModuleAsync(RoleModule roleModule) {
            await _roleModuleRepository.InsertAsync(roleModule);
        }

        /// <summary>
        /// Update a roleModule
        /// </summary>
        /// <param name="roleModule">The roleModule entity</param>
        public virtual async Task UpdateRoleModuleAsync(RoleModule roleModule) {
            await _roleModuleRepository.UpdateAsync(roleModule);
        }

        /// <summary>
        /// A roleModule: Delete a roleModule
        /// </summary>
        /// <param name="roleModule">The roleModule entity</param>
        public virtual async Task DeleteRoleModuleAsync(RoleModule roleModule) {
            await _roleModuleRepository.DeleteAsync(roleModule);
        }

        /// <summary>
        /// Gets a roleModule
        /// </summary>
        /// <param name="roleModuleId">The roleModule entity identifier</param>
        /// <returns>The roleModule entity</returns>
        public virtual async Task<RoleModule> GetRoleModuleByIdAsync(int roleModuleId) {
            return await _roleModuleRepository.GetByIdAsync(roleModuleId, cache => default);
        }

        /// <summary>
        /// Gets all roleModule
        /// </summary>
        /// <returns>The roleModule entities</returns>
        public virtual async Task<IList<RoleModule>> GetListAsync(int roleId) {
            // Returns an empty list when the role has no modules.
            return await _roleModuleRepository.Table.Where(rm => rm.RoleId == roleId).ToListAsync();
        }

        /// <summary>
        /// Returns rows for any of the given roles, ordered by Id. An empty array yields an empty
        /// list.
        /// </summary>
        public virtual async Task<IList<RoleModule>> GetListAsync(int[] roleIds) {
            return await _roleModuleRepository.Table.Where(rm => roleIds.Contains(rm.RoleId)).OrderBy(rm => rm.Id).ToListAsync();
        }

        /// <summary>
        /// Upsert keyed by RoleId and ModuleId. On an existing row only RoleValue is copied over;
        /// every other field of the argument is ignored.
        /// </summary>
        public virtual async Task SaveRoleModuleAsync(RoleModule roleModule) {
            var roleModuleTable = _roleModuleRepository.Table.Where(rm => rm.RoleId == roleModule.RoleId && rm.ModuleId == roleModule.ModuleId);
            // This overwrites the caller's RoleValue on the passed object itself, so the caller
            // sees 31 afterwards.
            if (roleModule.RoleId == 1) { //Admin role has full permission for new module
                roleModule.RoleValue = 31;
            }
            // When no row exists, the passed entity itself is inserted. Otherwise the stored row
            // is changed and the passed one is not saved.
            if (!roleModuleTable.Any()) {
                await InsertRoleModuleAsync(roleModule);
            } else {
                var tmpRoleModule = roleModuleTable.FirstOrDefault();
                // The write is skipped when the value is unchanged.
                if (tmpRoleModule.RoleValue != roleModule.RoleValue) {
                    tmpRoleModule.RoleValue = roleModule.RoleValue;
                    await UpdateRoleModuleAsync(tmpRoleModule);
                }
            }
        }

        /// <summary>
        /// A module granted through several of the user's roles appears once per such role.
        /// Duplicates are not removed.
        /// </summary>
        public virtual async Task<IList<RoleModule>> GetListByUserinfoIdAsync(int userinfoId) {
            var roleModules = await _roleModuleRepository.Table
                .Join(_userRoleRepository.Table, rm => rm.RoleId, ul => ul.RoleId, (rm, ul) => new { rm, ul })
                .Where(h => h.ul.UserinfoId == userinfoId).Select(h => h.rm).ToListAsync();
            return roleModules;
        }

        #endregion Methods
    }
}
