using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Contracts
{
    /// <summary>
    /// Model used to prepare contract list view
    /// </summary>
    public record ContractListPreModel : BaseSourceModel
    {
        /// <summary>
        /// Panel title
        /// </summary>
        public string PanelHeadTitle { get; set; } = null!;

        /// <summary>
        /// Id of the contract status
        /// </summary>
        public int ContractStatusId { get; set; }

        /// <summary>
        /// List of available contract owners
        /// </summary>
        public IEnumerable<SelectListItem> UserinfoList { get; set; } = null!;

        /// <summary>
        /// List of available sort types
        /// </summary>
        public IEnumerable<SelectListItem> SortTypeList { get; set; } = null!;
    }
}
