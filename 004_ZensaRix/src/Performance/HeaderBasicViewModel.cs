/*
 * Holds the display state for a session header: a one-line blurb built from the selected session,
 * the worker records for that session, and their count and summed payable quantity. Callers load a
 * session first, which wipes any earlier workers, then load performance records. Each load raises
 * change notifications for every exposed scalar so bound views refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Yummy.App;
using Yummy.List;
using Yummy.Performance;

namespace ZensaRix.Performance;

public class HeaderBasicViewModel : Yummy.Types.BindableBase, IPerfSessionHeader
{
    public HeaderBasicViewModel(string title)
    {
        Title = title;
    }
    public string Title { get; set; }
    public string HeaderBlurb { get; private set; }
    public ISessionStats SelectedSession { get; private set; }
    public string PayableVariantName { get; private set; }
    public int? TotalWorkers { get; private set; }
    public decimal? TotalQty { get; private set; }

    public ObservableCollection<PerfWorkerPay> PerfWorkers { get; private set; } =
        new ObservableCollection<PerfWorkerPay>();

    public ObservableCollection<WorkSessionUnit> WorkUnitTotals { get; private set; } =
        new ObservableCollection<WorkSessionUnit>();


    
    
    /// <summary>
    /// Clear runs first, so switching sessions discards the previous workers and totals. A session
    /// with no title gets a pluralised division name instead of the bracketed title. Only a
    /// WorkSessionVM supplies its own payable variant name; any other session falls back to
    /// Quantity.
    /// </summary>
    public void LoadSession(ISessionStats? session)
    {
        Clear();
        SelectedSession = session;

        if (session == null)
        {
            HeaderBlurb = "No session selected";
        }
        else if (!string.IsNullOrEmpty(session.SessionTitle))
        {
            HeaderBlurb = $"{session.ActivityName} {session.DivisionName} ({session.SessionTitle}) at {session.LocationName}, {session.WorkDate:dddd MMM d}";
        }
        else
        {
            HeaderBlurb =
                $"{session.ActivityName} {PunnetType.Pluralise(session.DivisionName)} at {session.LocationName}, {session.WorkDate:dddd MMM d}";
        }

        if (SelectedSession is WorkSessionVM sessionVM)
        {
            PayableVariantName = sessionVM.PayableVariantName;
        }
        else
        {
            PayableVariantName = "Quantity";
        }

        raise();
        Recalculate();
    }

    public void LoadPerformance(IEnumerable<PerfWorkerPay> perfRecords, HortAward2022 calculator)
    {
        PerfWorkers.Clear();

        foreach (var record in perfRecords)
        {
            PerfWorkers.Add(record);
        }

        // Both totals cover every record passed: three records with payable quantities 10, 20 and
        // 5 give TotalWorkers 3 and TotalQty 35.
        TotalWorkers = perfRecords.Count();
        TotalQty = perfRecords.Sum(a => a.Perf.PayableQty);

        raise();
        Recalculate();
    }

    /// <summary>
    /// Leaves Title and HeaderBlurb untouched and returns everything else to an empty state, with
    /// null totals rather than zero.
    /// </summary>
    public void Clear()
    {
        SelectedSession = null;
        PerfWorkers.Clear();

        PayableVariantName = "Quantity";
        TotalWorkers = null;
        TotalQty = null;

        raise();
        Recalculate();
    }


    void raise()
    {
        RaisePropertyChanged(nameof(HeaderBlurb));
        RaisePropertyChanged(nameof(SelectedSession));
        RaisePropertyChanged(nameof(PayableVariantName));
        RaisePropertyChanged(nameof(TotalWorkers));
        RaisePropertyChanged(nameof(TotalQty));
    }

    /// <summary>
    /// Raises a change notification for TotalQty only; the assignment keeps the value as it is.
    /// </summary>
    public void Recalculate()
    {
        TotalQty = TotalQty;
        RaisePropertyChanged(nameof(TotalQty));
    }
}
