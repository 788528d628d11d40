/*
 * Builds role view models and their locale entries, grid rows for a paged role list, role select
 * lists, and the signed-in user's menu tree. Select items and grid rows identify a role by its Gid
 * in "N" form rather than by its numeric Id. The menu is built from a flat list of InternalSystem
 * page modules, which are linked by ParentModuleId from 0. Each module is kept only where the
 * user's permission list grants Read for its ModuleSystemName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Account;
using Ellevik.Api.Models.Localization;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Services.Account;
using Ellevik.Services.Localization;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Factories.Account
{
    public class RoleModelFactory : IRoleModelFactory
    {
        private readonly IStoreContext _storeContext;
        private readonly IWorkContext _workContext;
        private readonly IRoleService _roleService;
        private readonly IUserRoleService _userRoleService;
        private readonly IModuleService _moduleService;
        private readonly ILocalizationService _localizationService;
        private readonly Api.Factories.Localization.ILocalizedModelFactory _localizedModelFactory;
        public RoleModelFactory(IStoreContext storeContext,
            IWorkContext workContext,
            IRoleService roleService,
            IUserRoleService userRoleService,
            IModuleService moduleService,
            ILocalizationService localizationService,
            Ellevik.Api.Factories.Localization.ILocalizedModelFactory localizedModelFactory)
        {
            _storeContext = storeContext;
            _workContext = workContext;
            _roleService = roleService;
            _userRoleService = userRoleService;
            _moduleService = moduleService;
            _localizationService = localizationService;
            _localizedModelFactory = localizedModelFactory;
        }

        /// <summary>
        /// 准备角色模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="role">实体</param>
        /// <returns>角色模型</returns>
        public virtual async Task<RoleModel> PrepareRoleModelAsync(RoleModel model, Role role)
        {
            // Stays null for a new role, so no stored translations are loaded into the locale
            // entries.
            Func<RoleLocalizedModel, int, Task> localizedModelConfiguration = null;

            if (role != null)
            {
                // For an existing role, each language's entry gets the RoleName and Description
                // stored for that languageId.
                localizedModelConfiguration = async (locale , languageId) =>
                {
                    locale.RoleName = await _localizationService.GetLocalizedAsync(role, entity => entity.RoleName, languageId, false, false);

                    locale.Description = await _localizationService.GetLocalizedAsync(role, entity => entity.Description, languageId, false, false);
                };
                
                // The passed model is replaced by one mapped from the role; when role is null the
                // caller's model is used as is and must not be null.
                model = role.ToModel<RoleModel>();
            }

            model.Locales = await _localizedModelFactory.PrepareLocalizedModelsAsync(localizedModelConfiguration);

            return model;
        }

        /// <summary>
        /// 准备角色分页列表模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="rolePagedList">角色分页列表</param>
        /// <returns>角色分页列表模型</returns>
        public virtual async Task<RolePagedListModel> PrepareRolePagedListModelAsync(RolePagedListModel model, IPagedList<Role> rolePagedList)
        {
            // Each row is a dictionary with the keys gid, roleName and description. The Gid uses
            // the "N" format of 32 hex digits without hyphens, the same form the select lists
            // below use as Value.
            model.DataSource = await rolePagedList.SelectAwait(async role => new Dictionary<string, object>()
                {
                    { "gid", role.Gid.ToString("N") },
                    { "roleName", role.RoleName },
                    { "description", role.Description },
                }).ToListAsync();

            // LoadPagedList receives the same paged list that the rows were built from.
            model.LoadPagedList(rolePagedList);

            return model;
        }


        /// <summary>
        /// 准备角色列表
        /// </summary>
        /// <param name="items"></param>
        /// <param name="defaultItemValue"></param>
        /// <returns></returns>
        public virtual async Task PrepareRoleListAsync(IList<SelectListItem> items, int? defaultItemValue = 0)
        {
            // A null list is rejected. The method only appends, so any items already in the list
            // stay in front.
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            // Only roles of the current store are listed.
            var currentStore = await _storeContext.GetCurrentStoreAsync();
            var allRoles = await _roleService.GetPagedListAsync(currentStore.Id);
            foreach (var role in allRoles)
            {
                items.Add(new SelectListItem()
                {
                    Text = role.RoleName,
                    Value = role.Gid.ToString("N")
                });
            }
        }

        /// <summary>
        /// 准备选择角色列表
        /// </summary>
        /// <param name="items"></param>
        /// <param name="userinfoId"></param>
        /// <returns></returns>
        public virtual async Task PrepareSelectRoleListAsync(IList<SelectListItem> items, int userinfoId)
        {
            // Appends one item per role the user holds; with no user-role rows, items is left
            // unchanged.
            var userRoleList = await _userRoleService.GetListAsync(userinfoId);
            if (userRoleList.Count == 0)
            {
                return;
            }

            foreach (var userRole in userRoleList)
            {
                // One lookup per user role. A RoleId whose role is not found is skipped rather
                // than causing a failure.
                var role = await _roleService.GetRoleByIdAsync(userRole.RoleId);
                if (role == null)
                {
                    continue;
                }

                items.Add(new SelectListItem()
                {
                    Text = role.RoleName,
                    Value = role.Gid.ToString("N")
                });
            }
        }

        /// <summary>
        /// 准备业务菜单模型
        /// </summary>
        /// <param name="userPermissions"></param>
        /// <returns></returns>
        public virtual async Task<IList<UserMenuModel>> PrepareUserMenuModelAsync(IList<UserPermission> userPermissions)
        {
            var workingLanguage = await _workContext.GetWorkingLanguageAsync();
            // Only InternalSystem modules of type Page are loaded, and the whole menu tree is built from
            // this single list.
            var backModules = await _moduleService.GetPagedListAsync(ModulePurpose.InternalSystem, (int)ModuleType.Page, null, 0, int.MaxValue, true);
            // The menu tree starts at the root modules, whose ParentModuleId is 0. The permissions
            // are copied to a List so that Find can match them per module.
            return await RecursionUserMenuModel(backModules.ToList(), userPermissions.ToList(), 0, workingLanguage.Id);
        }

        private async Task<IList<UserMenuModel>> RecursionUserMenuModel(List<Module> modules, List<UserPermission> userPermissions
            , int parentModuleId, int languageId)
        {
            // Scans the whole module list for children of parentModuleId on every call.
            var subModules = modules.FindAll(m => m.ParentModuleId == parentModuleId);

            if (subModules.Count <= 0)
            {
                // Null means no child modules exist. If children exist but none is readable, the
                // result is an empty list instead; for example, a page whose two children both
                // lack Read gets Children as an empty list.
                return null;
            }

            var userMenuList = new List<UserMenuModel>();

            foreach (var module in subModules)
            {
                // The match ignores case, so a permission for "orders" applies to a module named
                // "Orders".
                var userPermission = userPermissions
                    .Find(up => up.ModuleSystemName.Equals(module.ModuleSystemName, StringComparison.OrdinalIgnoreCase));

                // A module is skipped when no permission matches or Read is false. Its whole
                // subtree is dropped too, because the recursion into children only runs for
                // modules added here.
                if (userPermission is not { Read: true })
                {
                    continue;
                }

                userMenuList.Add(new UserMenuModel
                {
                    Title = await _localizationService.GetLocalizedAsync(module, m => m.ModuleName),
                    Link = module.TargetUrl,
                    MenuIcon = module.IconName,
                    Children = await RecursionUserMenuModel(modules, userPermissions, module.Id, languageId)
                });

            }

            return userMenuList;
        }

    }
}
