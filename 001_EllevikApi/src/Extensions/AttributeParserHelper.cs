/*
 * Builds AngularJS form markup as HTML strings from attribute definitions, using StringBuilder and
 * string.Format throughout. ParseCustomAttributes renders one labelled form group per attribute,
 * bound under data.AttributeValues, from a control type and a list of values.
 * PrepareCustomAttributesForDetail renders a read-only title/value pair. ParseFormProductAttribute
 * loads a product category attribute's options, plus pictures for image squares, through the
 * services it is given. It renders just the input markup bound under ctrl.data.ProductAttributes
 * and passes it to ParseFormTemplateHtml, which wraps it in a group that can be shown only when
 * another attribute or a BOM entry is selected.
 */
using Ellevik.Api.Models.Common;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Media;
using Ellevik.Core.Domain.Products;
using Ellevik.Data;
using Ellevik.Services.Media;
using Ellevik.Services.Products;
using Ellevik.Services.Products.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;

namespace Ellevik.Api.Extensions
{
    /// <summary>
    /// Holds no fields, so each method's output depends only on its arguments and on what the
    /// passed-in services return.
    /// </summary>
    public static class AttributeParserHelper
    {
        /// <summary>
        /// Returns the markup for one attribute: a form-group wrapper, a label, the input(s) for
        /// attributeControlType, and, when isRequired, an asterisk and a message block shown
        /// through $ctrl.hasErr. displayRow only chooses between two wrapper classes, and isModal
        /// chooses the controller prefix afterwards. Both halves of the outer if emit identical
        /// inner markup, so a change to one control's HTML normally has to be made in both halves.
        /// </summary>
        public static string ParseCustomAttributes(this AttributeControlType attributeControlType, string controlModelName, string attributeTitle, bool isRequired, IEnumerable<AttributeValueModel2> attributeValues, bool displayRow = false,bool isModal=true) {
            StringBuilder sb = new StringBuilder();
            // Encoding the title once here means every branch below inserts the already-encoded
            // text; controlModelName is inserted into attributes and expressions exactly as
            // passed.
            attributeTitle = HtmlEncode(attributeTitle);
            // With displayRow the wrapper gets col-sm-6 so two fields share a row; the else branch
            // emits plain form-group wrappers.
            if (displayRow)
            {
                switch (attributeControlType)
                {
                    case AttributeControlType.DropdownList:
                        {
                            if (isRequired)
                            {
                                // The ng-class object literal is built by concatenation rather
                                // than string.Format, so its braces need no doubling; the wrapper
                                // gets has-error whenever hasErr reports an error for this control
                                // name.
                                sb.Append("<div class=\"form-group col-sm-6\" ng-class=\"{'has-error': $ctrl.hasErr('" + controlModelName + "')}\">");
                                sb.Append(string.Format("<label for=\"{0}\">{1}<span class=\"text-required\">*</span></label>", controlModelName, attributeTitle));
                                sb.Append(string.Format("<select ng-model=\"$ctrl.data.AttributeValues.{0}\" name=\"{0}\" class=\"custom-select form-control\" required>", controlModelName));
                                // The required placeholder's value is empty, so a required select
                                // left on it stays unset and fails the required check until a real
                                // option is chosen.
                                sb.Append("<option value=\"\">请选择</option>");
                                foreach (var item in attributeValues)
                                {
                                    // Value and text are both the encoded Name, so the bound model
                                    // receives the option's name, not an id; two values with the
                                    // same name become indistinguishable.
                                    sb.Append(string.Format("<option value=\"{0}\">{1}</option>", HtmlEncode(item.Name), HtmlEncode(item.Name)));
                                }
                                sb.Append("</select>");
                                sb.Append(string.Format("<div ng-show=\"$ctrl.hasErr('{0}', 'required')\" class=\"form-message\">请选择{1}</div>", controlModelName, attributeTitle));
                                sb.Append("</div>");
                            }
                            else
                            {
                                sb.Append("<div class=\"form-group col-sm-6\">");
                                sb.Append(string.Format("<label for=\"{0}\">{1}</label>", controlModelName, attributeTitle));
                                sb.Append(string.Format("<select ng-model=\"$ctrl.data.AttributeValues.{0}\" name=\"{0}\" class=\"custom-select form-control\">", controlModelName));
                                // The optional placeholder carries "0" instead of an empty value,
                                // so leaving it selected binds the string "0" to the model.
                                sb.Append("<option value=\"0\">请选择</option>");
                                foreach (var item in attributeValues)
                                {
                                    sb.Append(string.Format("<option value=\"{0}\">{1}</option>", HtmlEncode(item.Name), HtmlEncode(item.Name)));
                                }
                                sb.Append("</select>");
                                sb.Append("</div>");
                            }
                        }
                        break;
                    case AttributeControlType.RadioList:
                        {
                            if (isRequired)
                            {
                                sb.Append("<div class=\"form-group col-sm-6\" ng-class=\"{'has-error': $ctrl.hasErr('" + controlModelName + "')}\">");
                                sb.Append(string.Format("<label for=\"{0}\">{1}<span class=\"text-required\">*</span></label>", controlModelName, attributeTitle));
                                sb.Append("<div class=\"clearfix\">");
                                // Each radio repeats the same name and ng-model, which makes them
                                // one group; required on every radio means the group is valid once
                                // any one is checked.
                                foreach (var item in attributeValues)
                                {
                                    sb.Append(string.Format("<label class=\"radio-inline\"><input ng-model=\"$ctrl.data.AttributeValues.{2}\" name=\"{2}\" value=\"{0}\" type=\"radio\" required>{1}</label>", HtmlEncode(item.Name), HtmlEncode(item.Name), controlModelName));
                                }
                                sb.Append("</div>");
                                sb.Append(string.Format("<div ng-show=\"$ctrl.hasErr('{0}', 'required')\" class=\"form-message\">请选择{1}</div>", controlModelName, attributeTitle));
                                sb.Append("</div>");
                            }
                            else
                            {
                                sb.Append("<div class=\"form-group col-sm-6\">");
                                sb.Append(string.Format("<label for=\"{0}\">{1}</label>", controlModelName, attributeTitle));
                                sb.Append("<div class=\"clearfix\">");
                                foreach (var item in attributeValues)
                                {
                                    sb.Append(string.Format("<label class=\"radio-inline\"><input ng-model=\"$ctrl.data.AttributeValues.{2}\" name=\"{2}\" value=\"{0}\" type=\"radio\">{1}</label>", HtmlEncode(item.Name), HtmlEncode(item.Name), controlModelName));
                                }
                                sb.Append("</div>");
                                sb.Append("</div>");
                            }
                        }
                        break;
                    case AttributeControlType.Checkboxes:
                        {
                            if (isRequired)
                            {
                                sb.Append("<div class=\"form-group col-sm-6\" ng-class=\"{'has-error': $ctrl.hasErr('" + controlModelName + "')}\">"); 
                                sb.Append(string.Format("<label for=\"{0}\">{1}<span class=\"text-required\">*</span></label>", controlModelName, attributeTitle));                              
                                sb.Append("<div class=\"clearfix\">");
                                foreach (var item in attributeValues)
                                {
                                    // Each checkbox binds to its own property under the control's
                                    // model object, keyed by the value's AttributeId, and
                                    // AttributeId is also its value attribute, unlike the dropdown
                                    // and radio branches, which use Name. The inputs carry no
                                    // required attribute, so only the asterisk and the message
                                    // block mark this group as required.
                                    sb.Append(string.Format("<label class=\"checkbox-inline\"><input ng-model=\"$ctrl.data.AttributeValues.{2}.{0}\" name=\"{2}\" value=\"{0}\" type=\"checkbox\">{1}</label>", item.AttributeId, HtmlEncode(item.Name), controlModelName));
                                }
                                sb.Append("</div>");
                                sb.Append(string.Format("<div ng-show=\"$ctrl.hasErr('{0}', 'required')\" class=\"form-message\">请选择{1}</div>", controlModelName, attributeTitle));
                                sb.Append("</div>");
                            }
                            else
                            {
                                // This optional checkbox wrapper still has the has-error binding,
                                // unlike the other optional wrappers.
                                sb.Append("<div class=\"form-group col-sm-6\" ng-class=\"{'has-error': $ctrl.hasErr('" + controlModelName + "')}\">");
                                sb.Append(string.Format("<label for=\"{0}\">{1}</label>", controlModelName, attributeTitle));
                                sb.Append("<div class=\"clearfix\">");
                                foreach (var item in attributeValues)
                                {
                                    sb.Append(string.Format("<label class=\"checkbox-inline\"><input ng-model=\"$ctrl.data.AttributeValues.{2}.{0}\" name=\"{2}\" value=\"{0}\" type=\"checkbox\">{1}</label>", item.AttributeId, HtmlEncode(item.Name), controlModelName));
                                }
                                sb.Append("</div>");
                                sb.Append("</div>");
                            }
                        }
                        break;
                    // The text controls ignore attributeValues; their message ends in 必须填写 ("must
                    // be filled in"), while the choice controls use the 请选择 ("please select")
                    // prefix.
                    case AttributeControlType.TextBox:
                        {
                            if (isRequired)
                            {
                                sb.Append("<div class=\"form-group col-sm-6\" ng-class=\"{'has-error': $ctrl.hasErr('" + controlModelName + "')}\">");
                                sb.Append(string.Format("<label for=\"{0}\">{1}<span class=\"text-required\">*</span></label>", controlModelName, attributeTitle));
                                sb.Append(string.Format("<input ng-model=\"$ctrl.data.AttributeValues.{0}\" required type=\"text\" name=\"{0}\" class=\"form-control\">", controlModelName));
                                sb.Append(string.Format("<div ng-show=\"$ctrl.hasErr('{0}', 'required')\" class=\"form-message\">{1}必须填写</div>", controlModelName, attributeTitle));
                                sb.Append("</div>");                               
                            }
                            else
                            {
                                sb.Append("<div class=\"form-group col-sm-6\">");
                                sb.Append(string.Format("<label for=\"{0}\">{1}</label>", controlModelName, attributeTitle));
                                sb.Append(string.Format("<input ng-model=\"$ctrl.data.AttributeValues.{0}\" type=\"text\" name=\"{0}\" class=\"form-control\">", controlModelName));
                                sb.Append("</div>");
                            }
                        }
                        break;
                    case AttributeControlType.MultilineTextBox:
                        {
                            if (isRequired)
                            {
                                sb.Append("<div class=\"form-group col-sm-6\" ng-class=\"{'has-error': $ctrl.hasErr('" + controlModelName + "')}\">");
                                sb.Append(string.Format("<label for=\"{0}\">{1}<span class=\"text-required\">*</span></label>", controlModelName, attributeTitle));
                                // A fixed three-row textarea; required sits on the textarea
                                // itself, so an empty value raises the 'required' error that the
                                // message below checks for.
                                sb.Append(string.Format("<textarea ng-model=\"$ctrl.data.AttributeValues.{0}\" name=\"{0}\" class=\"form-control\" rows=\"3\" required></textarea>", controlModelName));
                                sb.Append(string.Format("<div ng-show=\"$ctrl.hasErr('{0}', 'required')\" class=\"form-message\">{1}必须填写</div>", controlModelName, attributeTitle));
                                sb.Append("</div>");                               
                            }
                            else
                            {
                                sb.Append("<div class=\"form-group col-sm-6\">");
                                sb.Append(string.Format("<label for=\"{0}\">{1}</label>", controlModelName, attributeTitle));
                                sb.Append(string.Format("<textarea ng-model=\"$ctrl.data.AttributeValues.{0}\" name=\"{0}\" class=\"form-control\" rows=\"3\"></textarea>", controlModelName));
                                sb.Append("</div>");
                            }
                        }
                        break;
                }
            }
            else
            {
                // Non-row layout: the same markup as the displayRow branch, with plain form-group
                // wrappers and no column class.
                switch (attributeControlType)
                {
                    case AttributeControlType.DropdownList:
                        {
                            if (isRequired)
                            {
                                sb.Append("<div class=\"form-group\" ng-class=\"{'has-error': $ctrl.hasErr('" + controlModelName + "')}\">");
                                sb.Append(string.Format("<label for=\"{0}\">{1}<span class=\"text-required\">*</span></label>", controlModelName, attributeTitle));
                                sb.Append(string.Format("<select ng-model=\"$ctrl.data.AttributeValues.{0}\" name=\"{0}\" class=\"custom-select form-control\" required>", controlModelName));
                                sb.Append("<option value=\"\">请选择</option>");
                                foreach (var item in attributeValues)
                                {
                                    sb.Append(string.Format("<option value=\"{0}\">{1}</option>", HtmlEncode(item.Name), HtmlEncode(item.Name)));
                                }
                                sb.Append("</select>");
                                sb.Append(string.Format("<div ng-show=\"$ctrl.hasErr('{0}', 'required')\" class=\"form-message\">请选择{1}</div>", controlModelName, attributeTitle));
                                sb.Append("</div>");
                            }
                            else
                            {
                                sb.Append("<div class=\"form-group\">");
                                sb.Append(string.Format("<label for=\"{0}\">{1}</label>", controlModelName, attributeTitle));
                                sb.Append(string.Format("<select ng-model=\"$ctrl.data.AttributeValues.{0}\" name=\"{0}\" class=\"custom-select form-control\">", controlModelName));
                                sb.Append("<option value=\"0\">请选择</option>");
                                foreach (var item in attributeValues)
                                {
                                    sb.Append(string.Format("<option value=\"{0}\">{1}</option>", HtmlEncode(item.Name), HtmlEncode(item.Name)));
                                }
                                sb.Append("</select>");
                                sb.Append("</div>");
                            }
                        }
                        break;
                    case AttributeControlType.RadioList:
                        {
                            if (isRequired)
                            {
                                sb.Append("<div class=\"form-group\" ng-class=\"{'has-error': $ctrl.hasErr('" + controlModelName + "')}\">");
                                sb.Append(string.Format("<label for=\"{0}\">{1}<span class=\"text-required\">*</span></label>", controlModelName, attributeTitle));
                                sb.Append("<div class=\"clearfix\">");
                                foreach (var item in attributeValues)
                                {
                                    sb.Append(string.Format("<label class=\"radio-inline\"><input ng-model=\"$ctrl.data.AttributeValues.{2}\" name=\"{2}\" value=\"{0}\" type=\"radio\" required>{1}</label>", HtmlEncode(item.Name), HtmlEncode(item.Name), controlModelName));
                                }
                                sb.Append("</div>");
                                sb.Append(string.Format("<div ng-show=\"$ctrl.hasErr('{0}', 'required')\" class=\"form-message\">请选择{1}</div>", controlModelName, attributeTitle));
                                sb.Append("</div>");
                            }
                            else
                            {
                                sb.Append("<div class=\"form-group\">");
                                sb.Append(string.Format("<label for=\"{0}\">{1}</label>", controlModelName, attributeTitle));
                                sb.Append("<div class=\"clearfix\">");
                                foreach (var item in attributeValues)
                                {
                                    sb.Append(string.Format("<label class=\"radio-inline\"><input ng-model=\"$ctrl.data.AttributeValues.{2}\" name=\"{2}\" value=\"{0}\" type=\"radio\">{1}</label>", HtmlEncode(item.Name), HtmlEncode(item.Name), controlModelName));
                                }
                                sb.Append("</div>");
                                sb.Append("</div>");
                            }
                        }
                        break;
                    case AttributeControlType.Checkboxes:
                        {
                            if (isRequired)
                            {
                                sb.Append("<div class=\"form-group\" ng-class=\"{'has-error': $ctrl.hasErr('" + controlModelName + "')}\">");
                                sb.Append(string.Format("<label for=\"{0}\">{1}<span class=\"text-required\">*</span></label>", controlModelName, attributeTitle));
                                sb.Append("<div class=\"clearfix\">");
                                foreach (var item in attributeValues)
                                {
                                    sb.Append(string.Format("<label class=\"checkbox-inline\"><input ng-model=\"$ctrl.data.AttributeValues.{2}.{0}\" name=\"{2}\" value=\"{0}\" type=\"checkbox\">{1}</label>", item.AttributeId, HtmlEncode(item.Name), controlModelName));
                                }
                                sb.Append("</div>");
                                sb.Append(string.Format("<div ng-show=\"$ctrl.hasErr('{0}', 'required')\" class=\"form-message\">请选择{1}</div>", controlModelName, attributeTitle));
                                sb.Append("</div>");
                            }
                            else
                            {
                                sb.Append("<div class=\"form-group\" ng-class=\"{'has-error': $ctrl.hasErr('" + controlModelName + "')}\">");
                                sb.Append(string.Format("<label for=\"{0}\">{1}</label>", controlModelName, attributeTitle));
                                sb.Append("<div class=\"clearfix\">");
                                foreach (var item in attributeValues)
                                {
                                    sb.Append(string.Format("<label class=\"checkbox-inline\"><input ng-model=\"$ctrl.data.AttributeValues.{2}.{0}\" name=\"{2}\" value=\"{0}\" type=\"checkbox\">{1}</label>", item.AttributeId, HtmlEncode(item.Name), controlModelName));
                                }
                                sb.Append("</div>");
                                sb.Append("</div>");
                            }
                        }
                        break;
                    case AttributeControlType.TextBox:
                        {
                            if (isRequired)
                            {
                                sb.Append("<div class=\"form-group\" ng-class=\"{'has-error': $ctrl.hasErr('" + controlModelName + "')}\">");
                                sb.Append(string.Format("<label for=\"{0}\">{1}<span class=\"text-required\">*</span></label>", controlModelName, attributeTitle));
                                sb.Append(string.Format("<input ng-model=\"$ctrl.data.AttributeValues.{0}\" required type=\"text\" name=\"{0}\" class=\"form-control\">", controlModelName));
                                sb.Append(string.Format("<div ng-show=\"$ctrl.hasErr('{0}', 'required')\" class=\"form-message\">{1}必须填写</div>", controlModelName, attributeTitle));
                                sb.Append("</div>");
                            }
                            else
                            {
                                sb.Append("<div class=\"form-group\">");
                                sb.Append(string.Format("<label for=\"{0}\">{1}</label>", controlModelName, attributeTitle));
                                sb.Append(string.Format("<input ng-model=\"$ctrl.data.AttributeValues.{0}\" type=\"text\" name=\"{0}\" class=\"form-control\">", controlModelName));
                                sb.Append("</div>");
                            }
                        }
                        break;
                    case AttributeControlType.MultilineTextBox:
                        {
                            if (isRequired)
                            {
                                sb.Append("<div class=\"form-group\" ng-class=\"{'has-error': $ctrl.hasErr('" + controlModelName + "')}\">");
                                sb.Append(string.Format("<label for=\"{0}\">{1}<span class=\"text-required\">*</span></label>", controlModelName, attributeTitle));
                                sb.Append(string.Format("<textarea ng-model=\"$ctrl.data.AttributeValues.{0}\" name=\"{0}\" class=\"form-control\" rows=\"3\" required></textarea>", controlModelName));
                                sb.Append(string.Format("<div ng-show=\"$ctrl.hasErr('{0}', 'required')\" class=\"form-message\">{1}必须填写</div>", controlModelName, attributeTitle));
                                sb.Append("</div>");
                            }
                            else
                            {
                                sb.Append("<div class=\"form-group\">");
                                sb.Append(string.Format("<label for=\"{0}\">{1}</label>", controlModelName, attributeTitle));
                                sb.Append(string.Format("<textarea ng-model=\"$ctrl.data.AttributeValues.{0}\" name=\"{0}\" class=\"form-control\" rows=\"3\"></textarea>", controlModelName));
                                sb.Append("</div>");
                            }
                        }
                        break;
                }
            }
            // Both layouts are written with the $ctrl prefix. For a non-modal host, every
            // occurrence is rewritten to ctrl, so "$ctrl.hasErr('x')" becomes "ctrl.hasErr('x')"
            // and "$ctrl.data.AttributeValues.x" becomes "ctrl.data.AttributeValues.x".
            if (!isModal)
            {
                sb.Replace("$ctrl", "ctrl");
            }
            // Neither switch has a default, so any other control type, such as ImageSquares,
            // returns an empty string.
            return sb.ToString();
        }

        /// <summary>
        /// Extension on the title string: both title and value are encoded, and a full-width colon
        /// is placed after the bold title inside a half-width column.
        /// </summary>
        public static string PrepareCustomAttributesForDetail(this string attributeTitle, string value) {
            return string.Format("<div class=\"col-md-6\"><div class=\"p-r-4 m-b-1 b-b-1\"><strong>{0}：</strong><span>{1}</span></div></div>", HtmlEncode(attributeTitle), HtmlEncode(value));
        }

        /// <summary>
        /// Funnels all encoding in this class through WebUtility.HtmlEncode, which escapes
        /// characters such as &lt;, &gt; and quotes, so names cannot break out of the attribute or
        /// element they land in.
        /// </summary>
        private static string HtmlEncode(string value)
        {
            return WebUtility.HtmlEncode(value);
        }

        /// <summary>
        /// Renders one product category attribute as a complete, optionally conditional form group.
        /// The options are fetched first, then the inner control is chosen by AttributeControlType
        /// while the matching error text is recorded. ParseFormTemplateHtml then adds the wrapper,
        /// label and message. Everything binds to ctrl.data.ProductAttributes and calls ctrl.hasErr
        /// with no $ prefix.
        /// </summary>
        public static string ParseFormProductAttribute(IProductCategoryAttributeValueService productAttributeOptionService, IPictureService pictureService, ProductCategoryAttribute productAttribute,bool displayRow=true)
        {
            // A null attribute yields an empty string rather than an exception, so callers can
            // append the result unconditionally.
            if (productAttribute == null)
                return "";
            // Blocks on the async option lookup with .Result, so this method runs synchronously
            // and any exception from the lookup surfaces here, wrapped in an AggregateException.
            var productAttributeOptions = productAttributeOptionService.GetListAsync(productAttribute.Id).Result;
            var sb = new StringBuilder();
            // The same id-to-name helper is used again in ParseFormTemplateHtml for the switch
            // attribute, so a field and the ng-if that refers to it resolve to the same model
            // property.
            string controlModelName = EllevikProductDefaults.ProductCategoryAttributeControlModelName(productAttribute.Id);
            // Stays empty for a control type the switch below does not handle; the wrapper is
            // still built around empty options in that case.
            var errorPrompt = string.Empty;

            switch (productAttribute.AttributeControlType)
            {
                case AttributeControlType.DropdownList:
                    {
                        // The required flag is spliced in as " required" or nothing, so one format
                        // string covers both cases.
                        sb.Append(string.Format("<select ng-model=\"ctrl.data.ProductAttributes.{0}\" name=\"{0}\" class=\"custom-select form-control\"{1}>", controlModelName, productAttribute.IsRequired ? " required" : ""));
                        sb.Append("<option value=\"\">请选择</option>");
                        foreach (var item in productAttributeOptions)
                        {
                            sb.Append(string.Format("<option value=\"{0}\">{1}</option>", HtmlEncode(item.Name), HtmlEncode(item.Name)));
                        }
                        sb.Append("</select>");
                        // The prompt is built from the raw Name on purpose: ParseFormTemplateHtml
                        // HTML-encodes errorPrompt, so encoding it here too would double-escape
                        // it.
                        errorPrompt = string.Format("请选择{0}", productAttribute.Name);
                        break;
                    }
                case AttributeControlType.RadioList:
                    {
                        sb.Append("<div class=\"ltsradio\">");
                        foreach (var item in productAttributeOptions)
                        {
                            sb.Append(string.Format("<label class=\"radio-inline\"><input ng-model=\"ctrl.data.ProductAttributes.{2}\" name=\"{2}\" value=\"{0}\" type=\"radio\"{3}>{1}</label>", HtmlEncode(item.Name), HtmlEncode(item.Name), controlModelName, productAttribute.IsRequired ? " required" : ""));
                        }
                        sb.Append("</div>");
                        errorPrompt = string.Format("请选择{0}", productAttribute.Name);
                        break;
                    }
                case AttributeControlType.Checkboxes:
                    {
                        sb.Append("<div class=\"ltscheckbox\">");
                        foreach (var item in productAttributeOptions)
                        {
                            // Checkboxes are keyed by the option's Id under the control's model
                            // object, and never receive required, whatever IsRequired says.
                            sb.Append(string.Format("<label class=\"checkbox-inline\"><input ng-model=\"ctrl.data.ProductAttributes.{2}.{0}\" name=\"{2}\" value=\"{0}\" type=\"checkbox\">{1}</label>", item.Id, HtmlEncode(item.Name), controlModelName));
                        }
                        sb.Append("</div>");
                        errorPrompt = string.Format("请选择{0}", productAttribute.Name);
                        break;
                    }
                case AttributeControlType.TextBox:
                    {
                        sb.Append(string.Format("<input ng-model=\"ctrl.data.ProductAttributes.{0}\" type=\"text\" name=\"{0}\" class=\"form-control\"{1}>", controlModelName, productAttribute.IsRequired ? " required" : ""));
                        errorPrompt = string.Format("{0}必须填写", productAttribute.Name);
                        break;
                    }
                case AttributeControlType.MultilineTextBox:
                    {
                        sb.Append(string.Format("<textarea ng-model=\"ctrl.data.ProductAttributes.{0}\" name=\"{0}\" class=\"form-control\" rows=\"3\"{1}></textarea>", controlModelName, productAttribute.IsRequired ? " required" : ""));
                        errorPrompt = string.Format("{0}必须填写", productAttribute.Name);
                        break;
                    }
                // Image squares are radios whose label shows a picture instead of text, so the
                // bound value is the option's PictureId as a string, not its name.
                case AttributeControlType.ImageSquares:
                    {                        
                        sb.Append(string.Format("<div class=\"ltsimagesquares\">"));
                        foreach (var item in productAttributeOptions)
                        {
                            var picture = pictureService.GetPictureByIdAsync(item.PictureId).Result;
                            var pictureIdStr = item.PictureId.ToString();
                            
                            // Each option makes a blocking GetPictureUrlAsync call, so one service
                            // round trip is made per option; the resulting URL is HTML-encoded
                            // before going into src.
                            sb.Append(string.Format("<label class=\"radio-inline p-r-1\"><input ng-model=\"ctrl.data.ProductAttributes.{2}\" name=\"{2}\" value=\"{0}\" type=\"radio\"{3}><img src=\"{1}\" alt=\"\"/></label>", pictureIdStr, HtmlEncode(pictureService.GetPictureUrlAsync(item.PictureId, 0, true).Result), controlModelName, productAttribute.IsRequired ? " required" : ""));
                        }
                        sb.Append(string.Format("</div>"));
                        errorPrompt = string.Format("请选择{0}", productAttribute.Name);
                        break;
                    }
            }
            // Passes the raw Name as the label text; ParseFormTemplateHtml encodes it, along with
            // the prompt.
            return ParseFormTemplateHtml(productAttribute, controlModelName, productAttribute.Name, sb.ToString(), productAttribute.IsRequired, errorPrompt, displayRow);
        }

        /// <summary>
        /// Wraps optionsHtml in a form group. When the attribute names a switch attribute, a switch
        /// BOM, or both, an ng-if is added that depends on them. Required attributes also get the
        /// has-error binding, an asterisk before the name, and the prompt block. displayRow picks a
        /// half-width group with a 3/9 label split; otherwise the columns are 2/8.
        /// </summary>
        private static string ParseFormTemplateHtml(ProductCategoryAttribute productAttribute, string controlModelName, string productAttributeName, string optionsHtml, bool isRequired, string errorPrompt,bool displayRow)
        {
            // Both switch names are computed even when their id is 0; the branch tests below
            // decide whether they are used.
            var switchProductAttribute = EllevikProductDefaults.ProductCategoryAttributeControlModelName(productAttribute.SwitchProductAttributeId);
            var switchProductCategoryBom = EllevikProductDefaults.ProductCategoryBomControlModelName(productAttribute.SwitchProductCategoryBomId);
            // The switch value ends up inside a single-quoted JavaScript string in an HTML
            // attribute. It is JavaScript-encoded first so quotes and backslashes cannot end the
            // literal, then HTML-encoded for the attribute, matching the order in which the
            // browser and Angular decode it.
            var switchProductAttributeValue = HtmlEncode(JavaScriptEncoder.Default.Encode($"{productAttribute.SwitchProductAttributeValue}"));
            productAttributeName = HtmlEncode(productAttributeName);
            errorPrompt = HtmlEncode(errorPrompt);
            var sb = new StringBuilder();
            if (displayRow)
            {
                if (isRequired)
                {
                    // Both ids above 0: the group exists only while the switch attribute's model
                    // equals the switch value and the BOM model is truthy. Because ng-if removes
                    // the element, a hidden required field is not part of the form and cannot
                    // block submission.
                    if (productAttribute.SwitchProductAttributeId > 0 && productAttribute.SwitchProductCategoryBomId>0)
                    {
                        // The doubled braces are string.Format escapes that emit the literal { }
                        // of Angular's ng-class object.
                        sb.Append(string.Format("<div class=\"form-group col-sm-6 m-y-1\" ng-class=\"{{'has-error': ctrl.hasErr('{0}')}}\" ng-if=\"ctrl.data.ProductAttributes.{1}=='{2}' && ctrl.data.ProductBoms.{3}\">", controlModelName, switchProductAttribute, switchProductAttributeValue, switchProductCategoryBom));

                    }
                    else if(productAttribute.SwitchProductAttributeId > 0 && productAttribute.SwitchProductCategoryBomId == 0)
                    {
                        sb.Append(string.Format("<div class=\"form-group col-sm-6 m-y-1\" ng-class=\"{{'has-error': ctrl.hasErr('{0}')}}\" ng-if=\"ctrl.data.ProductAttributes.{1}=='{2}'\">", controlModelName, switchProductAttribute, switchProductAttributeValue));
                    }
                    else if (productAttribute.SwitchProductAttributeId == 0 && productAttribute.SwitchProductCategoryBomId > 0)
                    {
                        sb.Append(string.Format("<div class=\"form-group col-sm-6 m-y-1\" ng-class=\"{{'has-error': ctrl.hasErr('{0}')}}\" ng-if=\"ctrl.data.ProductBoms.{1}\">", controlModelName, switchProductCategoryBom));
                    }
                    else
                    {
                        sb.Append(string.Format("<div class=\"form-group col-sm-6 m-y-1\" ng-class=\"{{'has-error': ctrl.hasErr('{0}')}}\">", controlModelName));
                    }
                    // Here the asterisk precedes the name, whereas ParseCustomAttributes puts it
                    // after the title.
                    sb.Append(string.Format("<label for=\"{0}\" class=\"col-md-3 control-label\"><span class=\"text-required\">*</span>{1}</label>", controlModelName, productAttributeName));
                    sb.Append("<div class=\"col-md-9\">");
                    sb.Append(optionsHtml);
                    // The prompt appears only for the 'required' error key; other validation
                    // errors on the control show no text here.
                    sb.Append(string.Format("<div ng-show=\"ctrl.hasErr('{0}', 'required')\" class=\"form-message\">{1}</div>", controlModelName, errorPrompt));
                    sb.Append("</div>");
                    sb.Append("</div>");
                }
                else
                {
                    // The optional path uses the same four ng-if cases, without the has-error
                    // binding or the prompt block.
                    if (productAttribute.SwitchProductAttributeId > 0 && productAttribute.SwitchProductCategoryBomId > 0)
                    {
                        sb.Append(string.Format("<div class=\"form-group col-sm-6 m-y-1\" ng-if=\"ctrl.data.ProductAttributes.{0}=='{1}' && ctrl.data.ProductBoms.{2}\">", switchProductAttribute, switchProductAttributeValue, switchProductCategoryBom));

                    }
                    else if (productAttribute.SwitchProductAttributeId > 0 && productAttribute.SwitchProductCategoryBomId == 0)
                    {
                        sb.Append(string.Format("<div class=\"form-group col-sm-6 m-y-1\" ng-if=\"ctrl.data.ProductAttributes.{0}=='{1}'\">", switchProductAttribute, switchProductAttributeValue));
                    }
                    else if (productAttribute.SwitchProductAttributeId == 0 && productAttribute.SwitchProductCategoryBomId > 0)
                    {
                        sb.Append(string.Format("<div class=\"form-group col-sm-6 m-y-1\" ng-if=\"ctrl.data.ProductBoms.{0}\">", switchProductCategoryBom));
                    }
                    else
                    {
                        sb.Append("<div class=\"form-group col-sm-6 m-y-1\">");
                    }
                    sb.Append(string.Format("<label for=\"{0}\" class=\"col-md-3 control-label\">{1}</label>", controlModelName, productAttributeName));
                    sb.Append("<div class=\"col-md-9\">");
                    sb.Append(optionsHtml);
                    sb.Append("</div>");
                    sb.Append("</div>");
                }               
            }
            else
            {
                if (isRequired)
                {
                    if (productAttribute.SwitchProductAttributeId > 0 && productAttribute.SwitchProductCategoryBomId > 0)
                    {
                        sb.Append(string.Format("<div class=\"form-group\" ng-class=\"{{'has-error': ctrl.hasErr('{0}')}}\" ng-if=\"ctrl.data.ProductAttributes.{1}=='{2}' && ctrl.data.ProductBoms.{3}\">", controlModelName, switchProductAttribute, switchProductAttributeValue, switchProductCategoryBom));

                    }
                    else if (productAttribute.SwitchProductAttributeId > 0 && productAttribute.SwitchProductCategoryBomId == 0)
                    {
                        sb.Append(string.Format("<div class=\"form-group\" ng-class=\"{{'has-error': ctrl.hasErr('{0}')}}\" ng-if=\"ctrl.data.ProductAttributes.{1}=='{2}'\">", controlModelName, switchProductAttribute, switchProductAttributeValue));
                    }
                    else if (productAttribute.SwitchProductAttributeId == 0 && productAttribute.SwitchProductCategoryBomId > 0)
                    {
                        sb.Append(string.Format("<div class=\"form-group\" ng-class=\"{{'has-error': ctrl.hasErr('{0}')}}\" ng-if=\"ctrl.data.ProductBoms.{1}\">", controlModelName, switchProductCategoryBom));
                    }
                    else
                    {
                        sb.Append(string.Format("<div class=\"form-group\" ng-class=\"{{'has-error': ctrl.hasErr('{0}')}}\">", controlModelName));
                    }
                    sb.Append(string.Format("<label class=\"col-md-2 control-label\" for=\"{0}\"><span class=\"text-required\">*</span>{1}</label>", controlModelName, productAttributeName));
                    sb.Append("<div class=\"col-md-8\">");
                    sb.Append(optionsHtml);
                    sb.Append(string.Format("<div ng-show=\"ctrl.hasErr('{0}', 'required')\" class=\"form-message\">{1}</div>", controlModelName, errorPrompt));
                    sb.Append("</div>");
                    sb.Append("</div>");
                }
                else
                {
                    if (productAttribute.SwitchProductAttributeId > 0 && productAttribute.SwitchProductCategoryBomId > 0)
                    {
                        sb.Append(string.Format("<div class=\"form-group\" ng-if=\"ctrl.data.ProductAttributes.{0}=='{1}' && ctrl.data.ProductBoms.{2}\">", switchProductAttribute, switchProductAttributeValue, switchProductCategoryBom));

                    }
                    else if (productAttribute.SwitchProductAttributeId > 0 && productAttribute.SwitchProductCategoryBomId == 0)
                    {
                        sb.Append(string.Format("<div class=\"form-group\" ng-if=\"ctrl.data.ProductAttributes.{0}=='{1}'\">", switchProductAttribute, switchProductAttributeValue));
                    }
                    else if (productAttribute.SwitchProductAttributeId == 0 && productAttribute.SwitchProductCategoryBomId > 0)
                    {
                        sb.Append(string.Format("<div class=\"form-group\" ng-if=\"ctrl.data.ProductBoms.{0}\">", switchProductCategoryBom));
                    }
                    else
                    {
                        sb.Append("<div class=\"form-group\">");
                    }
                    sb.Append(string.Format("<label class=\"col-md-2 control-label\" for=\"{0}\">{1}</label>", controlModelName, productAttributeName));
                    sb.Append("<div class=\"col-md-8\">");
                    sb.Append(optionsHtml);
                    sb.Append("</div>");
                    sb.Append("</div>");
                }                
            }
            // Exactly one wrapper has been opened and closed on every path, so the fragment is
            // balanced even when optionsHtml is empty.
            return sb.ToString();
        }
    }
}
