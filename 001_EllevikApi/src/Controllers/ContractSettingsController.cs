/*
 * Serves the admin API for contract settings: it reads and saves the ContractSettings object
 * through the setting service, and manages contract attributes and their selectable values.
 * Lookups by id answer NotFound when the row is absent, so updates and deletes act only on rows
 * that exist. Saving an attribute keeps its Key consistent: an empty Key is filled from the
 * attribute id, and a changed Key is also written to the generic attribute records of the
 * "contract" group, so values stored under the old Key stay linked.
 */
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Infrastructure.Extensions;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Configuration;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Utility;
using Ellevik.Services.Common;
using Ellevik.Services.Configuration;
using Ellevik.Services.Contracts;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers
{
    /// <summary>
    /// 基础设置
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class ContractSettingsController : BaseSystemConfigController
    {
        private readonly IContractAttributeService _contractAttributeService;

        private readonly IContractAttributeValueService _contractAttributeValueService;

        private readonly IGenericAttributeRecordService _genericAttributeService;

        private readonly ISettingService _settingService;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="contractAttributeService"></param>
        /// <param name="contractAttributeValueService"></param>
        /// <param name="genericAttributeService"></param>
        /// <param name="settingService"></param>
        public ContractSettingsController(IContractAttributeService contractAttributeService, IContractAttributeValueService contractAttributeValueService, IGenericAttributeRecordService genericAttributeService, ISettingService settingService)
        {
            _contractAttributeService = contractAttributeService;
            _contractAttributeValueService = contractAttributeValueService;
            _genericAttributeService = genericAttributeService;
            _settingService = settingService;
        }

        /// <summary>
        /// 获取整体配置信息
        /// </summary>
        /// <returns></returns>

        [HttpGetAttribute("Get")]

        public async Task<IActionResult> Get()
        {
            // Loads the stored settings and maps them to the model that the client edits.
            var contractSettings = await _settingService.LoadSettingAsync<ContractSettings>();

            var model = contractSettings.ToSettingsModel<ContractSettingModel>();

            return Json(model);
        }
        /// <summary>
        /// 保存整体配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPostAttribute("Post")]
        public async Task<IActionResult> Post(ContractSettingModel model)
        {
            // The stored settings are loaded first so that ToSettings gets an existing object to
            // write the posted values onto before it is saved.
            var contractSettings = await _settingService.LoadSettingAsync<ContractSettings>();
            contractSettings = model.ToSettings(contractSettings);
            await _settingService.SaveSettingAsync<ContractSettings>(contractSettings);
            return Success();
        }

        /// <summary>
        /// 获取所有合同属性
        /// </summary>
        /// <returns></returns>
        [HttpGetAttribute("GetAttributeList")]
        public async Task<IActionResult> GetAttributeList()
        {
            // Flattens each attribute for a list view: its booleans go through BoolToHtml and the
            // control type enum is replaced by its description text.
            var items = (await _contractAttributeService.GetListAsync(false)).Select(m => new
            {
                m.Id,
                m.Name,
                m.Key,
                IsRequired = m.IsRequired.BoolToHtml(),
                ListDisplay = m.ListDisplay.BoolToHtml(),
                AttributeControlType = EnumUti.GetDescription(m.AttributeControlType),
                m.DisplayOrder,
            });

            // The list is wrapped in an items property, so the client reads it from result.items.
            var result = new
            {
                items = items,
            };

            return Json(result);
        }
        /// <summary>
        /// 获取合同属性记录实体
        /// </summary>
        /// <param name="id">合同属性记录id</param>
        /// <returns></returns>

        [HttpGetAttribute("GetAttribute")]
        public async Task<IActionResult> GetAttribute(int id)
        {
            var attributeObj = await _contractAttributeService.GetEntityByIdAsync(id);

            object response;
            // With no attribute for the id (for example id 0 when a new one is created), the
            // response carries only create-form defaults: RadioList as the selected control type
            // plus the full list of control types.
            if (attributeObj == null)
            {
                response = new
                {
                    AttributeControlTypeId = (int)AttributeControlType.RadioList,
                    AttributeControlTypeIdList = EnumUti.GetDictionaryList(typeof(AttributeControlType))
                };
            }

            else
            {
                // The attribute's values are loaded by its id and returned with it, so the edit
                // form gets the attribute and its options in one call.
                var items = await _contractAttributeValueService.GetListAsync(attributeObj.Id);

                response = new
                {

                    Id = attributeObj.Id,
                    Name = attributeObj.Name,
                    Key = attributeObj.Key,
                    AttributeControlTypeId = attributeObj.AttributeControlTypeId,
                    IsRequired = attributeObj.IsRequired,
                    ListDisplay = attributeObj.ListDisplay,
                    DisplayOrder = attributeObj.DisplayOrder,
                    AttributeControlTypeIdList = EnumUti.GetDictionaryList(typeof(AttributeControlType)),
                    Items = items.Select(m => new
                    {
                        m.Id,
                        m.Name,
                        m.IsPreSelected,
                        IsPreSelectedHtml = m.IsPreSelected.BoolToHtml(),
                        m.DisplayOrder
                    })
                };
            }

            return Json(response);
        }

        /// <summary>
        /// 修改/新增合同属性实体
        /// </summary>
        /// <param name="model">合同属性布局模型</param>
        /// <returns></returns>

        [HttpPostAttribute("PostAttribute")]
        public async Task<IActionResult> PostAttribute(ContractAttributeModel model)
        {

            // Key is optional. When it is given, it must contain the text contract_ somewhere or
            // the request is rejected before anything is written; for example contract_color
            // passes and color fails.
            if (!string.IsNullOrEmpty(model.Key))
            {
                if (!model.Key.Contains("contract_"))
                {
                    return Error(ResponseCode.InternalServerError, "Key必须以“contract_”开头命名");
                }
            }


            //插入
            if (model.Id == 0)
            {
                // An Id of 0 marks a new attribute, so the model is mapped to a fresh entity and
                // inserted.
                var contractAttribute = model.ToEntity<ContractAttribute>();

                await _contractAttributeService.InsertAsync(contractAttribute);

                //保存后由控件名称为空的情况下自动将id作为ControlModelName
                if (string.IsNullOrEmpty(contractAttribute.Key))
                {
                    // The default Key is built from the database id, which exists only after
                    // InsertAsync, so filling it in takes a second write through UpdateAsync.
                    contractAttribute.Key = Services.Contracts.EllevikContractDefaults.ContractAttributeControlModelName(contractAttribute.Id);

                    await _contractAttributeService.UpdateAsync(contractAttribute);
                }
            }
            else
            {
                // For a non-zero Id, the stored entity is loaded and the posted model is mapped
                // onto it.
                var entity = await _contractAttributeService.GetEntityByIdAsync(model.Id);

                if (entity == null)
                    return Error(ResponseCode.NotFound, "信息为空或已删除");

                // The old Key is captured before the mapping overwrites it, so a rename can be
                // detected after the save.
                string originalKey = entity.Key;

                entity = model.ToEntity<ContractAttribute, ContractAttributeModel>(entity);

                //保存后由控件名称为空的情况下自动将id作为ControlModelName
                if (string.IsNullOrEmpty(entity.Key))
                {
                   
                    // Here the id is already known, so the default Key is set before the single
                    // update instead of after it.
                    entity.Key = Services.Contracts.EllevikContractDefaults.ContractAttributeControlModelName(entity.Id);
                  
                }


                await _contractAttributeService.UpdateAsync(entity);

                //当控件模型名发生改变的时候 同步更新通用属性表

                if (!entity.Key.Equals(originalKey))
                {
                    // Passes the group name, the new Key and the original Key, so generic
                    // attribute records saved under the old Key follow the rename.
                    await _genericAttributeService.UpdateKeysAsync("contract", entity.Key, originalKey);
                }

            }
            return Success();

        }
        /// <summary>
        /// 删除合同属性实体
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGetAttribute("DeleteAttribute")]
        public async Task<IActionResult> DeleteAttribute(int id)
        {
            // A missing attribute answers NotFound instead of calling DeleteAsync with null.
            var attributeObj = await _contractAttributeService.GetEntityByIdAsync(id);

            if (attributeObj == null)
                return Error(ResponseCode.NotFound, "信息为空或已删除");

            await _contractAttributeService.DeleteAsync(attributeObj);

            return Success();

        }

        /// <summary>
        ///  新增合同值对象
        /// </summary>
        /// <param name="contractAttributeId">合同属性请新增合同值对象求id</param>
        /// <param name="name">名称</param>
        /// <param name="isPreSelected">是否选中</param>
        /// <param name="displayOrder">排序</param>
        /// <returns></returns>
        [HttpGetAttribute("AddAttributeValue")]
        public async Task<IActionResult> AddAttributeValue(int contractAttributeId, string name, bool isPreSelected, int displayOrder)
        {

            //此数据不存在
            if (await _contractAttributeService.GetEntityByIdAsync(contractAttributeId) == null)
                return Error(ResponseCode.NotFound, "信息为空或已删除");

            //实例化
            var contractAttributeValue = new ContractAttributeValue
            {
                AttributeId = contractAttributeId,
                Name = name,
                IsPreSelected = isPreSelected,
                DisplayOrder = displayOrder
            };

            // The value is inserted only after its parent attribute was found, so AttributeId
            // referred to an existing attribute when it was checked.
            await _contractAttributeValueService.InsertAsync(contractAttributeValue);
            return Success();
        }

        /// <summary>
        /// 删除合同值对象
        /// </summary>
        /// <param name="contractAttributeValueId">合同属性值请新增合同值对象求id</param>
        /// <returns></returns>
        [HttpGetAttribute("DeleteAttributeValue")]
        public async Task<IActionResult> DeleteAttributeValue(int contractAttributeValueId)
        {
            //此数据不存在
            var entity = await _contractAttributeValueService.GetEntityByIdAsync(contractAttributeValueId);

            // A missing value answers NotFound; otherwise the row is deleted.
            if (entity == null)
                return Error(ResponseCode.NotFound, "信息为空或已删除");

            await _contractAttributeValueService.DeleteAsync(entity);

            return Success();
        }
    }
}
