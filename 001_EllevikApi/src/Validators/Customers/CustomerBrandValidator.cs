/*
 * Validates a CustomerBrandModel by requiring a non-null SelectedBrand, reported with a localized
 * message. The base class adds database rules taken from the CurrentAccount entity rather than a
 * brand type.
 */
using FluentValidation;
using Ellevik.Api.Framework.Validators;
using Ellevik.Api.Models.Customers;
using Ellevik.Core.Domain.Finance;
using Ellevik.Services.Localization;

namespace Ellevik.Api.Validators.Customers;

/// <summary>
/// Represents customer brand model validator
/// </summary>
public partial class CustomerBrandValidator : BaseEllevikValidator<CustomerBrandModel>
{
    #region Ctor

    public CustomerBrandValidator(ILocalizationService localizationService)
    {
        RuleFor(x => x.SelectedBrand).NotNull().WithMessageAwait(localizationService.GetResourceAsync("brands.Brand.Fields.SelectedBrand.ShouldBeNotNull"));

        SetDatabaseValidationRules<CurrentAccount>();
    }

    #endregion
}
