/*
 * Edit model for one WarningType: the constructor copies id, description and system code into
 * bindable properties, and ToInstance builds a new WarningType from them. Description changes
 * re-query SaveCommand, since a non-empty description is required on top of the base class's save
 * rules. RecoverFromBackup restores the editable fields from the base class backup.
 */
using System.Collections.ObjectModel;
using Prism.Commands;
using Yummy.List;
using Yummy.Work;

namespace ZensaRix.Setup
{
    public class WarningTypeEditViewModel : SetupEditVMBase<WarningType>
    {
        private int id;
        private string description;
        private string systemCode;

        public override int EntityIdDisplay
        {
            get
            {
                return this.Id;
            }
        }

        public override string EntityTitle
        {
            get
            {
                return this.Description;
            }
        }

        /// <summary>
        /// Id has a private setter and is assigned only here, so it stays fixed for the model's
        /// lifetime; a blank item carries the id it was given, such as -1.
        /// </summary>
        public WarningTypeEditViewModel(WarningType warning, bool isBlank)
            : base(editable: false, blank: isBlank)
        {
            this.Id = warning.Id;
            this.Description = warning.Description;

            // The code list is filled before SystemCode is assigned, so a view bound to both
            // already has the options when the selected value is raised.
            this.SystemCodes = new ObservableCollection<string>(ActivitySystemCodes.GetAll());

            this.SystemCode = warning.SystemCode;
        }

        public ObservableCollection<string> SystemCodes { get; private set; }

        public int Id
        {
            get
            {
                return this.id;
            }

            private set
            {
                this.id = value;
                OnPropertyChanged(nameof(Id));
                OnPropertyChanged(nameof(EntityIdDisplay));
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                this.description = value;
                // CanSaveChanges depends on Description, so each edit re-evaluates whether Save is
                // enabled.
                this.SaveCommand.RaiseCanExecuteChanged();
                OnPropertyChanged(nameof(Description));
                OnPropertyChanged(nameof(EntityTitle));
            }
        }

        public string SystemCode
        {
            get
            {
                return this.systemCode;
            }

            set
            {
                this.systemCode = value;
                OnPropertyChanged(nameof(SystemCode));
            }
        }

        protected override bool CanSaveChanges()
        {
            // Null or empty text blocks saving; whitespace such as "  " passes, since
            // IsNullOrEmpty does not trim.
            return !string.IsNullOrEmpty(Description) && base.CanSaveChanges();
        }

        public override WarningType ToInstance()
        {
            // Built from the backing fields, so the result holds the current edits and the id
            // fixed at construction.
            return new WarningType(this.id, this.description, this.systemCode);
        }

        public override void RecoverFromBackup()
        {
            // Id is not restored because it never changes; assigning Description through its
            // setter also refreshes SaveCommand.
            this.SystemCode = _backupToRecoverFrom.SystemCode;
            this.Description = _backupToRecoverFrom.Description;
        }
    }
}
