/*
 * Backs a view for reviewing employee pay variables as of a date and applying bulk changes to
 * them. Rows come from reportQuery.GetPayVars into payVars and are shown through EmployeesCV, and
 * the view reports its selection through EmployeesSelectedCommand, which keeps a snapshot of it in
 * payVarsSelected. The level-up, basis and clear-custom commands read that snapshot, plus the
 * current item of LevelsCV or BasesCV, and send a command through the mediator. On success they
 * reload the rows, which also clears the selection. Changing AsOfDate triggers a reload, and a
 * version counter lets only the latest of overlapping loads fill the list.
 */
using Talredex.Client;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using Yummy.App;
using Yummy.Employees;
using Yummy.Logging;
using Yummy.Types;


namespace ZensaRix.People.Employees
{
    public class PowerRatesViewModel : BindableBase
    {
        private readonly IMessageStream mediator;
        private readonly IEmployeeQuery employeeQuery;
        private readonly IEmployeeReportQuery reportQuery;
        private readonly ILoggerFacade logger;
        private readonly FarmAppSettings farmApp;


        private string message;
        private IEnumerable<EmployeePayVarsReport> payVarsSelected;
        /// <summary>
        /// Starts from the date five days before today, passed through YummyWeek.GetMondayBack;
        /// every load and every command uses whatever date this holds.
        /// </summary>
        private DateTime asOfDate = YummyWeek.GetMondayBack(DateTime.Today.AddDays(-5));
        private readonly ObservableCollection<EmployeePayVarsReport> payVars = new();
        /// <summary>
        /// Incremented by each LoadPayVars call; a load whose captured value no longer matches
        /// after its await drops its result.
        /// </summary>
        private int loadVersion;
        /// <summary>
        /// Fixed option lists behind LevelsCV and BasesCV; the text of the current item is sent as
        /// is in the level and basis commands.
        /// </summary>
        private List<string> levels = new() { "Level 1", "Level 2", "Level 3", "Level 4", "Level 5" };
        private List<string> bases = new() { "C", "P", "F"};
        public PowerRatesViewModel(IMessageStream mediator, IEmployeeClient employeeQuery, IEmployeeReportQuery reportQuery, FarmAppSettings farmApp, ILoggerFacade logger)
        {
            this.mediator = mediator;
            this.employeeQuery = employeeQuery;
            this.reportQuery = reportQuery;
            this.farmApp = farmApp;
            this.logger = logger;

            EmployeesSelectedCommand = new DelegateCommand<object>(ExecuteEmployeesSelected);
            LevelUpCommand = new DelegateCommand(ExecuteLevelUp);
            SetBasisCommand = new DelegateCommand(ExecuteSetBasis);
            ClearCustomCommand = new DelegateCommand(ExecuteClearCustom);

            // The views wrap the collections themselves, so Clear and Add on the observable
            // payVars show up in EmployeesCV without replacing the view.
            EmployeesCV = new ListCollectionView(payVars);
            LevelsCV = new ListCollectionView(levels);
            BasesCV = new ListCollectionView(bases);

        }
        public DateTime AsOfDate
        {
            get => asOfDate;
            set
            {
                // There is no equality check, so assigning the same date still reloads; the reload
                // is not awaited, so the setter returns before the rows arrive.
                asOfDate = value; 
                RaisePropertyChanged();

                // update the pay vars
                _ = LoadPayVars();
            }
        }

        public string Message
        {
            get => message;
            set { message = value; RaisePropertyChanged(); }
        }
        public ListCollectionView EmployeesCV { get; private set; }
        public ListCollectionView LevelsCV { get; private set; }
        public ListCollectionView BasesCV { get; private set; }

        public DelegateCommand<object> EmployeesSelectedCommand { get; private set; }
        private void ExecuteEmployeesSelected(object param)
        {
            // The parameter must be an IList whose items are all EmployeePayVarsReport, or the
            // cast or Cast throws.
            var list = (System.Collections.IList)param;
            // ToArray freezes the selection, so later changes to the view's selection do not alter
            // what the commands process.
            payVarsSelected = list.Cast<EmployeePayVarsReport>().ToArray();
            Message = $"{payVarsSelected.Count()} selected";
        }

        public DelegateCommand LevelUpCommand { get; private set; }
        private async void ExecuteLevelUp()
        {
            // make sure there are selected employees lined up to process
            if (payVarsSelected is null || payVarsSelected.Count()  == 0)
            {
                Message = "No employees selected";
                return;
            }

            // final list of employee ids
            var employeeIds = payVarsSelected.Select(a => a.EmployeeId).ToArray();

            // get the power level selected
            string powerLevelSelected = LevelsCV.CurrentItem as string;

            // The level comes from the current position of LevelsCV; if nothing is current, "as
            // string" yields null and null is sent.
            var command = new SetEmployeeLevelCommand(Guid.NewGuid(), employeeIds, powerLevelSelected, AsOfDate, false);
            Message = "Saving...";
            var r = await mediator.SendAsync(command);
            if (r.Success)
            {
                Message = "Saved. Reloading...";
                // LoadPayVars sets payVarsSelected to null, so the user must select again before
                // running another command.
                await LoadPayVars();
                // This clears whatever LoadPayVars wrote, including its "Loaded N employees" text.
                Message = null;
            }
            else
            {
                // On failure there is no reload, so the selection stays in place for a retry.
                Message = r.Message;
            }
        }


        public DelegateCommand SetBasisCommand { get; private set; }
        private async void ExecuteSetBasis()
        {
            // make sure there are selected employees lined up to process
            if (payVarsSelected is null || payVarsSelected.Count() == 0)
            {
                Message = "No employees selected";
                return;
            }

            // final list of employee ids
            var employeeIds = payVarsSelected.Select(a => a.EmployeeId).ToArray();

            // get the basis selected
            string basisSelected = BasesCV.CurrentItem as string;

            // Same flow as level-up, using the current item of BasesCV as the basis.
            var command = new SetEmployeeBasisCommand(Guid.NewGuid(), employeeIds, basisSelected, AsOfDate, false);
            Message = "Saving...";
            var r = await mediator.SendAsync(command);
            if (r.Success)
            {
                Message = "Saved. Reloading...";
                await LoadPayVars();
                Message = null;
            }
            else
            {
                Message = r.Message;
            }
        }

        public DelegateCommand ClearCustomCommand { get; private set; }
        private async void ExecuteClearCustom()
        {
            // make sure there are selected employees lined up to process
            if (payVarsSelected is null || payVarsSelected.Count() == 0)
            {
                Message = "No employees selected";
                return;
            }

            // final list of employee ids
            var employeeIds = payVarsSelected.Select(a => a.EmployeeId).ToArray();

            // No option is chosen here; the asOfDate field holds the same value as AsOfDate.
            var command = new ClearCustomRateCommand(Guid.NewGuid(), employeeIds, asOfDate);
            Message = "Saving...";
            var r = await mediator.SendAsync(command);
            if (r.Success)
            {
                Message = "Saved. Reloading...";
                await LoadPayVars();
                Message = null;
            }
            else
            {
                Message = r.Message;
            }
        }


        /// <summary>
        /// Returns true only when this load was not superseded and the query returned a value; a
        /// superseded load returns false without touching Message.
        /// </summary>
        public async Task<bool> LoadPayVars()
        {
            // Emptying the list and the selection at once keeps stale rows from being shown or
            // edited while the query runs.
            payVars.Clear();
            payVarsSelected = null;
            var version = ++loadVersion;

            // load pay vars
            var r = await reportQuery.GetPayVars(asOfDate);
            // A newer load has started since this one; its result takes precedence.
            if (version != loadVersion)
            {
                // A newer call has already cleared the list and owns the result, so this one
                // leaves state alone.
                return false;
            }
            if (r.SuccessWithValue)
            {
                // Cleared again so the collection holds this result alone before it is filled.
                payVars.Clear();
                payVarsSelected = null;
                // Rows with the highest MightLevelUp come first; within a tie, the most DaysWorked
                // come first.
                foreach (var item in r.Result.OrderByDescending(a => a.MightLevelUp).ThenByDescending(a => a.DaysWorked))
                {
                    payVars.Add(item);
                }
                this.Message = $"Loaded {payVars.Count} employees";
            }
            else
            {
                this.Message = r.Message;
            }

            return r.SuccessWithValue;
        }
    }
}
