/*
 * Holds one product entry: two string identifiers and a map of parameter names to untyped values,
 * any of which may be null because nullable checks are off.
 */
#nullable disable
using System.Collections.Generic;

namespace Ellevik.Api.Models.Customers
{
    public record CustomerProductBomItem
    {
        public string ProductGuid { get; set; }
        public string ProductNo { get; set; }
        public Dictionary<string, object> ProductParameters { get; set; }
    }
}
