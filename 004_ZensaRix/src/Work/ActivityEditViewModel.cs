/*
 * Holds the edit form state for one timesheet activity. The constructor copies the activity's
 * values into notifying properties, and the form binds to and changes them. ToInstance builds a
 * new TimesheetActivity from the current values, and RecoverFromBackup restores them from the base
 * class's backup copy. Divisions and SystemCodes supply the choices, and Division is always an
 * item of Divisions, matched by code on load and on recovery. CanSaveChanges gates saving, and
 * IsEditable gates editing through the system code and the super-user flag.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Yummy.Types;
using Yummy.Work;
using ZensaRix.Setup;

namespace ZensaRix.Work
{
    public class ActivityEditViewModel : SetupEditVMBase<TimesheetActivity>
    {
        /// <summary>
        /// Fixed at construction; together with SystemCode it decides IsEditable.
        /// </summary>
        public bool IsSuperUser { get; private set; }
        private int id;
        private int order;
        private string description;
        private bool isPiecemeal;
        private Yummy.List.Division division;
        private string glCode;
        private string category;
        private bool archived;
        private string systemCode;
        private bool isTeam;

        public override int EntityIdDisplay => Id;
        public override string EntityTitle => Description;

        public ActivityEditViewModel(
            TimesheetActivity activity,
            System.Collections.Generic.List<Yummy.List.Division> divisions,
            bool isSuperUser,
            bool isBlank
            ) : base(true, isBlank)
        {
            // Values go through the property setters, so change notifications fire during
            // construction. Setting Description also calls SaveCommand.RaiseCanExecuteChanged, so
            // SaveCommand must already exist when this runs.
            Id = activity.Id;
            Order = activity.Order;
            Description = activity.Description;
            Category = activity.Category;
            IsPiecemeal = activity.IsPiecemeal;
            // Divisions must be filled before Division is looked up. SingleOrDefault gives null
            // when no division has the activity's code, and it throws if two divisions share that
            // code.
            Divisions = new ObservableCollection<Yummy.List.Division>(divisions);
            Division = Divisions.SingleOrDefault(a => a.DivisionCode == activity.DivisionCode);

            SystemCodes = new ObservableCollection<string>(
                ActivitySystemCodes.GetAll());

            GLCode = activity.GLCode;
            Archived = activity.Archived;
            SystemCode = activity.SystemCode;
            IsTeam = activity.IsTeam;
            IsSuperUser = isSuperUser;
        }


        public ObservableCollection<Yummy.List.Division> Divisions { get; private set; }
        public ObservableCollection<string> SystemCodes { get; private set; }

        public int Id
        {
            get { return id; }
            private set
            {
                id = value;
                OnPropertyChanged("Id");
                // EntityIdDisplay reads Id, so it is announced as changed as well.
                OnPropertyChanged("EntityIdDisplay");
            }
        }
        public int Order
        {
            get { return order; }
            set { order = value; OnPropertyChanged("Order"); }
        }
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                // The save command re-checks CanSaveChanges whenever the description changes,
                // because that check reads Description. EntityTitle mirrors Description, so it is
                // announced too.
                SaveCommand.RaiseCanExecuteChanged();
                OnPropertyChanged("Description");
                OnPropertyChanged("EntityTitle");
            }
        }
        public bool IsPiecemeal
        {
            get { return isPiecemeal; }
            set { isPiecemeal = value; OnPropertyChanged("IsPiecemeal"); }
        }
        public Yummy.List.Division Division
        {
            get { return division; }
            set { division = value; OnPropertyChanged("Division"); }
        }
        public string GLCode
        {
            get { return glCode; }
            set { glCode = value; OnPropertyChanged("GLCode"); }
        }
        public string Category
        {
            get { return category; }
            set { category = value; OnPropertyChanged("Category"); }
        }
        public bool Archived
        {
            get { return archived; }
            set { archived = value; OnPropertyChanged("Archived"); }
        }
        public string SystemCode
        {
            get { return systemCode; }
            set { systemCode = value; OnPropertyChanged("SystemCode"); }
        }
        public bool IsTeam
        {
            get { return isTeam; }
            set { isTeam = value; OnPropertyChanged("IsTeam"); }
        }
        /// <summary>
        /// An activity with no system code is editable by anyone. One with a system code, for
        /// example "X", is editable only when IsSuperUser is true.
        /// </summary>
        public override bool IsEditable => string.IsNullOrEmpty(SystemCode) || IsSuperUser;

        protected override bool CanSaveChanges()
        {
            // A blank description or the literal "Fill me" blocks saving, as does any condition of
            // the base check.
            return !string.IsNullOrEmpty(Description) && Description != "Fill me" && base.CanSaveChanges();
        }

        public override TimesheetActivity ToInstance()
        {
            // Built from the backing fields. With no Division selected, the division code passed
            // is null.
            return new TimesheetActivity(id, systemCode, description, order, Division?.DivisionCode, glCode,
                 isPiecemeal, archived, category, isTeam);
        }

        public override void RecoverFromBackup()
        {
            // Assigns through the setters so the bound form refreshes. Id is not restored.
            // Division is matched again by code against Divisions and becomes null when it is no
            // longer listed.
            Order = _backupToRecoverFrom.Order;
            SystemCode = _backupToRecoverFrom.SystemCode;
            Description = _backupToRecoverFrom.Description;
            IsPiecemeal = _backupToRecoverFrom.IsPiecemeal;
            Category = _backupToRecoverFrom.Category;
            GLCode = _backupToRecoverFrom.GLCode;
            Division = Divisions.SingleOrDefault(a => a.DivisionCode == _backupToRecoverFrom.DivisionCode);
            Archived = _backupToRecoverFrom.Archived;
            IsTeam = _backupToRecoverFrom.IsTeam;
        }

    }
}
