/*
 * Drives a form for placing one employee in a donga, recording key issue and return dates, and
 * ending that placement. Load fetches the donga list once and then the employee's occupancy
 * record, and either clears the form or copies the record into bindable properties. Property
 * setters notify the view and re-check the commands that depend on them. Save and
 * return-key-and-unassign publish their data through observables for a subscriber to persist, and
 * EmployeeLoaded reports whether Load succeeded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

using Prism.Commands;

using Yummy.Employees;
using Yummy.Types;

namespace ZensaRix.People{
	public class EmployeeAssignmentViewModel:BindableBase{
		private readonly IDongasQuery	query;
		private int?					occupancyId;
		private bool					assigned;
		private bool					assigning;
		private Donga					selectedDonga;
		private DateTime				assignedAt;
		private DateTime?				keyIssuedOn;
		private DateTime?				keyReturnedOn;
		private DateTime?				selectedKeyReturnedOn;
		private bool					finishingOccupancy;
		private bool					rentalAgreementSigned;
		private decimal					moneyOwing;
		private decimal					weeklyRent;
		private ObservableCollection<Donga>	dongas;
		/// <summary>
		/// Occupancy record loaded for the current employee, or null when the employee has none;
		/// GatherData edits this same instance when it is set.
		/// </summary>
		private DongaOccupancyRecord	record;
		private EmployeeSummary			summary;
		private string					message;

		private int? OccupancyId {
			get => occupancyId;
			set {
				occupancyId=value;
				OnPropertyChanged(nameof(OccupancyId));
				StartUnassigningCommand.RaiseCanExecuteChanged();
				SaveCommand.RaiseCanExecuteChanged();
				}
		}

		public bool Assigned {
			get => assigned;
			set {
				assigned = value;
				OnPropertyChanged(nameof(Assigned));
				AssignCommand.RaiseCanExecuteChanged();
			  }
		}

		public bool Assigning {
			get => assigning;
			set {
				assigning=value;
				OnPropertyChanged(nameof(Assigning));
				CancelCommand.RaiseCanExecuteChanged();
			  }
		}

		public Donga SelectedDonga {
			get => selectedDonga;
			set {
				selectedDonga=value;
				OnPropertyChanged(nameof(SelectedDonga));
				// Choosing a donga copies its per-occupant rent into WeeklyRent and overwrites the
				// previous value; setting null leaves the rent unchanged.
				if(selectedDonga!=null)	WeeklyRent=selectedDonga.WeeklyRentPerOccupant;
				SaveCommand.RaiseCanExecuteChanged();

			  }
		}
		/// <summary>
		/// Placeholder kept first in Dongas so the picker has an entry before a real choice is
		/// made; CanSave treats it as no selection.
		/// </summary>
		private Donga mockDonga=new Donga(-1, "Select donga", 0, 0, 0, "This donga is just for selection default purposes", 0);

		public DateTime AssignedAt {
			get => assignedAt; 
			set { 
				assignedAt=value;
				OnPropertyChanged(nameof(AssignedAt)); 
				}
		}

		public DateTime? KeyIssuedOn {
			get => keyIssuedOn;
			set {
				keyIssuedOn=value;
				OnPropertyChanged(nameof(KeyIssuedOn));
				StartUnassigningCommand.RaiseCanExecuteChanged();
			}
		}

		public DateTime? KeyReturnedOn {
			get => keyReturnedOn; 
			set { 
				keyReturnedOn=value; 
				OnPropertyChanged(nameof(KeyReturnedOn));
				StartUnassigningCommand.RaiseCanExecuteChanged();
				}
		}

		public DateTime? SelectedKeyReturnedOn {
			get => selectedKeyReturnedOn; 
			set { 
				selectedKeyReturnedOn=value; 
				OnPropertyChanged(nameof(SelectedKeyReturnedOn));
				ReturnKeyAndUnassignCommand.RaiseCanExecuteChanged();
				}
		}

		public bool FinishingOccupancy {
			get => finishingOccupancy; 
			set { 
				finishingOccupancy=value;
				OnPropertyChanged(nameof(FinishingOccupancy));
				}
		}

		public bool RentalAgreementSigned {get=>rentalAgreementSigned; set{rentalAgreementSigned=value; OnPropertyChanged(nameof(RentalAgreementSigned));}}

		public decimal MoneyOwing {
			get => moneyOwing; 
			set { 
				moneyOwing=value; 
				OnPropertyChanged(nameof(MoneyOwing));
				}
		}

		public decimal WeeklyRent {
			get => weeklyRent; 
			set { 
				weeklyRent=value; 
				OnPropertyChanged(nameof(WeeklyRent));
				}
		}

		public ObservableCollection<Donga>	Dongas {get=>dongas; set {dongas=value; OnPropertyChanged(nameof(Dongas));} }

		public EmployeeSummary Summary { 
			get => summary; 
			private set { 
				summary=value;
				OnPropertyChanged(nameof(Summary));
				}
		}

		public string Message {
			get => message; 
			set { 
				message=value;
				OnPropertyChanged(nameof(Message));
				}
		}

		/// <summary>
		/// The subjects are private and exposed only through AsObservable, so subscribers can
		/// listen but cannot push values.
		/// </summary>
		private readonly Subject<bool>					loadedSubject=new();
		public IObservable<bool>						EmployeeLoaded => loadedSubject.AsObservable();
		private readonly Subject<(int, DateTime)>		unassignedSubject=new();
		public IObservable<(int, DateTime)>				EmployeeUnassigned => unassignedSubject.AsObservable();
		private readonly Subject<DongaOccupancyRecord>	assignedOrUpdatedSubject=new();
		public IObservable<DongaOccupancyRecord>		EmployeeAssignedOrUpdated => assignedOrUpdatedSubject.AsObservable();

		public DelegateCommand	AssignCommand{get;private set;}
		public DelegateCommand	SaveCommand {get;private set;}
		public DelegateCommand	CancelCommand{get;private set;}
		public DelegateCommand	StartUnassigningCommand{get;private set;}
		public DelegateCommand	CancelUnassigningCommand{get;private set;}
		public DelegateCommand	ReturnKeyAndUnassignCommand{get;private set;}
		public DelegateCommand	EditCommand{get;private set;}

		public EmployeeAssignmentViewModel(IDongasQuery dongasQuery){
			query=dongasQuery;
			AssignCommand	=new DelegateCommand(ExecuteAssign, CanAssign);
			StartUnassigningCommand=new DelegateCommand(ExecuteStartUnassigning);
			CancelUnassigningCommand=new DelegateCommand(ExecuteCancelUnassigning);
			ReturnKeyAndUnassignCommand=new DelegateCommand(ExecuteGetKeyAndUnassign, CanGetKeyAndUnassign);
			SaveCommand		=new DelegateCommand(ExecuteSave, CanSave);
			CancelCommand	=new DelegateCommand(ExecuteCancel, CanCancel);
			EditCommand		=new DelegateCommand(ExecuteEdit);
		}
		/// <summary>
		/// Resets the unassign state first so that a half-finished unassign from the previous
		/// employee does not carry over; because the method is async void, failures never reach the
		/// caller and show only as false on EmployeeLoaded.
		/// </summary>
		public async void Load(EmployeeSummary employee){
			SelectedKeyReturnedOn=null;ExecuteCancelUnassigning();
			Summary=employee;
			try{
				// The donga list is fetched only when empty and is then reused for later
				// employees; ReloadDongas refreshes it.
				if(Dongas==null || Dongas.Count == 0){
					List<Donga> list=await query.GetDongasAsync();
					Dongas=new(list);
					Dongas.Insert(0,mockDonga);
					}
				DongaOccupancyRecord? record=await query.GetDongaOccupancyRecordAsync(employee.EmployeeId);
				this.record=record;
				if(record==null){
					Assigned=false;
					Assigning=false;
					Clear();
					}
				else{
					Assigned=true;
					Assigning=false;
					OccupancyId=record.RecordId;
					AssignedAt=record.AssignedAt;
					KeyIssuedOn=record.KeyIssuedOn;
					KeyReturnedOn=record.KeyReturnedOn;
					RentalAgreementSigned=record.RentalAgreementSigned;
					// Single throws when the record's donga is not in the list, which lands in the
					// catch and reports false. SelectedDonga is set before WeeklyRent because its
					// setter overwrites the rent with the donga's default, so assigning the rent
					// afterwards keeps the record's value.
					SelectedDonga=Dongas.Single(a=>a.DongaId==record.DongaId);
					MoneyOwing=record.BondRentToCollect;
					WeeklyRent=record.WeeklyRent;
					}
                loadedSubject.OnNext(true);
            }
            catch { loadedSubject.OnNext(false); }
		}

		private void ExecuteAssign(){
			Assigning = true;
		}

		private bool CanAssign() {
			return !Assigned;
			}

		/// <summary>
		/// Publishes the gathered record to EmployeeAssignedOrUpdated; persisting it is left to the
		/// subscriber.
		/// </summary>
		private void ExecuteSave(){
			DongaOccupancyRecord data=GatherData();
			assignedOrUpdatedSubject.OnNext(data);
			}

		private bool CanSave(){
			return SelectedDonga!=mockDonga && SelectedDonga!=null;
		}

		private void ExecuteGetKeyAndUnassign(){
			// Relies on CanGetKeyAndUnassign having confirmed both values; if either is null,
			// .Value throws InvalidOperationException.
			unassignedSubject.OnNext((OccupancyId!.Value,SelectedKeyReturnedOn!.Value));
			}

		/// <summary>
		/// True only when an occupancy is loaded and the key was issued strictly before the chosen
		/// return date. A return date equal to the issue date gives false, and a later one gives
		/// true.
		/// </summary>
		private bool CanGetKeyAndUnassign(){
			if(!OccupancyId.HasValue) return false;
			if(OccupancyId.HasValue)
				if(KeyIssuedOn.HasValue)
					if(SelectedKeyReturnedOn.HasValue)
						return (KeyIssuedOn.HasValue&&SelectedKeyReturnedOn.HasValue)?KeyIssuedOn.GetValueOrDefault()<SelectedKeyReturnedOn.GetValueOrDefault():false;
			return false;
		}

		private void ExecuteCancelUnassigning(){
			FinishingOccupancy=false;
			}

		private void ExecuteStartUnassigning(){
			FinishingOccupancy=true;
			}

		private void ExecuteEdit(){
			Assigning=true;
			}

		private bool CanCancel(){
			return Assigning;
			}

		private void ExecuteCancel(){
			Assigning=false;
			}

		/// <summary>
		/// Resets the form for an employee with no occupancy. Selecting the placeholder also
		/// replaces WeeklyRent with the placeholder's rent, and AssignedAt defaults to today at
		/// midnight.
		/// </summary>
		private void Clear() {
			OccupancyId=default;
			Assigned=false;
			Assigning=false;
			AssignedAt=DateTime.Now.Date;
			KeyIssuedOn=null;
			KeyReturnedOn=null;
			RentalAgreementSigned=false;
			SelectedDonga=mockDonga;
			MoneyOwing=0;
			}

		private DongaOccupancyRecord GatherData() {
			// A new record takes its rent and bond from the selected donga, not from the
			// WeeklyRent or MoneyOwing properties.
			if(record == null) 
				return new DongaOccupancyRecord(-1,SelectedDonga.DongaId,Summary.EmployeeId,
					AssignedAt,
					null,
					SelectedDonga.WeeklyRentPerOccupant,
					SelectedDonga.DefaultBond,
					RentalAgreementSigned,
					KeyIssuedOn,
					KeyReturnedOn);
			// For an existing record, only the key dates and the agreement flag are copied back
			// onto the loaded instance; donga, AssignedAt and rent stay as loaded.
			record.KeyIssuedOn=KeyIssuedOn;
			record.KeyReturnedOn=KeyReturnedOn;
			record.RentalAgreementSigned=RentalAgreementSigned;
			return record;
			}

		/// <summary>
		/// Refills the existing collection in place and puts the placeholder back at the top. The
		/// query runs before Clear, so a failed fetch leaves the current list as it was; if Load
		/// has not yet filled Dongas, the call throws inside the try and returns false.
		/// </summary>
		public async Task<bool> ReloadDongas(){
			try{
				List<Donga> list=await query.GetDongasAsync();
				Dongas.Clear();
				foreach(Donga donga in list){
					Dongas.Add(donga);
					}
				Dongas.Insert(0,mockDonga);
				return true;
				}
			catch { return false;}
		}

	}
}
