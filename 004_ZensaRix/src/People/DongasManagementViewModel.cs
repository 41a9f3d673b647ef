using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Yummy.Types;
using Yummy.Client.UI;
using Yummy.Employees;

namespace ZensaRix.People
{
	/// <summary>
	/// Lists the farm's dongas with their current occupants, and adds or edits a donga: its number,
	/// capacity, rent and bond per occupant. Saving sends the donga on the message stream.
	/// </summary>
	public class DongasManagementViewModel : NavigationViewModelBase
	{
		private readonly IMessageStream messageStream;
		private readonly IDongasQuery dongasQuery;
		private readonly IEmployeeQuery employeeQuery;

		private Donga selectedDonga;
		private int? dongaId;
		private string dongaNumber;
		private int capacity;
		private decimal weeklyRentPerOccupant;
		private decimal defaultBond;
		private string description;
		private int locationId;
		private string message;

		public override string Title { get; protected set; } = "Donga management";

		public DongasManagementViewModel()
		{
		}

		public DongasManagementViewModel(IMessageStream messageStream, IDongasQuery dongasQuery, IEmployeeQuery employeeQuery)
		{
			this.messageStream = messageStream;
			this.dongasQuery = dongasQuery;
			this.employeeQuery = employeeQuery;
			NewCommand = new DelegateCommand(ExecuteNew);
			SaveCommand = new DelegateCommand(ExecuteSave, CanSave);
		}

		public ObservableCollection<Donga> Dongas { get; } = new ObservableCollection<Donga>();
		public ObservableCollection<EmployeeSummary> Occupants { get; } = new ObservableCollection<EmployeeSummary>();

		public DelegateCommand NewCommand { get; private set; }
		public DelegateCommand SaveCommand { get; private set; }

		/// <summary>
		/// Selecting a donga loads it into the editor and lists who lives in it now.
		/// </summary>
		public Donga SelectedDonga
		{
			get => selectedDonga;
			set
			{
				selectedDonga = value;
				OnPropertyChanged(nameof(SelectedDonga));
				LoadEditor(value);
				_ = LoadOccupantsAsync(value);
			}
		}

		public bool IsNew => dongaId == null;
		public string DongaNumber { get => dongaNumber; set { dongaNumber = value; OnPropertyChanged(nameof(DongaNumber)); SaveCommand?.RaiseCanExecuteChanged(); } }
		public int Capacity { get => capacity; set { capacity = value; OnPropertyChanged(nameof(Capacity)); SaveCommand?.RaiseCanExecuteChanged(); } }
		public decimal WeeklyRentPerOccupant { get => weeklyRentPerOccupant; set { weeklyRentPerOccupant = value; OnPropertyChanged(nameof(WeeklyRentPerOccupant)); } }
		public decimal DefaultBond { get => defaultBond; set { defaultBond = value; OnPropertyChanged(nameof(DefaultBond)); } }
		public string Description { get => description; set { description = value; OnPropertyChanged(nameof(Description)); } }
		public string Message { get => message; set { message = value; OnPropertyChanged(nameof(Message)); } }

		public override void OnNavigatedTo()
		{
			base.OnNavigatedTo();
			_ = LoadAsync();
		}

		public async Task LoadAsync()
		{
			if (dongasQuery == null)
				return;
			var keep = selectedDonga?.DongaId;
			Dongas.Clear();
			foreach (var donga in (await dongasQuery.GetDongasAsync()).OrderBy(a => a.DongaNumber))
				Dongas.Add(donga);
			SelectedDonga = Dongas.FirstOrDefault(a => a.DongaId == keep);
		}

		private async Task LoadOccupantsAsync(Donga donga)
		{
			Occupants.Clear();
			if (donga == null || dongasQuery == null)
				return;
			var occupants = await dongasQuery.GetDongaOccupants(donga.DongaId);
			// A later selection may have replaced this one while the occupants loaded.
			if (!ReferenceEquals(donga, selectedDonga))
				return;
			foreach (var occupant in occupants)
				Occupants.Add(occupant);
		}

		/// <summary>
		/// A new donga starts empty and takes the location of the donga selected before it, if any.
		/// </summary>
		private void LoadEditor(Donga donga)
		{
			dongaId = donga?.DongaId;
			DongaNumber = donga?.DongaNumber;
			Capacity = donga?.Capacity ?? 0;
			WeeklyRentPerOccupant = donga?.WeeklyRentPerOccupant ?? 0;
			DefaultBond = donga?.DefaultBond ?? 0;
			Description = donga?.Description;
			if (donga != null)
				locationId = donga.LocationId;
			OnPropertyChanged(nameof(IsNew));
		}

		private void ExecuteNew()
		{
			SelectedDonga = null;
		}

		private bool CanSave() => !string.IsNullOrWhiteSpace(DongaNumber) && Capacity > 0;

		/// <summary>
		/// A new donga goes with id 0 for the server to number; then the list is reloaded.
		/// </summary>
		private async void ExecuteSave()
		{
			var donga = new Donga(dongaId ?? 0, DongaNumber.Trim(), Capacity, WeeklyRentPerOccupant, DefaultBond, Description, locationId);
			Message = "Saving...";
			var result = await messageStream.SendAsync(new DongaAddOrUpdateCommand(Guid.NewGuid(), donga));
			if (!result.Success)
			{
				Message = result.Message;
				return;
			}
			Message = "Saved";
			await LoadAsync();
		}
	}
}
