/*
 * Backs an employee entitlements screen. Load fetches the employee's entitlement summaries and all
 * of their accrual records, then wraps each summary with a contractor name; selecting an
 * entitlement rebuilds its accrual history with a running balance. The zero and delete-last-zero
 * commands send a message through the message stream after a Yes/No confirmation, then reload
 * through Load and restore the earlier selection by contractor and entitlement type. Export
 * re-queries the accruals and writes them as CSV. Every command depends on employeeId, which Load
 * sets and Clear resets, so each state change re-raises CanExecuteChanged.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using Microsoft.Win32;
using Prism.Commands;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.Payroll;
using Yummy.Types;

namespace ZensaRix.People.Employees
{
    public class EmployeeEntitlementsVM : BindableBase
    {
        private readonly IEmployeeQuery employeeQuery;
        private readonly IMessageStream messageStream;
        private readonly ObservableCollection<EmployeeEntitlementVM> entitlements;
        private readonly ObservableCollection<EmployeeEntitlementAccrualVM> accrualHistory;
        /// <summary>
        /// Employee currently shown. All four commands need this to be non-null, so Load sets it at
        /// its start and Clear nulls it.
        /// </summary>
        private int? employeeId;
        /// <summary>
        /// Employee of the Load in flight. It is compared once the queries return, so a Clear in
        /// the meantime makes that Load discard its results.
        /// </summary>
        private int? loadingId;
        /// <summary>
        /// Incremented by each Load so that only the latest call applies its results, even when the
        /// same employee is loaded twice.
        /// </summary>
        private int loadVersion;
        /// <summary>
        /// Contractors from the last successful Load, kept so the zero and delete commands can
        /// reload with the same list.
        /// </summary>
        private Contractor[] contractors = [];
        private IReadOnlyDictionary<int, string> contractorNames = new Dictionary<int, string>();
        /// <summary>
        /// Every accrual for the employee across all entitlements; RefreshSelectedHistory filters
        /// it for the current selection.
        /// </summary>
        private PayeeAccrualRecordFull[] allAccruals = [];
        private string? statusMessage;
        private EmployeeEntitlementVM? selectedEntitlement;
        private DateTime zeroDate = DateTime.Today;
        private EmployeeEntitlementAccrualVM? lastZeroOperation;

        public EmployeeEntitlementsVM(IEmployeeQuery employeeQuery, IMessageStream messageStream)
        {
            this.employeeQuery = employeeQuery;
            this.messageStream = messageStream;
            entitlements = new ObservableCollection<EmployeeEntitlementVM>();
            accrualHistory = new ObservableCollection<EmployeeEntitlementAccrualVM>();
            // A command's CanExecute is re-evaluated only when RaiseCanExecuteChanged is called,
            // which Load, Clear and the relevant setters do.
            ExportAccrualsCommand = new DelegateCommand(ExecuteExportAccruals, CanExportAccruals);
            ZeroSelectedCommand = new DelegateCommand(ExecuteZeroSelected, CanZeroSelected);
            ZeroAllCommand = new DelegateCommand(ExecuteZeroAll, CanZeroAll);
            DeleteLastZeroCommand = new DelegateCommand(ExecuteDeleteLastZero, CanDeleteLastZero);
        }

        public ObservableCollection<EmployeeEntitlementVM> Entitlements => entitlements;

        public ObservableCollection<EmployeeEntitlementAccrualVM> AccrualHistory => accrualHistory;

        public DelegateCommand ExportAccrualsCommand { get; }

        public DelegateCommand ZeroSelectedCommand { get; }

        public DelegateCommand ZeroAllCommand { get; }

        public DelegateCommand DeleteLastZeroCommand { get; }

        /// <summary>
        /// Setting null shows the idle text "Entitlements", which is how finished operations clear
        /// the status.
        /// </summary>
        public string StatusMessage
        {
            get => statusMessage!;
            private set
            {
                statusMessage = value ?? "Entitlements";
                RaisePropertyChanged(nameof(StatusMessage));
            }
        }

        /// <summary>
        /// Computed from the collection, so code that fills or clears it must raise this
        /// notification itself.
        /// </summary>
        public bool HasEntitlements => entitlements.Count > 0;

        public bool HasAccrualHistory => accrualHistory.Count > 0;

        /// <summary>
        /// Latest zero operation in the selected entitlement's history; setting it re-evaluates the
        /// delete command.
        /// </summary>
        public EmployeeEntitlementAccrualVM? LastZeroOperation
        {
            get => lastZeroOperation;
            private set
            {
                lastZeroOperation = value;
                RaisePropertyChanged(nameof(LastZeroOperation));
                DeleteLastZeroCommand.RaiseCanExecuteChanged();
            }
        }

        public DateTime ZeroDate
        {
            get => zeroDate;
            set
            {
                zeroDate = value;
                RaisePropertyChanged(nameof(ZeroDate));
            }
        }

        /// <summary>
        /// Changing the selection rebuilds the accrual history at once, and that also recomputes
        /// LastZeroOperation.
        /// </summary>
        public EmployeeEntitlementVM? SelectedEntitlement
        {
            get => selectedEntitlement;
            set
            {
                selectedEntitlement = value;
                RaisePropertyChanged(nameof(SelectedEntitlement));
                RefreshSelectedHistory();
                ZeroSelectedCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Clears all state first, then runs both queries one after the other. The results are
        /// applied only if no Clear and no newer Load happened during the awaits.
        /// </summary>
        public async Task Load(int employeeId, IEnumerable<Contractor> contractors)
        {
            Clear();
            this.employeeId = employeeId;
            loadingId = employeeId;
            int version = ++loadVersion;
            StatusMessage = $"Loading {employeeId}";

            ResultMessage<IEnumerable<PayeeEntitlementDisplay>> result = await employeeQuery.GetEmployeeEntitlements(employeeId);
            ResultMessage<IEnumerable<PayeeAccrualRecordFull>> accrualResult = await employeeQuery.GetEmployeeAccruals(employeeId);
            // Here employeeId is the parameter, compared with the field loadingId, which Clear
            // nulls; the version check catches a newer Load of the same employee.
            if (employeeId != loadingId || version != loadVersion) return;

            // On failure the lists stay empty, as Clear left them.
            if (result.FailedOrNull || accrualResult.FailedOrNull)
            {
                StatusMessage = "Load failed";
                return;
            }

            this.contractors = contractors?.ToArray() ?? [];
            // Duplicate contractor ids keep the first name, e.g. two entries with Id 3 give a
            // single key 3.
            contractorNames = this.contractors
                .GroupBy(a => a.Id)
                .ToDictionary(a => a.Key, a => a.First().ContractorName) ?? new Dictionary<int, string>();

            // Sorted by description, with equal descriptions ordered by contractor id.
            foreach (PayeeEntitlementDisplay entitlement in result.Result.OrderBy(a => a.Description).ThenBy(a => a.ContractorId))
            {
                entitlements.Add(new EmployeeEntitlementVM(entitlement, contractorNames));
            }

            // Assigned before SelectedEntitlement below, because setting the selection rebuilds
            // the history from allAccruals.
            allAccruals = accrualResult.Result?.ToArray() ?? [];
            SelectedEntitlement = entitlements.FirstOrDefault();
            StatusMessage = null!;
            RaisePropertyChanged(nameof(HasEntitlements));
            RaisePropertyChanged(nameof(HasAccrualHistory));
            ExportAccrualsCommand.RaiseCanExecuteChanged();
            ZeroSelectedCommand.RaiseCanExecuteChanged();
            ZeroAllCommand.RaiseCanExecuteChanged();
            DeleteLastZeroCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Resets to the no-employee state. Setting SelectedEntitlement to null already empties the
        /// history and LastZeroOperation through RefreshSelectedHistory.
        /// </summary>
        public void Clear()
        {
            employeeId = null;
            loadingId = null;
            entitlements.Clear();
            accrualHistory.Clear();
            SelectedEntitlement = null;
            LastZeroOperation = null;
            contractors = [];
            contractorNames = new Dictionary<int, string>();
            allAccruals = [];
            StatusMessage = null!;
            RaisePropertyChanged(nameof(HasEntitlements));
            RaisePropertyChanged(nameof(HasAccrualHistory));
            ExportAccrualsCommand.RaiseCanExecuteChanged();
            ZeroSelectedCommand.RaiseCanExecuteChanged();
            ZeroAllCommand.RaiseCanExecuteChanged();
            DeleteLastZeroCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Every CanExecute needs a loaded employee; zero-selected also needs a selection, and
        /// delete needs a zero record.
        /// </summary>
        private bool CanExportAccruals()
        {
            return employeeId != null;
        }

        private bool CanZeroSelected()
        {
            return employeeId != null && SelectedEntitlement != null;
        }

        private bool CanZeroAll()
        {
            return employeeId != null;
        }

        private bool CanDeleteLastZero()
        {
            return employeeId != null && LastZeroOperation != null;
        }

        private void ExecuteZeroSelected()
        {
            if (SelectedEntitlement == null) return;
            ExecuteZero(SelectedEntitlement.EntitlementTypeId);
        }

        private void ExecuteZeroAll()
        {
            ExecuteZero(null);
        }

        /// <summary>
        /// A null entitlementTypeId zeroes every entitlement. Otherwise only that type id goes into
        /// the command, without a contractor id.
        /// </summary>
        private async void ExecuteZero(int? entitlementTypeId)
        {
            if (employeeId == null) return;

            // For a single type, the prompt names the selected entitlement's description.
            string? entitlementText = entitlementTypeId != null
                ? SelectedEntitlement?.Description
                : "all entitlements";

            if (MessageBox.Show($"Zero {entitlementText} as of {ZeroDate:dd/MM/yyyy}?", "Zero entitlements", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                return;
            }

            // ZeroDate.Date drops any time part, so the zero is dated to the chosen day.
            ZeroEmployeeEntitlementsCommand command = new ZeroEmployeeEntitlementsCommand(Guid.NewGuid(), employeeId.Value, ZeroDate.Date, entitlementTypeId);
            StatusMessage = "Zeroing...";
            ResultMessage result = await messageStream.SendAsync(command);
            if (result.Success)
            {
                // Captured before Load because Load calls Clear, which nulls SelectedEntitlement.
                int? contractorId = SelectedEntitlement?.ContractorId;
                int? selectedEntitlementTypeId = SelectedEntitlement?.EntitlementTypeId;
                await Load(employeeId.Value, contractors);
                // Restores the earlier selection by contractor and type, or falls back to the
                // first entitlement when that one is gone.
                SelectedEntitlement = Entitlements.FirstOrDefault(a =>
                    a.ContractorId == contractorId &&
                    a.EntitlementTypeId == selectedEntitlementTypeId)
                    ?? Entitlements.FirstOrDefault();
                StatusMessage = null!;
            }
            else
            {
                // On failure nothing is reloaded and the result's message is shown.
                StatusMessage = result.Message;
            }
        }

        /// <summary>
        /// Removes the selected entitlement's latest zero operation, sending its Id with the
        /// employee, contractor and type, then reloads the same way ExecuteZero does.
        /// </summary>
        private async void ExecuteDeleteLastZero()
        {
            if (employeeId == null || SelectedEntitlement == null || LastZeroOperation == null) return;

            if (MessageBox.Show($"Delete the last zero operation for {SelectedEntitlement.Description}?", "Delete zero operation", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                return;
            }

            // Copied into locals because the reload clears the selection before it is restored.
            int contractorId = SelectedEntitlement.ContractorId;
            int entitlementTypeId = SelectedEntitlement.EntitlementTypeId;
            DeleteLastEmployeeEntitlementZeroCommand command = new DeleteLastEmployeeEntitlementZeroCommand(
                Guid.NewGuid(),
                employeeId.Value,
                contractorId,
                entitlementTypeId,
                LastZeroOperation.Id);

            StatusMessage = "Deleting zero...";
            ResultMessage result = await messageStream.SendAsync(command);
            if (result.Success)
            {
                await Load(employeeId.Value, contractors);
                SelectedEntitlement = Entitlements.FirstOrDefault(a => a.ContractorId == contractorId && a.EntitlementTypeId == entitlementTypeId)
                    ?? Entitlements.FirstOrDefault();
                StatusMessage = null!;
            }
            else
            {
                StatusMessage = result.Message;
            }
        }

        /// <summary>
        /// Rebuilds the history for the selected contractor and entitlement type, ordered by
        /// AccrualDate and then Id, summing quantities from zero. For example, quantities 5, 3 and
        /// -8 give balances 5, 8 and 0.
        /// </summary>
        private void RefreshSelectedHistory()
        {
            accrualHistory.Clear();
            LastZeroOperation = null;

            if (SelectedEntitlement == null)
            {
                RaisePropertyChanged(nameof(HasAccrualHistory));
                return;
            }

            decimal runningBalance = 0;
            foreach (var accrual in allAccruals
                .Where(a => a.ContractorId == SelectedEntitlement.ContractorId && a.EntitlementTypeId == SelectedEntitlement.EntitlementTypeId)
                .OrderBy(a => a.AccrualDate)
                .ThenBy(a => a.Id)
                .ToArray())
            {
                runningBalance += accrual.Quantity;
                accrualHistory.Add(new EmployeeEntitlementAccrualVM(accrual, runningBalance));
            }

            // Zero operations are records without a payslip. The latest by date and then Id is
            // chosen, which is the last such row in the ascending history.
            LastZeroOperation = accrualHistory
                .Where(a => a.IsZeroOperation)
                .OrderByDescending(a => a.AccrualDate)
                .ThenByDescending(a => a.Id)
                .FirstOrDefault();

            RaisePropertyChanged(nameof(HasAccrualHistory));
            DeleteLastZeroCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Exports every accrual for the employee, not just the selected entitlement's, and
        /// re-queries them instead of using allAccruals.
        /// </summary>
        private async void ExecuteExportAccruals()
        {
            if (employeeId == null) return;

            StatusMessage = "Exporting...";
            ResultMessage<IEnumerable<PayeeAccrualRecordFull>> result = await employeeQuery.GetEmployeeAccruals(employeeId.Value);
            if (result.FailedOrNull)
            {
                StatusMessage = "Export failed";
                return;
            }

            SaveFileDialog saveDialog = new SaveFileDialog
            {
                AddExtension = true,
                DefaultExt = ".csv",
                Filter = "CSV files (*.csv)|*.csv",
                FileName = $"employee-{employeeId.Value}-accruals.csv"
            };

            // ShowDialog returns a nullable bool, so a cancel or close (false or null) just clears
            // the status.
            if (saveDialog.ShowDialog() != true)
            {
                StatusMessage = null!;
                return;
            }

            try
            {
                // Encoding.UTF8 writes a byte order mark before the text.
                File.WriteAllText(saveDialog.FileName, ToCsv(result.Result), Encoding.UTF8);
                StatusMessage = null!;
                // Opens the saved file with its associated program; UseShellExecute is needed to
                // launch a document path.
                Process.Start(new ProcessStartInfo(saveDialog.FileName)
                {
                    UseShellExecute = true
                });
            }
            catch
            {
                StatusMessage = "Export failed";
            }
        }

        /// <summary>
        /// Builds one header row, then one 14-field row per accrual. The contractor name comes from
        /// the lookup built at Load and is empty when the id is unknown.
        /// </summary>
        private string ToCsv(IEnumerable<PayeeAccrualRecordFull> accruals)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Id,PayslipId,EmployeeId,ContractorId,Contractor,WorkDate,AccrualDate,EntitlementTypeId,Entitlement,Quantity,Rate,ActivityId,LocationId,CreatedAt");
            foreach (PayeeAccrualRecordFull accrual in accruals)
            {
                contractorNames.TryGetValue(accrual.ContractorId, out string? contractorName);
                // Dates use the invariant yyyy-MM-dd form and CreatedAt uses the round-trip "o"
                // form, so the output does not depend on the machine's culture.
                sb.AppendLine(string.Join(",",
                [
                    Csv(accrual.Id),
                    Csv(accrual.PayslipId),
                    Csv(accrual.EmployeeId),
                    Csv(accrual.ContractorId),
                    Csv(contractorName),
                    Csv(accrual.WorkDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
                    Csv(accrual.AccrualDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
                    Csv(accrual.EntitlementTypeId),
                    Csv(accrual.Description),
                    Csv(accrual.Quantity),
                    Csv(accrual.Rate),
                    Csv(accrual.ActivityId),
                    Csv(accrual.LocationId),
                    Csv(accrual.CreatedAt.ToString("o", CultureInfo.InvariantCulture))
                ]));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Null becomes an empty, unquoted field, e.g. a missing PayslipId. Any other value is
        /// converted with the invariant culture, its quotes are doubled and the whole value is
        /// wrapped in quotes, so He said "hi" becomes "He said ""hi""" and 1.5m stays "1.5".
        /// </summary>
        private static string Csv(object? value)
        {
            if (value == null) return "";
            string text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
            return "\"" + text.Replace("\"", "\"\"") + "\"";
        }
    }
}
