/*
 * Builds the view models for creating, editing and listing modules, and saves a submitted module
 * with its per-language names. The edit path maps the entity into a model, fills locale entries
 * through the localized model factory, and adds a parent choice and enum select lists. The tree
 * list loads all modules of one purpose once and links them into a hierarchy in memory by
 * ParentModuleId, starting from 0. Posting inserts or updates the entity first and only then saves
 * locales, so the localized names attach to the stored entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Account;
using Ellevik.Api.Models.Localization;
using Ellevik.Core.Domain.Account;
using Ellevik.Services.Account;
using Ellevik.Services.Localization;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Factories.Account
{
    public class ModuleModelFactory : IModuleModelFactory
    {
        private readonly IModuleService _moduleService;
        private readonly ILocalizationService _localizationService;
        private readonly ILocalizedEntityService _localizedEntityService;
        private readonly Api.Factories.Localization.ILocalizedModelFactory _localizedModelFactory;
        public ModuleModelFactory(IModuleService moduleService,
            ILocalizationService localizationService,
            ILocalizedEntityService localizedEntityService,
            Api.Factories.Localization.ILocalizedModelFactory localizedModelFactory)
        {
            _moduleService = moduleService;
            _localizationService = localizationService;
            _localizedEntityService = localizedEntityService;
            _localizedModelFactory = localizedModelFactory;
        }

        /// <summary>
        /// 准备模块模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="module">实体</param>
        /// <param name="parentModuleId">父模块</param>
        /// <returns></returns>
        public virtual async Task<ModuleModel> PrepareModuleModelAsync(ModuleModel model, Module module,
            int parentModuleId = 0)
        {
            // Stays null for a new module, so PrepareLocalizedModelsAsync gets no per-language
            // callback and the locale entries are not filled from stored values.
            Func<ModuleLocalizedModel, int, Task> localizedModelConfiguration = null;

            if (module != null)
            {
                // The callback captures the entity, so it can run later, once per language, when
                // PrepareLocalizedModelsAsync builds each locale entry.
                localizedModelConfiguration = async (locale, languageId) => locale.ModuleName = await _localizationService.GetLocalizedAsync(module, entity => entity.ModuleName, languageId, false, false);

                // The incoming model is discarded and replaced by one mapped from the entity; only
                // the else branch uses the passed model, so a caller creating a module must pass a
                // non-null model.
                model = module.ToModel<ModuleModel>();
            }
            else
            {
                // A new module gets its parent from the caller, the InternalSystem purpose and active
                // state as defaults.
                model.ParentModuleId = parentModuleId;
                model.ModulePurposeId = (int)ModulePurpose.InternalSystem;
                model.Active = true;
            }

            model.Locales = await _localizedModelFactory.PrepareLocalizedModelsAsync(localizedModelConfiguration);
            // Uses model.ParentModuleId, which comes from the entity when editing and from
            // parentModuleId when creating.
            model.ParentModuleList = await PrepareParentModuleListAsync(model.ParentModuleId);
            model.ModulePurposeList = await _localizationService.ToSelectListAsync<ModulePurpose>(false, "0");
            model.ModuleTypeList = await _localizationService.ToSelectListAsync<ModuleType>(false, "0");

            return model;
        }


        /// <summary>
        /// 准备模块树列表模型
        /// </summary>
        /// <param name="modulePurpose">模块用途</param>
        /// <returns></returns>
        public virtual async Task<IList<ModuleTreeListModel>> PrepareModuleTreeListModelAsync(ModulePurpose modulePurpose)
        {
            // Every module of the given purpose is loaded once, and the tree is built from this
            // in-memory list starting at the roots, whose ParentModuleId is 0.
            var allModules = (await _moduleService.GetPagedListAsync(modulePurpose)).ToList();
            return await RecursionModuleTreeListModelAsync(allModules, 0);
        }

        /// <summary>
        /// 提交模型
        /// </summary>
        /// <param name="model"></param>
        /// <param name="method"></param>
        /// <returns></returns>
        public virtual async Task<ModuleModel> PostModuleModelAsync(ModuleModel model, SubmitMethod method = SubmitMethod.Create)
        {
            Module entity;

            // Create
            if (method == SubmitMethod.Create)
            {
                // 插入前
                var m = (await _moduleService.GetListAsync(ModulePurpose.InternalSystem, model.ParentModuleId)).ToList();
                // The new module is placed after its siblings. The last sibling returned gives the
                // base, so a last DisplayOrder of 5 gives 6, and no siblings gives 0 + 1 = 1. The
                // sibling lookup always uses InternalSystem, whatever ModulePurposeId the model
                // holds.
                var maxDisplayOrder = m.LastOrDefault()?.DisplayOrder ?? 0;

                var displayOrder = maxDisplayOrder + 1;

                // 插入
                entity = model.ToEntity<Module>();
                entity.DisplayOrder = displayOrder;
                await _moduleService.InsertAsync(entity);
            }
            else // Update
            {
                entity = await _moduleService.GetEntityByIdAsync(model.Id);
                // The model's values are mapped onto the loaded entity rather than a new one, so
                // the update keeps the entity's identity.
                entity = model.ToEntity(entity);
                await _moduleService.UpdateAsync(entity);
            }

            // Updates locales.
            await UpdateLocalesAsync(entity, model);
            // Locales are saved only after the insert or update so that they refer to the saved
            // entity. Copying entity.Id back gives the caller the Id of the module as stored.
            model.Id = entity.Id;
            return model;
        }

        /// <summary>
        /// 递归模块树列表
        /// </summary>
        /// <param name="modules">模块列表</param>
        /// <param name="parentModuleId">父模块钥匙</param>
        /// <returns></returns>
        private async Task<IList<ModuleTreeListModel>> RecursionModuleTreeListModelAsync(List<Module> modules,
            int parentModuleId)
        {
            // Each call scans the whole flat list for children of parentModuleId, so building the
            // tree costs one full scan per module visited.
            var subModules = modules.FindAll(m => m.ParentModuleId == parentModuleId);

            if (subModules.Count <= 0)
            {
                // A node without children gets null, not an empty list, as its Children.
                return null;
            }

            // Each child's Children comes from a recursive call with its own Id, so only modules
            // reachable from the starting parent through ParentModuleId links appear in the tree.
            var treeList = await subModules.SelectAwait(async module => new ModuleTreeListModel
            {
                Id = module.Id,
                ModuleName = await _localizationService.GetLocalizedAsync(module, m => m.ModuleName),
                ModuleSystemName = module.ModuleSystemName,
                ModuleTypeName = await _localizationService.GetLocalizedEnumAsync(module.ModuleType),
                TargetUrl = module.TargetUrl,
                Active = module.Active,
                Children = await RecursionModuleTreeListModelAsync(modules, module.Id)
            }).ToListAsync();

            return treeList;
        }


        /// <summary>
        /// 准备父模块列表
        /// </summary>
        /// <param name="parentModuleId"></param>
        /// <returns></returns>
        private async Task<IList<SelectListItem>> PrepareParentModuleListAsync(int parentModuleId = 0)
        {
            // Always returns exactly one item, the current parent, rather than every possible
            // parent.
            var moduleList = new List<SelectListItem>();
            // Parent 0 means top level and gets a fixed entry whose Value is "0".
            if (parentModuleId == 0)
            {
                moduleList.Add(new SelectListItem
                {
                    Text = "一级模块",
                    Value = "0"
                });
            }
            else
            {
                // For a non-zero Id the parent is loaded and shown by its localized name, with its
                // Id as the value.
                var module = await _moduleService.GetEntityByIdAsync(parentModuleId);
                moduleList.Add(new SelectListItem
                {
                    Text = await _localizationService.GetLocalizedAsync(module, m => m.ModuleName),
                    Value = module.Id.ToString()
                });
            }

            return moduleList;
        }

        /// <summary>
        /// 更新本地化模块
        /// </summary>
        /// <param name="module"></param>
        /// <param name="model"></param>
        protected virtual async Task UpdateLocalesAsync(Module module, ModuleModel model)
        {
            // One SaveLocalizedValueAsync call per locale entry, for ModuleName only; Locales must
            // not be null here.
            foreach (var moduleLocalizedModel in model.Locales)
            {
                await _localizedEntityService.SaveLocalizedValueAsync(module, x => x.ModuleName, moduleLocalizedModel.ModuleName, moduleLocalizedModel.LanguageId);
            }
        }
    }
}
