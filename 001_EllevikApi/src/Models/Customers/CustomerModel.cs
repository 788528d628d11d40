/*
 * Holds editable customer fields: integer location ids, attribute definitions with their values,
 * localized variants, and a string-keyed map of int values. Nullable reference warnings are turned
 * off for this file, so its string and collection properties carry no nullability annotations.
 */
#nullable disable
using System.Collections.Generic;
using Ellevik.Api.Framework.Models;
using Ellevik.Core.Domain.Customers;
using Ellevik.Api.Models.Attributes;

namespace Ellevik.Api.Models.Customers
{
    /// <summary>
    /// Customer model
    /// </summary>
    public record CustomerModel : BaseEllevikModel
    {
        #region Ctor

        /// <summary>
        /// All four collections start empty, not null, so a new model can be filled straight away;
        /// assigning a property replaces its collection.
        /// </summary>
        public CustomerModel()
        {
            Locales = new List<CustomerLocalizedModel>();
            Attributes = new List<AttributeModel>();
            AttributeValues = new Dictionary<string, string>();
            UserinfoList = new Dictionary<string, int>();
        }

        #endregion

        public string Gid { get; set; }
        public int UserinfoId { get; set; }
        public string CustomerNo { get; set; }
        public string CustomerName { get; set; }
        public int CountryId { get; set; }
        public int StateProvinceId { get; set; }
        public int CityId { get; set; }
        public int CityAreaId { get; set; }
        public string Address { get; set; }
        public bool Protected { get; set; }
        public bool Active { get; set; }
        public string Description { get; set; }

        public string CustomAttributeHtml { get; set; }
        public CustomerSettings CustomerSettings { get; set; }

        public IList<CustomerLocalizedModel> Locales { get; set; }
        public IList<AttributeModel> Attributes { get; set; }

        /// <summary>
        /// Adding a key that is already present throws, while setting it through the indexer
        /// overwrites the stored value.
        /// </summary>
        public Dictionary<string, string> AttributeValues { get; set; }

        public Dictionary<string, int> UserinfoList { get; set; }
    }
}
