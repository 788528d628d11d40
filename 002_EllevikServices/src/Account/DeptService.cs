/*
 * Answers department queries and decides which users a given user may manage. Department records
 * are created, updated, deleted, looked up and listed in pages through the department repository.
 * GetSubordinateUserinfoIdsAsync and GetUserinfoSelectListAsync use the same three-way split on
 * two read permissions: all users, users in the caller's department and its direct child
 * departments, or only the caller. The subordinate branch calls GetSubDeptIdsAsync, so the scope
 * reaches down only one level of departments.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Security;
using Ellevik.Data;
using Ellevik.Services.Security;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Services.Account {
	/// <summary>
	/// 部门服务接口
	/// </summary>
	public partial class DeptService : IDeptService {
		#region 字段

		private readonly IRepository<Dept> _deptRepository;
		private readonly IRepository<Userinfo> _userinfoRepository;
		/// <summary>
		/// The permission checks take no user argument, so the scope depends on whatever
		/// AuthorizeAsync evaluates, not on the userinfo that callers pass in.
		/// </summary>
		private readonly IPermissionService _permissionService;

		#endregion 字段

		#region 构造函数

		/// <summary>
		/// 初始化部门服务接口
		/// </summary>
		/// <param name="deptRepository">部门仓储</param>
		/// <param name="userinfoRepository">用戶仓储</param>
		/// <param name="permissionService">权限服务类</param>
		public DeptService(IRepository<Dept> deptRepository, IRepository<Userinfo> userinfoRepository, IPermissionService permissionService) {
			_deptRepository = deptRepository;
			_userinfoRepository = userinfoRepository;
			_permissionService = permissionService;
		}

		#endregion 构造函数

		#region 方法

		/// <summary>
		/// 插入实体对象
		/// </summary>
		/// <param name="entity">实体对象</param>
		public virtual async Task InsertAsync(Dept entity) {
			await _deptRepository.InsertAsync(entity, true);
		}

		/// <summary>
		/// 更新表实体对象
		/// </summary>
		/// <param name="entity">实体对象</param>
		public virtual async Task UpdateAsync(Dept entity) {
			await _deptRepository.UpdateAsync(entity, true);
		}

		/// <summary>
		/// 删除表实体
		/// </summary>
		/// <param name="entity">实体对象</param>
		public virtual async Task DeleteAsync(Dept entity) {
			await _deptRepository.DeleteAsync(entity, true);
		}

		/// <summary>
		/// 根据 id 获取相应实体对象
		/// </summary>
		/// <param name="id">实体对象标识</param>
		/// <returns>实体对象</returns>
		public virtual async Task<Dept> GetEntityByIdAsync(int id) {
			// Id 0 returns null without querying. GetDeptNameAsync and GetSubDeptIdsAsync have no
			// such guard and rely on the repository returning null.
			if (id == 0) {
				return null;
			}
			return await _deptRepository.GetByIdAsync(id, cache => null, true, false);
		}

		/// <summary>
		/// 获取表实体列表
		/// </summary>
		/// <param name="parentDeptId">部门名稱标识</param>
		/// <param name="pageIndex">页码</param>
		/// <param name="pageSize">记录条数</param>
		/// <param name="showHidden">是否隐藏</param>
		/// <returns>表实体列表</returns>
		public virtual async Task<IPagedList<Dept>> GetPagedListAsync(int parentDeptId = 0,
			int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false) {
			var query = _deptRepository.Table;
			// A parentDeptId of zero or less applies no filter, so departments at every level are
			// listed.
			if (parentDeptId > 0) {
				query = query.Where(d => d.ParentDeptId == parentDeptId);
			}

			// Sorting happens before paging, so each page is a slice of the DisplayOrder sequence.
			// With the default pageSize of int.MaxValue, everything comes back in one page.
			query = query.OrderBy(c => c.DisplayOrder);

			return await query.ToPagedListAsync(pageIndex, pageSize, false);
		}

		/// <summary>
		/// 获取当前节点名称
		/// </summary>
		/// <param name="id">节点Key</param>
		/// <returns>实体对象</returns>
		public virtual async Task<string> GetDeptNameAsync(int id) {
			var dept = await _deptRepository.GetByIdAsync(id, cache => null, true, false);
			// A missing department yields an empty string rather than null.
			return dept == null ? "" : dept.DeptName;
		}

		/// <summary>
		/// 获取当前节点及其直接子节点
		/// </summary>
		/// <param name="id">节点Key</param>
		/// <returns>实体对象</returns>
		public virtual async Task<int[]> GetSubDeptIdsAsync(int id) {
			var dept = await _deptRepository.GetByIdAsync(id, cache => null, true, false);
			if (dept == null) {
				// With an unknown id, the empty array later makes the deptIds.Contains filter
				// match no users.
				return System.Array.Empty<int>();
			}
			var queue = new List<Dept> {
				dept
			};
			// Only direct children are added, not deeper descendants. For dept 5 with child 7 and
			// grandchild 9, the result is [5, 7].
			var query = _deptRepository.Table.Where(c => c.ParentDeptId == id).OrderBy(c => c.Id);
			foreach (var item in query) {
				queue.Add(item);
			}
			return queue.Select(c => c.Id).ToArray();
		}

		/// <summary>
		/// 获取有权限管理的用户Id集合
		/// </summary>
		/// <param name="userinfo">用戶对象</param>
		/// <param name="includeSelf">是否包含自己</param>
		public virtual async Task<int[]> GetSubordinateUserinfoIdsAsync(Userinfo userinfo, bool includeSelf = true) {

			int[] userIds;
			// Both permissions are checked up front. If hasAll is true, it wins whatever hasSub
			// is.
			var hasAll = await _permissionService.AuthorizeAsync("userinfo_dept_all_sales", PermissionType.Read);
			var hasSub = await _permissionService.AuthorizeAsync("userinfo_dept_subordinate_users", PermissionType.Read);

			//如果拥有查看全部的userinfo_dept_all_sales权限则查找所有用户
			if (hasAll) {
				// The inner join drops users whose DeptId matches no department. It also excludes
				// department 2 and its direct children; deeper descendants of 2 are still
				// included.
				userIds = _userinfoRepository.Table
					.Join(_deptRepository.Table, u => u.DeptId, d => d.Id, (u, d) => new { u, d })
					.Where(m => m.u.Deleted == false && (m.d.Id != 2 && m.d.ParentDeptId != 2) && (includeSelf || m.u.Id != userinfo.Id))
					.Select(u => u.u.Id)
					.ToArray();
				//如果拥有查看下级userinfo_dept_subordinate_users的权限则查找下级部门包括自身及旗下用户的用户
			} else if (!hasAll && hasSub) {
				// Uses the caller's own DeptId, so the scope is that department plus its immediate
				// children.
				var deptIds = await GetSubDeptIdsAsync(userinfo.DeptId);
				var users = _userinfoRepository.Table
					.Where(m => deptIds.Contains(m.DeptId))
					.Where(m => m.Deleted == false);
				// Filtering is applied after the department filter, so the caller is removed only
				// when includeSelf is false.
				if (!includeSelf) {
					users = users.Where(u => u.Id != userinfo.Id);
				}
				userIds = users.Select(u => u.Id).ToArray();
				//都不拥有则该用户是普通用户只能查看自身的消息
			} else {
				// Without either permission, includeSelf is ignored and the result always holds
				// just the caller's id.
				userIds = new[] { userinfo.Id };
			}
			return userIds;
		}

		/// <summary>
		/// 获取有权限管理的用户下拉列表
		/// </summary>
		/// <param name="userinfo">用戶对象</param>
		/// <param name="includeSelf">是否包含自己</param>
		public virtual async Task<IEnumerable<SelectListItem>> GetUserinfoSelectListAsync(Userinfo userinfo, bool includeSelf = true) {
			// These two checks mirror GetSubordinateUserinfoIdsAsync, but whole user rows are
			// loaded so names can be shown.
			var hasAll = await _permissionService.AuthorizeAsync("userinfo_dept_all_sales", PermissionType.Read);
			var hasSub = await _permissionService.AuthorizeAsync("userinfo_dept_subordinate_users", PermissionType.Read);
			var userList = new List<Userinfo>();
			//如果拥有查看全部的userinfo_dept_all_sales权限则查找所有用户
			if (hasAll) {
				userList = _userinfoRepository.Table
					.Join(_deptRepository.Table, u => u.DeptId, d => d.Id, (u, d) => new { u, d })
					.Where(m => m.u.Deleted == false && (m.d.Id != 2 && m.d.ParentDeptId != 2) && (includeSelf || m.u.Id != userinfo.Id))
					.Select(o => o.u).ToList();
				//如果拥有查看下级userinfo_dept_subordinate_users的权限则查找下级部门包括自身及旗下用户的用户
			} else if (!hasAll && hasSub) {
				var deptIds = await GetSubDeptIdsAsync(userinfo.DeptId);
				var users = _userinfoRepository.Table
					.Where(m => deptIds.Contains(m.DeptId))
					.Where(m => m.Deleted == false);
				if (!includeSelf) {
					users = users.Where(u => u.Id != userinfo.Id);
				}
				userList = users.ToList();
				//都不拥有则该用户是普通用户不需要获取下拉列表即返回null
			} else {
				// Returns null here, not an empty list, so callers must check for null before
				// enumerating.
				return null;
			}
			// Each item shows Realname and carries the user id as a string value.
			return userList.Select(u => new SelectListItem {
				Text = u.Realname,
				Value = u.Id.ToString()
			}).ToList();
		}

		#endregion 方法
	}
}
