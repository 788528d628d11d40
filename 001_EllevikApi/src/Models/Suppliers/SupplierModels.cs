/*
 * Declares the supplier data records: a detail record whose attribute list starts empty, a list
 * request with a type and search text on top of its base model, and a localized record holding a
 * supplier's name and description.
 */
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Ellevik.Api.Models.Suppliers;

#region SupplierDetailModel
public record SupplierDetailModel : BaseEllevikEntityModel
{
    public SupplierDetailModel()
    {
        // The constructor fills this list with an empty one, so an instance made with new can take
        // added attributes without a null check. The public setter can still replace it, including
        // with null.
        SupplierAttributes = new List<PageDetailModel>();
    }

    public string Gid { get; set; }

    public bool SupplierNoEnabled { get; set; }

    public string SupplierNo { get; set; }

    public string SupplierName { get; set; }

    public int CountryId { get; set; }

    public int StateProvinceId { get; set; }

    public int CityId { get; set; }

    public int CityAreaId { get; set; }

    public string Address { get; set; }

    public string Description { get; set; }

    public bool Active { get; set; }

    /// <summary>
    /// These timestamps carry no defaults here, so a new instance holds DateTime.MinValue until
    /// they are set.
    /// </summary>
    public DateTime UpdatedTime { get; set; }

    public DateTime CreatedTime { get; set; }

    public string Realname { get; set; }

    public IList<PageDetailModel> SupplierAttributes { get; set; }

    public object SupplierContactList { get; set; }
}
#endregion
#region SupplierListPreModel
public record SupplierListPreModel : BaseSourceModel
{
    public string Type { get; set; }

    public string SearchText { get; set; }
}
#endregion
#region SupplierLocalizedModel
/// <summary>
/// Localized values are separate from the detail record and are tied to a language through
/// LanguageId.
/// </summary>
public record SupplierLocalizedModel : ILocalizedLocaleModel
{
    public int LanguageId { get; set; }

    public string UniqueCode { get; set; }

    public string FlagImage { get; set; }

    public string SupplierName { get; set; }

    public string Description { get; set; }
}
#endregion
