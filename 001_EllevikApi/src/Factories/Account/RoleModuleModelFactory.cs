/*
 * Builds a role's permission tree from the module list and that role's stored records, and writes
 * a submitted tree of checked nodes back as role-module records. Menus with module or function
 * children become branches, and a leaf menu gets one node per PermissionType value plus its button
 * modules. Checked and half-checked flags are worked out from the stored RoleValue bitmasks.
 * Saving first rebuilds the tree from stored data, then walks it depth-first, reading each
 * submitted flag by node Id. Leaf menus get a five-bit permission mask, buttons get 31 or 0, and
 * parent menus get 1 or 0.
 */
using Ellevik.Api.Models.Account;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Security;
using Ellevik.Core.Utility;
using Ellevik.Services.Account;
using Ellevik.Services.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories.Account
{
    /// <summary>
    /// 角色权限模型工厂
    /// </summary>
    public class RoleModuleModelFactory : IRoleModuleModelFactory
    {
        /// <summary>
        /// Services are injected once through the constructor and only read afterwards, so one
        /// instance can serve every call.
        /// </summary>
        private readonly IModuleService _moduleService;
        private readonly IRoleModuleService _roleModuleService;
        private readonly ILocalizationService _localizationService;
        #region Ctor

        public RoleModuleModelFactory(IModuleService moduleService,
            IRoleModuleService roleModuleService,
            ILocalizationService localizationService)
        {
            _moduleService = moduleService;
            _roleModuleService = roleModuleService;
            _localizationService = localizationService;
        }

        #endregion


        #region Utilities

        /// <summary>
        /// 准备角色权限树模型
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public virtual async Task<IList<RoleModuleTreeListModel>> PrepareRoleModuleTreeListModelAsync(Role role)
        {
            // Stored grants for this role; each record links a module Id to a RoleValue mask that
            // the checked-state helpers read.
            var roleModules = await _roleModuleService.GetListAsync(role.Id);

            // Every module in the tree comes from this one returned list, so a module left out of
            // it never appears as a node.
            var modules = await _moduleService.GetPagedListAsync((ModulePurpose)1, 0, null, 0, int.MaxValue, true);

            // Parent Id 0 marks the top level, so recursion starts from modules whose
            // ParentModuleId is 0.
            return await RecursionModuleTreeListModelAsync(modules.ToList(), roleModules.ToList(), 0);
        }

        /// <summary>
        /// 保存角色模型
        /// </summary>
        /// <param name="role"></param>
        /// <param name="modelList"></param>
        /// <returns></returns>
        public virtual async Task PostRoleModuleAsync(Role role, IList<RoleModuleCheckedNodeModel> modelList)
        {
            // The tree is rebuilt from stored state, not from the request, so node Ids and
            // structure match what the client was given.
            var roleModules = await _roleModuleService.GetListAsync(role.Id);

            var modules = await _moduleService.GetPagedListAsync((ModulePurpose)1, 0, null, 0, int.MaxValue, true);

            // The submitted modelList is only searched by node Id, so a node the client omits is
            // saved as unchecked.
            var roleModuleTrees = await RecursionModuleTreeListModelAsync(modules.ToList(), roleModules.ToList(), 0);

            // Only top-level Module or Function nodes are processed; other node types at the root
            // are not saved.
            foreach (var roleModuleTree in roleModuleTrees)
            {
                //contains module and function node
                if (roleModuleTree.ModuleTypeId == (int)ModuleType.Module || roleModuleTree.ModuleTypeId == (int)ModuleType.Function)
                {
                    await RecursiveSaveRoleModuleModelAsync(role.Id, roleModuleTree, modelList.ToList());

                    //save first menu
                    if (roleModuleTree.Children.ToList().FindAll(smt => smt.ModuleTypeId == (int)ModuleType.Module || smt.ModuleTypeId == (int)ModuleType.Function).Count > 0)
                    {
                        // IsChecked was updated by the recursive save to reflect the submitted
                        // flags, not the stored ones.
                        var roleValue = roleModuleTree.IsChecked ? 1 : 0;
                        await _roleModuleService.SaveRoleModuleAsync(new RoleModule
                        {
                            RoleId = role.Id,
                            ModuleId = Int32.Parse(roleModuleTree.Id),
                            RoleValue = roleValue
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Prepare model with model tree
        /// </summary>
        /// <param name="modules"></param>
        /// <param name="roleModuleList"></param>
        /// <param name="parentModuleId"></param>
        /// <returns></returns>
        private async Task<IList<RoleModuleTreeListModel>> RecursionModuleTreeListModelAsync(List<Module> modules,
            List<RoleModule> roleModuleList, int parentModuleId)
        {
            // Button modules are left out, so a menu whose only children are buttons counts as a
            // leaf.
            var subModuleList = modules.FindAll(m => m.ParentModuleId == parentModuleId && m.ModuleTypeId != (int)ModuleType.Button);

            if (subModuleList.Count == 0)
            {
                // A leaf fetches its own module through the service rather than the in-memory
                // list, to check its type.
                var thisModule = await _moduleService.GetEntityByIdAsync(parentModuleId);
                //contains module or function node
                if (thisModule.ModuleType == ModuleType.Module || thisModule.ModuleType == ModuleType.Function)
                {
                    var buttonModuleList = modules.FindAll(m => m.ParentModuleId == parentModuleId && m.ModuleTypeId == (int)ModuleType.Button);

                    var treeListModel = new List<RoleModuleTreeListModel>();
                    // Each permission node gets an Id of the permission name and module Id, e.g.
                    // "Read_12" for module 12, and the save code looks it up by that exact string.
                    foreach (PermissionType permission in Enum.GetValues(typeof(PermissionType)))
                    {
                        treeListModel.Add(new RoleModuleTreeListModel
                        {
                            Id = $"{Enum.GetName(permission)}_{thisModule.Id}",
                            ModuleName = await _localizationService.GetLocalizedEnumAsync(permission),
                            ModuleSystemName = Enum.GetName(permission),
                            ModuleTypeId = 0,
                            ModuleTypeName = "",
                            IsChecked = await NodeIsChecked(thisModule.Id, modules, roleModuleList, permission)
                        });
                    }
                    //button node
                    foreach (var module in buttonModuleList)
                    {
                        // Button nodes use the bare module Id as their node Id, which the save
                        // code parses back with Int32.Parse.
                        treeListModel.Add(new RoleModuleTreeListModel
                        {
                            Id = $"{module.Id}",
                            ModuleName = await _localizationService.GetLocalizedAsync(module, m => m.ModuleName),
                            ModuleSystemName = module.ModuleSystemName,
                            ModuleTypeId = module.ModuleTypeId,
                            ModuleTypeName = await _localizationService.GetLocalizedEnumAsync(module.ModuleType),
                            IsChecked = await NodeIsChecked(module.Id, modules, roleModuleList)
                        });
                    }
                    return treeListModel;

                }
                // A leaf whose own type is neither Module nor Function gets null Children, which
                // the save code checks before walking.
                return null;
            }
            // Children are built one after another, each recursing with its own Id as parent, so
            // tree depth follows the ParentModuleId chain.
            return await subModuleList.SelectAwait(async module => new RoleModuleTreeListModel
            {
                Id = module.Id.ToString(),
                ModuleName = await _localizationService.GetLocalizedAsync(module, m => m.ModuleName),
                ModuleSystemName = module.ModuleSystemName,
                ModuleTypeId = module.ModuleTypeId,
                ModuleTypeName = EnumUti.GetName<ModuleType>(module.ModuleTypeId),
                IsChecked = await NodeIsChecked(module.Id, modules, roleModuleList),
                HalfChecked = await NodeHalfChecked(module.Id, modules, roleModuleList),
                Children = await RecursionModuleTreeListModelAsync(modules, roleModuleList, module.Id)
            }).ToListAsync();
        }


        /// <summary>
        /// Depth-first save: a leaf menu stores its permission mask and its buttons, while a branch
        /// recurses first, then stores 1/0 for child branches. Each visited node's IsChecked is
        /// overwritten with the submitted state so callers can use it.
        /// </summary>
        private async Task RecursiveSaveRoleModuleModelAsync(int roleId, RoleModuleTreeListModel roleModuleTree, List<RoleModuleCheckedNodeModel> modelList)
        {
            if (roleModuleTree.Children != null && roleModuleTree.Children.Count() != 0)
            {
                var children = roleModuleTree.Children.ToList();
                //功能节点
                var functionNodes = children.FindAll(rmt => rmt.ModuleTypeId == (int)ModuleType.Module || rmt.ModuleTypeId == (int)ModuleType.Function);
                // A node with no module or function children is a leaf menu, so its children are
                // only permission nodes and buttons.
                if (functionNodes == null || functionNodes.Count == 0)
                {
                    //注意rolevalue, 添加查修改删除权限位
                    var moduleId = int.Parse(roleModuleTree.Id);
                    // A permission node missing from the submission reads as false, giving a zero
                    // bit.
                    var readAccess = modelList.Find(m => m.Id.Equals($"{Enum.GetName(PermissionType.Read)}_{moduleId}"))?.IsChecked ?? false;
                    var addAccess = modelList.Find(m => m.Id.Equals($"{Enum.GetName(PermissionType.Add)}_{moduleId}"))?.IsChecked ?? false;
                    var editAccess = modelList.Find(m => m.Id.Equals($"{Enum.GetName(PermissionType.Edit)}_{moduleId}"))?.IsChecked ?? false;
                    var deleteAccess = modelList.Find(m => m.Id.Equals($"{Enum.GetName(PermissionType.Delete)}_{moduleId}"))?.IsChecked ?? false;
                    var viewListAccess = modelList.Find(m => m.Id.Equals($"{Enum.GetName(PermissionType.ViewList)}_{moduleId}"))?.IsChecked ?? false;
                    var roleValue = await GetRoleValueAsync(readAccess, addAccess, editAccess, deleteAccess, viewListAccess);
                    // The leaf menu is always saved, even when every flag is false, so removed
                    // grants are written as RoleValue 0.
                    await _roleModuleService.SaveRoleModuleAsync(new RoleModule
                    {
                        RoleId = roleId,
                        ModuleId = moduleId,
                        RoleValue = roleValue
                    });
                    // A leaf counts as checked when any permission bit is set or, below, when any
                    // of its buttons is checked.
                    roleModuleTree.IsChecked = roleValue > 0;
                    var buttonRoleModuleTree = children.FindAll(rmt => rmt.ModuleTypeId == (int)ModuleType.Button);
                    foreach (var buttonRoleModule in buttonRoleModuleTree)
                    {
                        var roleModuleChecked = modelList.Find(m => m.Id.Equals(buttonRoleModule.Id))?.IsChecked ?? false;
                        await _roleModuleService.SaveRoleModuleAsync(new RoleModule
                        {
                            RoleId = roleId,
                            ModuleId = Int32.Parse(buttonRoleModule.Id),
                            RoleValue = roleModuleChecked ? 31 : 0
                        });
                        roleModuleTree.IsChecked = roleModuleTree.IsChecked || roleModuleChecked;

                    }
                }
                else
                {
                    foreach (var roleModulechild in functionNodes)
                    {
                        await RecursiveSaveRoleModuleModelAsync(roleId, roleModulechild, modelList);

                        // Only child branches get a 1/0 record here, because child leaf menus were
                        // already saved with their mask in the recursive call.
                        if (roleModulechild.Children.ToList().FindAll(smt => smt.ModuleTypeId == (int)ModuleType.Module || smt.ModuleTypeId == (int)ModuleType.Function).Count > 0)
                        {
                            var roleValue = roleModulechild.IsChecked ? 1 : 0;
                            await _roleModuleService.SaveRoleModuleAsync(new RoleModule
                            {
                                RoleId = roleId,
                                ModuleId = Int32.Parse(roleModulechild.Id),
                                RoleValue = roleValue
                            });
                        }
                    }
                    // A branch counts as checked for saving when any function child is checked.
                    // The tree display is stricter: there every child must be checked.
                    roleModuleTree.IsChecked = functionNodes.FindAll(mmt => mmt.IsChecked).Count > 0;
                }

            }
        }


        /// <summary>
        /// Builds a binary string with ViewList as the highest bit and Read as the lowest, then
        /// parses it in base 2. Example: read and edit only gives "00101" = 5, and all five gives
        /// "11111" = 31.
        /// </summary>
        private static Task<int> GetRoleValueAsync(bool readAccess, bool addAccess, bool editAccess, bool deleteAccess, bool viewListAccess)
        {
            return Task.FromResult(Convert.ToInt32(((viewListAccess ? "1" : "0")
                    + (deleteAccess ? "1" : "0")
                    + (editAccess ? "1" : "0")
                    + (addAccess ? "1" : "0")
                    + (readAccess ? "1" : "0")), 2));
        }


        /// <summary>
        /// Checked state from stored data: false if there are no records or none for this module. A
        /// leaf without a permission argument needs RoleValue 31, and with one it needs that
        /// permission's bit. A branch needs its own record and every non-button child to be
        /// checked.
        /// </summary>
        private static async Task<bool> NodeIsChecked(int moduleId, List<Module> modules, List<RoleModule> roleModuleList, PermissionType? permission = null)
        {
            if (roleModuleList == null || roleModuleList.Count == 0)
            {
                return false;
            }
            var isChecked = true;
            var subModuleList = modules.FindAll(m => m.ParentModuleId == moduleId && m.ModuleTypeId != (int)ModuleType.Button);
            var thisRoleModule = roleModuleList.Find(rm => rm.ModuleId == moduleId);
            if (thisRoleModule == null)
            {
                return false;
            }
            if (subModuleList.Count == 0)
            {
                //验证权限位
                if (thisRoleModule != null && permission == null)
                {
                    isChecked = thisRoleModule.RoleValue == 31;
                }
                if (thisRoleModule != null && permission != null)
                {
                    // Masks RoleValue with the permission's enum value, so any shared bit marks
                    // the permission node checked.
                    isChecked = (thisRoleModule.RoleValue & (int)permission) > 0;
                }
            }
            else
            {
                foreach (var module in subModuleList)
                {
                    // The permission argument is not passed down, so children are judged as whole
                    // nodes by the RoleValue 31 rule.
                    var isThisModuleChecked = await NodeIsChecked(module.Id, modules, roleModuleList);
                    isChecked = isChecked && isThisModuleChecked;
                }
            }
            return isChecked;
        }

        /// <summary>
        /// Half-checked only when not fully checked. A leaf is half-checked when its mask is
        /// neither 0 nor full, and a branch when any child is checked or half-checked.
        /// </summary>
        private static async Task<bool> NodeHalfChecked(int moduleId, List<Module> modules, List<RoleModule> roleModuleList)
        {
            //if nodeChecked is checked, no need to show half-checked status
            if (await NodeIsChecked(moduleId, modules, roleModuleList))
                return false;

            var isHalfChecked = false;
            var subModuleList = modules.FindAll(m => m.ParentModuleId == moduleId && m.ModuleTypeId != (int)ModuleType.Button);
            var thisRoleModule = roleModuleList.Find(rm => rm.ModuleId == moduleId);

            if (subModuleList.Count == 0)
            {
                if (thisRoleModule != null)
                {
                    // The full mask is the OR of all five PermissionType flags, matching what
                    // GetRoleValueAsync produces when every box is ticked.
                    isHalfChecked = thisRoleModule.RoleValue != 0 && thisRoleModule.RoleValue != (int)(PermissionType.Read | PermissionType.Add | PermissionType.Edit | PermissionType.Delete | PermissionType.ViewList);
                }
            }
            else
            {
                var isSubChecked = false;
                //have any submodule checked is true
                foreach (var module in subModuleList)
                {
                    var isThisModuleChecked = await NodeIsChecked(module.Id, modules, roleModuleList);
                    isSubChecked = isSubChecked || isThisModuleChecked;

                    var isSubHalfChecked = await NodeHalfChecked(module.Id, modules, roleModuleList);
                    // isSubChecked stays true once set, so the first checked child makes the
                    // branch half-checked regardless of later children.
                    isHalfChecked = isHalfChecked || isSubHalfChecked || isSubChecked;
                }
            }
            return isHalfChecked;
        }

        #endregion

    }
}
