/*
 * Holds the maximum-hours setting and publishes requests to search for, or match, timesheet
 * records past that limit. The value is read from the user config with a default of 20 hours, and
 * kept both as a nullable number and as one-decimal text. QueryCommand and MatchCommand are both
 * enabled only when the value parses and no run is in progress. Each run saves the value to
 * config, emits it as a whole number on its subject, and shows a timed status message. The
 * subjects' subscribers do the actual work.
 */
using Prism.Commands;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using Yummy.Work;
using Yummy.Types;
using System;
using Yummy.App;
using System.Threading.Tasks;

namespace ZensaRix.Work.Timesheet
{
    /// <summary>
    /// This view model locates timesheet records which must be clockedoff.
    /// </summary>
    public class FunctionMidnightViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// Config key read in setDefaults and written by both commands before they emit.
        /// </summary>
        public const string MidnightClockoffMaxHours = "MidnightClockoff.MaxHours";

        // data
        private readonly FarmAppSettings appSettings;
        private readonly IMessageStream messageStream;

        private readonly IAppConfig localUserConfig;

        private bool isDisposed;
        private string maximumHoursText;
        private double? maximumHours;
        /// <summary>
        /// Changed only through setDefaults and Load; WorkDate exposes it read-only.
        /// </summary>
        private DateTime workDate;
        private string message;
        private bool isWorking;

        // subjects
        private Subject<int> querySubject = new Subject<int>();
        private Subject<int> matchSubject = new Subject<int>();

        #region Constructors and destructor

        /// <summary>
        /// Use this constructor when the view model is used in the WPF designer
        /// </summary>
        public FunctionMidnightViewModel()
        {
            // The commands must exist before setDefaults runs, because setDefaults reaches
            // raise(), which calls RaiseCanExecuteChanged on both.
            QueryCommand = new DelegateCommand(ExecuteQuery, CanQuery);
            MatchCommand = new DelegateCommand(ExecuteMatch, CanQuery);
            setDefaults(DateTime.Today);
            message = "Error: An error occured while sending the request. If you want to send the request properly, you should get serious about it.";
        }

        /// <summary>
        /// Use this constructor when the view model is created with its services
        /// </summary>
        public FunctionMidnightViewModel(IMessageStream stream, FarmAppSettings appSettings, IAppConfig localUserConfig)
        {
            messageStream = stream;
            this.appSettings = appSettings;
            this.localUserConfig = localUserConfig;

            QueryCommand = new DelegateCommand(ExecuteQuery, CanQuery);
            MatchCommand = new DelegateCommand(ExecuteMatch, CanQuery);
            setDefaults(DateTime.Today);
            raise();
        }

        #endregion

        #region Public properties

        public string MaximumHoursText
        {
            get { return maximumHoursText; }            
            set { setMaximumHoursText(value); }
        }
        public DateTime WorkDate
        {
            get { return workDate; }            
        }

        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                RaisePropertyChanged(nameof(Message));
                RaisePropertyChanged(nameof(GotMessage));                                
            }
        }
        public bool GotMessage
        {
            get { return !string.IsNullOrEmpty(message); }
        }

        public bool IsWorking
        {
            get { return isWorking; }
            set { isWorking = value; RaisePropertyChanged(nameof(IsWorking)); }
        }
        #endregion

        #region Observables

        /// <summary>
        /// AsObservable hides the subject so subscribers cannot push values themselves.
        /// </summary>
        public IObservable<int> RunQuery
        {
            get { return querySubject.AsObservable(); }
        }
        public IObservable<int> RunMatch
        {
            get { return matchSubject.AsObservable(); }
        }
        #endregion

        public DelegateCommand MatchCommand { get; private set; }
        public DelegateCommand QueryCommand { get; private set; }
        private async void ExecuteQuery()
        {
            // These guards repeat CanQuery, so an Execute call that bypasses CanExecute still does
            // nothing while a run is active or the text is unparsable.
            if (IsWorking)
                return;

            if (!maximumHours.HasValue)
                return;

            IsWorking = true;
            Message = "Searching ...";
            raise();

            localUserConfig.Set(MidnightClockoffMaxHours, maximumHours.Value);

            // The value is truncated before it is emitted: 20.7 hours goes out as 20.
            querySubject.OnNext((int)maximumHours.Value);

            // IsWorking blocks both commands for 2 s. The searching message stays another second
            // and is then cleared.
            await Task.Delay(2000);
            IsWorking = false;
            raise();

            await Task.Delay(1000);
            Message = null;
            raise();
        }
        private bool CanQuery()
        {
            if (IsWorking)
                return false;

            if (!maximumHours.HasValue)
                return false;

            return true;
        }
        /// <summary>
        /// Mirrors ExecuteQuery but emits on RunMatch and shows Matched for 800 ms after the 2 s
        /// working period.
        /// </summary>
        private async void ExecuteMatch()
        {
            if (IsWorking)
                return;
            if (!maximumHours.HasValue)
                return;

            IsWorking = true;
            Message = "Matching ...";
            raise();

            localUserConfig.Set(MidnightClockoffMaxHours, maximumHours.Value);

            matchSubject.OnNext((int)maximumHours.Value);

            await Task.Delay(2000);
            IsWorking = false;
            Message = "Matched";
            raise();

            await Task.Delay(800);
            Message = null;
            raise();
        }

        /// <summary>
        /// Unlike setDefaults, this changes only the date and keeps the current maximum-hours text.
        /// </summary>
        public void Load(DateTime workDate)
        {
            this.workDate = workDate;
            RaisePropertyChanged(nameof(WorkDate));
            raise();
        }

        private void setDefaults(DateTime day)
        {
            // automatic clockoff parameters
            double? maxHours = localUserConfig?.GetDouble(MidnightClockoffMaxHours);

            // A missing setting, or a null config service, gives 20 hours.
            setMaximumHours(maxHours ?? 20.0);

            workDate = day;
            RaisePropertyChanged(nameof(WorkDate));
        }

        private void setMaximumHours(double? time)
        {
            maximumHours = time;

            maximumHoursText = maximumHours.HasValue ? maximumHours.Value.ToString("0.0") : "";
            raise();
        }

        /// <summary>
        /// Attempt to parse text into a number of hours. If failure then clear the value.
        /// </summary>
        private void setMaximumHoursText(string stime)
        {
            float time;
            // Parsing uses the current culture. Failure clears the value and disables both
            // commands. Success redisplays with one decimal, so 18 becomes 18.0.
            if (float.TryParse(stime, out time))
                maximumHours = time;
            else
                maximumHours = null;

            maximumHoursText = maximumHours == null ? null : maximumHours.Value.ToString("0.0");
            raise();
        }
        private void raise()
        {
            RaisePropertyChanged(nameof(MaximumHoursText));
            QueryCommand.RaiseCanExecuteChanged();
            MatchCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Repeat calls do nothing. Each subject is completed for its subscribers before it is
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
                return;
            isDisposed = true;
            querySubject.OnCompleted();
            querySubject.Dispose();

            matchSubject.OnCompleted();
            matchSubject.Dispose();
        }
    }
}
