/*
 * Request to start a purchase: the order Gid, a planned completion date, and decimal quantities
 * keyed by string.
 */
using System.Collections.Generic;

namespace Ellevik.Api.Models.Purchases
{
    public record StartPurchaseModel
    {
        public string Gid { get; set; }

        public string PlannedCompletionDate { get; set; }

        public Dictionary<string, decimal> QuantityDic { get; set; }
    }
}
