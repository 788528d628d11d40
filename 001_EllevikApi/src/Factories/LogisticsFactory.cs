/*
 * Builds view models for the logistics screens from domain entities and the injected services.
 * PrepareLogisticsListPreModelAsync picks table columns by a list type number.
 * PrepareLogisticsPagedListModelAsync fills one dictionary row per entity, keyed by the same field
 * names, so the two methods must agree on every key. PrepareLogisticsModelAsync fills a create or
 * edit form, either from contract defaults or from an existing entity, and attaches dropdown lists
 * built by GetDeliveryTypeListAsync, GetFreightForwarderListAsync and the currency service.
 * PrepareLogisticsDetailModelAsync gathers containers, forwarder mappings, currencies and
 * attachments into a read-only view, and leaves per-container product rows to the container
 * factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Shipments;
using Ellevik.Core;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Directory;
using Ellevik.Core.Domain.Media;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Core.Utility;
using Ellevik.Services.Common;
using Ellevik.Services.Contracts;
using Ellevik.Services.Directory;
using Ellevik.Services.Localization;
using Ellevik.Services.Media;
using Ellevik.Services.Orders;
using Ellevik.Services.Shipments;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Factories
{
    /// <summary>
    /// Holds no mutable state of its own: every method reads through the readonly services set in
    /// the constructor, and nothing is carried from one call to the next.
    /// </summary>
    public class LogisticsFactory : ILogisticsFactory
    {
        #region Fields

        private readonly IContractService _contractService;
        private readonly ICountryService _countryService;
        private readonly ICurrencyService _currencyService;
        private readonly IDeliveryTypeService _deliveryTypeService;
        private readonly IOrderService _orderService;
        private readonly IFreightForwarderService _freightForwarderService;
        private readonly ILogisticsContainerService _logisticsContainerService;
        private readonly ILogisticsContainerProductService _logisticsContainerProductService;
        private readonly ILogisticsFreightForwarderMappingService _logisticsFreightForwarderMappingService;

        /// <summary>
        /// Resolves the localized headers for the first two list columns only; the remaining column
        /// headers are fixed literals written directly in the code.
        /// </summary>
        private readonly ILocalizationService _localizationService;
        private readonly IDocFileService _docFileService;

        /// <summary>
        /// Supplies the product table header and the per-container product rows that the detail
        /// view embeds for each container.
        /// </summary>
        private readonly ILogisticsContainerFactory _logisticsContainerFactory;

        #endregion Fields

        #region Ctor

        /// <summary>
        /// Stores each dependency as given, with no null checks, so a missing registration only
        /// shows up when a method first uses that service.
        /// </summary>
        public LogisticsFactory(IContractService contractService,
            ICountryService countryService,
            ICurrencyService currencyService,
            IDeliveryTypeService deliveryTypeService,
            IOrderService orderService,
            IFreightForwarderService freightForwarderService,
            ILogisticsContainerService logisticsContainerService,
            ILogisticsContainerProductService logisticsContainerProductService,
            ILogisticsFreightForwarderMappingService logisticsFreightForwarderMappingService,
            ILocalizationService localizationService,
            IDocFileService docFileService,
            ILogisticsContainerFactory logisticsContainerFactory)
        {
            _contractService = contractService;
            _countryService = countryService;
            _currencyService = currencyService;
            _deliveryTypeService = deliveryTypeService;
            _orderService = orderService;
            _freightForwarderService = freightForwarderService;
            _logisticsContainerService = logisticsContainerService;
            _logisticsContainerProductService = logisticsContainerProductService;
            _logisticsFreightForwarderMappingService = logisticsFreightForwarderMappingService;
            _localizationService = localizationService;
            _docFileService = docFileService;
            _logisticsContainerFactory = logisticsContainerFactory;
        }

        #endregion Ctor

        #region LogisticsListPreModelAsync

        /// <summary>
        /// Mutates and returns the caller's preModel, replacing HeaderData with a list built for
        /// the given type. Six base columns always come first, then optional ones. For example,
        /// type 0 adds endDateTime, loadingDate, placeOfDispatch and portOfDestination for 10
        /// columns and no updatedTime. Type 3 adds expectedLoadingDate, the two places and
        /// updatedTime, also 10. Type 2 matches no optional date and gets the places plus
        /// updatedTime, 9 columns.
        /// </summary>
        public virtual async Task<LogisticsListPreModel> PrepareLogisticsListPreModelAsync(int type,
            LogisticsListPreModel preModel)
        {
            //head
            var tableOptions = new List<TableOptionsModel>
            {
                new TableOptionsModel {Field = "contractNo", Header = await _localizationService.GetResourceAsync
                    ("contracts.contract.fields.contractNo"), FieldType = "text"},
                new TableOptionsModel {Field = "contractBatch", Header = await _localizationService.GetResourceAsync
                    ("contracts.contract.fields.contractBatch"), FieldType = "text"},
                new TableOptionsModel
                {
                    Field = "deliveryTypeName",
                    Header = "发货方式",
                    FieldType = "text"
                },
                new TableOptionsModel {Field = "isSplitShipment", Header = "分批发货", FieldType = "boole"},
                new TableOptionsModel
                {
                    Field = "isContainerLoadPlan",
                    Header = "按明细装柜",
                    FieldType = "boole"
                },
                new TableOptionsModel {Field = "orderShipDate", Header = "订仓日期", FieldType = "date"}
            };
            // The contract end date column appears only for types 0, 1 and 5.
            if (type == 0 || type == 1 || type == 5)
            {
                tableOptions.Add(new TableOptionsModel
                {
                    Field = "endDateTime",
                    Header = "预计完成日期",
                    FieldType = "date"
                });
            }
            // The expected loading date column appears only for type 3.
            if (type == 3)
            {
                tableOptions.Add(new TableOptionsModel
                {
                    Field = "expectedLoadingDate",
                    Header = "预计发货日期",
                    FieldType = "date"
                });
            }
            // The actual loading date column appears for types 0, 4 and 5.
            if (type == 0 || type == 4 || type == 5)
            {
                tableOptions.Add(new TableOptionsModel {Field = "loadingDate", Header = "实际发货日期", FieldType = "date"});
            }
            // Origin and destination are added for every type, after any date columns, so their
            // position shifts with the type.
            tableOptions.Add(new TableOptionsModel {Field = "placeOfDispatch", Header = "始发地", FieldType = "text"});
            tableOptions.Add(new TableOptionsModel {Field = "portOfDestination", Header = "目的港", FieldType = "text"});
            // The update time column is left out only for types 0 and 5; any other value,
            // including unlisted ones such as 7, gets it.
            if (type != 0 && type != 5)
            {
                tableOptions.Add(new TableOptionsModel
                {
                    Field = "updatedTime",
                    Header = "更新日期",
                    FieldType = "datetime"
                });
            }
            preModel.HeaderData = tableOptions;

            return preModel;
        }

        #endregion LogisticsListPreModelAsync

        #region PrepareLogisticsPagedListModelAsync

        /// <summary>
        /// On an empty page this returns the model untouched, so DataSource and paging data keep
        /// whatever the caller set. Otherwise every row carries all 13 keys whatever columns the
        /// header chose, so one row shape serves every list type.
        /// </summary>
        public virtual async Task<LogisticsPagedListModel> PrepareLogisticsPagedListModelAsync(
            LogisticsPagedListModel model,
            IPagedList<Logistics> logisticsList)
        {
            if (logisticsList.Count == 0)
                return model;

            var dataList = new List<Dictionary<string, object>>();
            foreach (var logistics in logisticsList)
            {
                Dictionary<string, object> objects;
                // The gid is the Guid as 32 hex digits without hyphens ("N" format). The contract
                // is fetched by ContractId separately for contractNo, contractBatch and
                // endDateTime. Both the contract and the delivery type are dereferenced directly,
                // so each row expects them to exist. Places use "-" as the placeholder, and the
                // update time is converted from UTC to local time.
                var data = new Dictionary<string, object>()
                {
                    {"gid", logistics.Gid.ToString("N")},
                    {"contractNo", (await _contractService.GetEntityByIdAsync(logistics.ContractId)).ContractNo},
                    {"contractBatch", (await _contractService.GetEntityByIdAsync(logistics.ContractId)).ContractBatch},
                    {
                        "deliveryTypeName",
                        (await _deliveryTypeService.GetEntityByIdAsync(logistics.DeliveryTypeId)).Name
                    },
                    {"isSplitShipment", logistics.IsSplitShipment},
                    {"isContainerLoadPlan", logistics.IsContainerLoadPlan},
                    {"orderShipDate", logistics.OrderShipDate},
                    {"endDateTime", (await _contractService.GetEntityByIdAsync(logistics.ContractId)).EndDateUtc},
                    {"expectedLoadingDate", logistics.ExpectedLoadingDate},
                    {"loadingDate", logistics.LoadingDate},
                    {"placeOfDispatch", logistics.PlaceOfDispatch.ToPlaceHolderString("-")},
                    {"portOfDestination", logistics.PortOfDestination.ToPlaceHolderString("-")},
                    {"updatedTime", logistics.ModifiedUtc.ToLocalTime()}
                };
                objects = data;
                dataList.Add(objects);
            }
            model.DataSource = dataList;

            // Runs only for non-empty pages, because the early return above skips it.
            model.LoadPagedList(logisticsList);

            return model;
        }

        #endregion PrepareLogisticsPagedListModelAsync

        #region PrepareLogisticsModelAsync

        /// <summary>
        /// Resolves the contract from the string contractGid first, because both branches read its
        /// trade terms. For a new entry (logistics null) the caller's model gets defaults: fixed
        /// currency ids 2 and 1, the contract currency code and an empty description.
        /// </summary>
        public virtual async Task<LogisticsModel> PrepareLogisticsModelAsync(string contractGid,
            LogisticsModel model, Logistics logistics)
        {
            var contract = await _contractService.GetContractByGuidAsync(contractGid.ToGuid());

            if (logistics == null)
            {
                model.TradeTermsId = contract.TradeTermsId;
                // The stored id is cast to the TradeTerms enum, and its description becomes the
                // display text.
                model.TradeTermsText = ((TradeTerms)contract.TradeTermsId).GetDescription();
                model.CurrencyId = 2;
                model.CurrencyIdOfInland = 1;
                model.CurrencyCode = (await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId)).CurrencyCode;
                model.Description = "";
            }
            else
            {
                // Replaces the caller's model with a mapped copy, so values set on the incoming
                // model are lost in this branch; the lines below then restore Gid, the date
                // string, trade terms and the lists.
                model = logistics.ToModel<LogisticsModel>();
                model.Gid = logistics.Gid.ToString("N");
                model.OrderShipDate = logistics.OrderShipDate.UtcDateTimeToString(false, "-");
                model.TradeTermsId = contract.TradeTermsId;
                model.TradeTermsText = ((TradeTerms)contract.TradeTermsId).GetDescription();
                var lffs = await _logisticsFreightForwarderMappingService.GetListAsync(logistics.Id);
                // Only the first forwarder mapping reaches the form, even when several exist.
                if (lffs.Count > 0)
                {
                    model.FreightForwarderId = lffs.FirstOrDefault().FreightForwarderId;
                }
            }
            // Set after both branches so new and existing entries get the same contract reference
            // and dropdown lists.
            model.ContractGid = contractGid;
            model.DeliveryTypeList = await GetDeliveryTypeListAsync();
            model.CurrencyList = await _currencyService.GetCurrencyListAsync();
            model.FreightForwarderList = await GetFreightForwarderListAsync();

            return model;
        }

        #endregion PrepareLogisticsModelAsync

        #region PrepareLogisticsDetailModelAsync

        /// <summary>
        /// A null model is replaced with a fresh one, but logistics must not be null, since its Id
        /// and fields are read without a check.
        /// </summary>
        public virtual async Task<LogisticsDetailModel> PrepareLogisticsDetailModelAsync(
            LogisticsDetailModel model, Logistics logistics)
        {
            if (model == null)
                model = new LogisticsDetailModel();

            var containerList = await _logisticsContainerService.GetListAsync(logistics.Id);
            var containerIds = containerList.Select(lc => lc.Id).ToArray();
            var containerProducts = (await _logisticsContainerProductService.GetListAsync(containerIds)).ToList();

            var contract = await _contractService.GetEntityByIdAsync(logistics.ContractId);
            var freightForwarderMappings = await _logisticsFreightForwarderMappingService.GetListAsync(logistics.Id);

            // Builds one display row per forwarder mapping, awaiting the lookups in sequence
            // through SelectAwait and ToListAsync. Freight and premium are formatted with the code
            // of the mapping's CurrencyId. Inland, telex release and other use CurrencyIdOfInland.
            var freightForwarderDisplay = await freightForwarderMappings.SelectAwait(async lff => new
            {
                LogisticsFreightForwarderId = lff.Id,
                FreightForwarderName = (await _freightForwarderService.GetEntityByIdAsync(lff.FreightForwarderId)).Name,
                Freight = (lff.Freight).MoneyToString(false, (await _currencyService.GetCurrencyByIdAsync(lff.CurrencyId)).CurrencyCode, false),
                Premium = (lff.Premium).MoneyToString(false, (await _currencyService.GetCurrencyByIdAsync(lff.CurrencyId)).CurrencyCode, false),
                EstimatedInland = (lff.Inland).MoneyToString(false,
                    (await _currencyService.GetCurrencyByIdAsync(lff.CurrencyIdOfInland)).CurrencyCode, false),
                EstimatedTelexRelease = (lff.TelexRelease).MoneyToString(false,
                    (await _currencyService.GetCurrencyByIdAsync(lff.CurrencyIdOfInland)).CurrencyCode, false),
                EstimatedOther = (lff.Other).MoneyToString(false,
                    (await _currencyService.GetCurrencyByIdAsync(lff.CurrencyIdOfInland)).CurrencyCode, false)
            }).ToListAsync();

            // Appends each forwarder name followed by '、' and then trims the trailing separator.
            // Names A and B give "A、B、" and then "A、B"; no mappings give "".
            string freightForwarderName = "";
            foreach (var lff in freightForwarderMappings)
            {
                freightForwarderName = $"{freightForwarderName}{(await _freightForwarderService.GetEntityByIdAsync(lff.FreightForwarderId)).Name}、";
            }

            freightForwarderName = freightForwarderName.TrimEnd('、');

            model.Gid = logistics.Gid.ToString("N");
            model.LogisticsNo = logistics.LogisticsNo;
            model.ContractNo = contract.ContractNo;
            model.ContractBatch = contract.ContractBatch;
            // The ?. covers the whole chain, so a missing country leaves CountryName null rather
            // than "-".
            model.CountryName = (await _countryService.GetEntityByIdAsync(contract.CountryId))?.CountryName.ToPlaceHolderString("-");
            model.DeliveryTypeId = logistics.DeliveryTypeId;
            model.DeliveryTypeName = (await _deliveryTypeService.GetEntityByIdAsync(logistics.DeliveryTypeId)).Name;
            model.IsSplitShipment = logistics.IsSplitShipment;
            model.IsContainerLoadPlan = logistics.IsContainerLoadPlan;
            // Reads the code of the entity's main currency, the same currency used for the
            // estimated freight and premium below.
            model.CurrencyCode = await _currencyService.GetCurrencyByIdAsync(logistics.CurrencyId).GetAsync(m => m.CurrencyCode);
            model.ReceivableFreight = logistics.ReceivableFreight;
            model.PlaceOfDispatch = logistics.PlaceOfDispatch;
            model.PortOfDestination = logistics.PortOfDestination;
            model.EndDate = contract.EndDateUtc.UtcDateTimeToString(false, "-");
            model.LogisticsCompany = logistics.LogisticsCompany;
            // Appends a fixed day suffix to the number, so the value is display text only.
            model.ShippingDays = logistics.ShippingDays + " 天";
            model.FreightForwarderName = freightForwarderName;
            model.OrderShipDate = logistics.OrderShipDate.UtcDateTimeToString(false, "-");
            model.EstimatedFreight = (logistics.EstimatedFreight).MoneyToString(false,
                (await _currencyService.GetCurrencyByIdAsync(logistics.CurrencyId)).CurrencyCode, false);
            // Inland lookups use ?., so a missing inland currency passes a null code to
            // MoneyToString, while the main currency lookups are dereferenced directly.
            model.EstimatedInland = (logistics.EstimatedInland).MoneyToString(false,
                (await _currencyService.GetCurrencyByIdAsync(logistics.CurrencyIdOfInland))?.CurrencyCode, false);
            model.EstimatedPremium = (logistics.EstimatedPremium).MoneyToString(false,
                (await _currencyService.GetCurrencyByIdAsync(logistics.CurrencyId)).CurrencyCode, false);
            // The actual Freight, Inland and Premium are always shown as zero in their currencies;
            // only the estimated amounts come from the entity.
            model.Freight = (decimal.Zero).MoneyToString(false,
                (await _currencyService.GetCurrencyByIdAsync(logistics.CurrencyId)).CurrencyCode, false);
            model.Inland = (decimal.Zero).MoneyToString(false,
                (await _currencyService.GetCurrencyByIdAsync(logistics.CurrencyIdOfInland))?.CurrencyCode, false);
            model.Premium = (decimal.Zero).MoneyToString(false,
                (await _currencyService.GetCurrencyByIdAsync(logistics.CurrencyId)).CurrencyCode, false);
            // These three dates use an empty placeholder, unlike the "-" used for OrderShipDate
            // and EndDate.
            model.ExpectedLoadingDate = logistics.ExpectedLoadingDate.UtcDateTimeToString(false, "");
            model.ShippingDate = logistics.ShippingDate.UtcDateTimeToString(false, "");
            model.LoadingDate = logistics.LoadingDate.UtcDateTimeToString(false, "");
            model.LogisticsStatusId = logistics.LogisticsStatusId;
            model.LogisticsStatusText = logistics.LogisticsStatus.GetDescription();
            model.Description = logistics.Description;
            model.ContractStatusId = contract.ContractStatusId;
            model.CreatedTime = logistics.CreatedUtc.ToLocalTime();
            model.LogisticsFreightForwarderList = freightForwarderDisplay;
            // Default attachment label; when a file exists it is replaced by a specific label for
            // delivery types 1, 3 and 4, and any other type keeps the default.
            model.DocFileLabel = "附件";
            // The URL is resolved only for a positive file id, so entries without a file have no
            // DocFileUrl.
            if (logistics.DocFileId > 0)
            {
                var file = await _docFileService.GetDocFileByIdAsync(logistics.DocFileId);
                model.DocFileUrl = await _docFileService.GetDocFileUrlAsync(file);
                model.DocFileLabel = logistics.DeliveryTypeId == 1 ? "托书" : (logistics.DeliveryTypeId == 3 ? "进仓通知单" : (logistics.DeliveryTypeId == 4 ? "客户自提单" : "附件"));
            }
            // The container factory builds the product table header; true is its only argument
            // here.
            model.HeaderData = await _logisticsContainerFactory.PrepareContainerProductListHeadModelAsync(true);
            // Unit display in the product rows turns on once the status id reaches 40: 39 gives
            // false and 40 gives true.
            var isDisplayUnit = logistics.LogisticsStatusId >= 40;
            var logisticsContainerList = new List<LogisticsContainerModel>();
            foreach (var logisticsContainer in containerList)
            {
                var logisticsContainerModel = new LogisticsContainerModel
                {
                    LogisticsContainerId = logisticsContainer.Id,
                    ContainerNo = logisticsContainer.ContainerNo,
                    SealNo = logisticsContainer.SealNo,
                    Description = logisticsContainer.Description
                };

                // Each container gets its product rows from the container factory, keyed by the
                // entity and the container id, with the unit flag computed above and false as the
                // last argument.
                logisticsContainerModel.LogisticsContainerProductList = await _logisticsContainerFactory
                    .GetContainerOrderProductByContractIdAsync(logistics, logisticsContainer.Id, isDisplayUnit, false);

                // The totals are summed over those rows and formatted with "#0.##", which keeps at
                // most two decimals. Quantities 12.5 and 3 give "15.5". Weight is the sum of
                // Weight × ShippedQuantity: 2.5 × 4 plus 1 × 3 gives "13 kg".
                logisticsContainerModel.TotalShippedQuantity = logisticsContainerModel.LogisticsContainerProductList.Sum(m => m.ShippedQuantity).ToString("#0.##");
                logisticsContainerModel.TotalWeight = logisticsContainerModel.LogisticsContainerProductList.Sum(m => m.Weight * m.ShippedQuantity).ToString("#0.##") + " kg";

                logisticsContainerList.Add(logisticsContainerModel);
            }
            model.LogisticsContainerList = logisticsContainerList;

            return model;
        }

        #endregion PrepareLogisticsDetailModelAsync

        #region GetContractOrderNoAsync

        /// <summary>
        /// Joins the contract's order numbers, requested in "asc" order, with '、' and trims the
        /// trailing separator. No orders give "", and a single order gives its number alone.
        /// </summary>
        public virtual async Task<string> GetContractOrderNoAsync(int contractId)
        {
            string orderNo = "";
            var orders = await _orderService.GetListByContractIdAsync(contractId, "asc");
            foreach (var order in orders)
            {
                orderNo = $"{orderNo}{order.OrderNo}、";
            }
            return orderNo.TrimEnd('、');
        }

        #endregion GetContractOrderNoAsync

        #region GetLogisticsTypeNameAsync

        /// <summary>
        /// Maps 1 to 5 to fixed status labels; anything else, such as 0, negatives or 6, falls to
        /// the default label. The switch runs inside Task.Run, and its result is awaited.
        /// </summary>
        public virtual async Task<string> GetLogisticsTypeNameAsync(int type)
        {
            return await Task.Run(() =>
            {
                string typeName;
                switch (type)
                {
                    case 1:
                        typeName = "待安排";
                        break;

                    case 2:
                        typeName = "待发货";
                        break;

                    case 3:
                        typeName = "待装柜";
                        break;

                    case 4:
                        typeName = "提单录入";
                        break;

                    case 5:
                        typeName = "已完成";
                        break;

                    default:
                        typeName = "所有信息";
                        break;
                }

                return typeName;
            });
        }

        #endregion GetLogisticsTypeNameAsync

        #region GetDeliveryTypeListAsync

        /// <summary>
        /// Turns each delivery type into a SelectListItem, with the name as Text and the id string
        /// as Value, in the order the service returns them. It passes false to the service, while
        /// the forwarder list passes true.
        /// </summary>
        public virtual async Task<IList<SelectListItem>> GetDeliveryTypeListAsync()
        {
            var deliveryTypeList = new List<SelectListItem>();
            foreach (var deliveryType in await _deliveryTypeService.GetListAsync(false))
            {
                deliveryTypeList.Add(new SelectListItem
                {
                    Text = deliveryType.Name,
                    Value = deliveryType.Id.ToString()
                });
            }

            return deliveryTypeList;
        }

        #endregion GetDeliveryTypeListAsync

        #region GetFreightForwarderListAsync

        /// <summary>
        /// Builds the forwarder dropdown the same way, with the name as Text and the id string as
        /// Value; PrepareLogisticsModelAsync uses it for the edit form.
        /// </summary>
        public virtual async Task<IList<SelectListItem>> GetFreightForwarderListAsync()
        {
            var freightForwarderList = new List<SelectListItem>();
            foreach (var freightForwarder in await _freightForwarderService.GetListAsync(true))
            {
                freightForwarderList.Add(new SelectListItem
                {
                    Text = freightForwarder.Name,
                    Value = freightForwarder.Id.ToString()
                });
            }

            return freightForwarderList;
        }

        #endregion GetFreightForwarderListAsync
    }
}
