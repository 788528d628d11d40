/*
 * Validates a CustomerLogModel by requiring a Comment, reported with a localized message, and adds
 * the base class's database rules for the CustomerLog entity.
 */
using FluentValidation;
using Ellevik.Api.Framework.Validators;
using Ellevik.Api.Models.Customers;
using Ellevik.Core.Domain.Customers;
using Ellevik.Services.Localization;

namespace Ellevik.Api.Validators.Customers;

/// <summary>
/// Represents customer log model validator
/// </summary>
public partial class CustomerLogValidator : BaseEllevikValidator<CustomerLogModel>
{
    #region Ctor

    public CustomerLogValidator(ILocalizationService localizationService)
    {
        // NotEmpty fails on null, empty and whitespace-only strings.
        RuleFor(x => x.Comment).NotEmpty().WithMessageAwait(localizationService.GetResourceAsync("customers.CustomerLog.Fields.Comment.Required"));

        SetDatabaseValidationRules<CustomerLog>();
    }

    #endregion
}
