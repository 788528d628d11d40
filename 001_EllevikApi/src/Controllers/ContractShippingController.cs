/*
 * Serves a contract's shipping (logistics) records over HTTP: it fetches one for editing, creates,
 * updates, deletes and lists them. Each write first resolves the contract by its GUID. It then
 * saves the logistics entity with its optional document and freight-forwarder mapping. Next it
 * converts any receivable freight using the currency and contract rates. Last, it re-runs the
 * contract's freight/premium total and discount calculations, in that order. Creation refuses a
 * further record when the existing first one is not a split shipment, and for a plain single
 * shipment it fills one container with every order product of the contract.
 */
using Ellevik.Api.Factories;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Shipments;
using Ellevik.Core;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Core.Utility;
using Ellevik.Services.Common;
using Ellevik.Services.Contracts;
using Ellevik.Services.Customers;
using Ellevik.Services.Finance;
using Ellevik.Services.Media;
using Ellevik.Services.Orders;
using Ellevik.Services.Shipments;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Controllers
{
    [Route("api/contract/shipping")]
    public class ContractShippingController : BaseAuthorizeController
    {
        #region Fields

        private IContractService _contractService;
        private ILogisticsService _logisticsService;
        private ILogisticsFreightForwarderMappingService _logisticsFreightForwarderMapping;
        private IPaymentService _paymentService;
        private IDeliveryTypeService _deliveryTypeService;
        private ICurrencyService _currencyService;
        private IOrderService _orderService;
        private IOrderProductService _orderProductService;
        private IDocFileService _docFileService;
        private ILogisticsContainerService _logisticsContainerService;
        private ILogisticsContainerProductService _logisticsContainerProductService;

        private ILogisticsFactory _logisticsFactory;

        #endregion

        #region Ctor

        public ContractShippingController(IContractService contractService,
            ILogisticsService logisticsService,
            ILogisticsFreightForwarderMappingService logisticsFreightForwarderMapping,
            IPaymentService paymentService,
            IDeliveryTypeService deliveryTypeService,
            ICurrencyService currencyService,
            IOrderService orderService,
            IOrderProductService orderProductService,
            IDocFileService docFileService,
            ILogisticsContainerService logisticsContainerService,
            ILogisticsContainerProductService logisticsContainerProductService,
            ILogisticsFactory logisticsFactory)
        {
            _contractService = contractService;
            _logisticsService = logisticsService;
            _logisticsFreightForwarderMapping = logisticsFreightForwarderMapping;
            _paymentService = paymentService;
            _deliveryTypeService = deliveryTypeService;
            _currencyService = currencyService;
            _orderService = orderService;
            _orderProductService = orderProductService;
            _docFileService = docFileService;
            _logisticsContainerService = logisticsContainerService;
            _logisticsContainerProductService = logisticsContainerProductService;
            _logisticsFactory = logisticsFactory;
        }

        #endregion

        /// <summary>
        /// Returns the edit model for one logistics record. The contract must exist and must
        /// already have at least one order with at least one order product, otherwise a bad request
        /// is returned before any model is built.
        /// </summary>
        [HttpGet("{gid}")]
        public async Task<IActionResult> Get(string gid, string contractGid)
        {
            var contract = await _contractService.GetContractByGuidAsync(contractGid.ToGuid());

            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }

            var logistics = await _logisticsService.GetLogisticsByGuidAsync(gid.ToGuid());
            // A missing record is an error only when gid is not the create placeholder; ToLower
            // lets "Create" or "CREATE" match too, and in that case a null logistics reaches the
            // factory.
            if (logistics == null && !gid.ToLower().Equals("create"))
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }

            var orders = await _orderService.GetListByContractIdAsync(contract.Id);
            if (orders.Count == 0)
            {
                return await ErrorAsync(ResponseCode.BadRequest, "请先添加合同订单信息");
            }

            // Products are looked up across all of the contract's orders at once, so one product
            // in any single order is enough to pass.
            if ((await _orderProductService.GetListByOrderIdsAsync(orders.Select(o => o.Id).ToArray())).ToList().Count == 0)
            {
                return await ErrorAsync(ResponseCode.BadRequest, "请先添加订单商品信息");
            }

            //封装logisticsModel对象
            LogisticsModel model = new LogisticsModel();

            // The factory fills the model from the contract GUID string and the logistics entity,
            // which is null in the create case.
            model = await _logisticsFactory.PrepareLogisticsModelAsync(contractGid, model, logistics);

            return Json(model);
        }

        /// <summary>
        /// Steps run in a fixed order: split-shipment check, optional upload, insert of the record,
        /// then the forwarder mapping and containers that use logistics.Id, and finally the payment
        /// and contract recalculations keyed by contract.Id.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Post([FromForm] LogisticsModel model)
        {
            var contract = await _contractService.GetContractByGuidAsync(model.ContractGid.ToGuid());

            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }

            var list = await _logisticsService.GetListAsync(contract.Id);
            // Only the first existing record's IsSplitShipment flag is checked. If the contract
            // already has a record and that one is not a split shipment, a further record is
            // refused with an internal-server-error code.
            if (list.Count > 0)
            {
                if (list.FirstOrDefault().IsSplitShipment == false)
                {
                    return await ErrorAsync(ResponseCode.InternalServerError, "发货信息已存在：不分批发货只能添加一条发货信息");
                }
            }

            // Zero marks "no document" and is stored as-is when no file, or only empty files, were
            // sent.
            int docfileId = 0;

            //upload file
            if (model.Files != null)
            {
                // The total length over all files must be positive, and then only Files[0] is
                // stored; e.g. one 500-byte file sums to 500 and is saved, while one 0-byte file
                // is skipped.
                if (model.Files.Sum(f => f.Length) > 0)
                {
                    var file = await _docFileService.InsertDocFileAsync(model.Files[0]);
                    if (file == null)
                    {
                        return await ErrorAsync(ResponseCode.InternalServerError, "文件上传失败");
                    }

                    docfileId = file.Id;
                }
            }

            // Posted fields are mapped onto a new entity, and the assignments below then override
            // identity, owner, contract, document, statuses and timestamps with server-side
            // values.
            var logistics = model.ToEntity<Logistics>();

            logistics.Gid = Guid.NewGuid();
            logistics.LogisticsNo = await _logisticsService.GenerateNewLogisticsNoAsync();
            logistics.UserinfoId = CurrentUserinfo.Id;
            logistics.ContractId = contract.Id;
            logistics.DocFileId = docfileId;
            logistics.LogisticsStatus = LogisticsStatus.WaitingForLoading;//默认待装柜
            logistics.LogisticsClearingStatus = LogisticsClearingStatus.NotClearance;//默认未清关
            logistics.ModifiedUtc = DateTime.UtcNow;
            logistics.CreatedUtc = DateTime.UtcNow;

            await _logisticsService.InsertAsync(logistics);

            // A forwarder mapping is created only for a positive FreightForwarderId, so 0 means no
            // forwarder; it uses logistics.Id, read after the insert above.
            if (model.FreightForwarderId > 0)
            {
                //insert freight forwarder
                await _logisticsFreightForwarderMapping.InsertAsync(new LogisticsFreightForwarder
                {
                    LogisticsId = logistics.Id,
                    FreightForwarderId = model.FreightForwarderId,
                    CurrencyId = model.CurrencyId,
                    CurrencyIdOfInland = model.CurrencyIdOfInland,
                });
            }

            //update or insert logistics container and logistics container product
            if (!logistics.IsSplitShipment && !logistics.IsContainerLoadPlan)
            {
                // For a shipment that is neither split nor container-planned, one container is
                // created with two empty strings. Every product of every contract order is added
                // to it with 0 and its SalesQuantity as the last two arguments.
                var orders = await _orderService.GetListByContractIdAsync(logistics.ContractId);
                var orderProducts = await _orderProductService.GetListByOrderIdsAsync(orders.Select(o => o.Id).ToArray());

                var logisticsContainer = await _logisticsContainerService.CreateLogisticsContainerAsync(logistics.Id, logistics.ContractId, "", "");
                foreach (var orderProduct in orderProducts)
                {
                    await _logisticsContainerProductService.InsertOrUpdateAsync(logistics.Id, logisticsContainer.Id, orderProduct.Id, 0, orderProduct.SalesQuantity);
                }
            }

            //取应收运费
            if (logistics.ReceivableFreight > 0)
            {
                var currency = await _currencyService.GetCurrencyByIdAsync(model.CurrencyId);
                // The freight is multiplied by the selected currency's rate and divided by the
                // contract's rate; e.g. freight 100 with currency rate 2 and contract rate 4 gives
                // 50. model.CurrencyId is the same id stored on the forwarder mapping.
                decimal realityFreight = logistics.ReceivableFreight * currency.Rate / (decimal)contract.Rate;
                await _paymentService.InsertOrUpdateReceivableFreightAsync(contract.Id, logistics.Id, realityFreight);
            }

            //更新合同总运费及总保费
            await _contractService.CalculateFreightPremiumAsync(contract.Id);

            //审核合同折扣
            await _contractService.CalculateDiscountPriceAsync(contract.Id);

            return Success();
        }

        /// <summary>
        /// Updates an existing record found by gid. Unlike Post, it neither checks the
        /// split-shipment rule nor builds containers, but it repeats the freight conversion and
        /// both contract recalculations after saving.
        /// </summary>
        [HttpPut("{gid}")]
        public async Task<IActionResult> Put(string gid, [FromForm] LogisticsModel model)
        {
            var contract = await _contractService.GetContractByGuidAsync(model.ContractGid.ToGuid());

            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }

            var logistics = await _logisticsService.GetLogisticsByGuidAsync(gid.ToGuid());
            if (logistics == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }

            // Starts from the current document id so that it is kept when no new non-empty file
            // arrives.
            int docfileId = logistics.DocFileId;
            //upload file
            if (model.Files != null)
            {
                if (model.Files.Sum(f => f.Length) > 0)
                {
                    var file = await _docFileService.InsertDocFileAsync(model.Files[0]);
                    if (file == null)
                    {
                        return await ErrorAsync(ResponseCode.InternalServerError, "文件上传失败");
                    }

                    // The old document is removed only after the new one is saved, so a failed
                    // upload returns early and leaves the existing document attached; a null
                    // lookup skips the delete.
                    var oldDocFile = await _docFileService.GetDocFileByIdAsync(docfileId);
                    if (oldDocFile != null)
                    {
                        await _docFileService.DeleteDocFileAsync(oldDocFile);
                    }

                    docfileId = file.Id;
                }
            }

            // Posted values are mapped onto the loaded entity, then DocFileId is reassigned so the
            // mapped value cannot replace the one chosen above.
            logistics = model.ToEntity(logistics);
            logistics.DocFileId = docfileId;
            logistics.ModifiedUtc = DateTime.UtcNow;

            await _logisticsService.UpdateAsync(logistics);

            if (model.FreightForwarderId > 0)
            {
                // One mapping per record is maintained here: an empty list leads to an insert,
                // otherwise only the first returned mapping is updated. A FreightForwarderId of 0
                // leaves existing mappings untouched.
                var logisticsFreight = await _logisticsFreightForwarderMapping.GetListAsync(logistics.Id);
                if (logisticsFreight.Count == 0)
                {
                    //insert freight forwarder
                    await _logisticsFreightForwarderMapping.InsertAsync(new LogisticsFreightForwarder
                    {
                        LogisticsId = logistics.Id,
                        FreightForwarderId = model.FreightForwarderId,
                        CurrencyId = model.CurrencyId,
                        CurrencyIdOfInland = model.CurrencyIdOfInland,
                    });
                }
                else
                {
                    //update Logistics Freight
                    var freight = logisticsFreight.FirstOrDefault();
                    freight.FreightForwarderId = model.FreightForwarderId;
                    freight.CurrencyId = model.CurrencyId;
                    freight.CurrencyIdOfInland = model.CurrencyIdOfInland;
                    await _logisticsFreightForwarderMapping.UpdateAsync(freight);
                }
            }

            //取应收运费
            if (logistics.ReceivableFreight > 0)
            {
                var currency = await _currencyService.GetCurrencyByIdAsync(model.CurrencyId);
                decimal realityFreight = logistics.ReceivableFreight * currency.Rate / (decimal)contract.Rate;
                await _paymentService.InsertOrUpdateReceivableFreightAsync(contract.Id, logistics.Id, realityFreight);
            }

            //更新合同总运费及总保费
            await _contractService.CalculateFreightPremiumAsync(contract.Id);

            //审核合同折扣
            await _contractService.CalculateDiscountPriceAsync(contract.Id);

            return Success();
        }

        /// <summary>
        /// Removes the attached document and the receivable freight tied to logistics.Id,
        /// recalculates contract totals and discount, and only after that deletes the logistics row
        /// itself.
        /// </summary>
        [HttpDelete("{gid}")]
        public async Task<IActionResult> Delete(string gid)
        {
            var logistics = await _logisticsService.GetLogisticsByGuidAsync(gid.ToGuid());
            if (logistics == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }

            // A DocFileId of 0 means no document was attached, matching the value Post stores when
            // nothing is uploaded.
            if (logistics.DocFileId > 0)
            {
                var docfile = await _docFileService.GetDocFileByIdAsync(logistics.DocFileId);
                await _docFileService.DeleteDocFileAsync(docfile);
            }

            // delete contract receivable freight
            await _paymentService.DeleteReceivableFreightAsync(logistics.Id);

            //更新合同总运费及总保费
            await _contractService.CalculateFreightPremiumAsync(logistics.ContractId);

            //审核合同折扣
            await _contractService.CalculateDiscountPriceAsync(logistics.ContractId);

            await _logisticsService.DeleteAsync(logistics);

            return Success();
        }

        [HttpGet("list")]
        public async Task<IActionResult> GetList(string contractGid)
        {
            var contract = await _contractService.GetContractByGuidAsync(contractGid.ToGuid());
            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }
            var logisticsList = await _logisticsService.GetListAsync(contract.Id);

            // SelectAwait projects the records one at a time, awaiting each record's delivery
            // type, mapping and currency lookups before it moves to the next.
            var list = await logisticsList.SelectAwait(async logistics =>
            {
                var deliveryType = await _deliveryTypeService.GetEntityByIdAsync(logistics.DeliveryTypeId);

                var logisticsFreightList = (await _logisticsFreightForwarderMapping.GetListAsync(logistics.Id)).ToList();

                // The shown freight and premium are sums over all of the record's forwarder
                // mappings, e.g. mappings with freight 30 and 20 give 50, and no mappings give 0.
                // The estimated values come straight from the record.
                decimal freight = logisticsFreightList.Sum(lff => lff.Freight);
                decimal premium = logisticsFreightList.Sum(lff => lff.Premium);

                // gid is formatted with "N" (32 hex digits, no hyphens), and the status is sent
                // both as its description text and as its numeric id.
                return new
                {
                    gid = logistics.Gid.ToString("N"),
                    deliveryType = deliveryType.Name,
                    splitShipment = logistics.IsSplitShipment,
                    containerLoadPlan = logistics.IsContainerLoadPlan,
                    orderShipDate = logistics.OrderShipDate,
                    placeOfDispatch = logistics.PlaceOfDispatch,
                    portOfDestination = logistics.PortOfDestination,
                    estimatedFreight = logistics.EstimatedFreight,
                    estimatedPremium = logistics.EstimatedPremium,
                    freight,
                    premium,
                    currencyCode = (await _currencyService.GetCurrencyByIdAsync(logistics.CurrencyId)).CurrencyCode,
                    logisticsStatus = logistics.LogisticsStatus.GetDescription(),
                    logisticsStatusId = logistics.LogisticsStatusId,
                };
            }).ToListAsync();

            return Json(new { list });
        }

    }
}
