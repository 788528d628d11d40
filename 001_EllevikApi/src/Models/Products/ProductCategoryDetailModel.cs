/*
 * Carries a product category's detail view as a record: names and breadcrumb, parent and stock
 * classification ids with display text, a set of Html-named string properties, display order,
 * parameters, attributes, and untyped BOM and manufacture lists. Only the attribute list is
 * created by the constructor, and every other reference property starts null.
 */
using Ellevik.Api.Framework.Models;
using System.Collections.Generic;

namespace Ellevik.Api.Models.Products
{
    public record ProductCategoryDetailModel : BaseEllevikEntityModel
    {
        public ProductCategoryDetailModel()
        {
            // Creating the list here lets callers add attributes to a new instance without a null
            // check.
            ProductDetailAttributeList = new List<ProductDetailAttributeListModel>();
        }
        public string Name { get; set; }

        public string Description { get; set; }

        public string ProductCategoryBreadCrumb { get; set; }

        /// <summary>
        /// When it is not assigned, this is 0.
        /// </summary>
        public int ParentProductCategoryId { get; set; }

        public int StockClassificationStatusId { get; set; }

        /// <summary>
        /// This is set separately from StockClassificationStatusId, and nothing here keeps the two
        /// in step.
        /// </summary>
        public string StockClassificationStatusText { get; set; }

        public string AutoProductNoEnabledHtml { get; set; }

        public string ProductNameEnableHtml { get; set; }

        public string BrandEnableHtml { get; set; }

        public string SupplierEnableHtml { get; set; }

        public string PriceEnableHtml { get; set; }

        public string ProductCostEnableHtml { get; set; }

        public string WeightEnableHtml { get; set; }

        public string NetWeightEnableHtml { get; set; }

        public string AutoCalculateWeightEnableHtml { get; set; }

        public string StockEnableHtml { get; set; }

        public string SafeStockEnableHtml { get; set; }

        public string WarningStockEnableHtml { get; set; }

        public string MaxStockEnableHtml { get; set; }

        public string ProductSizeTypeText { get; set; }

        public string PublishedHtml { get; set; }

        public int DisplayOrder { get; set; }

        public ProductCategoryParaModel ProductCategoryParas { get; set; }

        #region 属性

        public IList<ProductDetailAttributeListModel> ProductDetailAttributeList { get; set; }

        #endregion

        #region 产品BOM

        /// <summary>
        /// 产品BOM类别对象
        /// </summary>
        public IEnumerable<object> ProductCategoryBomList { get; set; }

        #endregion

        #region 产品工艺类别

        /// <summary>
        /// Elements are typed as object, so the record imposes no shape on them, and this and the
        /// BOM list stay null unless assigned.
        /// </summary>
        public IEnumerable<object> ManufactureList { get; set; }

        #endregion
    }
}
