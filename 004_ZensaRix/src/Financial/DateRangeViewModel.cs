using System;
using Yummy.Types;

namespace ZensaRix.Financial;

/// <summary>
/// A date range the user picks, in whole weeks starting on the given day. StartDate is the first
/// day and EndDate the last day, both inclusive.
/// </summary>
public class DateRangeViewModel : BindableBase
{
    public enum DateRangeMode
    {
        Week
    }

    private DateTime startDate;
    private DateTime endDate;

    public DateRangeViewModel(DateRangeMode mode, DayOfWeek firstDayOfWeek)
    {
        Mode = mode;
        FirstDayOfWeek = firstDayOfWeek;
        SetToLastWeek();
    }

    public DateRangeMode Mode { get; }
    public DayOfWeek FirstDayOfWeek { get; }

    public DateTime StartDate { get => startDate; set => SetProperty(ref startDate, value.Date); }
    public DateTime EndDate { get => endDate; set => SetProperty(ref endDate, value.Date); }

    /// <summary>
    /// The last whole week before the week holding today: with Monday as the first day, on
    /// Wednesday 12 June this gives Monday 3 June to Sunday 9 June.
    /// </summary>
    public void SetToLastWeek()
    {
        var today = DateTime.Today;
        var thisWeekStart = today.AddDays(-(((int)today.DayOfWeek - (int)FirstDayOfWeek + 7) % 7));
        StartDate = thisWeekStart.AddDays(-7);
        EndDate = thisWeekStart.AddDays(-1);
    }
}
