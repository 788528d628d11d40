/*
 * Renders contract custom attributes as HTML: one method builds input controls for a form or
 * filter, the other builds a read-only view of one contract's stored values. Both load the
 * attribute definitions the same way and give each attribute a control name taken from its Key, or
 * from a default built from its Id when Key is null or empty. That shared name links a rendered
 * control to the value stored under the same name, so both methods must keep deriving it
 * identically. Output follows the order of the attribute list, and no attributes yields an empty
 * string.
 */
using System.Text;
using System.Threading.Tasks;
using Ellevik.Api.Factories;
using Ellevik.Api.Models.Common;
using Ellevik.Api.Extensions;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Services.Common;
using Ellevik.Services.Contracts;
using System.Linq;

namespace Ellevik.Api.Factories
{
    public class ContractAttributeFactory : IContractAttributeFactory
    {
        #region Fields

        private readonly IContractAttributeService _contractAttributeService;
        private readonly IContractAttributeValueService _contractAttributeValueService;
        private readonly IGenericAttributeRecordService _genericAttributeService;

        #endregion

        #region Ctor

        public ContractAttributeFactory(IContractAttributeService contractAttributeService, IContractAttributeValueService contractAttributeValueService, IGenericAttributeRecordService genericAttributeService)
        {
            _contractAttributeService = contractAttributeService;
            _contractAttributeValueService = contractAttributeValueService;
            _genericAttributeService = genericAttributeService;
        }

        #endregion

        /// <summary>
        /// When fromFilter is true, every control is rendered as not required, even for attributes
        /// marked required.
        /// </summary>
        public virtual async Task<string> GetContractAttributeHtmlAsync(bool fromFilter = false)
        {
            var attributesXml = new StringBuilder();
            //AttributeControlType to Html
            var contractAttributeList = await _contractAttributeService.GetListAsync(false);
            // All attribute values are loaded once and filtered per attribute in memory, avoiding
            // one query per attribute.
            var attributeValueList = (await _contractAttributeValueService.GetListAsync()).ToList();

            foreach (var attribute in contractAttributeList)
            {
                // Only values whose AttributeId matches this attribute are kept; for attribute 3,
                // only values with AttributeId 3 become options.
                var attributeValueModels = attributeValueList.FindAll(cav => cav.AttributeId.Equals(attribute.Id)).Select(m => new AttributeValueModel2
                {
                    AttributeId = m.AttributeId,
                    Name = m.Name,
                    IsPreSelected = m.IsPreSelected,
                    DisplayOrder = m.DisplayOrder
                });
                // An attribute with Key "region" uses "region"; one with an empty Key falls back
                // to the default name built from its Id.
                var attributeControlModelName = string.IsNullOrEmpty(attribute.Key) ? EllevikContractDefaults.ContractAttributeControlModelName(attribute.Id) : attribute.Key;
                var isRequire= !fromFilter && attribute.IsRequired;

                attributesXml.Append(attribute.AttributeControlType.ParseCustomAttributes( attributeControlModelName, attribute.Name, isRequire, attributeValueModels, false, true));
            }
            return attributesXml.ToString();
        }
        /// <summary>
        /// Reads this contract's stored values under the "Contract" group and appends one rendered
        /// detail block per defined attribute.
        /// </summary>
        public virtual async Task<string> GetContractAttributeForDetailAsync(int contractId)
        {
            var attributesXml = new StringBuilder();
            var contractAttributeList = await _contractAttributeService.GetListAsync(false);
            var attributes = await _genericAttributeService.GetAttributeValuesAsync(contractId, "Contract");
            

            foreach (var attribute in contractAttributeList)
            {
                var attributeControlModelName= string.IsNullOrEmpty(attribute.Key) ? EllevikContractDefaults.ContractAttributeControlModelName(attribute.Id) : attribute.Key;
                // Stored values are looked up by the same name the form control uses. A missing
                // entry is rendered as an empty string.
                var unProcessedAttributeValues = (attributes.ContainsKey(attributeControlModelName)) ? attributes[attributeControlModelName] : "";
                // The rendering text is built from the attribute's Name together with its raw
                // stored value.
                attributesXml.Append(attribute.Name.PrepareCustomAttributesForDetail(unProcessedAttributeValues));

            }
            return attributesXml.ToString();
        }
    }
}
