using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Attributes;
using Ellevik.Core.Domain.Contracts;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Contracts
{
    /// <summary>
    /// Represents contract model
    /// </summary>
    public record ContractModel : BaseEllevikModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContractModel" /> class
        /// </summary>
        public ContractModel()
        {
            // These collections have no initializers and are non-nullable, so this constructor is
            // what keeps them non-null on a new instance. As a record, a `with` copy shares these
            // same collection instances.
            SalesTypeList = new Dictionary<string, int>();
            // A zero-length array is fixed-size, which is fine here because these options are only
            // exposed as IEnumerable and get replaced rather than added to.
            CurrencyList = Array.Empty<SelectListItem>();
            TradeTermsList = Array.Empty<SelectListItem>();
            // A List rather than an empty array, because Add on an array through IList throws.
            Attributes = new List<AttributeModel>();
            // The default comparer is ordinal and case-sensitive. Dictionary.Add throws on a
            // duplicate key, while indexer assignment overwrites the earlier value.
            AttributeValues = new Dictionary<string, string>();
        }

        /// <summary>
        /// Contract Key
        /// </summary>
        public string Gid { get; set; } = null!;

        /// <summary>
        /// Customer Gid
        /// </summary>
        public string? CustomerGid { get; set; }

        /// <summary>
        /// The contract number
        /// </summary>
        public string ContractNo { get; set; } = null!;

        /// <summary>
        /// Name of the Customer
        /// </summary>
        public string Realname { get; set; } = null!;

        /// <summary>
        /// Name of the contract
        /// </summary>
        public string ContractName { get; set; } = null!;

        /// <summary>
        /// Gets or sets the start date
        /// </summary>
        public string? StartDate { get; set; }

        /// <summary>
        /// Gets or sets the end date
        /// </summary>
        public string? EndDate { get; set; }

        /// <summary>
        /// Gets or sets the total money
        /// </summary>
        public decimal? TotalMoney { get; set; }

        /// <summary>
        /// Gets or sets the currency type
        /// </summary>
        public int CurrencyId { get; set; }

        /// <summary>
        /// Gets or sets the currency units
        /// </summary>
        public string? CurrencyUnits { get; set; }

        /// <summary>
        /// Gets or sets the trade term
        /// </summary>
        public int TradeTermsId { get; set; }

        /// <summary>
        /// Gets or sets the description
        /// </summary>
        public string? Description { get; set; }

        /// <summary>
        /// Gets or sets the contract settings
        /// </summary>
        public ContractSettings? ContractSettings { get; set; }

        /// <summary>
        /// Represents the flag determining that contract has foreign trade
        /// </summary>
        public bool ForeignTradeSupported { get; set; }

        /// <summary>
        /// Gets or sets the selected customer value
        /// </summary>
        public SelectListItem? SelectedCustomer { get; set; }

        /// <summary>
        /// Gets or sets the selected country value
        /// </summary>
        public SelectListItem? SelectedCountry { get; set; }

        /// <summary>
        /// Gets or sets the list of available sales types
        /// </summary>
        public Dictionary<string, int> SalesTypeList { get; set; }

        /// <summary>
        /// Gets or sets the list of available currency
        /// </summary>
        public IEnumerable<SelectListItem> CurrencyList { get; set; }

        /// <summary>
        /// Gets or sets the list of available trade terms
        /// </summary>
        public IEnumerable<SelectListItem> TradeTermsList { get; set; }

        /// <summary>
        /// Get or sets the list of model attributes
        /// </summary>
        public IList<AttributeModel> Attributes { get; set; }

        /// <summary>
        /// Get or sets the list of chosen attributes by user
        /// </summary>
        public Dictionary<string, string> AttributeValues { get; set; }
    }
}
