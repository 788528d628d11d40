/*
 * Builds cache-style key strings that group sequence numbers by data kind, year and month. Each
 * public method fills the private format "Ellevik_sequence_{0}_{1}{2}" with its own fixed kind
 * name and the one-letter codes that CommonHelper returns for the year and the month.
 */
using Ellevik.Core;

namespace Ellevik.Services.Common.Parameters;

/// <summary>
/// Represents default values for sequence numbers
/// </summary>
public static class EllevikSequenceNumberDefaults
{
    public static string ProductSequenceNumberKeyGroup(int year, int month = 0)
    {
        // The year and month codes are joined with no separator, so the key reads
        // "Ellevik_sequence_product_" then the year letter, then the month letter. A month of 0,
        // the default, is passed to OneLetterMonthCode unchanged.
        return string.Format(SequenceNumberKeyPrefix, "product", CommonHelper.OneLetterYearCode(year), CommonHelper.OneLetterMonthCode(month));
    }

    public static string OrderSequenceNumberKeyGroup(int year, int month = 0)
    {
        return string.Format(SequenceNumberKeyPrefix, "order", CommonHelper.OneLetterYearCode(year), CommonHelper.OneLetterMonthCode(month));
    }

    public static string SupplierSequenceNumberKeyGroup(int year, int month = 0)
    {
        return string.Format(SequenceNumberKeyPrefix, "supplier", CommonHelper.OneLetterYearCode(year), CommonHelper.OneLetterMonthCode(month));
    }

    public static string CurrentAccountSequenceNumberKeyGroup(int year, int month = 0)
    {
        return string.Format(SequenceNumberKeyPrefix, "currentaccount", CommonHelper.OneLetterYearCode(year), CommonHelper.OneLetterMonthCode(month));
    }

    public static string LogisticsSequenceNumberKeyGroup(int year, int month = 0)
    {
        // The five methods differ only in the kind name, so each kind must keep a distinct name or
        // two kinds would share keys.
        return string.Format(SequenceNumberKeyPrefix, "logistics", CommonHelper.OneLetterYearCode(year), CommonHelper.OneLetterMonthCode(month));
    }

    /// <summary>
    /// Gets the key prefix for sequence numbers
    /// </summary>
    /// <remarks>
    /// {0} : data type
    /// {1} : year
    /// {2} : month
    /// </remarks>
    private static string SequenceNumberKeyPrefix => "Ellevik_sequence_{0}_{1}{2}";
}
