/*
 * Holds one supplier's data on top of BaseEllevikModel: location as numeric country,
 * state/province, city and city-area ids, plus localized entries, attribute definitions and
 * attribute values keyed by string.
 */
using System.Collections.Generic;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Attributes;

namespace Ellevik.Api.Models.Suppliers
{
    public record SupplierModel : BaseEllevikModel
    {
        public string Gid { get; set; }

        public string SupplierNo { get; set; }

        public string SupplierName { get; set; }

        public bool SelfProduced { get; set; }

        public int CountryId { get; set; }

        public int StateProvinceId { get; set; }

        public int CityId { get; set; }

        public int CityAreaId { get; set; }

        public string Address { get; set; }

        public string Description { get; set; }

        public bool Active { get; set; }

        public int DisplayOrder { get; set; }

        public IList<SupplierLocalizedModel> Locales { get; set; }

        public IList<AttributeModel> Attributes { get; set; }

        public Dictionary<string,string> AttributeValues { get; set; }

        /// <summary>
        /// Starts all three collections empty, so a new instance has no null Locales, Attributes or
        /// AttributeValues unless a caller later assigns null.
        /// </summary>
        public SupplierModel()
        {
            Locales = new List<SupplierLocalizedModel>();
            Attributes = new List<AttributeModel>();
            AttributeValues = new Dictionary<string,string>();
        }
    }
}
