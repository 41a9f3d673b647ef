/*
 * Holds the sessions for one work date and for the week around it, for binding. Load records the
 * date, fetches the week's sessions through the injected query and sorts them into the two lists,
 * then raises change notifications for the derived properties. Both lists are refilled in place,
 * so bound views keep the same collection instances.
 */
using Yummy.App;
using Yummy.Performance;
using Yummy.Types;
using System;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace ZensaRix.Performance;

public class PerfOverviewModel : BindableBase, IPerfOverview
{
    public ObservableCollection<LightSession> TodaySessions { get; private set; } = new ObservableCollection<LightSession>();

    public ObservableCollection<LightSession> WeekSessions { get; private set; } = new ObservableCollection<LightSession>();

    private Subject<ISessionStats> sessionSelectedSubject = new Subject<ISessionStats>();

    private ILightSessionQuery? sessionQuery;

    public PerfOverviewModel()
    {
    }

    /// <summary>
    /// Load requires this constructor, since LoadSessions calls the query without a null check.
    /// </summary>
    public PerfOverviewModel(ILightSessionQuery sessionQuery)
    {
        this.sessionQuery = sessionQuery;
    }

    public DateTime WorkDate { get; private set; }
    public decimal? TotalQty { get; private set; }
    public bool HasSessionsToday
    {
        get
        {
            return TodaySessions.Count > 0;
        }
    }
    public IObservable<ISessionStats> SessionSelected => sessionSelectedSubject.AsObservable();

    public async Task Load(DateTime workDate)
    {
        Clear();

        WorkDate = workDate;
        await LoadSessions();
        raise();
    }

    private async Task LoadSessions()
    {
        // The query covers the whole week containing WorkDate, from its start date to its end
        // date, so today's sessions are always a subset of the week's.
        var week = YummyWeek.FromDate(WorkDate);
        var sessions = await sessionQuery!.GetSessionsAsync(week.StartDate, week.EndDate);

        // The lists are emptied first, so a failed query does not leave the previous date's sessions listed.
        TodaySessions.Clear();
        WeekSessions.Clear();
        if (sessions.Success)
        {
            foreach (var session in sessions.Result)
            {
                // This is exact DateTime equality, so a work date that carries a time of day
                // matches only sessions with that same value.
                if (session.WorkDate == WorkDate)
                    TodaySessions.Add(session);

                WeekSessions.Add(session);
            }
        }
    }

    public void Clear()
    {
        raise();
    }

    private void raise()
    {
        RaisePropertyChanged(nameof(TotalQty));
        RaisePropertyChanged(nameof(HasSessionsToday));
    }
}
