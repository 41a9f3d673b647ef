/*
 * Keeps a from/to date range for a period picker and turns it into a start and end time that
 * subscribers receive through PeriodChanged. Every date change goes through setFrom and setTo,
 * which strip the time of day, store the date, derive startTime or endTime and raise property
 * notifications. The set, previous, next and requery commands reshape or shift the range by a
 * period string ("week", "month", "quarter", anything else meaning one day) and then publish the
 * pair. Setting IsWorking refreshes all four commands, whose CanExecute checks return false while
 * it is true. SetPeriod and the two date properties change the range without publishing.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Controls;
using Prism.Commands;
using Yummy.Types;

namespace ZensaRix.CommonViews
{
    public class PeriodViewModel : BindableBase
    {
        private readonly int seasonStartMonth;
        private readonly YummySeason thisSeason;
        private readonly YummyYear thisYear;
        private YummySeason season;
        private bool isWorking;
        private DateTime startTime;
        private DateTime endTime;
        /// <summary>
        /// Backs PeriodChanged; each command handler calls OnNext only after both dates are set, so
        /// subscribers see a matching start and end pair.
        /// </summary>
        private Subject<(DateTime StartTime, DateTime EndTime)> periodSubject = new();
        private DateTime fromDate;
        private DateTime toDate;
        private bool add24HoursToEndTime;

        public PeriodViewModel()
        {
            // The commands are built first because raise() calls RaiseCanExecuteChanged on all
            // four, which would fail on a null command.
            SetPeriodCommand = new(ExecuteSetPeriod, CanSetPeriod);
            PreviousCommand = new(ExecutePrevious, CanExecutePrevious);
            NextCommand = new(ExecuteNext, CanExecuteNext);
            RequeryCommand = new(ExecuteRequery, CanRequery);

            // Both dates start on today with no time part, so the first range is a single day.
            setFrom(DateTime.Today);
            setTo(DateTime.Today);
            ShowDay = true;
            ShowWeek = true;
            ShowMonth = false;
            ShowQuarter = false;
            Squish = false;
            // This is set after setTo already ran; its setter works the end time out again.
            Add24HoursToEndTime = true;
        }

        /// <summary>
        /// Writes from a binding go through setFrom, so any time part is dropped and startTime
        /// follows, but PeriodChanged is not raised.
        /// </summary>
        public DateTime FromDate
        {
            get => fromDate;
            set => setFrom(value);
        }

        public DateTime ToDate
        {
            get => toDate;
            set => setTo(value);
        }

        public double? TotalHours { get; private set; }

        /// <summary>
        /// Each change goes through raise(), which also re-queries the commands so bound buttons
        /// enable or disable with the flag.
        /// </summary>
        public bool IsWorking
        {
            get => isWorking;
            set
            {
                isWorking = value;
                raise();
            }
        }

        /// <summary>
        /// Show Day Summary Stack Panel
        /// </summary>
        public bool ShowDay { get; set; }

        /// <summary>
        /// Show Week Summary Stack Panel
        /// </summary>
        public bool ShowWeek { get; set; }

        /// <summary>
        /// Show Month Summary Stack Panel
        /// </summary>
        public bool ShowMonth { get; set; }

        /// <summary>
        /// Show Quarter Summary Stack Panel
        /// </summary>
        public bool ShowQuarter { get; set; }

        /// <summary>
        /// Reduce Month, Quarter buttons to fit space
        /// </summary>
        public bool Squish { get; set; }

        /// <summary>
        /// For Benefits
        /// </summary>
        public bool Add24HoursToEndTime
        {
            get => add24HoursToEndTime;
            set
            {
                add24HoursToEndTime = value;
                // The end time is derived from the flag, so it is set again from the to date.
                setTo(toDate);
            }
        }

        /// <summary>
        /// Subscribers get the derived times, not FromDate and ToDate; with Add24HoursToEndTime on,
        /// EndTime is the midnight after ToDate.
        /// </summary>
        public IObservable<(DateTime StartTime, DateTime EndTime)> PeriodChanged => periodSubject.AsObservable();

        /// <summary>
        /// A new range object is built on each read, from the dates rather than the derived times.
        /// </summary>
        public IDateRange DateRange { get => new YummyDateRange(fromDate, toDate); }

        public DelegateCommand<string> PreviousCommand { get; private set; }

        public DelegateCommand<string> NextCommand { get; private set; }

        public DelegateCommand<string> SetPeriodCommand { get; private set; }

        public DelegateCommand CancelLoadCommand { get; private set; }

        public DelegateCommand RequeryCommand { get; private set; }

        private async void ExecuteCancel()
        {
        }

        private bool CanExecuteCancel()
        {
            return isWorking;
        }

        private async void ExecuteSetPeriod(string period)
        {
            // A busy state or a null parameter returns without changing the range or publishing;
            // CanSetPeriod already blocks the busy case for bound controls.
            if(isWorking || period == null)
            {
                return;
            }
            
            // Anchored on ToDate: if ToDate is a Wednesday, the loop steps back two days to
            // Monday, and the range becomes that Monday through the Sunday six days later.
            if(period == "week")
            {
                DateTime fromDay = toDate.Date;
                while(fromDay.DayOfWeek!=DayOfWeek.Monday)
                {
                    fromDay = fromDay.AddDays(-1);
                }
                setFrom(fromDay);
                setTo(fromDate.AddDays(6));
            }
            else if(period == "month")
            {
                // Change FromDate to first in month and ToDate to first in month + 1 month - 1 day
                DateTime firstDay = fromDate.Date;
                // Only year and month of FromDate are kept, so a from date on the 17th gives the
                // 1st; adding a month and taking off a day then yields the month's last day, 28th
                // to 31st as needed.
                DateTime firstOfMonth = new DateTime(firstDay.Year, firstDay.Month, 1);
                DateTime lastDayOfMonth = firstOfMonth.AddMonths(1).AddDays(-1);
                setFrom(firstOfMonth);
                setTo(lastDayOfMonth);
            }
            else if(period == "quarter")
            {
                // The quarter is picked from ToDate, not FromDate; this local holds ToDate's date
                // and hides the field inside this branch.
                DateTime fromDate = toDate.Date;
                var (startOfQuarter, endOfQuarter) = YummyYear.GetQuarter(fromDate);
                setFrom(startOfQuarter.Date);
                setTo(endOfQuarter.Date);
            }
            else
            {
                // Any other string, such as a day choice, keeps FromDate and pulls ToDate onto it,
                // leaving a one-day range.
                setTo(fromDate);
            }

            // Published after both setters have run, so the pair reflects the new endTime rule as
            // well.
            periodSubject.OnNext((startTime, endTime));

        }

        private bool CanSetPeriod(string period)
        {
            return !isWorking;
        }

        /// <summary>
        /// No busy or null check here; the bound command relies on CanExecutePrevious, and a null
        /// period falls through to the one-day shift.
        /// </summary>
        private void ExecutePrevious(string period)
        {
            if(period == "quarter")
            {
                // Change FromDate and ToDate to previous quarter
                var (startOfQuarter, endOfQuarter) = YummyYear.GetQuarter(fromDate.AddMonths(-3));
                setFrom(startOfQuarter.Date);
                setTo(endOfQuarter.Date);
            }
            else if(period == "month")
            {
                // AddMonths clamps the day, e.g. the 31st moved into a 30-day month becomes the
                // 30th, but only year and month are used afterwards.
                var firstDay = fromDate.Date.AddMonths(-1);
                var firstOfMonth = new DateTime(firstDay.Year, firstDay.Month, 1);
                var lastDayOfMonth = firstOfMonth.AddMonths(1).AddDays(-1);
                // Change FromDate to previous month
                setFrom(firstOfMonth);
                setTo(lastDayOfMonth);
            }
            else
            {
                // "week" moves both ends by seven days and every other value by one; the range's
                // length is kept, so a month-long range moved by a day stays a month long.
                double change = 0;
                change = period == "week" ? -7 : -1;
                // Change FromDate and ToDate to previous week/day
                setFrom(fromDate.AddDays(change));
                setTo(toDate.AddDays(change));
            }

            // Publishes the shifted times.
            periodSubject.OnNext((startTime, endTime));
        }

        private bool CanExecutePrevious(string period)
        {
            return !isWorking;
        }

        private void ExecuteNext(string period)
        {
            if(period == "quarter")
            {
                // Next quarter comes from GetQuarter on a date three months after FromDate.
                var (startOfQuarter, endOfQuarter) = YummyYear.GetQuarter(fromDate.AddMonths(3));
                setFrom(startOfQuarter.Date);
                setTo(endOfQuarter.Date);
            }
            else if(period == "month")
            {
                // Change FromDate to next month
                var firstDay = fromDate.Date.AddMonths(1);
                var firstOfMonth = new DateTime(firstDay.Year, firstDay.Month, 1);
                var lastDayOfMonth = firstOfMonth.AddMonths(1).AddDays(-1);
                setFrom(firstOfMonth);
                setTo(lastDayOfMonth);
            }
            else
            {
                // Same shift as ExecutePrevious with the sign reversed: seven days for "week", one
                // for anything else.
                double change = 0;
                change = period == "week" ? 7 : 1;
                // Change FromDate and ToDate to next day/week
                setFrom(fromDate.AddDays(change));
                setTo(toDate.AddDays(change));
            }

            periodSubject.OnNext((startTime, endTime));
        }

        private bool CanExecuteNext(string period)
        {
            return !isWorking;
        }

        private void ExecuteRequery()
        {
            // Publishes the current times unchanged so subscribers can reload the same period.
            periodSubject.OnNext((startTime, endTime));
        }

        private bool CanRequery()
        {
            return !isWorking;
        }


        /// <summary>
        /// Every Can* method returns !isWorking, so all four commands are re-queried whenever
        /// IsWorking changes.
        /// </summary>
        private void raise()
        {
            OnPropertyChanged("IsWorking");
            PreviousCommand.RaiseCanExecuteChanged();
            NextCommand.RaiseCanExecuteChanged();
            SetPeriodCommand.RaiseCanExecuteChanged();
            RequeryCommand.RaiseCanExecuteChanged();
        }

        private void setFrom(DateTime date)
        {
            // Dropping the time makes the start of the range a midnight.
            fromDate = date.Date;
            // The copy keeps the ticks but sets the kind to Unspecified, so a Local or Utc kind
            // from the input date is not passed on in startTime.
            startTime = new DateTime(fromDate.Ticks, DateTimeKind.Unspecified);
            OnPropertyChanged(nameof(FromDate));
        }

        private void setTo(DateTime date)
        {
            toDate = date.Date;
            // With the flag on, a to date of day D gives an endTime of midnight starting day D+1,
            // so the whole to day lies before it; with it off, endTime is the midnight starting
            // day D.
            if (Add24HoursToEndTime)
            {
                endTime = new DateTime(toDate.AddHours(24).Ticks, DateTimeKind.Unspecified);
            }
            else
            {
                endTime = new DateTime(toDate.Ticks, DateTimeKind.Unspecified);
            }
            OnPropertyChanged(nameof(ToDate));
        }

        /// <summary>
        /// Set From and To dates without raising PeriodChanged
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        public void SetPeriod(DateTime from, DateTime to)
        {
            // From is set before to, and nothing is published; a later RequeryCommand sends the
            // new times.
            setFrom(from);
            setTo(to);
        }
    }
}
