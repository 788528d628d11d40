/*
 * Lists the change records of one warehouse stock row. Get loads the row's records as one page of
 * int.MaxValue, and for each record looks up its user by id to show the real name beside the
 * quantity and the creation time.
 */
using Ellevik.Api.Framework.Controllers;
using Ellevik.Services.Account;
using Ellevik.Services.Warehouses;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers
{
    public class WarehouseProductRecordController : BaseAuthorizeController
    {
        #region Fields

        private readonly IUserinfoService _userinfoService;
        private readonly IWarehouseProductRecordService _warehouseProductRecordService;


        #endregion
        #region Ctor

        public WarehouseProductRecordController(IUserinfoService userinfoService,
            IWarehouseProductRecordService warehouseProductRecordService)
        {
            _userinfoService = userinfoService;
            _warehouseProductRecordService = warehouseProductRecordService;
        }

        #endregion

        [HttpGet("Get")]
        public async Task<IActionResult> Get(int warehouseProductId)
        {
            var results = new List<object>();
            // The user lookups are awaited one after another, so results keep the order the
            // service returns.
            foreach (var m in await _warehouseProductRecordService.GetPagedListAsync(warehouseProductId, 0, int.MaxValue, true))
            {
                // CreatedUtc is converted to server local time and formatted to the minute as
                // "yyyy-MM-dd HH:mm".
                results.Add(new
                {
                    Realname = (await _userinfoService.GetUserinfoByIdAsync(m.UserinfoId)).Realname,
                    m.Quantity,
                    CreatedOnUtc = m.CreatedUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm"),
                });
            }

            return Json(results);
        }
    }
}
