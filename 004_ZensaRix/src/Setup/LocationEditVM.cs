/*
 * Holds an editable copy of one Location for a setup screen. The constructor copies each field
 * into notifying properties, and each setter re-raises the values derived from it (title,
 * validation message, timezone) and re-queries SaveCommand. ToInstance builds a new Location from
 * the current values. No field stores the timezone: it is looked up from the Australian state list
 * by the selected state's short name whenever it is needed. The Archived flag decides which
 * archive action is available, and RecoverFromBackup pushes the base class's backup copy back
 * through the same setters.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Yummy.List;

namespace ZensaRix.Setup
{
    public class LocationEditVM : SetupEditVMBase<Location>
    {
        private int locationId;
        private string locationName;
        private string selectedState;
        private string region;
        private string orgCode;
        private string costCentreCode;
        /// <summary>
        /// Backs IsEditable. The constructor sets it to true and RecoverFromBackup sets it to
        /// false.
        /// </summary>
        private bool editable;

        /// <summary>
        /// The base constructor runs first, and the setters used below call
        /// SaveCommand.RaiseCanExecuteChanged, so SaveCommand must already exist when the base
        /// constructor returns. loc must not be null. Each value goes through its setter, so every
        /// change notification fires during construction.
        /// </summary>
        public LocationEditVM(Location loc, bool isBlank)
            : base(true, isBlank, true)
        {
            LocationId = loc.Id;
            LocationName = loc.LocationName;
            IsEditable = true;
            Archived = loc.Archived;

            // The list is filled before SelectedState is assigned. SelectedState holds a state's
            // short name, which Timezone and ToInstance match against ShortName.
            StatesList = new ObservableCollection<State>(State.GetAustralianStates());
            SelectedState = loc.State;
            Region = loc.Region;
            OrgCode = loc.OrgCode;
            CostCentreCode = loc.CostCentreCode;
        }

        //========================================================
        public override string EntityTitle
        {
            // Recomputed on every read. The LocationName and OrgCode setters both raise
            // EntityTitle, so the title follows either field.
            get { return Location.GetDisplayName(LocationName, OrgCode); }
        }

        public override int EntityIdDisplay
        {
            get { return LocationId; }
        }

        public string Message
        {
            get
            {
                // Null means the name is valid. Text is returned for a null or blank name, for the
                // placeholder "Fill me", or for a name longer than 50 characters. For example, a
                // 51-character name gives the message and a 50-character name gives null.
                if (string.IsNullOrWhiteSpace(LocationName) || LocationName == "Fill me" || LocationName.Length < 1 || LocationName.Length > 50)
                {
                    return "Enter a valid locationName between 1 and 50 symbols";
                }
                else
                {
                    return null;
                }
            }
        }

        public int LocationId
        {
            get { return locationId; }
            set
            {
                locationId = value;
                // EntityIdDisplay only reads LocationId, so it is raised here as well.
                OnPropertyChanged(nameof(LocationId));
                OnPropertyChanged(nameof(EntityIdDisplay));
            }
        }

        public string LocationName
        {
            get { return locationName; }
            set
            {
                locationName = value;
                OnPropertyChanged(nameof(LocationName));
                OnPropertyChanged(nameof(EntityTitle));
                OnPropertyChanged(nameof(Message));
                SaveCommand.RaiseCanExecuteChanged();
            }
        }

        public string SelectedState
        {
            get { return selectedState; }
            set
            {
                selectedState = value;
                OnPropertyChanged(nameof(SelectedState));
                OnPropertyChanged(nameof(Timezone));
                SaveCommand.RaiseCanExecuteChanged();
            }
        }

        public string Timezone
        {
            get 
            {
                // When no state matches, for example when SelectedState is null or an unknown
                // code, z is null and the null-conditional returns null instead of throwing.
                var z = State.GetAustralianStates().FirstOrDefault(a => a.ShortName == this.SelectedState);
                return z?.Timezone;
            }
        }

        public string Region
        {
            get { return region; }
            set
            {
                region = value;
                OnPropertyChanged(nameof(Region));
                SaveCommand.RaiseCanExecuteChanged();
            }
        }

        public string OrgCode
        {
            get { return orgCode; }
            set
            {
                orgCode = value;
                OnPropertyChanged(nameof(EntityTitle));
                OnPropertyChanged(nameof(OrgCode));
                SaveCommand.RaiseCanExecuteChanged();
            }
        }

        public string CostCentreCode
        {
            get { return costCentreCode; }
            set
            {
                costCentreCode = value;
                OnPropertyChanged(nameof(CostCentreCode));
                SaveCommand.RaiseCanExecuteChanged();
            }
        }
        public override bool IsEditable
        {
            get { return this.editable; }
            protected set { this.editable = value; OnPropertyChanged(nameof(IsEditable)); }
        }

        public ObservableCollection<State> StatesList { get; private set; }
        //========================================================

        protected override bool CanSaveChanges()
        {
            // Adds one rule to the base check: the name must not be null or whitespace. The
            // placeholder and length tests in Message are not part of this result.
            var before = base.CanSaveChanges();

            var checkList = !string.IsNullOrWhiteSpace(LocationName);

            return before && checkList;
        }

        protected override bool GetCanArchive()
        {            
            // For a non-blank, archivable location, exactly one of GetCanArchive and
            // GetCanUnarchive is true, chosen by Archived. A blank entry can do neither.
            return !IsBlank && IsArchivable && !Archived;
        } 

        protected override bool GetCanUnarchive()
        {           
             return !IsBlank && IsArchivable && Archived;
        }

        public override Location ToInstance()
        { 
            // The timezone is found the same way as in the Timezone property, so a state with no
            // match produces a Location with a null timezone.
            return new Location(LocationId, LocationName, State.GetAustralianStates().FirstOrDefault(a => a.ShortName == SelectedState)?.Timezone, Region , SelectedState, OrgCode , CostCentreCode , Archived);
        }

        public override void RecoverFromBackup()
        {
            // The values are restored through the setters, so every field raises its notifications
            // and SaveCommand is re-queried. LocationId keeps its current value.
            var backup = GetBackup();
            Archived = backup.Archived;
            LocationName = backup.LocationName;
            SelectedState = backup.State;
            Region = backup.Region;
            OrgCode = backup.OrgCode;
            CostCentreCode = backup.CostCentreCode;

            // The view becomes read-only afterwards. The notification name RecoverFromBackup
            // matches no property of this class, so only listeners that test for that exact name
            // react.
            IsEditable = false;
            OnPropertyChanged("RecoverFromBackup");
        }
    }
}
