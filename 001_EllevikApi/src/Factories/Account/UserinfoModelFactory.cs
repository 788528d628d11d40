/*
 * Builds the view models and lookup data for user accounts: the edit form, the column headers and
 * rows of the user grid, name-to-id dictionaries for users and departments, and a module
 * permission tree. It reads data only through the injected services and role model factory, and
 * keeps no state between calls besides those references. The permission tree is built by two
 * recursive helpers. Both start from modules whose ParentModuleId is 0 and descend by parent id
 * through one module list loaded up front.
 */
using AutoMapper.Internal;
using LinqToDB;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Account;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Services.Account;
using Ellevik.Services.Localization;
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Factories.Account
{
    public class UserinfoModelFactory : IUserinfoModelFactory
    {
        #region Fields

        private readonly IDeptService _deptService;
        private readonly IUserinfoService _userinfoService;
        private readonly IUserRoleService _userRoleService;
        private readonly IModuleService _moduleService;
        private readonly IRoleModuleService _roleModuleService;
        private readonly ILocalizationService _localizationService;
        private readonly IRoleModelFactory _roleModelFactory;

        #endregion

        #region Ctor

        public UserinfoModelFactory(IDeptService deptService,
            IUserinfoService userinfoService,
            IUserRoleService userRoleService,
            IModuleService moduleService,
            IRoleModuleService roleModuleService,
            ILocalizationService localizationService,
            IRoleModelFactory roleModelFactory)
        {
            _deptService = deptService;
            _userinfoService = userinfoService;
            _userRoleService = userRoleService;
            _moduleService = moduleService;
            _roleModuleService = roleModuleService;
            _localizationService = localizationService;
            _roleModelFactory = roleModelFactory;
        }

        #endregion

        #region Methods

        /// <summary>
        /// With a null userinfo the caller's model is kept and marked active. Otherwise the
        /// caller's model is discarded and replaced by one mapped from the entity, and the roles
        /// already held by the user are filled in. In both cases the gender options and the full
        /// role list are then added.
        /// </summary>
        public virtual async Task<UserinfoModel> PrepareUserinfoModelAsync(UserinfoModel model, Userinfo userinfo)
        {
            if (userinfo == null)
            {
                model.Active = true;
            }
            else
            {
                model = userinfo.ToModel<UserinfoModel>();
                await _roleModelFactory.PrepareSelectRoleListAsync(model.SelectRoleList, userinfo.Id);
            }
            await PrepareGenderListAsync(model.GenderList);
            await _roleModelFactory.PrepareRoleListAsync(model.RoleList, 0);
            return model;
        }

        public virtual async Task<UserinfoListPreModel> PrepareUserinfoListPreModelAsync(UserinfoListPreModel preModel)
        {
            // Each Field here must match a property name in the anonymous rows built by
            // PrepareUserinfoPagedListModelAsync, or the grid column stays empty. Only the
            // "active" header comes from localization; the others are fixed text.
            List<TableOptionsModel> tableOptions = new List<TableOptionsModel>();
            tableOptions.Add(new TableOptionsModel { Field = "username", Header = "用户名", FieldType = "text" });
            tableOptions.Add(new TableOptionsModel { Field = "realname", Header = "真实姓名", FieldType = "text" });
            tableOptions.Add(new TableOptionsModel { Field = "mobile", Header = "手机号码", FieldType = "text" });
            tableOptions.Add(new TableOptionsModel { Field = "email", Header = "电子邮箱", FieldType = "text" });
            tableOptions.Add(new TableOptionsModel { Field = "lastIpAddress", Header = "IP", FieldType = "text" });
            tableOptions.Add(new TableOptionsModel { Field = "active", Header = await _localizationService.GetResourceAsync("common.active"), FieldType = "boole" });
            tableOptions.Add(new TableOptionsModel { Field = "lastLoginDate", Header = "最后登录", FieldType = "datetime" });

            preModel.HeaderData = tableOptions;

            return preModel;
        }

        /// <summary>
        /// Turns the page of entities into anonymous rows with lower-case property names, as named
        /// by the Field values of the grid headers. Gid uses the "N" format: 32 hex digits without
        /// hyphens. A missing last login becomes an empty string; otherwise it is converted to the
        /// server's local time and written in the general "G" date-time format.
        /// </summary>
        public virtual async Task<UserinfoPagedListModel> PrepareUserinfoPagedListModelAsync(UserinfoPagedListModel model, IPagedList<Userinfo> userinfoPagedList)
        {
            //粒度设置
            var data = await userinfoPagedList.Select(userinfo =>
            {
                return new
                {
                    Gid = userinfo.Gid.ToString("N"),
                    username = userinfo.Username,
                    realname = userinfo.Realname,
                    mobile = userinfo.Mobile,
                    email = userinfo.Email,
                    lastIpAddress = userinfo.LastIpAddress,
                    active = userinfo.Active,
                    lastLoginDate = userinfo.LastLoginDateUtc != null ? userinfo.LastLoginDateUtc.Value.ToLocalTime().ToString("G") : "",
                };
            }).ToListAsync();

            model.DataSource = data;
            model.LoadPagedList(userinfoPagedList);
            return model;

        }

        /// <summary>
        /// User id 1 gets every internal-system module with all rights. Any other user gets only
        /// the modules granted through their roles. The module list is requested with a page size
        /// of int.MaxValue so that one page holds all modules.
        /// </summary>
        public virtual async Task<List<Nodes>> UserModulePermissionsAsync(int userinfoId)
        {
            List<Module> moduleAllList;
            if (userinfoId == 1)
            {
                moduleAllList = (await _moduleService.GetPagedListAsync(ModulePurpose.InternalSystem, 0, null, 0, int.MaxValue)).ToList();
                return await CalculateAdminSubAffiliateAsync(moduleAllList, 0);
            }
            var userRoleIds = await _userRoleService.GetListAsync(userinfoId);
            var roleCorrList = await _roleModuleService.GetListAsync(userRoleIds.Select(m => m.RoleId).ToArray());
            moduleAllList = (await _moduleService.GetPagedListAsync(ModulePurpose.InternalSystem, 0, null, 0, int.MaxValue)).ToList();
            return await CalculateSubAffiliateAsync(moduleAllList, roleCorrList.ToList(), 0);
        }

        /// <summary>
        /// Returns display name to user id, optionally led by firstIncludeItem mapped to 0, which
        /// can serve as a "none" entry.
        /// </summary>
        public virtual async Task<Dictionary<string, int>> PrepareSalesListAsync(string firstIncludeItem = "")
        {
            var salesDic = new Dictionary<string, int>();
            var salesList = await _userinfoService.GetPagedListAsync(0, 0, null, null, null, 0, int.MaxValue);
            if (!string.IsNullOrEmpty(firstIncludeItem))
            {
                // For a repeated Realname, or one equal to firstIncludeItem, only the first entry
                // is kept. Users with a null Realname are skipped.
                salesDic.Add(firstIncludeItem, 0);
            }
            foreach (var item in salesList)
            {
                if (item.Realname != null)
                    salesDic.TryAdd(item.Realname, item.Id);
            }
            return salesDic;
        }

        public virtual async Task<Dictionary<string, int>> PrepareDeptListAsync(string firstIncludeItem = "")
        {
            var deptDic = new Dictionary<string, int>();
            // Department names map to ids the same way as users. Because TryAdd keeps the first
            // entry, a department named like firstIncludeItem is dropped.
            var deptList = await _deptService.GetPagedListAsync(2);
            if (!string.IsNullOrEmpty(firstIncludeItem))
            {
                deptDic.Add(firstIncludeItem, 0);
            }
            foreach (var item in deptList)
            {
                deptDic.TryAdd(item.DeptName, item.Id);
            }
            return deptDic;
        }

        /// <summary>
        /// 准备性别列表
        /// </summary>
        /// <param name="genderList">性别列表</param>
        private static async Task PrepareGenderListAsync(IList<string> genderList)
        {
            await Task.Run(() =>
            {
                genderList.Clear();
                genderList.Add("男");
                genderList.Add("女");
            });
        }
        /// <summary>
        /// 递归获取子菜单，非管理员
        /// </summary>
        private async Task<List<Nodes>> CalculateSubAffiliateAsync(List<Module> allModuleList, List<RoleModule> roleModulelList, int moduleId)
        {
            // Null is returned only for a null module list. A module with no readable children
            // gets an empty list.
            if (allModuleList == null)
                return null;
            var nodesList = new List<Nodes>();
            var queryList = allModuleList.FindAll(m => m.ParentModuleId == moduleId);
            foreach (var item in queryList)
            {
                var roleValue = 0;
                var moduleCorrList = roleModulelList.FindAll(m => m.ModuleId == item.Id);
                foreach (var itemList in moduleCorrList)
                {
                    // Bitwise OR unions grants across roles. Example: one role gives 3 (read, add)
                    // and another gives 5 (read, edit); 3 | 5 = 7, so read, add and edit are set
                    // and delete (8) and view-list (16) are not.
                    roleValue |= itemList.RoleValue;
                }

                if ((roleValue & 1) > 0)
                {
                    nodesList.Add(new Nodes
                    {
                        Id = item.Id,
                        ModuleName = item.ModuleName,
                        ModuleSystemName = item.ModuleSystemName,
                        TargetUrl = item.TargetUrl,
                        IconName = item.IconName,
                        ReadAccess = (roleValue & 1) > 0,
                        AddAccess = (roleValue & 2) > 0,
                        EditAccess = (roleValue & 4) > 0,
                        DeleteAccess = (roleValue & 8) > 0,
                        ViewListAccess = (roleValue & 16) > 0,
                        NodeList = await CalculateSubAffiliateAsync(allModuleList, roleModulelList, item.Id)
                    });
                }
            }
            return nodesList;
        }
        /// <summary>
        /// 递归获取子菜单，管理员
        /// </summary>
        private async Task<List<Nodes>> CalculateAdminSubAffiliateAsync(List<Module> allModuleList, int moduleId)
        {
            if (allModuleList == null)
                return null;
            var nodesList = new List<Nodes>();
            var queryList = allModuleList.FindAll(m => m.ParentModuleId == moduleId);
            foreach (var item in queryList)
            {
                nodesList.Add(new Nodes
                {
                    Id = item.Id,
                    ModuleName = item.ModuleName,
                    ModuleSystemName = item.ModuleSystemName,
                    TargetUrl = item.TargetUrl,
                    IconName = item.IconName,
                    ReadAccess = true,
                    AddAccess = true,
                    EditAccess = true,
                    DeleteAccess = true,
                    ViewListAccess = true,
                    NodeList = await CalculateAdminSubAffiliateAsync(allModuleList, item.Id)
                });
            }
            return nodesList;
        }

        #endregion
    }
}
