/*
 * Defines the numbering domains and a static list of their range settings, filled once by the
 * static constructor. Each entry gives a domain its start, optional end, claim amount, loop number
 * and maximum days offline.
 */
using System.Diagnostics.CodeAnalysis;

namespace Yummy.App;

public class NumberRange
{
    public const string DomainWorkerTag = "workertag";
    public const string DomainBatchUnit = "batchunit";
    public const string DomainBatchNumber = "batchnumber";
    public const string DomainPallet = "pallet";

    public static List<NumberRange> Ranges;

    public string Domain { get; set; }
    public int RangeStart { get; set; }
    public int? RangeEnd { get; set; }
    public int ClaimAmount { get; set; }
    public int LoopNumber { get; set; }
    public int MaxDaysOffline { get; set; }

    public NumberRange(string domain, int rangeStart, int? rangeEnd, int claimAmount, int loopNumber, int maxDaysOffline)
    {
        Domain = domain;
        RangeStart = rangeStart;
        RangeEnd = rangeEnd;
        ClaimAmount = claimAmount;
        LoopNumber = loopNumber;
        MaxDaysOffline = maxDaysOffline;
    }

    static NumberRange()
    {
        Ranges = new List<NumberRange>();
        // The end is 62^4 − 1 = 14,776,335. The other three domains have a null end, which leaves
        // them without an upper bound in this data.
        Ranges.Add(new NumberRange(DomainWorkerTag, 1, (int)Math.Pow(62, 4) - 1, 100_000, 1, 2));
        Ranges.Add(new NumberRange(DomainBatchUnit, 1, null, 10_000, 1, 2));
        Ranges.Add(new NumberRange(DomainBatchNumber, 1000, null, 100, 1, 2));
        Ranges.Add(new NumberRange(DomainPallet, 1000, null, 1000, 1, 2));
    }
}
