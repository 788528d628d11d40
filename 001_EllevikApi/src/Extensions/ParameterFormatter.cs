/*
 * Formats custom parameter values for display and assembles the AngularJS form-group markup around
 * a control. ParseParameterValueAsync rewrites only picture-type values, turning a stored picture
 * id into an img tag or into the picture's alt text. ParseDynamicFormHtml picks a horizontal or
 * vertical builder by layout name. Both builders wrap the given control HTML in a labelled
 * form-group and add an asterisk, error highlighting and a required message when the field is
 * required. Strings are inserted unencoded, so callers such as BomParserHelper encode names first.
 */
using Ellevik.Services.Media;
using System.Threading.Tasks;
using System;
using Ellevik.Services;
using Ellevik.Core.Domain.Products;
using System.Text;

namespace Ellevik.Api.Extensions
{
    /// <summary>
    /// 自定义值格式化
    /// </summary>
    public class ParameterFormatter
    {

        /// <summary>
        /// 解析参数值
        /// </summary>
        /// <param name="controlTypeId">表单元素类型</param>
        /// <param name="value">自定义参数值</param>
        /// <param name="pictureService">picture服务对象</param>
        /// <param name="pictureFormat">图片是否通过picture服务转化url，否则直接替换成img标签，alt属性加入url</param>
        /// <returns></returns>

        public async Task<string> ParseParameterValueAsync(int controlTypeId, string value, IPictureService pictureService, bool pictureFormat = true)
        {
            // Only control type 45 is transformed; every other type, and any blank value, is
            // returned unchanged.
            int picture_control_type_id = 45;
            if (controlTypeId == picture_control_type_id)
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // A value that is not an integer leaves pictureId at 0, which is then looked
                    // up like any other id.
                    int.TryParse(value, out var pictureId);
                    if (pictureFormat)
                    {
                        // The picture service builds the URL, which becomes the src of an img tag
                        // with an empty alt; for example "12" becomes an img pointing at the URL
                        // returned for picture 12.
                        string imageSrc = await pictureService.GetPictureUrlAsync(pictureId, targetSize: 0, showDefaultPicture: true);
                        value = $"<img src=\"{imageSrc}\" alt=\"\"/>";
                    }
                    else
                    {
                        // Without URL formatting, the value becomes the picture's AltAttribute, or
                        // an empty string when no picture has that id.
                        var picture = await pictureService.GetPictureByIdAsync(pictureId);
                        if (picture == null)
                            value = "";
                        else
                            value = picture.AltAttribute;
                    }
                }
            }
            return value;

        }

        /// <summary>
        /// 生成动态表单html 代码
        /// </summary>
        /// <returns></returns>
        public static string ParseDynamicFormHtml(string controlModelName, string labelName, string optionsHtml, bool isRequired, string errorPrompt, string formLayout = "horizontal", string switchControlModel = "", string switchControlModelValue = "", string switchBomControlModelName = "")
        {
            string formHtml = "";

            // Layout names are matched exactly and with case, so any other value, such as
            // "Horizontal", falls through and returns an empty string.
            switch (formLayout)
            {
                case "horizontal":
                    formHtml = PrepareHorizontalFormHtml(controlModelName, labelName, optionsHtml, isRequired, errorPrompt, switchControlModel, switchControlModelValue, switchBomControlModelName);
                    break;
                case "vertical":
                    formHtml = PrepareVerticalFormHtml(controlModelName, labelName, optionsHtml, isRequired, errorPrompt, switchControlModel, switchControlModelValue, switchBomControlModelName);
                    break;
            }

            return formHtml;

        }


        /// <summary>
        /// 横排表单html
        /// </summary>
        /// <param name="controlModelName"></param>
        /// <param name="labelName"></param>
        /// <param name="optionsHtml"></param>
        /// <param name="isRequired"></param>
        /// <param name="errorPrompt"></param>
        /// <param name="switchControlModel">切换的表单属性控制模型名称</param>
        /// <param name="switchControlModelValue">切换的属性值</param>
        /// <returns></returns>
        private static string PrepareHorizontalFormHtml(string controlModelName, string labelName, string optionsHtml, bool isRequired, string errorPrompt, string switchControlModel = "", string switchControlModelValue = "", string switchBomControlModelName = "")
        {

            StringBuilder formHtml = new StringBuilder();
            if (isRequired)
            {

                // The ng-if depends on which switches are set. With both set, the value match and
                // the BOM model must both hold; with only switchControlModel, the value must
                // match; with only the BOM model, it must be truthy; with neither, there is no
                // ng-if. For example, ctrl.data.Type, A and ctrl.data.ProductBoms.x give
                // ctrl.data.Type=='A' && ctrl.data.ProductBoms.x.
                if (!string.IsNullOrWhiteSpace(switchControlModel) && !string.IsNullOrWhiteSpace(switchBomControlModelName))
                {
                    // The doubled braces in the interpolated string produce single braces, which
                    // form the AngularJS object that sets has-error while ctrl.hasErr reports an
                    // error for this control.
                    formHtml.Append($"<div class=\"form-group\" ng-class=\"{{'has-error': ctrl.hasErr('{controlModelName}')}}\" ng-if=\"{switchControlModel}=='{switchControlModelValue}' && {switchBomControlModelName}\">");
                }
                else if (!string.IsNullOrWhiteSpace(switchControlModel) && string.IsNullOrWhiteSpace(switchBomControlModelName))
                {
                    formHtml.Append($"<div class=\"form-group\" ng-class=\"{{'has-error': ctrl.hasErr('{controlModelName}')}}\" ng-if=\"{switchControlModel}=='{switchControlModelValue}'\">");
                }
                else if (string.IsNullOrWhiteSpace(switchControlModel) && !string.IsNullOrWhiteSpace(switchBomControlModelName))
                {
                    formHtml.Append($"<div class=\"form-group\" ng-class=\"{{'has-error': ctrl.hasErr('{controlModelName}')}}\" ng-if=\"{switchBomControlModelName}\">");
                }
                else
                {
                    formHtml.Append($"<div class=\"form-group\" ng-class=\"{{'has-error': ctrl.hasErr('{controlModelName}')}}\">");
                }

                formHtml.Append($"<label class=\"col-md-2 control-label\" for=\"{controlModelName}\"><span class=\"text-required\">*</span>{labelName}</label>");
                formHtml.Append("<div class=\"col-md-8\">");
                formHtml.Append(optionsHtml);
                
                // ng-show ties the message to ctrl.hasErr called with this control's name and
                // 'required', so it appears only for that validation error.
                formHtml.Append($"<div ng-show=\"ctrl.hasErr('{controlModelName}', 'required')\" class=\"form-message\">{errorPrompt}</div>");
                formHtml.Append("</div>");

                formHtml.Append("</div>");
            }
            else
            {
              
                // Optional fields use the same ng-if choice but get no error class, asterisk or
                // message.
                if (!string.IsNullOrWhiteSpace(switchControlModel) && !string.IsNullOrWhiteSpace(switchBomControlModelName))
                {
                    formHtml.Append($"<div class=\"form-group\" ng-if=\"{switchControlModel}=='{switchControlModelValue}' && {switchBomControlModelName}\">");
                }
                else if (!string.IsNullOrWhiteSpace(switchControlModel) && string.IsNullOrWhiteSpace(switchBomControlModelName))
                {
                    formHtml.Append($"<div class=\"form-group\" ng-if=\"{switchControlModel}=='{switchControlModelValue}'\">");
                }
                else if (string.IsNullOrWhiteSpace(switchControlModel) && !string.IsNullOrWhiteSpace(switchBomControlModelName))
                {
                    formHtml.Append($"<div class=\"form-group\" ng-if=\"{switchBomControlModelName}\">");
                }
                else
                {
                    formHtml.Append("<div class=\"form-group\">");
                }

                formHtml.Append($"<label class=\"col-md-2 control-label\" for=\"{controlModelName}\">{labelName}</label>");
                formHtml.Append("<div class=\"col-md-8\">");
                formHtml.Append(optionsHtml);
                formHtml.Append("</div>");
                formHtml.Append("</div>");
            }
            return formHtml.ToString();
        }

        /// <summary>
        /// 竖向表单html
        /// </summary>
        /// <param name="controlModelName"></param>
        /// <param name="labelName"></param>
        /// <param name="optionsHtml"></param>
        /// <param name="isRequired"></param>
        /// <param name="errorPrompt"></param>
        /// <param name="switchControlModel"></param>
        /// <param name="switchControlModelValue"></param>
        /// <returns></returns>
        private static string PrepareVerticalFormHtml(string controlModelName, string labelName, string optionsHtml, bool isRequired, string errorPrompt, string switchControlModel = "", string switchControlModelValue = "", string switchBomControlModelName = "")
        {

            // The vertical layout uses half-width col-sm-6 groups and tests only
            // switchControlModel; it takes switchBomControlModelName but does not write it into
            // the markup.
            var formHtml = new StringBuilder();
            if (isRequired)
            {
                if (string.IsNullOrWhiteSpace(switchControlModel))
                {
                    formHtml.Append($"<div class=\"form-group col-sm-6 m-y-1\" ng-class=\"{{'has-error': ctrl.hasErr('{controlModelName}')}}\">");
                }
                else
                {
                    formHtml.Append($"<div class=\"form-group col-sm-6 m-y-1\" ng-class=\"{{'has-error': ctrl.hasErr('{controlModelName}')}}\" ng-if=\"{switchControlModel}=='{switchControlModelValue}'\">");
                }
                formHtml.Append($"<label for=\"{controlModelName}\" class=\"col-md-3 control-label\"><span class=\"text-required\">*</span>{labelName}</label>");
                formHtml.Append("<div class=\"col-md-9\">");
                formHtml.Append(optionsHtml);
                // As in the horizontal layout, the message shows only for this control's required
                // error.
                formHtml.Append($"<div ng-show=\"ctrl.hasErr('{controlModelName}', 'required')\" class=\"form-message\">{errorPrompt}</div>");
                formHtml.Append("</div>");
                formHtml.Append("</div>");
            }
            else
            {
               
                
                // Optional vertical fields keep the same wrapper and ng-if choice but get no error
                // class, asterisk or message.
                if (string.IsNullOrWhiteSpace(switchControlModel))
                {
                    formHtml.Append($"<div class=\"form-group col-sm-6 m-y-1\">");
                }
                else
                {
                    formHtml.Append($"<div class=\"form-group col-sm-6 m-y-1\" ng-if=\"{switchControlModel}=='{switchControlModelValue}'\">");
                }
                formHtml.Append($"<label for=\"{controlModelName}\" class=\"col-md-3 control-label\">{labelName}</label>");
                formHtml.Append("<div class=\"col-md-9\">");
                formHtml.Append(optionsHtml);
                formHtml.Append("</div>");
                formHtml.Append("</div>");

            }
            return formHtml.ToString();
        }
    }
}
