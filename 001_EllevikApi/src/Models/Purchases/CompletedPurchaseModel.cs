/*
 * Carries a purchase's completion data: an identifier, a completion date held as text, and decimal
 * quantities keyed by string.
 */
using System.Collections.Generic;

namespace Ellevik.Api.Models.Purchases
{
    public record CompletedPurchaseModel
    {
        public string Gid { get; set; }

        public string CompletedDate { get; set; }

        public Dictionary<string, decimal> InStorageQuantityDic { get; set; }
    }
}
