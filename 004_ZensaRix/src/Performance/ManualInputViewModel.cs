/*
 * Lets a user enter weigh-ins by hand: they choose a division, a location and a container type,
 * mark fields, give them kilograms, and one PickerWeighInEvent is sent per selected field over the
 * message stream. Changing the current division or location rebuilds the container list and
 * SelectableFields from the lists copied in the constructor. SetKgs gives every selected field the
 * same weight, while ShareKgs splits a total by plant count; both set unselected fields to zero.
 * Saving first validates the text inputs in readInput, and IsSaving together with
 * RaiseCanExecuteChanged keeps the save command disabled while sends run.
 */
using Prism.Commands;
using Yummy.Agronomy;
using Yummy.App;
using Yummy.List;
using Yummy.Picking;
using Yummy.Types;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;

namespace ZensaRix.Performance
{
    public class ManualInputViewModel : BindableBase
    {
        private readonly IMessageStream mediator;
        private readonly FarmAppSettings farmApp;
        /// <summary>
        /// Date part of every saved weigh-in time; it starts as today and is replaced through
        /// WorkDate or Load.
        /// </summary>
        private DateTime workDate;
        public ObservableCollection<Division> divisions;
        public ObservableCollection<Location> locations;
        /// <summary>
        /// Every container type supplied; containers holds only the subset that is valid for the
        /// current division.
        /// </summary>
        public List<TrayDefinition> trayDefinitions;
        public ObservableCollection<TrayDefinition> containers;
        /// <summary>
        /// All fields, each with its division already resolved from the cultivars; SelectableFields
        /// shows only the subset for the current division and location.
        /// </summary>
        public List<SelectableField> fields;

        public ManualInputViewModel() { }

        public ManualInputViewModel(IMessageStream mediator, IEnumerable<Location> locations, IEnumerable<Division> divisions, IEnumerable<Field> fields, IEnumerable<Cultivar> cultivars, IEnumerable<TrayDefinition> trayDefinitions, FarmAppSettings farmApp)
        {
            this.mediator = mediator;
            this.workDate = DateTime.Today;
            // Divisions with the code GENERAL are left out of the choice list.
            var real_divs = divisions.Where(a => a.DivisionCode != "GENERAL");
            this.divisions = new ObservableCollection<Division>(real_divs);
            this.locations = new ObservableCollection<Location>(locations);
            this.fields = new List<SelectableField>(fields.Select(a => SelectableField.FromField(a, cultivars)));
            SelectableFields = new ObservableCollection<SelectableField>();
            this.farmApp = farmApp;
            this.trayDefinitions = new List<TrayDefinition>(trayDefinitions);
            containers = [];
            DivisionsCV = new ListCollectionView(this.divisions);
            DivisionsCV.CurrentChanged += DivisionsCV_CurrentChanged;
            LocationsCV = new ListCollectionView(this.locations);
            // Both views share one handler, so changing either the division or the location
            // rebuilds the container and field lists.
            LocationsCV.CurrentChanged += DivisionsCV_CurrentChanged;
            ContainersCV = new ListCollectionView(containers);
            IsSaving = false;
            SaveWeighInCommand = new DelegateCommand(ExecuteSaveWeighIn, CanSaveWeighIn);
            SelectAllFieldsCommand = new DelegateCommand<object>(ExecuteSelectAllFields);
            SetKgsCommand = new DelegateCommand(ExecuteSetKgs);
            ShareKgsCommand = new DelegateCommand(ExecuteShareKgs);
        }

        /// <summary>
        /// Clears both lists, then refills containers with trays whose DivisionCode matches the
        /// current division or is null. It then refills SelectableFields with that division's
        /// fields at the current location, sorted by name. With no current division both lists stay
        /// empty; with no location only containers is filled. The same SelectableField objects are
        /// re-added, so their IsSelected and Kgs values carry over when the user returns to an
        /// earlier combination.
        /// </summary>
        private void DivisionsCV_CurrentChanged(object? sender, EventArgs e)
        {
            // Remembers the chosen container before containers is cleared, so the selection can be
            // restored if the same tray is still valid for the new division.
            var srcTray = ContainersCV.CurrentItem as TrayDefinition;

            SelectableFields.Clear();
            containers.Clear();

            var div = DivisionsCV.CurrentItem as Division;
            var loc = LocationsCV.CurrentItem as Location;

            if (div == null)
            {
                return;
            }

            foreach (var tray in trayDefinitions.Where(a => a.DivisionCode == div.DivisionCode || a.DivisionCode == null))
            {
                containers.Add(tray);
            }

            // If the remembered tray is not in the refilled list, MoveCurrentTo leaves no current
            // item, and readInput will then ask for a container.
            ContainersCV.MoveCurrentTo(srcTray);

            if (loc == null)
            {
                return;
            }

            foreach (var fld in fields.Where(a => a.DivisionCode == div.DivisionCode && a.LocationId == loc.Id).OrderBy(f => f.FieldName))
            {
                SelectableFields.Add(fld);
            }
        }

        public DateTime WorkDate
        {
            get
            {
                return workDate;
            }
            set
            {
                workDate = value;
                OnPropertyChanged("WorkDate");
            }
        }

        public ObservableCollection<SelectableField> SelectableFields { get; private set; }

        public ListCollectionView DivisionsCV { get; private set; }

        public ListCollectionView LocationsCV { get; private set; }

        public ListCollectionView ContainersCV { get; private set; }

        private string validationMessage;
        public string ValidationMessage
        {
            get
            {
                return validationMessage;
            }
            set
            {
                validationMessage = value;
                OnPropertyChanged("ValidationMessage");
            }
        }

        private string workTimeText;
        public string WorkTimeText
        {
            get
            {
                return workTimeText;
            }
            set
            {
                workTimeText = value;
                OnPropertyChanged("WorkTimeText");
            }
        }

        private string employeeIdText;
        public string EmployeeIdText
        {
            get
            {
                return employeeIdText;
            }
            set
            {
                employeeIdText = value;
                OnPropertyChanged("EmployeeIdText");
            }
        }

        private string kgsText;
        public string KgsText
        {
            get
            {
                return kgsText;
            }
            set
            {
                kgsText = value;
                OnPropertyChanged("KgsText");
            }
        }

        private bool isSaving;
        public bool IsSaving
        {
            get
            {
                return isSaving;
            }
            set
            {
                isSaving = value;
                OnPropertyChanged("IsSaving");
            }
        }

        public DelegateCommand SaveWeighInCommand { get; private set; }

        public DelegateCommand<object> SelectAllFieldsCommand { get; private set; }

        public DelegateCommand SetKgsCommand { get; private set; }

        public DelegateCommand ShareKgsCommand { get; private set; }

        /// <summary>
        /// readInput runs first; on failure only the message is set and nothing is sent. Otherwise
        /// each selected field gets its own event, sent one after another, with a dot appended to
        /// the message after each send. The weight sent is the container's empty weight plus the
        /// field's Kgs (an empty weight of 0.5 and 12 kg gives 12.5), and the tray list holds only
        /// the container's RangeStart.
        /// </summary>
        private async void ExecuteSaveWeighIn()
        {
            var inp = readInput();
            if(!inp.ok ) 
            {
                ValidationMessage = inp.fail_message;
                return;
            }

            ValidationMessage = "Saving";
            IsSaving = true;
            // Disables the save button while the sends run.
            SaveWeighInCommand.RaiseCanExecuteChanged();

            try
            {
            var selected = SelectableFields.Where(a => a.IsSelected);
            foreach (var f in selected)
            {
                var pwie = new PickerWeighInEvent(
                    Guid.NewGuid(),
                    inp.employeeId,
                    inp.time,
                    farmApp.StationName,
                    f.FieldNumber,
                    null,
                    inp.container.EmptyWeight + f.Kgs,
                    [inp.container.RangeStart],
                    [],
                    40
                );

                await mediator.SendAsync(pwie);
                ValidationMessage += ".";
            }

            // Runs only after every send has succeeded: each visible field is deselected and its
            // kilograms are zeroed, so the next entry starts blank.
            foreach (var f in SelectableFields)
            {
                f.IsSelected = false;
                f.Kgs = 0f;
            }

            ValidationMessage = "Saved";
            // The Saved message stays for five seconds, and IsSaving is still true during that
            // time, so the button stays disabled until the message clears.
            await Task.Delay(5000);
            ValidationMessage = "";
            }
            catch (Exception ex)
            {
                // A failed send stops the loop; events already sent stay sent, and the fields keep
                // their values.
                ValidationMessage = ex.Message;
            }
            finally
            {
                // Runs after both success and failure, so the command is re-enabled either way.
                IsSaving = false;
                SaveWeighInCommand.RaiseCanExecuteChanged();
            }
        }

        private bool CanSaveWeighIn()
        {
            return !IsSaving;
        }

        /// <summary>
        /// The parameter is parsed from its string form, so a bool or the text true or false works,
        /// and anything else does nothing. A null parameter throws at ToString.
        /// </summary>
        private void ExecuteSelectAllFields(object selected)
        {
            var s = bool.TryParse(selected.ToString(), out var sel);
            if (s)
            {
                foreach (var f in SelectableFields)
                {
                    f.IsSelected = sel;
                }
            }
        }

        /// <summary>
        /// Unparsable text counts as 0 kg. Every selected field gets the full amount; for example,
        /// 10 with three fields selected gives 10 kg to each.
        /// </summary>
        private void ExecuteSetKgs()
        {
            if (!float.TryParse(kgsText, out var kgs))
            {
                kgs = 0;
            }

            foreach (var fld in SelectableFields)
            {
                if (fld.IsSelected)
                {
                    fld.Kgs = kgs;
                }
                else
                {
                    fld.Kgs = 0;
                }
            }
        }

        /// <summary>
        /// Splits the total in proportion to plant counts, with kilograms per plant equal to the
        /// total divided by the summed plants. For example, 100 kg over fields of 300 and 100
        /// plants gives 0.25 per plant, so 75 kg and 25 kg. If any selected field lacks a plant
        /// count, the method stops before changing any value.
        /// </summary>
        private void ExecuteShareKgs()
        {
            if (!float.TryParse(kgsText, out var totalKgs))
            {
                totalKgs = 0;
            }

            var ff = SelectableFields.Where(a => a.IsSelected);
            if (ff.Any(a => a.NumPlants == null))
            {
                ValidationMessage = "One of your blocks has no plant count set so we can't determine kg share. Go to Setup. Then restart.";
                return;
            }
            var tt = ff.Sum(a => a.NumPlants!.Value);
            // With no selected fields the sum is 0 and float division gives infinity or NaN, but
            // then no field receives that value.
            var kgsPerPlant = totalKgs / tt;

            foreach (var fld in SelectableFields)
            {
                if (fld.IsSelected)
                {
                    fld.Kgs = kgsPerPlant * fld.NumPlants!.Value;
                }
                else
                {
                    fld.Kgs = 0;
                }
            }
        }

        /// <summary>
        /// Checks the employee ID, the time, the container and then the container kind, in that
        /// order, and returns the first failure message. The time text is appended to workDate
        /// formatted as yyyy-MM-dd, so a bare time such as 14:30 becomes that date at 14:30.
        /// Containers with a TrayType are refused. A successful result always reports one inner
        /// container.
        /// </summary>
        private (bool ok, string fail_message, int employeeId, DateTime time, TrayDefinition container, int noOfInnerContainers) readInput()
        {
            if (!int.TryParse(employeeIdText, out var empId))
            {
                return (false, "bad employee ID", 0, workDate, null!, 0);
            }

            if (!DateTime.TryParse(workDate.ToString("yyyy-MM-dd") + " " + workTimeText, out var time))
            {
                return (false, "don't understand the time", 0, workDate, null!, 0);
            }

            var tt = ContainersCV.CurrentItem as TrayDefinition;
            if (tt == null)
            {
                return (false, "select a container type", 0, workDate, null!, 0);
            }
            if (tt.TrayType != null)
            {
                return (false, "this container supports inner units. we can't handle that yet.", 0, workDate, null!, 0);
            }

            return (true, "", empId, time, tt, 1);
        }

        /// <summary>
        /// Only sets the date; the division, location and field lists are not rebuilt.
        /// </summary>
        public void Load(DateTime workDate)
        {
            WorkDate = workDate;
        }
    }

    /// <summary>
    /// One field as offered for manual entry, carrying the user's selection and kilogram figure;
    /// both raise change notifications for binding.
    /// </summary>
    public class SelectableField : BindableBase
    {
        private bool isSelected;
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public int FieldNumber { get; private set; }

        public string FieldName { get; private set; }

        public int? NumPlants { get; private set; }

        public int LocationId { get; private set; }

        public string DivisionCode { get; private set; }

        private float kgs;
        public float Kgs
        {
            get
            {
                return kgs;
            }
            set
            {
                kgs = value;
                OnPropertyChanged("Kgs");
            }
        }

        /// <summary>
        /// LocationId becomes 0 when the field has no location, and DivisionCode is null when no
        /// cultivar matches CultivarId, so such a field does not appear under any division that has
        /// a non-null code.
        /// </summary>
        public static SelectableField FromField(Field fld, IEnumerable<Cultivar> cultivars)
        {
            return new SelectableField()
            {
                FieldName = fld.DisplayName,
                FieldNumber = fld.FieldNumber,
                NumPlants = fld.NumPlants,
                IsSelected = false,
                LocationId = fld.Location.GetValueOrDefault(),
                DivisionCode = cultivars.Where(c => c.CultivarGuid == fld.CultivarId).Select(a => a.DivisionCode).FirstOrDefault(),
                Kgs = 0,
            };
        }
    }
    
    
}
