/*
 * Holds a purchase's identifier, number and supervisor planned completion date, stored as text.
 */
using System.Runtime.CompilerServices;

namespace Ellevik.Api.Models.Purchases;

public record PurchaseModel
{

    public  string Gid { get; set; }

    public  string PurchaseNo { get; set; }

    public  string SupervisorPlannedCompletionDate { get; set; }
}
