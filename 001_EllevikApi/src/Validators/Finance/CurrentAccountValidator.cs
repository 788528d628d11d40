/*
 * Validates a CurrentAccountModel: Money must be strictly greater than zero, so 0.00 and negatives
 * fail while 0.01 passes. The base class adds database rules for the CurrentAccount entity.
 */
using FluentValidation;
using Ellevik.Api.Framework.Validators;
using Ellevik.Api.Models.Finance;
using Ellevik.Core.Domain.Finance;
using Ellevik.Services.Localization;

namespace Ellevik.Api.Validators.Finance;

/// <summary>
/// Represents CurrentAccount model validator
/// </summary>
public partial class CurrentAccountValidator : BaseEllevikValidator<CurrentAccountModel>
{
    #region Ctor

    public CurrentAccountValidator(ILocalizationService localizationService)
    {
        RuleFor(x => x.Money).GreaterThan(decimal.Zero).WithMessageAwait(localizationService.GetResourceAsync("finance.CurrentAccount.Fields.Money.ShouldBeGreaterThanZero"));

        SetDatabaseValidationRules<CurrentAccount>();
    }

    #endregion
}
