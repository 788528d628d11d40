/*
 * Builds the view models for customer attributes and their values: edit forms with one locale
 * entry per language, and list models whose rows are tuples. Localized names come through the
 * localization service, either once per language through a callback handed to the localized model
 * factory, or once per row with a fallback to the default value. The list models take their Total
 * from the count of the list passed in.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Factories.Localization;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Configuration;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Utility;
using Ellevik.Services.Localization;

namespace Ellevik.Api.Factories.Configuration;

public class CustomerAttributeModelFactory : ICustomerAttributeModelFactory
{
    #region Field

    private readonly ILocalizationService _localizationService;
    private readonly ILocalizedModelFactory _localizedModelFactory;

    #endregion

    #region Ctor

    public CustomerAttributeModelFactory(ILocalizationService localizationService, ILocalizedModelFactory localizedModelFactory)
    {
        _localizationService = localizationService;
        _localizedModelFactory = localizedModelFactory;
    }

    #endregion

    #region Method

    /// <summary>
    /// 获得客户属性模型
    /// </summary>
    /// <param name="model">客户属性模型</param>
    /// <param name="customerAttribute">客户属性</param>
    /// <returns>客户属性模型</returns>
    public virtual async Task<CustomerAttributeModel> PrepareCustomerAttributeModelAsync(CustomerAttributeModel model, CustomerAttribute customerAttribute)
    {
        // The callback fills each locale entry's Name with the attribute's localized name for that
        // language id.
        Func<AttributeLocalizedModel, int, Task> entityCallback = null;

        // For a new attribute the callback stays null and the caller's model is used, so that
        // model must not be null.
        if (customerAttribute != null)
        {
            entityCallback = async (locale, languageId) =>
            {
                locale.Name = await _localizationService.GetLocalizedAsync(customerAttribute, entity => entity.Name, languageId, false, false);
            };
            // An existing attribute is mapped into a new model, and the caller's model is
            // discarded.
            model = customerAttribute.ToModel<CustomerAttributeModel>();
        }

        model.Locales = await _localizedModelFactory.PrepareLocalizedModelsAsync<AttributeLocalizedModel>(entityCallback);
        model.AttributeControlTypeList = EnumUti.GetSelectList(typeof(AttributeControlType), true, "0");
        return model;
    }

    /// <summary>
    /// 获得客户属性分页列表模型
    /// </summary>
    /// <param name="model">客户属性分页列表模型</param>
    /// <param name="customerAttributeList">客户属性集合</param>
    /// <returns>客户属性分页列表模型</returns>
    public virtual async Task<CustomerAttributePagedListModel> PrepareCustomerAttributePagedListModelAsync(
        CustomerAttributePagedListModel model, IList<CustomerAttribute> customerAttributeList)
    {
        // The model argument is replaced by a new instance, so nothing the caller set on it is
        // kept.
        model = new CustomerAttributePagedListModel
        {
            DataSource = await customerAttributeList.SelectAwait(async customerAttribute =>
                {
                    var id = customerAttribute.Id;
                    var name =
                        await _localizationService.GetLocalizedAsync(customerAttribute, x => x.Name, returnDefaultValue: true);
                    var key = customerAttribute.Key;
                    var isRequired = customerAttribute.IsRequired;
                    var listDisplay = customerAttribute.ListDisplay;
                    var attributeControlTypeId = customerAttribute.AttributeControlTypeId;
                    // The control type name is the description of the enum value, next to its
                    // numeric id.
                    var attributeControlTypeName = customerAttribute.AttributeControlType.GetDescription();
                    return (id, name, key, isRequired, listDisplay, attributeControlTypeId , attributeControlTypeName);
                })
                .ToListAsync()
        };
        // Total is the number of attributes passed in, so it covers only this list, not a separate
        // count.
        model.Total = customerAttributeList.Count;
        return model;
    }

    #region Customer attribute value

    /// <summary>
    /// 获得客户属性值模型
    /// </summary>
    /// <param name="model">客户属性模型</param>
    /// <param name="customerAttributeValue">客户属性值</param>
    /// <returns>客户属性值模型</returns>
    public virtual async Task<CustomerAttributeValueModel> PrepareCustomerAttributeValueModelAsync(CustomerAttributeValueModel model,
        CustomerAttributeValue customerAttributeValue)
    {
        // The same locale callback pattern as for attributes, applied to the attribute value's
        // Name.
        Func<AttributeLocalizedModel, int, Task> entityCallback = null;

        if (customerAttributeValue != null)
        {
            entityCallback = async (locale, languageId) =>
            {
                locale.Name = await _localizationService.GetLocalizedAsync(customerAttributeValue, entity => entity.Name, languageId, false, false);
            };
            model = customerAttributeValue.ToModel<CustomerAttributeValueModel>();
        }

        model.Locales = await _localizedModelFactory.PrepareLocalizedModelsAsync<AttributeLocalizedModel>(entityCallback);
        return model;
    }

    /// <summary>
    /// 获得客户属性值分页列表模型
    /// </summary>
    /// <param name="model">客户属性值分页列表模型</param>
    /// <param name="customerAttributeValueList">客户属性值集合</param>
    /// <returns>客户属性值分页列表模型</returns>
    public virtual async Task<CustomerAttributeValuePagedListModel> PrepareCustomerAttributeValuePagedListModelAsync(
        CustomerAttributeValuePagedListModel model, IList<CustomerAttributeValue> customerAttributeValueList)
    {
        // As with attributes, the incoming model is replaced, and Total is the count of the list
        // given.
        model = new CustomerAttributeValuePagedListModel
        {
            DataSource = await customerAttributeValueList.SelectAwait(async customerAttributeValue =>
                {
                    var id = customerAttributeValue.Id;
                    var name =
                        await _localizationService.GetLocalizedAsync(customerAttributeValue, x => x.Name,
                            returnDefaultValue: true);
                    var isPreSelected = customerAttributeValue.IsPreSelected;
                    return (id, name, isPreSelected);
                })
                .ToListAsync()
        };
        model.Total = customerAttributeValueList.Count;
        return model;
    }

    #endregion

    #endregion
}
