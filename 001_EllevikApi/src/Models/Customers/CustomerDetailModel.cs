/*
 * Defines record models that carry customer data. CustomerDetailModel holds typed values: a
 * decimal deposit, DateTime timestamps, booleans and a list of attribute detail models.
 * CustomerDetailModel2 builds on the paged base model and holds most of the same facts as strings,
 * including HTML strings for the protection and active states. Its related lists are untyped
 * objects. CustomerDocFileModel pairs a customer gid with an array of document file ids.
 */
using Ellevik.Api.Framework.Models;
using Ellevik.Core.Domain.Customers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using static System.Runtime.InteropServices.JavaScript.JSType;

namespace Ellevik.Api.Models.Customers;

public record CustomerDetailModel : BaseEllevikModel
{
    public CustomerDetailModel()
    {
        // Starting with an empty list lets callers add attributes to a new model without a null
        // check; assigning the property later replaces this list.
        CustomerAttributes = new List<PageDetailModel>();
    }
    public string Gid { get; set; }
    /// <summary>客户ID</summary>
    public string CustomerNo { get; set; }
    /// <summary>客户名称</summary>
    public string CustomerName { get; set; }
    /// <summary>客户地址</summary>
    public string Address { get; set; }
    /// <summary>备注</summary>
    public string Description { get; set; }
    /// <summary>姓名</summary>
    public string Realname { get; set; }
    /// <summary>定金</summary>
    public decimal FixedDepositMoney { get; set; }
    /// <summary>货币编码</summary>
    public string CurrencyCode { get; set; }
    /// <summary>保护数据</summary>
    public bool Protected { get; set; }
    /// <summary>有效</summary>
    public bool Active { get; set; }
    /// <summary>更新时间</summary>
    public DateTime UpdatedTime { get; set; }
    /// <summary>创建时间</summary>
    public DateTime CreatedTime { get; set; }

    public IList<PageDetailModel> CustomerAttributes { get; set; }
}
/// <summary>
/// Here the deposit and both timestamps are strings, not decimal and DateTime, so any formatting
/// must happen before assignment.
/// </summary>
public record CustomerDetailModel2 : BasePagedModel
{
    public string CustomerGid { get; set; }
    /// <summary>客户ID</summary>
    public string CustomerNo { get; set; }
    /// <summary>客户名称</summary>
    public string CustomerName { get; set; }
    /// <summary>
    /// Location ids are plain ints that default to 0 when they are never set.
    /// </summary>
    public int CountryId { get; set; }
    public int StateProvinceId { get; set; }
    public int CityId { get; set; }
    public int CityAreaId { get; set; }
    /// <summary>客户地址</summary>
    public string Address { get; set; }
    /// <summary>定金</summary>
    public string FixedDepositMoney { get; set; }
    /// <summary>备注</summary>
    public string Description { get; set; }
    /// <summary>保护数据</summary>
    public string ProtectedHtml { get; set; }
    /// <summary>有效</summary>
    public bool Active { get; set; }
    public string ActiveHtml { get; set; }
    /// <summary>更新时间</summary>
    public string UpdatedTime { get; set; }
    /// <summary>创建时间</summary>
    public string CreatedTime { get; set; }
    /// <summary>姓名</summary>
    public string Realname { get; set; }
    public string CustomAttributeHtml { get; set; }

    /// <summary>
    /// Typed as object, so each of these lists accepts any value, and readers must know the shape
    /// that was assigned.
    /// </summary>
    public object CustomerContactList { get; set; }
    public object CustomerBusinessesList { get; set; }
    public object CustomerContractList { get; set; }
    public object CustomerOrderList { get; set; }
    public object CustomerDocFileList { get; set; }
    public object CustomerLogList { get; set; }

    public CustomerSettings CustomerSettings { get; set; }
}
/// <summary>
/// Has no base model and no constructor, so DocFileIds stays null until it is assigned.
/// </summary>
public record CustomerDocFileModel
{
    public string CustomerGid { get; set; }
    public int[] DocFileIds { get; set; }
}
