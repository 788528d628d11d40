/*
 * Builds AngularJS form fragments for product category BOM entries. Each public method turns one
 * ProductCategoryBom into an input bound under ctrl.data.ProductBoms by the entry's control model
 * name. It then hands that input to ParameterFormatter.ParseDynamicFormHtml, which wraps it with a
 * label, the required marker and message, and an optional ng-if that hides the field until the BOM
 * named by SwitchdCategoryBomId has a value. A null entry yields an empty string.
 */
using Ellevik.Api.Framework.Infrastructure.Extensions;
using Ellevik.Core.Domain.Products;
using Ellevik.Services.Products.Parameters;
using Ellevik.Services.Stores;
using System.Net;
using System.Text;
namespace Ellevik.Api.Extensions
{
    /// <summary>
    /// bom解析帮助类
    /// </summary>
    public class BomParserHelper
    {
        /// <summary>
        /// HTML-encodes the text, with null becoming empty, and wraps it in an ng-non-bindable
        /// span. A name that holds markup or {{ }} is then shown as literal text instead of being
        /// parsed by the browser or evaluated by AngularJS.
        /// </summary>
        private static string EncodeText(string text)
        {
            return $"<span ng-non-bindable>{WebUtility.HtmlEncode(text ?? "")}</span>";
        }
        /// <summary>
        /// 生成属性分类bom 表单元素html
        /// </summary>
        /// <param name="productCategoryBom"></param>
        /// <param name="formLayout">表单排版方式，horizontal:横向,vertical:竖向</param>
        /// <returns></returns>
        public static string PrepareCategoryBomFormHtml(ProductCategoryBom productCategoryBom, string formLayout= "horizontal")
        {
            if (productCategoryBom == null) return "";
            StringBuilder optionsHtml = new StringBuilder();
            string productCategoryBomControlModelName = EllevikProductDefaults.ProductCategoryBomControlModelName(productCategoryBom.Id);
            // A SwitchdCategoryBomId of 0 means no dependency and gives an empty string, which
            // leaves the BOM condition out of the ng-if. Any other id, such as 7, gives
            // ctrl.data.ProductBoms. followed by the control model name built for 7, which ng-if
            // then tests for truthiness.
            string switchBomControlModelName = productCategoryBom.SwitchdCategoryBomId == 0 ? "" : "ctrl.data.ProductBoms." + EllevikProductDefaults.ProductCategoryBomControlModelName(productCategoryBom.SwitchdCategoryBomId);
            // The text box and the button both open the BOM selection modal with this entry's id.
            // MustSelect adds the HTML required attribute, which the formatter's required-error
            // message depends on.
            optionsHtml.Append($"<div class=\"input-group\"><input type=\"text\" name=\"{productCategoryBomControlModelName}\" ng-model=\"ctrl.data.ProductBoms.{productCategoryBomControlModelName}\" class=\"form-control\" placeholder=\"请选择\" ng-click=\"ctrl.open('lg','components/product/modal/select-bom/select-product-bom-modal.html','UiModalSelectProductBomCtrl',{productCategoryBom.Id})\" {(productCategoryBom.MustSelect ? " required" : "")}><span class=\"input-group-btn\"><button type=\"button\" class=\"btn\" ng-click=\"ctrl.open('lg','components/product/modal/select-bom/select-product-bom-modal.html','UiModalSelectProductBomCtrl',{productCategoryBom.Id})\">选择</button></span></div>");
            string nameHtml = EncodeText(productCategoryBom.Name);
            string errorPrompt = $"{nameHtml}必须填写";
            // The switchControlModel and its value are passed as empty strings, so only the BOM
            // dependency can add an ng-if.
            return ParameterFormatter.ParseDynamicFormHtml(productCategoryBomControlModelName, nameHtml, optionsHtml.ToString(), productCategoryBom.MustSelect, errorPrompt, formLayout,"", "", switchBomControlModelName);
        }

        /// <summary>
        /// 生成自动创建属性bom表单html
        /// </summary>
        /// <param name="productCategoryBom"></param>
        /// <param name="autoProductNoEnabled"></param>
        /// <param name="formLayout"></param>
        /// <returns></returns>
        public static string PrepareAutoCreateCategoryBomFormHtml(ProductCategoryBom productCategoryBom, bool autoProductNoEnabled=true,string formLayout="horizontal")
        {
            if (productCategoryBom == null) return "";
            var optionsHtml = new StringBuilder();
            string productCategoryBomControlModelName = EllevikProductDefaults.ProductCategoryBomControlModelName(productCategoryBom.Id);
            string switchBomControlModelName = productCategoryBom.SwitchdCategoryBomId == 0 ? "" : "ctrl.data.ProductBoms." + EllevikProductDefaults.ProductCategoryBomControlModelName(productCategoryBom.SwitchdCategoryBomId);
            string errorPrompt;
            string nameHtml = EncodeText(productCategoryBom.Name);
            // When automatic product numbers are enabled, the entry becomes a yes/no checkbox
            // switch. Otherwise the user types a material code into a text box that carries
            // required when MustSelect is set.
            if (autoProductNoEnabled)
            {             
                // The switch label repeats the encoded name after the yes/no indicator text.
                optionsHtml.Append($"<label class=\"switcher switcher-success\"><input ng-model=\"ctrl.data.ProductBoms.{productCategoryBomControlModelName}\" name=\"{productCategoryBomControlModelName}\" id=\"{productCategoryBomControlModelName}\" type=\"checkbox\"><span class=\"switcher-indicator\"><span class=\"switcher-yes\">有</span><span class=\"switcher-no\">无</span></span>有无{nameHtml}</label>");
                errorPrompt = $"{nameHtml}必须填写";
            }
            else
            {
                optionsHtml.Append($"<input ng-model=\"ctrl.data.ProductBoms.{productCategoryBomControlModelName}\" type=\"text\" name=\"{productCategoryBomControlModelName}\" class=\"form-control\" placeholder=\"{"请输入物料编码"}\" {(productCategoryBom.MustSelect ? " required" : "")}>");
                errorPrompt = $"{nameHtml}必须填写";
            }
            return ParameterFormatter.ParseDynamicFormHtml(productCategoryBomControlModelName, nameHtml, optionsHtml.ToString(), productCategoryBom.MustSelect, errorPrompt, formLayout, "", "", switchBomControlModelName);

        }
    }
}
