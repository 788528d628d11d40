/*
 * Adds a title string to the shared base paged model.
 */
using Ellevik.Api.Framework.Models;
using System.Runtime.CompilerServices;

namespace Ellevik.Api.Models.Purchases
{ 
    public record class PurchasePagedListModel:BasePagedModel
    {
        public string Title { get; set; }
    }
}
