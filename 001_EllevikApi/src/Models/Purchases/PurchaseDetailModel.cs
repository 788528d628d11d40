/*
 * Carries the detail view of one purchase: identifying numbers, people, planned and actual dates,
 * status, cost text and flags, plus a product table with its column headers and optional pictures.
 * The constructor starts both product collections empty, so callers can add headers or rows
 * without a null check.
 */
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Products;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Ellevik.Api.Models.Purchases;

public record PurchaseDetailModel
{
    /// <summary>
    /// Only the two product collections get defaults here; every string and nullable date stays
    /// null, and PictureList stays null, until a caller sets them.
    /// </summary>
    public PurchaseDetailModel() {
        this.PurchaseProductListHead = new List<TableOptionsModel>();
        this.PurchaseProductList = new ProductDisplayFieldPagedListModel ();
    }

    public string Gid { get; set; }

    public string SystemName { get; set; }

    public string PurchaseNo { get; set; }

    public string ContractNo { get; set; }

    public string ContractBatch { get; set; }

    public string SalesName {  get; set; }

    public int ProductCategoryId { get; set; }

    public string Name {  get; set; }

    public string Realname {  get; set; }

    public DateTime? PlannedCompletionDate { get; set; }

    public DateTime? PurchasePlannedCompletionDate { get; set; }

    public DateTime? CompletedDate { get; set; }

    public string PurchaseRealname {  get; set; }

    /// <summary>
    /// The cost total is held as text, unlike TotalQuantity, which is a decimal.
    /// </summary>
    public string ProductCostTotal {  get; set; }

    public string Description {  get; set; }

    public decimal TotalQuantity {  get; set; }

    public int PurchaseStatusId { get; set; }

    public string PurchaseStatus {  get; set; }

    public DateTime? CreatedTime {  get; set; }

    public bool UnlockOperate { get; set; }

    public bool DisplaySetProductCost { get; set; }

    public IList<TableOptionsModel> PurchaseProductListHead { get; set; }

    public ProductDisplayFieldPagedListModel PurchaseProductList { get; set; }

    public object? PictureList { get; set; }
}
