using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Security;
using Ellevik.Core;
using Ellevik.Data;
using Ellevik.Services.Security;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Services.Account {
	/// <summary>
	/// 部门服务接口
	/// </summary>
	public partial interface IDeptService
	{
		/// <summary>
		/// 插入实体对象
		/// </summary>
		/// <param name="entity">实体对象</param>
		Task InsertAsync(Dept entity);

		/// <summary>
		/// 更新表实体对象
		/// </summary>
		/// <param name="entity">实体对象</param>
		Task UpdateAsync(Dept entity);

		/// <summary>
		/// 删除表实体
		/// </summary>
		/// <param name="entity">实体对象</param>
		Task DeleteAsync(Dept entity);

		/// <summary>
		/// 根据 id 获取相应实体对象
		/// </summary>
		/// <param name="id">实体对象标识</param>
		/// <returns>实体对象</returns>
		Task<Dept> GetEntityByIdAsync(int id);

		/// <summary>
		/// 获取表实体列表
		/// </summary>
		/// <param name="parentDeptId">部门名稱标识</param>
		/// <param name="pageIndex">页码</param>
		/// <param name="pageSize">记录条数</param>
		/// <param name="showHidden">是否隐藏</param>
		/// <returns>表实体列表</returns>
		Task<IPagedList<Dept>> GetPagedListAsync(int parentDeptId = 0, int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false);

		/// <summary>
		/// 获取当前节点名称
		/// </summary>
		/// <param name="id">节点Key</param>
		/// <returns>实体对象</returns>
		Task<string> GetDeptNameAsync(int id);

		/// <summary>
		/// 获取当前节点及其直接子节点
		/// </summary>
		/// <param name="id">节点Key</param>
		/// <returns>实体对象</returns>
		Task<int[]> GetSubDeptIdsAsync(int id);

		/// <summary>
		/// 获取有权限管理的用户Id集合
		/// </summary>
		/// <param name="userinfo">用戶对象</param>
		/// <param name="includeSelf">是否包含自己</param>
		Task<int[]> GetSubordinateUserinfoIdsAsync(Userinfo userinfo, bool includeSelf = true);

		/// <summary>
		/// 获取有权限管理的用户下拉列表
		/// </summary>
		/// <param name="userinfo">用戶对象</param>
		/// <param name="includeSelf">是否包含自己</param>
		Task<IEnumerable<SelectListItem>> GetUserinfoSelectListAsync(Userinfo userinfo, bool includeSelf = true);
	}
}
