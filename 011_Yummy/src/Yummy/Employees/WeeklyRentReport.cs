/*
 * Holds a rent snapshot as of a date: the amount paid for the week, the running totals due and
 * paid, and the amount owing, all set by the constructor.
 */
using System;
using Yummy.Types;

namespace Yummy.Employees;

public class WeeklyRentReport : BindableBase
{
    public DateTime AsOfDate { get; private set; }
    public decimal PaidForWeek { get; private set; }
    public decimal TotalRentDue { get; private set; }
    public decimal TotalRentPaid { get; private set; }
    public decimal Owing { get; private set; }

    /// <summary>
    /// Callers pass totalRentPaid before totalRentDue, which is the reverse of the property order.
    /// </summary>
    public WeeklyRentReport(
        DateTime asOfDate,
        decimal paidForWeek,
        decimal totalRentPaid,
        decimal totalRentDue,
        decimal owing)
    {
        this.AsOfDate = asOfDate;
        this.PaidForWeek = paidForWeek;
        this.TotalRentDue = totalRentDue;
        this.TotalRentPaid = totalRentPaid;
        this.Owing = owing;
    }
}
