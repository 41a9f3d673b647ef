/*
 * Holds the editable values of one Field for a setup list. The constructor copies the field's
 * plain values and resolves its cultivar, grower and location ids against the supplied lists,
 * which then become the choices the view offers. Setters notify bindings, and the setters for
 * values that decide validity also refresh Message and the save command's enabled state.
 * ToInstance builds a new Field from the current values, and RecoverFromBackup reloads them from
 * the base class's backup copy through the same setters.
 */
using CommunityToolkit.Mvvm.Input;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Yummy;
using Yummy.Agronomy;
using Yummy.List;
using Yummy.Client;
using ZensaRix.Setup;

namespace ZensaRix.Agronomy
{
    public class FieldEditViewModel : SetupEditVMBase<Field>
    {
        private int fieldYear;
        private int fieldNumber;
        private Cultivar cultivar;
        private Location location;
        private RunnerGrower grower;
        private int? numPlants;
        private DateTime? plantedAt;
        private string name;

        public override string EntityTitle => DisplayName;
        public override int EntityIdDisplay => FieldNumber;

        public ObservableCollection<Cultivar> Cultivars { get; } = new ObservableCollection<Cultivar>();
        public ObservableCollection<RunnerGrower> Growers { get; } = new ObservableCollection<RunnerGrower>();
        public ObservableCollection<Location> Locations { get; } = new ObservableCollection<Location>();

        /// <summary>
        /// The lookups run on the passed sequences before the collections are replaced, so the
        /// selected objects are instances from those same lists. A null CultivarId or GrowerId
        /// matches nothing and leaves the selection null, and SingleOrDefault throws if two
        /// cultivars or growers share the id. A location uses the first match.
        /// </summary>
        public FieldEditViewModel(Field field, IEnumerable<Location> locations, IEnumerable<Cultivar> cultivars, IEnumerable<RunnerGrower> growers, bool canMigrateFields, bool canEditFields, bool isBeingEdited = false) : base(canEditFields, isBeingEdited, false)
        {
            FieldYear = field.FieldYear;
            FieldNumber = field.FieldNumber;
            Name = field.Name;
            NumPlants = field.NumPlants;

            Cultivar = cultivars.SingleOrDefault(a => field.CultivarId != null && field.CultivarId.Value == a.CultivarGuid);
            Location = locations.FirstOrDefault(a => a.Id == field.Location);
            Grower = growers.SingleOrDefault(a => field.GrowerId != null && a.GrowerGuid == field.GrowerId.Value);
            PlantedAt = field.PlantedAt;

            Locations = new ObservableCollection<Location>(locations);
            Cultivars = new ObservableCollection<Cultivar>(cultivars);
            Growers = new ObservableCollection<RunnerGrower>(growers);
            CanCheck = canMigrateFields;
        }

        /// <summary>
        /// Reports only the first failing check, in the same order CanSaveChanges tests them. For
        /// example, FieldNumber 0 with no cultivar gives the field-number text. Null means every
        /// check here passed.
        /// </summary>
        public string Message
        {
            get
            {
                if (FieldNumber < 1) return "Enter a positive field number";
                else if (Cultivar == null) return "Select a cultivar";
                else if (Location == null) return "Select a location";
                else if (NumPlants == null || NumPlants < 1) return "Enter positive amount of plants";
                else return null;
            }
        }

        public int FieldYear
        {
            get { return fieldYear; }
            set { fieldYear = value; OnPropertyChanged("FieldYear"); }
        }

        public int FieldNumber
        {
            get { return fieldNumber; }
            // DisplayName, EntityTitle and EntityIdDisplay are all derived from the field number,
            // so their bindings are refreshed too.
            set
            {
                fieldNumber = value;
                OnPropertyChanged("FieldNumber");
                OnPropertyChanged("DisplayName");
                OnPropertyChanged("EntityTitle");
                OnPropertyChanged("EntityIdDisplay");
                OnPropertyChanged("Message");
                SaveCommand.RaiseCanExecuteChanged();
            }
        }

        public Cultivar Cultivar
        {
            get { return cultivar; }
            set
            {
                cultivar = value;
                OnPropertyChanged("Cultivar");
                OnPropertyChanged("Message");
                SaveCommand.RaiseCanExecuteChanged();
            }
        }

        public Location Location
        {
            get { return location; }
            set
            {
                location = value;
                OnPropertyChanged("Location");
                OnPropertyChanged("Message");
                SaveCommand.RaiseCanExecuteChanged();
            }
        }

        public RunnerGrower Grower
        {
            get { return grower; }
            // The grower plays no part in validation, so the save state is not refreshed here.
            set { grower = value; OnPropertyChanged("Grower"); }
        }

        public int? NumPlants
        {
            get { return numPlants; }
            set
            {
                numPlants = value;
                OnPropertyChanged("NumPlants");
                OnPropertyChanged("Message");
                SaveCommand.RaiseCanExecuteChanged();
            }
        }

        public DateTime? PlantedAt
        {
            get { return plantedAt; }
            set { plantedAt = value; OnPropertyChanged("PlantedAt"); }
        }

        public string Name
        {
            get { return name; }
            set { name = value; OnPropertyChanged("Name"); OnPropertyChanged("DisplayName"); OnPropertyChanged("EntityTitle"); }
        }

        /// <summary>
        /// Built from the name and fieldNumber backing fields, which is why the Name and
        /// FieldNumber setters raise its change.
        /// </summary>
        public string DisplayName => Field.GetDisplayName(name, fieldNumber); // static member as must be usable before constructed

        /// <summary>
        /// Set once in the constructor from canMigrateFields.
        /// </summary>
        public bool CanCheck { get; private set; }

        private bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            set { isChecked = value; OnPropertyChanged("IsChecked"); }
        }
        /// <summary>
        /// A null NumPlants fails the NumPlants &gt; 0 test because lifted comparisons with null
        /// are false. All four checks must pass before the base class's own condition is consulted.
        /// </summary>
        protected override bool CanSaveChanges()
        {
            return FieldNumber > 0 && Location != null && NumPlants > 0 && Cultivar != null && base.CanSaveChanges();
        }

        /// <summary>
        /// Lets a caller set the check state directly, which still raises the IsChecked change.
        /// </summary>
        public void Tick(bool state)
        {
            IsChecked = state;
        }

        public override Field ToInstance()
        {
            // Missing selections become null ids. The result is a new object built from the
            // backing fields, not the field the view model was created from.
            return new Field(fieldYear, fieldNumber, Cultivar?.CultivarGuid, plantedAt, numPlants, Grower?.GrowerGuid, Location?.Id, name);
        }

        /// <summary>
        /// Each value goes through its property setter, so Message, DisplayName and the save state
        /// refresh as they do for user edits. Ids are resolved against this view model's own
        /// collections, and SingleOrDefault throws on duplicate matches.
        /// </summary>
        public override void RecoverFromBackup()
        {
            FieldNumber = _backupToRecoverFrom.FieldNumber;
            Name = _backupToRecoverFrom.Name;
            Cultivar = Cultivars.SingleOrDefault(a => _backupToRecoverFrom.CultivarId != null && a.CultivarGuid == _backupToRecoverFrom.CultivarId.Value);
            PlantedAt = _backupToRecoverFrom.PlantedAt;
            NumPlants = _backupToRecoverFrom.NumPlants;
            Grower = Growers.SingleOrDefault(a => _backupToRecoverFrom.GrowerId != null && a.GrowerGuid == _backupToRecoverFrom.GrowerId.Value);
            Location = Locations.SingleOrDefault(a => a.Id == _backupToRecoverFrom.Location);
        }
    }
}
