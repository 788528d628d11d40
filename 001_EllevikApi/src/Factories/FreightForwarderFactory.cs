/*
 * Turns the freight forwarders returned by IFreightForwarderService into dropdown options, with
 * the name as the text and the id as the value.
 */
using Ellevik.Core.Domain.Shipments;
using Ellevik.Services.Shipments;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Factories
{
    /// <summary>
    /// Represents the freightforwarder factory implementation
    /// </summary>
    public class FreightForwarderFactory : IFreightForwarderFactory
    {
        #region Fields

        private readonly IFreightForwarderService _freightForwarderService;

        #endregion

        #region Ctor

        public FreightForwarderFactory(IFreightForwarderService freightForwarderService)
        {
            _freightForwarderService = freightForwarderService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// 取货代列表（下拉）
        /// </summary>
        public virtual async Task<IList<SelectListItem>> GetFreightForwarderListAsync(bool onlyActive = true)
        {
            // onlyActive defaults to true and is passed straight to the service; ToList
            // materialises the result so callers get a list rather than a deferred query.
            return (await _freightForwarderService.GetListAsync(onlyActive))
                .Select(ff => new SelectListItem { Text = ff.Name, Value = ff.Id.ToString() })
                .ToList();
        }

        #endregion
    }
}
