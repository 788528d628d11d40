/*
 * Holds the logistics details of a contract shipment as a form enters or shows them, together with
 * uploaded files and the dropdown options for delivery type, currency and freight forwarder. Most
 * fields carry Display labels for the UI. Several integer ids point to dictionary data and are
 * paired with text or code fields. The constructor starts the three option lists empty, so a view
 * can enumerate them before any options are loaded.
 */
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace  Ellevik.Api.Models.Shipments;


#region 物流信息 model
public record LogisticsModel : BaseEllevikEntityModel
{
   

    /// <summary>
    /// The new modifier hides the inherited Gid member, so code that reads the object through the
    /// base type gets the base member, not this string.
    /// </summary>
    public new string Gid  { set; get; }
    [Display(Name = "合同号")]
    public string ContractGid  { get; set; }

    public int UserinfoId { get; set; }  

    /// <summary>
    /// Nullable, so a shipment may have no delivery type, unlike the plain int ids, which read as
    /// zero when unset.
    /// </summary>
    public int? DeliveryTypeId { get; set; }
    [Display(Name = "是否分批")]
    public bool IsSplitShipment { get; set; }
    /// <summary>
    /// 是否为拼箱装柜计划
    /// </summary>
    [Display(Name = "是否为拼箱装柜计划?")]
    public bool IsContainerLoadPlan { get; set; }
    [Display(Name = "运输方式")] 
    public string? TransportType { get; set; }
    [Display(Name = "预计发货日")]
    public string?  OrderShipDate { get; set; }
    [Display(Name = "应收运费")]
    public decimal? ReceivableFreight { get; set; }
    [Display(Name = "贸易条款")]
    public int TradeTermsId { get; set; }
    /// <summary>
    /// Display text kept beside TradeTermsId; nothing here derives one from the other, so both must
    /// be set together.
    /// </summary>
    public string? TradeTermsText { get; set; }
    /// <summary>
    /// 币种Id，关联到数据字典。中国人民币 为 createDictBusinessData("Code", "CNY")。同TradeItem中的币种
    /// </summary>
    public int CurrencyId { get; set; }
    public string? CurrencyCode { get; set; }
    [Display(Name = "装货地")]
    public string? PlaceOfDispatch { get; set; }
    [Display(Name = "目的地")] 
    public string? Destination { get; set; }
    [Display(Name = "目的港")] 
    public string? PortOfDestination { get; set; }
    [Display(Name = "预估运费")]
    public decimal? EstimatedFreight { get; set; }
    [Display(Name = "预估保费")]
    public decimal?  EstimatedPremium { get; set; }
    /// <summary>
    /// 国内运输费用币种
    /// </summary>
    public int CurrencyIdOfInland { get; set; }
    [Display(Name = "预估内陆运费")]
    public decimal?  EstimatedInland { get; set; }
    [Display(Name = "物流公司")]
    public string?  LogisticsCompany { get; set; }
    public int ShippingDays { get; set; }
    /// <summary>
    /// 文件记录Id，关联到数据字典
    /// </summary>
    public int DocFileId { get; set; }
    /// <summary>
    /// 货代公司,关联到数据字典
    /// </summary>
    public int FreightForwarderId { get; set; }
    /// <summary>
    /// 描述信息
    /// </summary>
    [Display(Name = "物流说明")] 
    public string? Description { get; set; }
    public int LogisticsStatusId { get; set; }
    
    /// <summary>
    /// Uploaded files from the form; it is not initialized, so it may be null.
    /// </summary>
    public List<IFormFile>? Files { get; set; }
    
    public IList<SelectListItem> DeliveryTypeList { get; set; }
    
    public IList<SelectListItem> CurrencyList { get; set; }
    public IList<SelectListItem> FreightForwarderList { get; set; }

    /// <summary>
    /// Files is left unset here.
    /// </summary>
    public LogisticsModel()
    {
        DeliveryTypeList = new List<SelectListItem>();
        CurrencyList = new List<SelectListItem>();
        FreightForwarderList = new List<SelectListItem>();
        
    }
}
#endregion
