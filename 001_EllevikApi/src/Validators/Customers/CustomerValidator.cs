/*
 * Validates a CustomerModel: CustomerName must be non-empty, and its trimmed value must not belong
 * to another stored customer. The base class adds database rules for the Customer entity. Unlike
 * the name rule, the uniqueness failure message is a fixed literal.
 */
using FluentValidation;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Validators;
using Ellevik.Api.Models.Customers;
using Ellevik.Core.Domain.Customers;
using Ellevik.Services.Customers;
using Ellevik.Services.Localization;

namespace Ellevik.Api.Validators.Customers;

/// <summary>
/// Represents customer model validator
/// </summary>
public partial class CustomerValidator : BaseEllevikValidator<CustomerModel>
{
    #region Ctor

    public CustomerValidator(ICustomerService customerService, ILocalizationService localizationService)
    {
        RuleFor(x => x.CustomerName).NotEmpty().WithMessageAwait(localizationService.GetResourceAsync("customers.Customer.Fields.CustomerName.Required"));
        RuleFor(x => x).MustAwait(async (x, context) =>
        {
            return await BeUniqueCustomerNameAsync(x, customerService);
        }).WithMessage("客户名称已存在");
        SetDatabaseValidationRules<Customer>();
    }

    /// <summary>
    /// 检查客户名称是否唯一
    /// </summary>
    protected virtual async Task<bool> BeUniqueCustomerNameAsync(CustomerModel model, ICustomerService customerService)
    {
        // A null name passes here, so only the NotEmpty rule reports it and the service is not
        // queried.
        if (model.CustomerName is null)
            return true;
        var customer = await customerService.GetCustomerByNameAsync(model.CustomerName.Trim());
        // The model's string Gid goes through ToGuid before comparing. A customer found under the
        // model's own Gid counts as unique, so an edit that keeps the name passes.
        return customer is null || customer.Gid == model.Gid.ToGuid();
    }

    #endregion
}
