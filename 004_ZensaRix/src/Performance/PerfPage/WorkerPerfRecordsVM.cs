/*
 * Backs a history panel that lists the performance events of the workers in one session.
 * LoadSession stores the session and its worker records, SelectWorkers narrows the list to the
 * chosen workers, and Clear resets it. Each of these rebuilds EventRecords through processStats,
 * which needs the session to resolve units. HasOne controls the optional record editor: picking an
 * event loads it into the editor only when exactly one worker is selected, and otherwise the
 * editor is cleared.
 */
using Prism.Commands;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using Yummy.Performance;
using Yummy.Types;
using Yummy.Work;
using Yummy.List;
using System.Collections.Generic;
using Yummy.Central;
using System.Runtime.CompilerServices;
using ZensaRix.Shell;

namespace ZensaRix.Performance.PerfPage
{
    public class WorkerPerfRecordsVM : BindableBase, IWorkerAction, ISessionAction
    {
        private readonly IMessageStream messageStream;
        private readonly IPerfRecordEditor recordEditor;
        private ISessionStats session;
        /// <summary>
        /// Full record list of the loaded session; SelectWorkers falls back to it when the
        /// selection is empty.
        /// </summary>
        private IEnumerable<PerfWorkerPay> sessionRecords;
        /// <summary>
        /// Own copy of the current worker selection, so clearing it leaves sessionRecords intact.
        /// Its first item supplies the Perf that is passed to the editor.
        /// </summary>
        private ObservableCollection<PerfWorkerPay> selectedRecords;
        /// <summary>
        /// Date of the loaded session, used by parseTime as the date part of typed times.
        /// </summary>
        private DateTime workDay;
        private bool hasSession;
        private bool hasOne;
        private string message;
        private PerfEventRecordDisplay selectedEvent;
        private bool isEventSelected;
        public string Title { get; private set; }

        public ObservableCollection<PerfEventRecordDisplay> EventRecords { get; private set; }

        public bool HasSession
        {
            get { return hasSession; }
            set { hasSession = value; RaisePropertyChanged(nameof(HasSession)); }
        }

        public bool HasOne
        {
            get => hasOne;
            set
            {
                hasOne = value; RaisePropertyChanged(nameof(HasOne));
            }
        }
        public string Message
        {
            get => message;
            set { message = value; RaisePropertyChanged(nameof(Message)); }
        }

        public IPerfRecordEditor RecordEditor => recordEditor;

        public PerfEventRecordDisplay SelectedEvent
        {
            get => selectedEvent;
            set
            {
                selectedEvent = value;
                RaisePropertyChanged(nameof(SelectedEvent));
                // Loads the editor only when exactly one worker is selected, because it passes
                // that worker's Perf. A null event or several selected workers clear the editor
                // instead, and with no editor only the flag is reset.
                if (HasOne && selectedEvent != null && recordEditor != null)
                {
                    recordEditor.LoadEvent(selectedEvent, selectedRecords.First().Perf);
                    IsEventSelected = true;
                }
                else if(recordEditor != null)
                {
                    recordEditor.Clear();
                    IsEventSelected = false;
                }
                else
                {
                    IsEventSelected = false;
                }
            }
        }

        /// <summary>
        /// recordEditor is optional; when it is null, setting SelectedEvent only sets
        /// IsEventSelected to false.
        /// </summary>
        public WorkerPerfRecordsVM(IMessageStream messageStream, IActivityQuery activityQuery,
            ILocationQuery locationQuery, IPerfRecordEditor? recordEditor = null)
        {
            this.messageStream = messageStream;
            Title = "History";

            OkCommand = new DelegateCommand(ExecuteOk);

            selectedRecords = new ObservableCollection<PerfWorkerPay>();

            EventRecords = new ObservableCollection<PerfEventRecordDisplay>();

            HasOne = false;

            this.recordEditor = recordEditor;
        }

        public bool IsEventSelected
        {
            get => isEventSelected;
            set
            {
                isEventSelected = value;
                RaisePropertyChanged(nameof(IsEventSelected));
            }
        }

        public DelegateCommand OkCommand { get; private set; }
        /// <summary>
        /// Reads session.SessionId; before LoadSession, or after Clear, the session counts as broken.
        /// </summary>
        async void ExecuteOk()
        {
            if (session == null || session.SessionId == null)
            {
                Message = "this session is old and / or broken.";
                return;
            }
            Message = "OK";
        }

        bool CanExecuteConfirmLunch()
        {
            return true;
        }

        public async Task LoadSession(ISessionStats session, IEnumerable<PerfWorkerPay> sessionRecords)
        {
            // Resets the selected event first, so the editor is cleared before the new session
            // replaces the old one. A null session then throws ArgumentNullException after that
            // reset.
            SelectedEvent = null;
            this.session = session ?? throw new ArgumentNullException(nameof(session));
            workDay = session.WorkDate;

            this.sessionRecords = sessionRecords;
            
            // copy the records to the selectedRecords
            selectedRecords.Clear();
            // Starts with every session record selected, so the first listing covers the whole
            // session.
            foreach (var worker in sessionRecords)
            {
                selectedRecords.Add(worker);
            }

            processStats(selectedRecords);

            HasSession = true;
            // HasOne stays false after loading even when the session has a single worker, so the
            // editor waits for an explicit SelectWorkers call.
            HasOne = false;
            
        }


        bool parseTime(string timestr, out DateTime time)
        {
            // Prefixes the session date, so "07:30" parses as 07:30 on workDay; returns false for
            // text DateTime cannot read.
            return DateTime.TryParse($"{workDay:yyyy-MM-dd} {timestr}", out time);
        }
        string toTimeStr(DateTime time)
        {
            // Formats as 24-hour hours and minutes, e.g. 14:05, which is the time shape parseTime
            // accepts after the date.
            return $"{time:HH:mm}";
        }

        public void SelectWorkers(IEnumerable<PerfWorkerPay> selected)
        {
            SelectedEvent = null;

            // copy the records to the selectedRecords
            selectedRecords.Clear();

            foreach (var worker in selected)
            {
                selectedRecords.Add(worker);
            }


            // calculate aggregate across selected
            processStats(selectedRecords.Count == 0 ? sessionRecords : selectedRecords);
            // An empty selection lists the whole session's events but leaves HasOne false; only a
            // single selected worker enables the editor.
            HasOne = selectedRecords.Count == 1;
        }

        public void Clear()
        {
            // Nulls the session before the processStats call below, so that call finds no session
            // and only empties EventRecords; sessionRecords itself is kept.
            session = null;
            SelectedEvent = null;
            selectedRecords.Clear();
            HasSession = false;
            HasOne = false;
            processStats(sessionRecords);
        }

        // `public void processStats(IEnumerable<PerfWorkerPay> workers)` method is called after loading a session or selecting workers to list their events.
        public void processStats(IEnumerable<PerfWorkerPay> workers)
        {
            // reset the view
            EventRecords.Clear();

            // Without a session there are no units to match against, so the list stays empty.
            if (session != null)
            {
                var units = session.GetUnits();

                // Flattens the events of every given worker and lists them newest first by
                // RecordedAt.
                foreach (var record in workers.SelectMany(a => a.Perf.GetEvents()).OrderByDescending(a => a.RecordedAt))
                {
                    var unit = units.FirstOrDefault(u => u.UnitName == record.UnitName);

                    // Falls back to a case-insensitive name match when no exact match exists.
                    if (unit == null)
                        unit = units.FirstOrDefault(u => u.UnitName.ToLower() == record.UnitName.ToLower());

                    if (unit != null)
                    {
                        EventRecords.Add(new PerfEventRecordDisplay(record, unit));
                    }
                    else
                    {
                        // An event whose unit cannot be found is skipped, and Message keeps only
                        // the last such error.
                        Message = "Error: unit '" + record.UnitName + "' not found";
                    }
                }

            }
        }
    }
}
