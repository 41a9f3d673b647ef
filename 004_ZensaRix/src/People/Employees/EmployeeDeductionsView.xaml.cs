/*
 * Lists an employee's deduction accounts, shows the transactions of the one selected and edits
 * them, sending open, adjust, close and delete commands through a message stream. Load fetches the
 * accounts and, once, the pay item types, then filterAccounts decides which accounts are listed.
 * Selecting an account fills the editor fields through LoadSelected. On success, save reloads
 * everything, while close and delete update the list in place. The fields isAdding and loadingId
 * gate selection changes and load results that arrive late.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Yummy.Employees;

using ZensaRix.Payroll;
using Yummy.Payroll;
using Yummy.Types;
using System.Collections.ObjectModel;
using Talredex;


namespace ZensaRix.People.Employees
{
    /// <summary>
    /// Interaction logic for EmployeeDeductionsView.xaml
    /// </summary>
    public partial class EmployeeDeductionsView : System.Windows.Controls.UserControl
    {
        public EmployeeDeductionsView()
        {
            InitializeComponent();
        }

    }

    public class EmployeeDeductionsVM : BindableBase
	{

		public EmployeeDeductionsVM(IEmployeeQuery employeeQuery, IPayslipQuery payrollQuery, IMessageStream mediator)
		{
			this.employeeQuery = employeeQuery;
			this.payrollQuery = payrollQuery;
			this.mediator = mediator;

			Accounts = new ObservableCollection<EmployeeAccountVM>();
			Transactions = new ObservableCollection<EmployeeAccountTransaction>();

			AddCommand = new DelegateCommand(ExecuteAdd);
			ClearCommand = new DelegateCommand(ExecuteClear);
			DeleteCommand = new DelegateCommand(ExecuteDelete);
			CloseAccountCommand = new DelegateCommand(ExecuteCloseAccount);
			SaveCommand = new DelegateCommand(ExecuteSave);
		}


		private IEmployeeQuery employeeQuery;
		private IPayslipQuery payrollQuery;
		private IMessageStream mediator;
		private int? employeeId;
		/// <summary>
		/// Holds the employee whose load is in flight. Load compares against it after awaiting, so
		/// a result for an earlier employee, or one cleared meanwhile, is dropped.
		/// </summary>
		private int? loadingId;

		private EmployeeAccountVM? selectedAccount;
		public EmployeeAccountVM? SelectedAccount
		{
			get { return selectedAccount; }
			set
			{
				// While adding, list selection is ignored so the new-account editor is not
				// overwritten.
				if ( isAdding )
					return;

				selectedAccount = value;
				this.RaisePropertyChanged(nameof(SelectedAccount));

				// Transactions is rebuilt from the selected account each time and stays empty when
				// nothing is selected.
				Transactions.Clear();
				if ( selectedAccount is not null )
				{
					foreach ( var at in selectedAccount.Account.Transactions )
						Transactions.Add(at);

					LoadSelected(selectedAccount.Account);
				}
			}
		}

		public List<EmployeeAccountVM>? allAccounts { get; private set; }
		public ObservableCollection<EmployeeAccountVM> Accounts { get; private set; }
		public ObservableCollection<EmployeeAccountTransaction> Transactions { get; private set; }
		public List<PayslipItemType> PayTypes { get; private set; }

		private List<PayslipItemType>? allPayTypes;
		
		private string? statusMessage;
		public string StatusMessage
		{
			get => statusMessage;
			private set
			{
				// A null value falls back to "Accounts", so clearing the status shows that
				// default.
				statusMessage = value ?? "Accounts";
				RaisePropertyChanged(nameof(StatusMessage));
			}
		}

		private bool isAdding = false;
		public bool IsAdding
		{
			get => isAdding;
			private set
			{
				isAdding = value;
				RaisePropertyChanged(nameof(IsAdding));
				RaisePropertyChanged(nameof(IsEditorOpen));
			}
		}

		private bool isEditing = false;
		public bool IsEditing
		{
			get => isEditing;
			private set
			{
				isEditing = value;
				RaisePropertyChanged(nameof(IsEditing));
				RaisePropertyChanged(nameof(IsEditorOpen));
			}
		}

		public bool IsEditorOpen => isEditing || isAdding;

		public bool IsVirtual => (this.selectedAccount is null) ? false : this.selectedAccount!.IsVirtual;

		/// <summary>
		/// Example: a non-virtual account with balance 0 gives true, and one with balance 15.50
		/// gives false.
		/// </summary>
		public bool GoodToClose => (this.selectedAccount is null) ? false : !this.selectedAccount!.IsVirtual && selectedAccount.Balance <= 0;
		
		private bool showAll = false;
		public bool ShowAll
		{
			get => showAll;
			set
			{
				showAll = value;
				RaisePropertyChanged(nameof(ShowAll));
				// Refilters the cached allAccounts; no query is made.
				this.filterAccounts();
			}
		}

		public async Task Load(int employeeId)
		{
			Clear();
			loadingId = employeeId;
			StatusMessage = $"Loading {employeeId}";

			// The accounts query is started first so it can proceed while pay types are fetched.
			var accountsTask = employeeQuery.GetAccounts(employeeId);

			// Pay types are fetched only while PayTypes is still null; later loads reuse them.
			if ( PayTypes is null )
			{
				var payTypesResult = await payrollQuery.GetPayslipItemTypes();
				if ( payTypesResult.Success )
				{
					allPayTypes = payTypesResult.Result;
					// Only non-archived types with Ids from 200 to 299 are offered. For example,
					// 220 is kept and 150 is dropped.
					PayTypes = allPayTypes.Where(a=>!a.Archived).Where(a => a.Id >= 200 && a.Id <= 299).ToList();
				}
				else
				{
					StatusMessage = "load failed";
					return;
				}
				this.RaisePropertyChanged(nameof(PayTypes));
			}

			var R = await accountsTask;

			// A Clear or a newer Load during the await changes loadingId, which discards this
			// result.
			if ( employeeId != loadingId )
				return;

			if ( R.FailedOrNull )
			{
				StatusMessage = "load failed";
				return;
			}

			// Set only after a successful load; ReadInput and the reload after saving rely on it.
			this.employeeId = employeeId;

			allAccounts = R.Result.Select(a => new EmployeeAccountVM(a, PayTypes)).ToList();
			filterAccounts();

			StatusMessage = null;

		}

		public void LoadSelected(EmployeeAccount? acc)
		{
			// A null account means adding a new one, which defaults to today's opening date and
			// pay item type 220.
			IsAdding = acc is null;
			IsEditing = acc is not null;
			OpeningDate = acc?.OpeningDate ?? DateTime.Today;
			AccountName = acc?.AccountName;
			StartingBalance = acc?.StartingBalance?.Normalize() ?? null;
			AutoRepayment = acc?.AutoRepayment?.Normalize() ?? 0;
			PayslipDescription = acc?.PayslipDescription;
			PayItemType = acc?.PayItemType ?? 220;
			// The PayItemType setter above overwrote AccountName and PayslipDescription with the
			// type's description, so an existing account's own values are restored here.
			if ( acc is not null )
			{
				AccountName = acc.AccountName;
				PayslipDescription = acc.PayslipDescription;
			}
			ClosingDate = acc?.ClosingDate;
			Closed = acc?.ClosingDate != null;

			this.RaisePropertyChanged(nameof(OpeningDate));
			this.RaisePropertyChanged(nameof(AccountName));
			this.RaisePropertyChanged(nameof(StartingBalance));
			this.RaisePropertyChanged(nameof(AutoRepayment));
			this.RaisePropertyChanged(nameof(PayslipDescription));
			this.RaisePropertyChanged(nameof(PayItemType));

			this.RaisePropertyChanged(nameof(PayItemTypeName));
			this.RaisePropertyChanged(nameof(ClosingDate));
			this.RaisePropertyChanged(nameof(Closed));
			this.RaisePropertyChanged(nameof(IsVirtual));
			this.RaisePropertyChanged(nameof(GoodToClose));
		}
		public DateTime OpeningDate { get; set; }
		public string? AccountName { get; set; }
		public decimal? StartingBalance { get; set; }
		public decimal AutoRepayment { get; set; }
		public string? PayslipDescription { get; set; }

		private int? payItemType;
		public int? PayItemType
		{
			get => payItemType;
			set
			{
				payItemType = value;
				this.RaisePropertyChanged(nameof(PayItemType));
				this.RaisePropertyChanged(nameof(PayItemTypeName));
				// Picking a type copies its description into both AccountName and
				// PayslipDescription. If the Id is not in PayTypes, both become null.
				if ( payItemType.HasValue )
				{
					this.AccountName = this.PayItemTypeName;
					this.PayslipDescription = this.AccountName;
					this.RaisePropertyChanged(nameof(AccountName));
					this.RaisePropertyChanged(nameof(PayslipDescription));
				}
			}
		}
		/// <summary>
		/// Looked up in the filtered PayTypes. It is null before they are loaded or when no type
		/// matches.
		/// </summary>
		public string? PayItemTypeName => this.PayTypes?.FirstOrDefault(a=> a.Id == PayItemType)?.Description;
		public DateTime? ClosingDate { get; set; }
		public bool Closed { get; set; }


		public void Clear()
		{
			// Nulling loadingId makes any Load still awaiting drop its result.
			loadingId = null;
			employeeId = null;
			Accounts.Clear();
			Transactions.Clear();
			SelectedAccount = null;
			ClearEditor();

			StatusMessage = null;
		}

		public void ClearEditor()
		{
			IsAdding = false;
			IsEditing = false;
			OpeningDate = DateTime.Today;
			AccountName = null;
			StartingBalance = null;
			AutoRepayment = 0;
			PayslipDescription = null;
			// Because this goes through the setter, AccountName and PayslipDescription are
			// refilled from type 220's description right after being nulled.
			PayItemType = 220;
			ClosingDate = null;
			Closed = false;

			this.RaisePropertyChanged(nameof(OpeningDate));
			this.RaisePropertyChanged(nameof(AccountName));
			this.RaisePropertyChanged(nameof(StartingBalance));
			this.RaisePropertyChanged(nameof(AutoRepayment));
			this.RaisePropertyChanged(nameof(PayslipDescription));
			this.RaisePropertyChanged(nameof(PayItemType));

			this.RaisePropertyChanged(nameof(ClosingDate));
			this.RaisePropertyChanged(nameof(Closed));
			this.RaisePropertyChanged(nameof(IsVirtual));
			this.RaisePropertyChanged(nameof(GoodToClose));
		}

		public void filterAccounts()
		{
			Accounts.Clear();
			if ( allAccounts is null )
				return;

			// Unless ShowAll is set, virtual and closed accounts are hidden. The newest opening
			// date is listed first.
			var accs = showAll ? allAccounts : allAccounts.Where(a => !a.IsVirtual && !a.Closed);

			foreach ( var ac in accs.OrderByDescending(a => a.Account.OpeningDate).ToList() ) Accounts.Add(ac);
		}

		// COMMANDS
		public DelegateCommand AddCommand { get; private set; }
		public DelegateCommand ClearCommand { get; private set; }
		public DelegateCommand DeleteCommand { get; private set; }
		public DelegateCommand CloseAccountCommand { get; private set; }
		public DelegateCommand SaveCommand { get; private set; }

		// COMMANDS: impl
		private void ExecuteAdd()
		{
			// Selection is nulled before LoadSelected turns adding on, because the setter ignores
			// changes while adding.
			this.SelectedAccount = null;
			LoadSelected(null);
		}

		private void ExecuteClear()
		{
			// The field is set directly so the setter's adding guard lets the null selection
			// through.
			isAdding = false;
			this.SelectedAccount = null;
			ClearEditor();
			StatusMessage = null;
		}

		private async void ExecuteDelete()
		{
			if ( SelectedAccount is not EmployeeAccountVM vm )
				return;

			if ( vm.IsVirtual )
				return;


			var cmd = new DeleteEmployeeAccountCommand(Guid.NewGuid(), vm.Account.AccountId!.Value);

			StatusMessage = "Deleting...";

			var R = await mediator.SendAsync(cmd);

			if ( R.Success )
			{
				this.SelectedAccount = null;
				ClearEditor();
				// On success the entry is removed from both lists locally instead of reloading.
				allAccounts!.Remove(vm);
				Accounts.Remove(vm);
				StatusMessage = null;
			}
			else
				StatusMessage = R.Message;
		}

		private async void ExecuteCloseAccount()
		{

			if ( SelectedAccount is not EmployeeAccountVM vm )
				return;

			if ( vm.IsVirtual )
				return;

			// The close is dated at the account's last payment, or today if there is none.
			var effectiveDate = vm.LastPayment ?? DateTime.Today;
			var cmd = new CloseEmployeeAccountCommand(Guid.NewGuid(), vm.Account.AccountId!.Value, effectiveDate);

			StatusMessage = "Closing...";
			var R = await mediator.SendAsync(cmd);

			if ( R.Success )
			{
				this.SelectedAccount = null;
				ClearEditor();
				// The entry is updated in place from the accepted command rather than by
				// reloading.
				vm.Apply(cmd.Accept());
				StatusMessage = null;
			}
			else
				StatusMessage = R.Message;
		}

		private async void ExecuteSave()
		{
			if ( !IsEditorOpen )
				return;

			var cur = this.SelectedAccount;

			// A virtual entry cannot be edited, only added to.
			if ( IsEditing && cur is not null && cur.IsVirtual )
			{
				StatusMessage = "This is a virtual grouping. You should ADD one.";
				return;
			}

			var (cp, error, acc) = ReadInput();

			if ( !cp )
			{
				StatusMessage = error;
				return;
			}

			IYummyCommand cmd;
			// Adding sends the whole account. Editing sends only the AccountId and the adjustable
			// fields, so name and pay item type changes are not part of an adjustment.
			if ( IsAdding )
				cmd = new OpenEmployeeAccountCommand(Guid.NewGuid(), acc);
			else
				cmd = new AdjustEmployeeAccountCommand(Guid.NewGuid(), acc.AccountId!.Value,
					acc.OpeningDate, acc.StartingBalance,
					acc.AutoRepayment,
					acc.PayslipDescription,
					acc.ClosingDate);

			StatusMessage = "Saving...";

			var R = await mediator.SendAsync(cmd);

			if ( R.Success )
			{
				StatusMessage = null;
				this.ClearEditor();

				// A full reload brings in the saved account. employeeId was already checked by
				// ReadInput.
				await this.Load(this.employeeId!.Value);
			}
			else
			{
				StatusMessage = R.Message;
			}
		}

		private (bool, string?, EmployeeAccount?) ReadInput()
		{
			if ( !this.employeeId.HasValue )
				return (false, "No employee ID??!!", null);

			if ( !this.PayItemType.HasValue )
				return (false, "Select an account!!", null);

			// AccountId comes from the selection, so it is null when adding. Closed is derived
			// from ClosingDate being set.
			return (true, null, new EmployeeAccount(this.SelectedAccount?.Account.AccountId, this.employeeId.Value,
					this.OpeningDate, this.AccountName, this.StartingBalance, this.AutoRepayment,
					this.PayslipDescription, this.PayItemType.Value, this.ClosingDate, this.ClosingDate != null,
			System.DateTimeOffset.Now, null));
		}
	}
}
