/*
 * Seeds a new database with what an edition needs: a store, an administrator account and password,
 * two languages with imported resource strings, a currency, a role and its user link, a two-level
 * menu of modules, and security settings. InstallRequiredDataAsync reads the configured system
 * mode and runs a fixed sequence of install steps. Each step builds entities in memory and writes
 * them through the Insert helpers to the data provider. Later steps refer to earlier rows by the
 * literal id 1, so call order matters. Modules go in two phases: top-level rows first, then a
 * read-back through the module service supplies parent ids for the children.
 */
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Domain.Security;
using Ellevik.Core.Domain.Stores;
using Ellevik.Core.Infrastructure;
using Ellevik.Data;
using Ellevik.Services.Account;
using Ellevik.Services.Configuration;
using Ellevik.Services.Localization;

namespace Ellevik.Services.Installation
{
    /// <summary>
    /// Database installation service
    /// </summary>
    public class InstallationService : IInstallationService
    {
        #region Fields

        /// <summary>
        /// Data access behind every Insert and Update helper below. Every row this class writes
        /// passes through it, whether as a single insert, a bulk insert or a per-entity update.
        /// </summary>
        private readonly IEllevikDataProvider _dataProvider;
        /// <summary>
        /// Used only by InstallLanguageAsync, to turn the configured resources path into a
        /// directory and to list the resource files inside it.
        /// </summary>
        private readonly IEllevikFileProvider _fileProvider;

        #endregion

        #region Ctor

        /// <summary>
        /// Takes only the data and file providers. The localization, module and setting services
        /// are instead resolved from EngineContext.Current inside the steps that need them, at the
        /// moment those steps run.
        /// </summary>
        public InstallationService(IEllevikDataProvider dataProvider, IEllevikFileProvider fileProvider)
        {
            _dataProvider = dataProvider;
            _fileProvider = fileProvider;
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Installs the required data asynchronously
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        public virtual async Task InstallRequiredDataAsync()
        {
            // The mode comes from the data settings loaded at call time. The edition that gets
            // installed is therefore whatever those settings hold when installation runs; the
            // caller does not pass it in.
            var systemMode = DataSettingsManager.LoadSettings().SystemMode;
            // The comparison is an exact, case-sensitive string match against the three case
            // labels. Any other value, including null or a differently cased spelling such as
            // "standard", matches no case, and the method returns without inserting anything, not
            // even the settings.
            switch (systemMode)
            {
                // The Advanced branch runs every required step. Stores come first because the user
                // below carries StoreId 1, and the store-language mapping needs the store and the
                // language with id 1 to exist before it links them.
                case "Advanced":
                    //install required data
                    await InstallStoresAsync();
                    // Runs after the store so its StoreId of 1 points at the store just written.
                    // The password row is written inside this step once the user's generated id is
                    // known.
                    await InstallUserinfoAsync();
                    // Languages and their resource strings are installed before the mapping step
                    // that refers to LanguageId 1, which is the first language this step inserts.
                    await InstallLanguageAsync();
                    await InstallCurrencyAsync();
                    // Links store 1 to language 1. Both rows must already be present, which is why
                    // this call follows the store and language steps.
                    await InstallStoreLanguageMappingAsync();
                    // The role must exist before InstallUserRoleAsync runs, because that step's
                    // single row joins UserinfoId 1 to RoleId 1.
                    await InstallRoleAsync();
                    await InstallUserRoleAsync();
                    // Writes the top-level modules and then attaches their children, all in one
                    // call. For the Advanced set this comes to 16 top-level rows and 62 children:
                    // the 49 of the Standard set plus workflow 3, order 6, production 1, purchase
                    // 2 and brand 1.
                    await InstallAdvancedEditionModuleAsync();

                    //save settings
                    await InstallSettingsAsync();
                    break;

                // The Standard branch differs from Advanced in two ways. It skips
                // InstallStoreLanguageMappingAsync, so no StoreLanguage row is written, and it
                // installs the Standard module set, which has eleven top-level modules instead of
                // sixteen.
                case "Standard":
                    //install required data
                    await InstallStoresAsync();
                    await InstallUserinfoAsync();
                    await InstallLanguageAsync();
                    await InstallCurrencyAsync();
                    await InstallRoleAsync();
                    await InstallUserRoleAsync();
                    // With the Standard set, InstallSubModuleAsync finds parents for dashboard,
                    // customer, contract, supplier, product, warehouse, logistics, finance,
                    // report, account and system. That gives 1+5+9+2+2+4+6+5+2+3+10 = 49 child
                    // modules.
                    await InstallStandardEditionModuleAsync();

                    //save settings
                    await InstallSettingsAsync();
                    break;

                // The WebSite branch repeats the Advanced step order, including the store-language
                // mapping. It differs only in which module set it installs.
                case "WebSite":
                    //install required data
                    await InstallStoresAsync();
                    await InstallUserinfoAsync();
                    await InstallLanguageAsync();
                    await InstallCurrencyAsync();
                    await InstallStoreLanguageMappingAsync();
                    await InstallRoleAsync();
                    await InstallUserRoleAsync();
                    // The WebSite set has nine top-level modules. Its children come to
                    // 1+2+2+1+2+2+2+3+10 = 25, under dashboard, product, newscenter, topic,
                    // cloudfile, ad, report, account and system.
                    await InstallWebsiteEditionModuleAsync();

                    //save settings
                    await InstallSettingsAsync();
                    break;
            }
        }

        /// <summary>
        /// Installs the sample data asynchronously.
        /// </summary>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// </returns>
        public virtual async Task InstallSampleDataAsync()
        {
            //install sample data
            await InstallSampleStoresAsync();
        }

        /// <summary>
        /// Inserts the installation data
        /// </summary>
        /// <typeparam name="T">Entity type</typeparam>
        /// <param name="entity">Entity</param>
        /// <returns></returns>
        protected virtual async Task<T> InsertInstallationDataAsync<T>(T entity) where T : BaseEntity
        {
            // Single-row insert whose result is the entity handed back by the provider.
            // InstallUserinfoAsync depends on that returned object carrying the new Id so the
            // password row can reference it. When called with one Module or Language, C# overload
            // resolution picks this form over the params one.
            return await _dataProvider.InsertEntityAsync(entity);
        }

        /// <summary>
        /// Inserts the installation data in bulk
        /// </summary>
        /// <typeparam name="T">Entity type</typeparam>
        /// <param name="entities">Entities</param>
        /// <returns></returns>
        protected virtual async Task InsertInstallationDataAsync<T>(params T[] entities) where T : BaseEntity
        {
            // Receives an array, built either from the caller's separate arguments or by the IList
            // overload, and hands all of it to the provider's bulk insert in one call. No entity
            // is returned. Where ids are needed afterwards, InstallSubModuleAsync gets them by
            // querying modules rather than from these objects.
            await _dataProvider.BulkInsertEntitiesAsync(entities);
        }

        /// <summary>
        /// Inserts the installation data in bulk
        /// </summary>
        /// <typeparam name="T">Entity type</typeparam>
        /// <param name="entities">Entities</param>
        /// <returns></returns>
        protected virtual async Task InsertInstallationDataAsync<T>(IList<T> entities) where T : BaseEntity
        {
            // An empty list returns at once, so no bulk insert is issued with zero entities. A
            // null list throws ArgumentNullException here, because Any is called on it.
            if (!entities.Any())
                return;

            // ToArray produces a T[], which binds to the params overload in its normal form. This
            // call therefore forwards to the bulk insert; it does not recurse into itself, and it
            // does not insert the array as one entity, since T[] does not satisfy the BaseEntity
            // constraint.
            await InsertInstallationDataAsync(entities.ToArray());
        }

        /// <summary>
        /// Updates the installation data
        /// </summary>
        /// <typeparam name="T">Entity type</typeparam>
        /// <param name="entity">Entity</param>
        /// <returns></returns>
        protected virtual async Task UpdateInstallationDataAsync<T>(T entity) where T : BaseEntity
        {
            // Passes straight to the provider's single-entity update. Unlike the single insert
            // helper, it hands nothing back to the caller.
            await _dataProvider.UpdateEntityAsync(entity);
        }

        /// <summary>
        /// Updates the installation data in bulk
        /// </summary>
        /// <typeparam name="T">Entity type</typeparam>
        /// <param name="entities">Entities</param>
        /// <returns></returns>
        protected virtual async Task UpdateInstallationDataAsync<T>(IList<T> entities) where T : BaseEntity
        {
            // Skips the work for an empty list. As in the insert overload, a null list throws from
            // Any.
            if (!entities.Any())
                return;

            // Entities are updated one at a time in list order, each awaited before the next
            // begins. An exception from one update stops the loop, and the items before it have
            // already been sent to the provider.
            foreach (var item in entities)
                await _dataProvider.UpdateEntityAsync(item);
        }

        /// <summary>
        /// Installs the stores asynchronously
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        protected virtual async Task InstallStoresAsync()
        {
            // The required store. DefaultLanguageId 1 names the language that InstallLanguageAsync
            // inserts later in the sequence, so this value is set before that row exists.
            var defaultStore = new Store
            {
                StoreName = "示例科技",
                Url = "https://www.demo-store.example",
                SslEnabled = true,
                Hosts = "demo-store.example,www.demo-store.example",
                DefaultLanguageId = 1
            };
            // Wrapped in a list so the IList overload is chosen. That overload checks for
            // emptiness and then bulk-inserts.
            var allStroes = new List<Store>
            {
                defaultStore
            };

            // Later steps, namely the administrator's StoreId and the store-language mapping,
            // refer to this store as id 1. They line up only when this row is given id 1.
            await InsertInstallationDataAsync(allStroes);
        }        

        /// <summary>
        /// Installs the admin user asynchronously
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        protected virtual async Task InstallUserinfoAsync()
        {
            // Uses the single-entity overload because the returned object's Id is needed for the
            // password row. The account is flagged IsAdmin, IsSystemAccount and Active, belongs to
            // store 1 and gets a fresh Gid. The two UTC timestamps come from separate
            // DateTime.UtcNow reads, so they can differ by a few ticks.
            var userinfo = await InsertInstallationDataAsync(
                new Userinfo
                {
                    StoreId = 1,
                    Gid = Guid.NewGuid(),
                    Realname = "管理员",
                    IdNumber = "000",
                    Gender = "",
                    Username = "admin",
                    Mobile = "13800000000",
                    Email = "webmaster@demo-store.example",
                    RequireReLogin = false,
                    IsAdmin = true,
                    Active = true,
                    Deleted = false,
                    IsSystemAccount = true,
                    CreatedUtc = DateTime.UtcNow,
                    LastActivityDateUtc = DateTime.UtcNow
                });

            //set password of the 'Administrator' userinfo
            var administratorPassword = new UserinfoPassword
            {
                UserinfoId = userinfo.Id,
                Password = "<ADMIN_PASSWORD>",
                PasswordFormat = PasswordFormat.Hashed,
                PasswordSalt = "",
                CreatedUtc = DateTime.UtcNow
            };
            // Written only after the user insert completes, so UserinfoId holds that user's
            // generated id. The row's format is recorded as PasswordFormat.Hashed, and its
            // creation time is read separately from the user's.
            await InsertInstallationDataAsync(administratorPassword);
        }

        /// <summary>
        /// Installs the languages asynchronously
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        protected virtual async Task InstallLanguageAsync()
        {
            // Resolved from the engine container when this step runs. It is used only to import
            // resource files into the first language below.
            var localizationService = EngineContext.Current.Resolve<ILocalizationService>();

            // The first language inserted. The store's DefaultLanguageId, the StoreLanguage
            // mapping and both sample stores all use LanguageId 1, which they match when this row
            // receives id 1. This is also the language the resource files are imported into.
            var defaultLanguage = new Language
            {
                LanguageName = "简体中文",
                LanguageCulture = "zh-CN",
                UniqueCode = "zh",
                FlagImageFileName = "cn.svg",
                Rtl = false,
                Active = true,
                DisplayOrder = 1
            };
            // Inserted before the resource import, because the import is given this language
            // object. The returned entity is not kept, so the import works from the same object
            // that was passed in here.
            await InsertInstallationDataAsync(defaultLanguage);

            //save resources
            var directoryPath = _fileProvider.MapPath(EllevikInstallationDefaults.LocalizationResourcesPath);
            // Builds a wildcard pattern from the configured extension. For an extension value of,
            // say, xml, the pattern is "*.xml".
            var filter = $"*.{EllevikInstallationDefaults.LocalizationResourcesFileExtension}";
            // Each matching file under the mapped directory is imported, in the order the file
            // provider returns them. If none match, the language is left without imported
            // resources and the step carries on to the second language.
            foreach (var filePath in _fileProvider.EnumerateFiles(directoryPath, filter, true))
            {
                // Each file gets its own reader, which the using block disposes as soon as that
                // file's import finishes, so only one file is open at a time. An exception from
                // any import ends both the loop and the step.
                using (var streamReader = new StreamReader(filePath))
                    await localizationService.ImportResourcesFromXmlAsync(defaultLanguage, streamReader, true);
            }

            // This second language gets no resource import from this method and displays after the
            // first (DisplayOrder 2). InstallStoreLanguageMappingAsync does not map it to any
            // store, because that step links language 1 alone.
            var defaultLanguage2 = new Language
            {
                LanguageName = "English",
                LanguageCulture = "en-US",
                UniqueCode = "en",
                FlagImageFileName = "us.svg",
                Rtl = false,
                Active = true,
                DisplayOrder = 2
            };
            // Inserted after the first language, so it follows it in insertion order. Nothing else
            // in this class refers to its id.
            await InsertInstallationDataAsync(defaultLanguage2);
        }

        /// <summary>
        /// Installs the currencies asynchronously
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        protected virtual async Task InstallCurrencyAsync()
        {
            // A single currency row is installed whatever the edition, since every branch of the
            // mode switch calls this step.
            var allCurrencies = new List<Currency>
            {
                new Currency
                {
                    // The only currency row. It has Rate 1, an empty CustomFormatting and a
                    // DisplayLocale equal to the first language's culture, zh-CN.
                    CurrencyName = "人民币",
                    CurrencyCode = "CNY",
                    DisplayLocale = "zh-CN",
                    CustomFormatting = "",
                    Rate = 1,
                    Active = true,
                    DisplayOrder = 1
                }
            };

            // Goes through the IList overload: the non-empty list is converted to an array and
            // bulk-inserted.
            await InsertInstallationDataAsync(allCurrencies);
        }

        /// <summary>
        /// Installs the store language mapping a synchronous
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        protected virtual async Task InstallStoreLanguageMappingAsync()
        {
            // install store language map data
            var allStoreLanguage = new List<StoreLanguage>
            {
                new StoreLanguage
                {
                    // Joins store 1 to language 1 with DisplayOrder 1. The ids are literals, not
                    // read from the inserted rows, so they rely on both earlier inserts having
                    // received id 1. The Standard branch of the switch does not call this step.
                    StoreId = 1,
                    LanguageId = 1,
                    DisplayOrder = 1
                },
            };

            // Like the other list-based steps, this goes through the IList overload and a single
            // bulk insert.
            await InsertInstallationDataAsync(allStoreLanguage);
        }

        /// <summary>
        /// Installs the roles asynchronously
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        protected virtual async Task InstallRoleAsync()
        {

            // One role is created. StoreId 0 is set explicitly, unlike the user and store-language
            // rows, which point at store 1.
            var allRoles = new List<Role>
            {
                new Role
                {
                    // A new Gid is generated on each install, so this identifier differs between
                    // databases, even though InstallUserRoleAsync refers to the role by the
                    // numeric id 1.
                    Gid = Guid.NewGuid(),
                    RoleName = "管理员",
                    Description = "系统超级管理员，该角色不可修改或删除",
                    StoreId = 0,
                    DisplayOrder = 1
                }
            };

            await InsertInstallationDataAsync(allRoles);
        }

        /// <summary>
        /// Installs the relationship between roles and accounts asynchronously
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        protected virtual async Task InstallUserRoleAsync()
        {
            // Grants the role to the administrator by literal ids rather than through the objects
            // created in the earlier steps.
            var allUserRoles = new List<UserRole>
            {
                new UserRole
                {
                    // UserinfoId 1 and RoleId 1 must name the user from InstallUserinfoAsync and
                    // the role from InstallRoleAsync. If either insert received a different id,
                    // this row links a different user or role, or one that does not exist.
                    UserinfoId = 1,//Administrator  Userinfo
                    RoleId = 1//Administrator   Role
                }
            };

            await InsertInstallationDataAsync(allUserRoles);
        }

        /// <summary>
        /// Installs the Advanced module menu: it builds sixteen top-level modules, bulk-inserts
        /// them, then calls InstallSubModuleAsync to add their children. Each ModuleSystemName here
        /// is the key the child step searches for. Renaming one means changing the matching lookup
        /// there as well, or that module gets no children.
        /// </summary>
        protected virtual async Task InstallAdvancedEditionModuleAsync()
        {
            var moduleService = EngineContext.Current.Resolve<IModuleService>();

            //modules
            var modules = new List<Module>
            {
                //仪表盘
                new Module
                {
                    // Every top-level module uses ParentModuleId 0 and
                    // ModulePurpose.InternalSystem. The purpose matters because
                    // InstallSubModuleAsync reads back InternalSystem modules alone, so a parent
                    // with any other purpose would get no children. DisplayOrder runs from 1 to 16
                    // in list order.
                    ModuleName = "仪表盘",
                    ModuleSystemName = "dashboard",
                    TargetUrl = "/pages/dashboard",
                    IconName = "bi bi-speedometer2",
                    Description = "仪表盘",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 1
                },
                //审批
                new Module
                {
                    ModuleName = "审批",
                    ModuleSystemName = "workflow",
                    TargetUrl = "/pages/workflow",
                    IconName = "bi bi-bookmark-check",
                    Description = "Approval Workflow",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 2
                },
                //客户
                new Module
                {
                    ModuleName = "客户管理",
                    ModuleSystemName = "customer",
                    TargetUrl = "/pages/customer",
                    IconName = "bi bi-person-vcard",
                    Description = "Customers",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 3
                },
                //合同
                new Module
                {
                    ModuleName = "合同订单管理",
                    ModuleSystemName = "contract",
                    TargetUrl = "/pages/contract",
                    IconName = "bi bi-stickies",
                    Description = "Contracts",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 4
                },
                //订单
                new Module
                {
                    ModuleName = "订单管理",
                    ModuleSystemName = "order",
                    TargetUrl = "/pages/order",
                    IconName = "bi bi-file-earmark-text",
                    Description = "Orders",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 5
                },
                //生产
                new Module
                {
                    ModuleName = "生产管理",
                    ModuleSystemName = "production",
                    TargetUrl = "/pages/production",
                    IconName = "bi bi-clipboard-check",
                    Description = "PM",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 6
                },
                //采购
                new Module
                {
                    ModuleName = "采购管理",
                    ModuleSystemName = "purchase",
                    TargetUrl = "/pages/purchase",
                    IconName = "bi bi-basket2",
                    Description = "Purchases",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 7
                },
                //Logistics
                new Module
                {
                    ModuleName = "发货管理",
                    ModuleSystemName = "logistics",
                    TargetUrl = "/pages/logistics",
                    IconName = "bi bi-truck",
                    Description = "Shipments",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 8
                },
                //供应商
                new Module
                {
                    ModuleName = "供应商管理",
                    ModuleSystemName = "supplier",
                    TargetUrl = "/pages/supplier",
                    IconName = "bi bi-briefcase",
                    Description = "Suppliers",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 9
                },
                //品牌
                new Module
                {
                    ModuleName = "品牌管理",
                    ModuleSystemName = "brand",
                    TargetUrl = "/pages/brand",
                    IconName = "bi bi-tags",
                    Description = "Brands",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 10
                },
                //商品
                new Module
                {
                    ModuleName = "商品管理",
                    ModuleSystemName = "product",
                    TargetUrl = "/pages/product",
                    IconName = "bi bi-boxes",
                    Description = "商品管理",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 11
                },
                //仓管
                new Module
                {
                    ModuleName = "仓库管理",
                    ModuleSystemName = "warehouse",
                    TargetUrl = "/pages/warehouse",
                    IconName = "bi bi-archive",
                    Description = "仓库管理",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 12
                },
                //财务
                new Module
                {
                    ModuleName = "财务管理",
                    ModuleSystemName = "finance",
                    TargetUrl = "/pages/finance",
                    IconName = "bi bi-calculator-fill",
                    Description = "Finance",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 13
                },
                //报表
                new Module
                {
                    ModuleName = "统计报表",
                    ModuleSystemName = "report",
                    TargetUrl = "/pages/report",
                    IconName = "bi bi-graph-up",
                    Description = "统计报表",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 14
                },
                //用户
                new Module
                {
                    ModuleName = "用户管理",
                    ModuleSystemName = "account",
                    TargetUrl = "/pages/account",
                    IconName = "bi bi-people",
                    Description = "用户管理",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 15
                },
                //系统设置
                new Module
                {
                    ModuleName = "系统管理",
                    ModuleSystemName = "system",
                    TargetUrl = "/pages/system",
                    IconName = "bi bi-gear",
                    Description = "系统管理",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 16
                }
            };

            // The list overload bulk-inserts all sixteen rows in one call. The objects in this
            // list are not used afterwards to obtain ids.
            await InsertInstallationDataAsync(modules);

            // Must come after the insert above, because the child step finds each parent by
            // querying the stored modules and uses the Id it reads back as ParentModuleId.
            await InstallSubModuleAsync();
        }

        /// <summary>
        /// Uses the same two-phase pattern as the Advanced set, with eleven top-level modules.
        /// Workflow, order, production, purchase and brand are absent, so their child blocks in
        /// InstallSubModuleAsync find no parent and insert nothing.
        /// </summary>
        protected virtual async Task InstallStandardEditionModuleAsync()
        {
            var moduleService = EngineContext.Current.Resolve<IModuleService>();

            //modules
            var modules = new List<Module>
            {
                //仪表盘
                new Module
                {
                    // DisplayOrder is renumbered 1 to 11 for this edition, so the same system name
                    // can carry a different order than in the Advanced set. Customer, for example,
                    // is 2 here and 3 there.
                    ModuleName = "仪表盘",
                    ModuleSystemName = "dashboard",
                    TargetUrl = "/pages/dashboard",
                    IconName = "bi bi-speedometer2",
                    Description = "仪表盘",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 1
                },
                //客户
                new Module
                {
                    ModuleName = "客户管理",
                    ModuleSystemName = "customer",
                    TargetUrl = "/pages/customer",
                    IconName = "bi bi-person-vcard",
                    Description = "Customers",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 2
                },
                //合同
                new Module
                {
                    ModuleName = "合同订单管理",
                    ModuleSystemName = "contract",
                    TargetUrl = "/pages/contract",
                    IconName = "bi bi-stickies",
                    Description = "Contracts",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 3
                },
                //供应商
                new Module
                {
                    ModuleName = "供应商管理",
                    ModuleSystemName = "supplier",
                    TargetUrl = "/pages/supplier",
                    IconName = "bi bi-briefcase",
                    Description = "Suppliers",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 4
                },
                //商品
                new Module
                {
                    ModuleName = "商品管理",
                    ModuleSystemName = "product",
                    TargetUrl = "/pages/product",
                    IconName = "bi bi-boxes",
                    Description = "商品管理",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 5
                },
                //仓管
                new Module
                {
                    ModuleName = "仓库管理",
                    ModuleSystemName = "warehouse",
                    TargetUrl = "/pages/warehouse",
                    IconName = "bi bi-archive",
                    Description = "仓库管理",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 6
                },
                //Logistics
                new Module
                {
                    ModuleName = "发货管理",
                    ModuleSystemName = "logistics",
                    TargetUrl = "/pages/logistics",
                    IconName = "bi bi-truck",
                    Description = "Shipments",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 7
                },
                //财务
                new Module
                {
                    ModuleName = "财务管理",
                    ModuleSystemName = "finance",
                    TargetUrl = "/pages/finance",
                    IconName = "bi bi-calculator-fill",
                    Description = "Finance",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 8
                },
                //报表
                new Module
                {
                    ModuleName = "统计报表",
                    ModuleSystemName = "report",
                    TargetUrl = "/pages/report",
                    IconName = "bi bi-graph-up",
                    Description = "统计报表",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 9
                },
                //用户
                new Module
                {
                    ModuleName = "用户管理",
                    ModuleSystemName = "account",
                    TargetUrl = "/pages/account",
                    IconName = "bi bi-people",
                    Description = "用户管理",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 10
                },
                //系统设置
                new Module
                {
                    ModuleName = "系统管理",
                    ModuleSystemName = "system",
                    TargetUrl = "/pages/system",
                    IconName = "bi bi-gear",
                    Description = "系统管理",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 11
                }
            };

            // One bulk insert of the eleven rows. After it, the read-back in InstallSubModuleAsync
            // can see them.
            await InsertInstallationDataAsync(modules);

            // The child step runs through its whole list of parent checks. For this edition, the
            // newscenter, ad, cloudfile and topic checks also find nothing.
            await InstallSubModuleAsync();
        }

        /// <summary>
        /// Installs the WebSite menu of nine top-level modules. It shares dashboard, product,
        /// report, account and system with the other sets and adds newscenter, topic, cloudfile and
        /// ad. The child blocks for those four in InstallSubModuleAsync run only when their parents
        /// exist.
        /// </summary>
        protected virtual async Task InstallWebsiteEditionModuleAsync()
        {
            var moduleService = EngineContext.Current.Resolve<IModuleService>();

            //modules
            var modules = new List<Module>
            {
                //仪表盘
                new Module
                {
                    // Built with the same fixed values as the other sets: ParentModuleId 0,
                    // InternalSystem purpose and ModuleType.Module, with DisplayOrder 1 to 9 in
                    // list order. newscenter is the one entry in this set with an empty TargetUrl;
                    // its children carry the page addresses.
                    ModuleName = "仪表盘",
                    ModuleSystemName = "dashboard",
                    TargetUrl = "/pages/dashboard",
                    IconName = "bi bi-speedometer2",
                    Description = "仪表盘",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 1
                },

                //商品
                new Module
                {
                    ModuleName = "商品管理",
                    ModuleSystemName = "product",
                    TargetUrl = "/pages/product",
                    IconName = "bi bi-boxes",
                    Description = "商品管理",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 2
                },

                //新闻管理
                new Module
                {
                    ModuleName = "新闻管理",
                    ModuleSystemName = "newscenter",
                    TargetUrl = "",
                    IconName = "bi bi-newspaper",
                    Description = "新闻管理",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 3
                },

                //栏目管理
                new Module
                {
                    ModuleName = "栏目管理",
                    ModuleSystemName = "topic",
                    TargetUrl = "/pages/topic",
                    IconName = "bi bi-puzzle",
                    Description = "栏目管理",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 4
                },

                //cloud file
                new Module
                {
                    ModuleName = "云文件",
                    ModuleSystemName = "cloudfile",
                    TargetUrl = "/pages/cloudfile",
                    IconName = "bi bi-cloud",
                    Description = "云文件",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 5
                },

                //advertising
                new Module
                {
                    ModuleName = "广告管理",
                    ModuleSystemName = "ad",
                    TargetUrl = "/pages/ad",
                    IconName = "bi bi-badge-ad",
                    Description = "广告管理",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 6
                },

                //reports
                new Module
                {
                    ModuleName = "统计报表",
                    ModuleSystemName = "report",
                    TargetUrl = "/pages/report",
                    IconName = "bi bi-graph-up",
                    Description = "统计报表",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 7
                },

                //用户
                new Module
                {
                    ModuleName = "用户管理",
                    ModuleSystemName = "account",
                    TargetUrl = "/pages/account",
                    IconName = "bi bi-people",
                    Description = "用户管理",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 8
                },
                //系统设置
                new Module
                {
                    ModuleName = "系统管理",
                    ModuleSystemName = "system",
                    TargetUrl = "/pages/system",
                    IconName = "bi bi-gear",
                    Description = "系统管理",
                    ModulePurpose = ModulePurpose.InternalSystem,
                    ModuleType = ModuleType.Module,
                    ParentModuleId = 0,
                    Active = true,
                    DisplayOrder = 9
                }
            };

            // Bulk-inserts the nine rows through the IList overload.
            await InsertInstallationDataAsync(modules);

            // Attaches 25 children for this edition. The blocks for customer, contract, order and
            // the other business modules find no parent here.
            await InstallSubModuleAsync();
        }

        /// <summary>
        /// Attaches second-level modules to whichever top-level modules were just installed. It
        /// reads the stored InternalSystem modules into a list once. Then, for each known system
        /// name, it checks for a parent and, if one is found, inserts that parent's children with
        /// ParentModuleId set to the parent's stored Id. Blocks whose parent is absent are skipped,
        /// which is how one method serves all three editions.
        /// </summary>
        protected virtual async Task InstallSubModuleAsync()
        {
            // Resolved here as well as in the edition methods. This is the instance whose query
            // supplies the parent ids.
            var moduleService = EngineContext.Current.Resolve<IModuleService>();

            // Returns a paged result filtered to ModulePurpose.InternalSystem. Only the rows in
            // that result are searched below, so a parent not included in it gets no children.
            var modulesPaged = await moduleService.GetPagedListAsync(ModulePurpose.InternalSystem);

            // Copied to a List so that List.Find can be used. The snapshot is taken once, and
            // children inserted below are not added to it, so no child becomes a parent in this
            // method and the tree stays two levels deep.
            var modules = modulesPaged.ToList();

            //仪表盘
            if (modules.Find(m => m.ModuleSystemName.Equals("dashboard")) != null)
            {
                // Lookups use string.Equals, an exact, case-sensitive ordinal match, and Find
                // returns the first match. If two stored modules share a system name, the children
                // attach to the earlier one. A single child goes through the single-entity
                // overload, and its returned entity is discarded.
                await InsertInstallationDataAsync(
                    new Module
                    {
                        ModuleName = "分析仪",
                        ModuleSystemName = "dashboard_analysis",
                        TargetUrl = "/pages/dashboard/analysis",
                        IconName = "",
                        Description = "Analysis Meter",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("dashboard")).Id,
                        Active = true,
                        DisplayOrder = 1
                    }
                );
            }

            //审批
            if (modules.Find(m => m.ModuleSystemName.Equals("workflow")) != null)
            {
                // Three children for workflow, DisplayOrder 1 to 3. Passing several Modules as
                // separate arguments binds to the params overload, so all three go in one bulk
                // insert. Find runs again for each child's ParentModuleId and returns the same
                // parent as the check above.
                await InsertInstallationDataAsync(
                    new Module {
                        ModuleName = "发起申请",
                        ModuleSystemName = "workflow_initiate",
                        TargetUrl = "/pages/workflow/create",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("workflow")).Id,
                        Active = true,
                        DisplayOrder = 1
                    },
                    new Module {
                        ModuleName = "我审批的",
                        ModuleSystemName = "workflow_approval",
                        TargetUrl = "/pages/workflow/list/1",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("workflow")).Id,
                        Active = true,
                        DisplayOrder = 2
                    },
                    new Module {
                        ModuleName = "我发起的",
                        ModuleSystemName = "workflow_my",
                        TargetUrl = "/pages/workflow/list/2",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("workflow")).Id,
                        Active = true,
                        DisplayOrder = 3
                    }
                );
            }

            //客户
            if (modules.Find(m => m.ModuleSystemName.Equals("customer")) != null)
            {
                // Five children for customer. The last one, customer_info, is ModuleType.Resource
                // with an empty TargetUrl and DisplayOrder 1. It therefore sorts ahead of the four
                // list pages (2 to 5) even though it is inserted last.
                await InsertInstallationDataAsync(                    
                    new Module {
                        ModuleName = "我的客户",
                        ModuleSystemName = "customer_my",
                        TargetUrl = "/pages/customer/list/1",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("customer")).Id,
                        Active = true,
                        DisplayOrder = 2
                    },
                    new Module {
                        ModuleName = "下属客户",
                        ModuleSystemName = "customer_sub",
                        TargetUrl = "/pages/customer/list/2",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("customer")).Id,
                        Active = true,
                        DisplayOrder = 3
                    },
                    new Module {
                        ModuleName = "公海客户",
                        ModuleSystemName = "customer_public",
                        TargetUrl = "/pages/customer/list/3",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("customer")).Id,
                        Active = true,
                        DisplayOrder = 4
                    },
                    new Module {
                        ModuleName = "所有客户",
                        ModuleSystemName = "customer_list",
                        TargetUrl = "/pages/customer/list/0",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("customer")).Id,
                        Active = true,
                        DisplayOrder = 5
                    },
                    new Module
                    {
                        ModuleName = "客户信息",
                        ModuleSystemName = "customer_info",
                        TargetUrl = "",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Resource,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("customer")).Id,
                        Active = true,
                        DisplayOrder = 1
                    }
                );
            }

            //合同
            if (modules.Find(m => m.ModuleSystemName.Equals("contract")) != null)
            {
                // Nine contract children in one bulk insert, DisplayOrder 1 to 9. Each is
                // addressed by a status segment under /pages/contract/list/ rather than the
                // numeric segments used by customer and order.
                await InsertInstallationDataAsync(
                    new Module {
                        ModuleName = "我的合同",
                        ModuleSystemName = "contract_my",
                        TargetUrl = "/pages/contract/list/my",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("contract")).Id,
                        Active = true,
                        DisplayOrder = 1
                    },
                    new Module {
                        ModuleName = "创建中",
                        ModuleSystemName = "contract_draft",
                        TargetUrl = "/pages/contract/list/draft",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("contract")).Id,
                        Active = true,
                        DisplayOrder = 2
                    },
                    new Module {
                        ModuleName = "待审核",
                        ModuleSystemName = "contract_review",
                        TargetUrl = "/pages/contract/list/review",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("contract")).Id,
                        Active = true,
                        DisplayOrder = 3
                    },
                    new Module {
                        ModuleName = "已驳回",
                        ModuleSystemName = "contract_rejected",
                        TargetUrl = "/pages/contract/list/rejected",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("contract")).Id,
                        Active = true,
                        DisplayOrder = 4
                    },
                    new Module {
                        ModuleName = "待确认",
                        ModuleSystemName = "contract_confirmation",
                        TargetUrl = "/pages/contract/list/confirmation",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("contract")).Id,
                        Active = true,
                        DisplayOrder = 5
                    },
                    new Module {
                        ModuleName = "执行中",
                        ModuleSystemName = "contract_inprogress",
                        TargetUrl = "/pages/contract/list/inprogress",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("contract")).Id,
                        Active = true,
                        DisplayOrder = 6
                    },
                    new Module {
                        ModuleName = "已完成",
                        ModuleSystemName = "contract_completed",
                        TargetUrl = "/pages/contract/list/completed",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("contract")).Id,
                        Active = true,
                        DisplayOrder = 7
                    },
                    new Module {
                        ModuleName = "已终止/作废",
                        ModuleSystemName = "contract_cancelled",
                        TargetUrl = "/pages/contract/list/cancelled",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("contract")).Id,
                        Active = true,
                        DisplayOrder = 8
                    },
                    new Module {
                        ModuleName = "所有合同",
                        ModuleSystemName = "contract_list",
                        TargetUrl = "/pages/contract/list/all",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("contract")).Id,
                        Active = true,
                        DisplayOrder = 9
                    }
                );
            }

            //订单
            if (modules.Find(m => m.ModuleSystemName.Equals("order")) != null)
            {
                // Six order children. The list pages use numeric segments 1 to 5 for the specific
                // views and 0 for order_list, the same pattern as the customer lists.
                await InsertInstallationDataAsync(
                    new Module {
                        ModuleName = "我的订单",
                        ModuleSystemName = "order_my",
                        TargetUrl = "/pages/order/list/1",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("order")).Id,
                        Active = true,
                        DisplayOrder = 1
                    },
                    new Module {
                        ModuleName = "未提交的",
                        ModuleSystemName = "order_unsubmitted",
                        TargetUrl = "/pages/order/list/2",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("order")).Id,
                        Active = true,
                        DisplayOrder = 2
                    },
                    new Module {
                        ModuleName = "审批中的",
                        ModuleSystemName = "order_approval",
                        TargetUrl = "/pages/order/list/3",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("order")).Id,
                        Active = true,
                        DisplayOrder = 3
                    },
                    new Module {
                        ModuleName = "未完成订单",
                        ModuleSystemName = "order_incomplete",
                        TargetUrl = "/pages/order/list/4",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("order")).Id,
                        Active = true,
                        DisplayOrder = 4
                    },
                    new Module {
                        ModuleName = "已完成订单",
                        ModuleSystemName = "order_completed",
                        TargetUrl = "/pages/order/list/5",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("order")).Id,
                        Active = true,
                        DisplayOrder = 5
                    },
                    new Module {
                        ModuleName = "所有订单",
                        ModuleSystemName = "order_list",
                        TargetUrl = "/pages/order/list/0",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("order")).Id,
                        Active = true,
                        DisplayOrder = 6
                    }
                );
            }

            //生产
            if (modules.Find(m => m.ModuleSystemName.Equals("production")) != null)
            {
                // Production has a single child, so this call binds to the single-entity overload
                // rather than the params bulk form.
                await InsertInstallationDataAsync(new Module {
                        ModuleName = "生产任务",
                        ModuleSystemName = "production_list",
                        TargetUrl = "/pages/production/list",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("production")).Id,
                        Active = true,
                        DisplayOrder = 1
                    }
                );
            }

            //采购
            if (modules.Find(m => m.ModuleSystemName.Equals("purchase")) != null)
            {
                // Two purchase children, purchase_list and purchase_gift, inserted together in one
                // bulk call.
                await InsertInstallationDataAsync(
                    new Module {
                        ModuleName = "采购列表",
                        ModuleSystemName = "purchase_list",
                        TargetUrl = "/pages/purchase/list",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("purchase")).Id,
                        Active = true,
                        DisplayOrder = 1
                    },
                    new Module {
                        ModuleName = "赠品采购",
                        ModuleSystemName = "purchase_gift",
                        TargetUrl = "/pages/purchase/list/gift",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("purchase")).Id,
                        Active = true,
                        DisplayOrder = 2
                    }
                );
            }

            //发货
            if (modules.Find(m => m.ModuleSystemName.Equals("logistics")) != null)
            {
                // Six logistics children inserted together, DisplayOrder 1 to 6. Segment 0 is kept
                // for logistics_list, as in the customer and order groups.
                await InsertInstallationDataAsync(
                    new Module {
                        ModuleName = "待安排",
                        ModuleSystemName = "logistics_pending",
                        TargetUrl = "/pages/logistic/list/1",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("logistics")).Id,
                        Active = true,
                        DisplayOrder = 1
                    },
                    new Module {
                        ModuleName = "待发货",
                        ModuleSystemName = "logistics_unshipped",
                        TargetUrl = "/pages/logistic/list/2",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("logistics")).Id,
                        Active = true,
                        DisplayOrder = 2
                    },
                    new Module {
                        ModuleName = "待装柜",
                        ModuleSystemName = "logistics_pendingLoad",
                        TargetUrl = "/pages/logistic/list/3",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("logistics")).Id,
                        Active = true,
                        DisplayOrder = 3
                    },
                    new Module {
                        ModuleName = "提单录入",
                        ModuleSystemName = "logistics_ladingEntry",
                        TargetUrl = "/pages/logistic/list/4",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("logistics")).Id,
                        Active = true,
                        DisplayOrder = 4
                    },
                    new Module {
                        ModuleName = "已完成",
                        ModuleSystemName = "logistics_completed",
                        TargetUrl = "/pages/logistic/list/5",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("logistics")).Id,
                        Active = true,
                        DisplayOrder = 5
                    },
                    new Module {
                        ModuleName = "所有发货",
                        ModuleSystemName = "logistics_list",
                        TargetUrl = "/pages/logistic/list/0",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("logistics")).Id,
                        Active = true,
                        DisplayOrder = 6
                    }
                );
            }

            //供应商
            if (modules.Find(m => m.ModuleSystemName.Equals("supplier")) != null)
            {
                // Supplier gets two children, supplier_list and supplier_quotation_list. This
                // parent exists in the Advanced and Standard sets but not in the WebSite set.
                await InsertInstallationDataAsync(
                    new Module
                    {
                        ModuleName = "供应商列表",
                        ModuleSystemName = "supplier_list",
                        TargetUrl = "/pages/supplier/list",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("supplier")).Id,
                        Active = true,
                        DisplayOrder = 1
                    },
                    new Module
                    {
                        ModuleName = "供应商报价单",
                        ModuleSystemName = "supplier_quotation_list",
                        TargetUrl = "/pages/supplier/quotation",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("supplier")).Id,
                        Active = true,
                        DisplayOrder = 2
                    }
                );
            }

            //品牌
            if (modules.Find(m => m.ModuleSystemName.Equals("brand")) != null)
            {
                // Brand appears in the Advanced set alone, so this child is installed for that
                // edition only. Passing one argument selects the single-entity overload.
                await InsertInstallationDataAsync(
                    new Module {
                        ModuleName = "品牌列表",
                        ModuleSystemName = "brand_list",
                        TargetUrl = "/pages/brand/list",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("brand")).Id,
                        Active = true,
                        DisplayOrder = 1
                    }
                );
            }

            //商品
            if (modules.Find(m => m.ModuleSystemName.Equals("product")) != null)
            {
                // Product is in all three sets, so product_list and product_category are installed
                // for every edition.
                await InsertInstallationDataAsync(
                    new Module
                    {
                        ModuleName = "商品列表",
                        ModuleSystemName = "product_list",
                        TargetUrl = "/pages/product/list",
                        IconName = "",
                        Description = "Product List",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("product")).Id,
                        Active = true,
                        DisplayOrder = 1
                    },
                    new Module
                    {
                        ModuleName = "商品分类",
                        ModuleSystemName = "product_category",
                        TargetUrl = "/pages/product/category/list",
                        IconName = "",
                        Description = "Product Category",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("product")).Id,
                        Active = true,
                        DisplayOrder = 2
                    }
                );
            }

            //仓管
            if (modules.Find(m => m.ModuleSystemName.Equals("warehouse")) != null)
            {
                // Four warehouse children, each addressed by a numeric segment 1 to 4 under
                // /pages/warehouse/, with DisplayOrder equal to that segment.
                await InsertInstallationDataAsync(
                    new Module
                    {
                        ModuleName = "成品仓",
                        ModuleSystemName = "warehouse_finished",
                        TargetUrl = "/pages/warehouse/1",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("warehouse")).Id,
                        Active = true,
                        DisplayOrder = 1
                    },
                    new Module
                    {
                        ModuleName = "原料仓",
                        ModuleSystemName = "warehouse_raw",
                        TargetUrl = "/pages/warehouse/2",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("warehouse")).Id,
                        Active = true,
                        DisplayOrder = 2
                    },
                    new Module
                    {
                        ModuleName = "配用仓",
                        ModuleSystemName = "warehouse_product_returned",
                        TargetUrl = "/pages/warehouse/3",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("warehouse")).Id,
                        Active = true,
                        DisplayOrder = 3
                    },
                    new Module
                    {
                        ModuleName = "废品仓",
                        ModuleSystemName = "warehouse_scrap",
                        TargetUrl = "/pages/warehouse/4",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("warehouse")).Id,
                        Active = true,
                        DisplayOrder = 4
                    }
                );
            }

            //新闻管理
            if (modules.Find(m => m.ModuleSystemName.Equals("newscenter")) != null)
            {
                // News children exist only under the WebSite set's newscenter parent, whose own
                // TargetUrl is empty. news_list and news_category supply the page addresses.
                await InsertInstallationDataAsync(
                    new Module {
                        ModuleName = "新闻列表",
                        ModuleSystemName = "news_list",
                        TargetUrl = "/pages/news/list",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("newscenter")).Id,
                        Active = true,
                        DisplayOrder = 1
                    },
                    new Module {
                        ModuleName = "新闻分类",
                        ModuleSystemName = "news_category",
                        TargetUrl = "/pages/news/category/list",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("newscenter")).Id,
                        Active = true,
                        DisplayOrder = 2
                    }
                );
            }

            //广告管理
            if (modules.Find(m => m.ModuleSystemName.Equals("ad")) != null)
            {
                // Two ad children, installed only when the WebSite set was used.
                await InsertInstallationDataAsync(
                    new Module {
                        ModuleName = "广告列表",
                        ModuleSystemName = "ad_list",
                        TargetUrl = "/pages/advertising/list",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("ad")).Id,
                        Active = true,
                        DisplayOrder = 1
                    },
                    new Module {
                        ModuleName = "广告类型",
                        ModuleSystemName = "ad_type",
                        TargetUrl = "/pages/advertising/type",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("ad")).Id,
                        Active = true,
                        DisplayOrder = 2
                    }
                );
            }

            //cloud file
            if (modules.Find(m => m.ModuleSystemName.Equals("cloudfile")) != null)
            {
                // Two cloudfile children for the WebSite edition, a list page and a category page,
                // in one bulk insert.
                await InsertInstallationDataAsync(
                    new Module {
                        ModuleName = "云文件列表",
                        ModuleSystemName = "cloudfile_list",
                        TargetUrl = "/pages/cloudfile/list",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("cloudfile")).Id,
                        Active = true,
                        DisplayOrder = 1
                    },
                    new Module {
                        ModuleName = "云文件分类",
                        ModuleSystemName = "cloudfile_category",
                        TargetUrl = "/pages/cloudfile/category/list",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("cloudfile")).Id,
                        Active = true,
                        DisplayOrder = 2
                    }
                );
            }

            //栏目管理
            if (modules.Find(m => m.ModuleSystemName.Equals("topic")) != null)
            {
                // Topic has one child, so the single-entity overload is used.
                await InsertInstallationDataAsync(
                    new Module {
                        ModuleName = "栏目列表",
                        ModuleSystemName = "topic_list",
                        TargetUrl = "/pages/topic/list",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("topic")).Id,
                        Active = true,
                        DisplayOrder = 1
                    }
                );
            }

            //财务
            if (modules.Find(m => m.ModuleSystemName.Equals("finance")) != null)
            {
                // Five finance children, finance_bank, finance_currentaccount and three
                // contract-prefixed pages, in one bulk insert. Finance is in the Advanced and
                // Standard sets.
                await InsertInstallationDataAsync(
                    new Module {
                        ModuleName = "银行账户",
                        ModuleSystemName = "finance_bank",
                        TargetUrl = "/pages/finance/bank",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("finance")).Id,
                        Active = true,
                        DisplayOrder = 1
                    },
                    new Module {
                        ModuleName = "账户流水",
                        ModuleSystemName = "finance_currentaccount",
                        TargetUrl = "/pages/finance/currentaccount",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("finance")).Id,
                        Active = true,
                        DisplayOrder = 2
                    },
                    new Module {
                        ModuleName = "合同到款",
                        ModuleSystemName = "finance_contractincome",
                        TargetUrl = "/pages/finance/contractincome",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("finance")).Id,
                        Active = true,
                        DisplayOrder = 3
                    },
                    new Module {
                        ModuleName = "合同余款",
                        ModuleSystemName = "finance_contractbalance",
                        TargetUrl = "/pages/finance/contractbalance",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("finance")).Id,
                        Active = true,
                        DisplayOrder = 4
                    },
                    new Module {
                        ModuleName = "合同结算",
                        ModuleSystemName = "finance_contractsettlement",
                        TargetUrl = "/pages/finance/contractsettlement",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("finance")).Id,
                        Active = true,
                        DisplayOrder = 5
                    }
                );
            }

            //报表
            if (modules.Find(m => m.ModuleSystemName.Equals("report")) != null)
            {
                // report is in all three sets, so report_monthly and report_customer are added for
                // every edition.
                await InsertInstallationDataAsync(
                    new Module
                    {
                        ModuleName = "月报表",
                        ModuleSystemName = "report_monthly",
                        TargetUrl = "/pages/report/monthly",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("report")).Id,
                        Active = true,
                        DisplayOrder = 1
                    },
                    new Module
                    {
                        ModuleName = "客户统计",
                        ModuleSystemName = "report_customer",
                        TargetUrl = "/pages/report/customer",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("report")).Id,
                        Active = true,
                        DisplayOrder = 2
                    }
                );
            }

            //用户
            if (modules.Find(m => m.ModuleSystemName.Equals("account")) != null)
            {
                // account is in every set. Its three children take the userinfo_ prefix rather
                // than the parent's system name, unlike the other groups.
                await InsertInstallationDataAsync(
                    new Module
                    {
                        ModuleName = "用户列表",
                        ModuleSystemName = "userinfo_list",
                        TargetUrl = "/pages/account/userinfo/list",
                        IconName = "",
                        Description = "Userinfo List",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("account")).Id,
                        Active = true,
                        DisplayOrder = 1
                    },
                    new Module
                    {
                        ModuleName = "用户角色",
                        ModuleSystemName = "userinfo_role",
                        TargetUrl = "/pages/account/role/list",
                        IconName = "",
                        Description = "Userinfo Role",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("account")).Id,
                        Active = true,
                        DisplayOrder = 2
                    },
                    new Module
                    {
                        ModuleName = "部门管理",
                        ModuleSystemName = "userinfo_dept",
                        TargetUrl = "/pages/account/dept/list",
                        IconName = "",
                        Description = "Userinfo Dept",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("account")).Id,
                        Active = true,
                        DisplayOrder = 3
                    }
                );
            }

            //系统设置
            if (modules.Find(m => m.ModuleSystemName.Equals("system")) != null)
            {
                // system is in every set and has the largest group: ten children with DisplayOrder
                // 1 to 10, inserted in one bulk call. system_version points at /pages/system/info.
                await InsertInstallationDataAsync(
                    new Module
                    {
                        ModuleName = "系统设置",
                        ModuleSystemName = "system_settings",
                        TargetUrl = "/pages/system/settings",
                        IconName = "",
                        Description = "System Settings",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("system")).Id,
                        Active = true,
                        DisplayOrder = 1
                    },
                    new Module
                    {
                        ModuleName = "国家地区",
                        ModuleSystemName = "system_country",
                        TargetUrl = "/pages/system/country",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("system")).Id,
                        Active = true,
                        DisplayOrder = 2
                    },
                    new Module
                    {
                        ModuleName = "货币管理",
                        ModuleSystemName = "system_currency",
                        TargetUrl = "/pages/system/currency",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("system")).Id,
                        Active = true,
                        DisplayOrder = 3
                    },
                    new Module
                    {
                        ModuleName = "汇率管理",
                        ModuleSystemName = "system_exchangerate",
                        TargetUrl = "/pages/system/exchangerate",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("system")).Id,
                        Active = true,
                        DisplayOrder = 4
                    },
                    new Module
                    {
                        ModuleName = "语言管理",
                        ModuleSystemName = "system_language",
                        TargetUrl = "/pages/system/language",
                        IconName = "",
                        Description = "System Language",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("system")).Id,
                        Active = true,
                        DisplayOrder = 5
                    },
                    new Module
                    {
                        ModuleName = "工作流管理",
                        ModuleSystemName = "system_workflow",
                        TargetUrl = "/pages/system/workflow",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("system")).Id,
                        Active = true,
                        DisplayOrder = 6
                    },
                    new Module
                    {
                        ModuleName = "计划任务",
                        ModuleSystemName = "system_scheduleTask",
                        TargetUrl = "/pages/system/scheduleTask",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("system")).Id,
                        Active = true,
                        DisplayOrder = 7
                    },
                    new Module
                    {
                        ModuleName = "系统日志",
                        ModuleSystemName = "system_log",
                        TargetUrl = "/pages/system/log",
                        IconName = "",
                        Description = "System Log",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("system")).Id,
                        Active = true,
                        DisplayOrder = 8
                    },
                    new Module
                    {
                        ModuleName = "系统维护",
                        ModuleSystemName = "system_maintenance",
                        TargetUrl = "/pages/system/maintenance",
                        IconName = "",
                        Description = "",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("system")).Id,
                        Active = true,
                        DisplayOrder = 9
                    },
                    new Module
                    {
                        ModuleName = "系统信息",
                        ModuleSystemName = "system_version",
                        TargetUrl = "/pages/system/info",
                        IconName = "",
                        Description = "System Version",
                        ModulePurpose = ModulePurpose.InternalSystem,
                        ModuleType = ModuleType.Module,
                        ParentModuleId = modules.Find(m => m.ModuleSystemName.Equals("system")).Id,
                        Active = true,
                        DisplayOrder = 10
                    }
                );
            }
        }

        /// <summary>
        /// Installs the settings asynchronously
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        protected virtual async Task InstallSettingsAsync()
        {
            // Runs last in each branch and saves one SecuritySettings object through the setting
            // service resolved here. EncryptionKey is produced by
            // CommonHelper.GenerateRandomDigitCode with a length argument of 16 when this step
            // runs, so each installation gets its own key. AdminAreaAllowedIpAddresses is null,
            // and the honeypot is switched off, though its input name is still stored.
            var settingService = EngineContext.Current.Resolve<ISettingService>();

            //security settings
            await settingService.SaveSettingAsync(
                new SecuritySettings
                {
                    EncryptionKey = CommonHelper.GenerateRandomDigitCode(16),
                    AdminAreaAllowedIpAddresses = null,
                    HoneypotEnabled = false,
                    HoneypotInputName = "hpinput",
                    AllowNonAsciiCharactersInHeaders = true
                    
                });
        }

        /// <summary>
        /// Installs the stores asynchronously
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        protected virtual async Task InstallSampleStoresAsync()
        {
            // First sample store. It uses DefaultLanguageId 1, so it relies on the required
            // language data already being present with that id.
            var store1 = new Store
            {
                StoreName = "示例商务有限公司",
                Url = "http://www.sample-trade.example",
                SslEnabled = false,
                Hosts = "sample-trade.example,www.sample-trade.example",
                DefaultLanguageId = 1
            };
            // Second sample store, with SslEnabled true and an HTTPS address, and the same
            // DefaultLanguageId 1 as the first.
            var store2 = new Store
            {
                StoreName = "示例电器有限公司",
                Url = "https://www.sample-electric.example",
                SslEnabled = true,
                Hosts = "sample-electric.example,www.sample-electric.example",
                DefaultLanguageId = 1
            };
            // Both sample stores go in a single bulk insert through the IList overload. This is
            // all that InstallSampleDataAsync installs.
            var allStroes = new List<Store>
            {
                store1,
                store2
            };

            await InsertInstallationDataAsync(allStroes);
        }

        #endregion
    }
}
