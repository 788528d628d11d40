using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Account;
using Ellevik.Data;

namespace Ellevik.Services.Account {
    /// <summary>
    /// Role service
    /// </summary>
    public class RoleService : IRoleService {
        #region Fields

        /// <summary>
        /// The role repository
        /// </summary>
        private readonly IRepository<Role> _roleRepository;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RoleService" /> class
        /// </summary>
        /// <param name="roleRepository">The role repository</param>
        public RoleService(IRepository<Role> roleRepository) {
            _roleRepository = roleRepository;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Insert a role
        /// </summary>
        /// <param name="role">The role entity</param>
        public virtual async Task InsertRoleAsync(Role role) {
            await _roleRepository.InsertAsync(role);
        }

        /// <summary>
        /// Update a role
        /// </summary>
        /// <param name="role">The role entity</param>
        public virtual async Task UpdateRoleAsync(Role role) {
            await _roleRepository.UpdateAsync(role);
        }

        /// <summary>
        /// A role: Delete a role
        /// </summary>
        /// <param name="role">The role entity</param>
        public virtual async Task DeleteRoleAsync(Role role) {
            await _roleRepository.DeleteAsync(role);
        }

        /// <summary>
        /// Gets a role
        /// </summary>
        /// <param name="roleId">The role entity identifier</param>
        /// <returns>The role entity</returns>
        public virtual async Task<Role> GetRoleByIdAsync(int roleId) {
            return await _roleRepository.GetByIdAsync(roleId, cache => default);
        }

        /// <summary>
        /// Gets a role by GUID
        /// </summary>
        /// <param name="roleGuid">Role GUID</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the role</returns>
        public virtual async Task<Role> GetRoleByGuidAsync(Guid roleGuid) {
            return await _roleRepository.GetByGuidAsync(roleGuid, cache => default);
        }

        /// <summary>
        /// A blank name returns null without querying. A storeId of 0 matches roles of any store.
        /// If several roles match, the first returned row wins.
        /// </summary>
        public virtual async Task<Role> GetRoleByNameAsync(int storeId, string roleName) {
            if (string.IsNullOrWhiteSpace(roleName)) {
                return null;
            }
            return await _roleRepository.Table.Where(r => (storeId == 0 || r.StoreId == storeId) && r.RoleName == roleName).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Gets all role
        /// </summary>
        /// <returns>The role entities</returns>
        public virtual async Task<IPagedList<Role>> GetPagedListAsync(int storeId = 0, string searchText = null, int pageIndex = 0, int pageSize = int.MaxValue) {
            var query = _roleRepository.Table;
            // A positive storeId still includes roles with StoreId 0, which are shared by all
            // stores. A storeId of 0 or less returns roles of every store.
            if (storeId > 0) {
                query = query.Where(pc => pc.StoreId == storeId || pc.StoreId == 0);
            }
            // Null or empty search text skips the name filter.
            if (!string.IsNullOrEmpty(searchText)) {
                query = query.Where(pc => pc.RoleName.Contains(searchText));
            }
            query = query.OrderBy(pc => pc.DisplayOrder);

            // With the default pageSize of int.MaxValue, every match comes back in one page.
            return await query.ToPagedListAsync(pageIndex, pageSize);
        }

        /// <summary>
        /// Get user roles by identifiers
        /// </summary>
        /// <param name="roleGuids">role guids</param>
        /// <returns>User roles</returns>
        public virtual async Task<IList<Role>> TransferRoleByGuids(IEnumerable<string> roleGuids) {
            // Output order follows the input, and a repeated GUID yields the role twice.
            var roleList = new List<Role>();

            // A null sequence throws here.
            foreach (var roleGuid in roleGuids) {
                // Guid.Parse throws FormatException on a malformed string, which aborts the whole
                // call. Each GUID costs one lookup.
                var role = await GetRoleByGuidAsync(Guid.Parse(roleGuid));
                // GUIDs with no matching role are skipped silently.
                if (role != null) {
                    roleList.Add(role);
                }
            }

            return roleList;
        }

        #endregion Methods
    }
}
