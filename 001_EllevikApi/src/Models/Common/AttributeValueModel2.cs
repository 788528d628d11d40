/*
 * Mutable record holding an attribute value's id, name, preselection flag and display order.
 */
namespace Ellevik.Api.Models.Common
{
    public record AttributeValueModel2
    {
        public int AttributeId { get; set; }

        public string? Name { get; set; }

        public bool IsPreSelected { get; set; }

        public int DisplayOrder { get; set; }
    }
}
