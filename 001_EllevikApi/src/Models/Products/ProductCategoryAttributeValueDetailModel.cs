/*
 * Pairs an attribute name with an untyped collection of its option values.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Products;

public record ProductCategoryAttributeValueDetailModel
{
    public string Name { get; set; }//属性名称

    public IEnumerable<object> ProductAttributeOptionList { get; set; }//属性值集合
}
