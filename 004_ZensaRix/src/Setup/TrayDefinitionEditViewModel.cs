/*
 * Wraps one tray definition for the setup editor. The constructor copies the definition's values
 * into fields, and each checked setter raises its own change, recomputes Message and refreshes the
 * save command. CanSaveChanges lets a save through only while Message is null. ToReal turns the
 * current values back into a TrayDefinition, and ToInstance builds a fresh editor from that
 * result. RecoverFromBackup copies a backup's values back through the setters.
 */
using System.Collections.ObjectModel;
using Prism.Commands;
using System.Runtime.CompilerServices;
using Yummy.List;
using Yummy.Picking;

namespace ZensaRix.Setup
{
    public sealed class TrayDefinitionEditViewModel : SetupEditVMBase<TrayDefinitionEditViewModel>
    {
        private int rangeStart;
        private int rangeEnd;
        private string description;
        private string payslipDesc;
        private float emptyWeight;
        private bool isRubbish;
        private float? maxWeight;
        private int? possibleTheftMinutes;
        private decimal? fruitWeight;
        private string containerName;
        private bool canPayPerInner;
        private Division? division;
        private PunnetType? punnetType;

        /// <summary>
        /// isEditable is passed to the base class. A null divisions or punnetTypes sequence gives a
        /// picker list that holds only the null entry.
        /// </summary>
        public TrayDefinitionEditViewModel(TrayDefinition definition,
                                           IEnumerable<Division> divisions,
                                           IEnumerable<PunnetType> punnetTypes,
                                           bool isEditable)
            : base(isEditable, false, false)
        {
            Id = definition.Id;
            this.rangeStart = definition.RangeStart;
            this.rangeEnd = definition.RangeEnd;
            this.description = definition.Description;
            this.payslipDesc = definition.PayslipDesc;
            this.emptyWeight = definition.EmptyWeight;
            this.isRubbish = definition.IsRubbish;
            this.maxWeight = definition.MaxWeight;
            this.possibleTheftMinutes = definition.PossibleTheftMinutes;
            this.fruitWeight = definition.FruitWeight;
            this.containerName = definition.ContainerName;
            this.canPayPerInner = definition.CanPayPerInner;

            // The leading null entry lets the user choose no division. The lookup also lands on it
            // when the definition's code is null, because a?.DivisionCode is null for that entry.
            // When no division matches, FirstOrDefault returns null.
            Divisions = new ObservableCollection<Division?> { null };
            foreach (var candidate in divisions ?? Enumerable.Empty<Division>()) Divisions.Add(candidate);
            Division = Divisions.FirstOrDefault(a => a?.DivisionCode == definition.DivisionCode);

            PunnetTypes = new ObservableCollection<PunnetType?> { null };
            foreach (var candidate in punnetTypes ?? Enumerable.Empty<PunnetType>()) PunnetTypes.Add(candidate);
            // The punnet type is matched by id against TrayType, with the same fallback to the
            // null entry.
            PunnetType = PunnetTypes.FirstOrDefault(a => a?.PunnetTypeId == definition.TrayType);
        }

        public int Id { get; }
        public override string EntityTitle => Description;
        public override int EntityIdDisplay => Id;
        public override bool IsDeletable => false;

        public int RangeStart
        {
            get => rangeStart;
            set { rangeStart = value; Changed(); }
        }

        public int RangeEnd
        {
            get => rangeEnd;
            set { rangeEnd = value; Changed(); }
        }

        public string Description
        {
            get => description;
            // Raises EntityTitle as well as Description, because EntityTitle reads Description,
            // and then revalidates.
            set { description = value; OnPropertyChanged(); OnPropertyChanged(nameof(EntityTitle)); ValidationChanged(); }
        }

        public string PayslipDesc
        {
            get => payslipDesc;
            set { payslipDesc = value; Changed(); }
        }

        public float EmptyWeight
        {
            get => emptyWeight;
            set { emptyWeight = value; Changed(); }
        }

        public bool IsRubbish
        {
            get => isRubbish;
            // Message does not read IsRubbish, so this setter raises only its own change and
            // leaves the save command alone.
            set { isRubbish = value; OnPropertyChanged(); }
        }

        public float? MaxWeight
        {
            get => maxWeight;
            set { maxWeight = value; Changed(); }
        }

        public int? PossibleTheftMinutes
        {
            get => possibleTheftMinutes;
            set { possibleTheftMinutes = value; Changed(); }
        }

        public decimal? FruitWeight
        {
            get => fruitWeight;
            set { fruitWeight = value; Changed(); }
        }

        public string ContainerName
        {
            get => containerName;
            set { containerName = value; Changed(); }
        }

        public bool CanPayPerInner
        {
            get => canPayPerInner;
            set { canPayPerInner = value; Changed(); }
        }

        public ObservableCollection<Division?> Divisions { get; }
        public Division? Division
        {
            get => division;
            // No rule in Message reads Division, so this setter does not revalidate either.
            set { division = value; OnPropertyChanged(); }
        }

        public ObservableCollection<PunnetType?> PunnetTypes { get; }
        public PunnetType? PunnetType
        {
            get => punnetType;
            // This setter does revalidate, because the pay-per-inner rule in Message reads
            // PunnetType.
            set { punnetType = value; Changed(); }
        }

        public string? Message
        {
            get
            {
                // The rules run in order and the first failure is returned; null means valid. For
                // example, RangeStart 10 with RangeEnd 5 stops here, while RangeStart 1 with
                // RangeEnd 1 passes.
                if (RangeStart <= 0 || RangeEnd < RangeStart) return "Enter a positive tray number range with the end at or after the start.";
                if (string.IsNullOrWhiteSpace(Description) || Description.Length > 50) return "Enter a description of 1 to 50 characters.";
                if (string.IsNullOrWhiteSpace(PayslipDesc) || PayslipDesc.Length > 15) return "Enter a payroll description of 1 to 15 characters.";
                // A null MaxWeight skips the upper check. EmptyWeight 1.5 with MaxWeight 1.0
                // returns this message.
                if (EmptyWeight < 0 || (MaxWeight is float max && max < EmptyWeight)) return "Weights cannot be negative, and maximum weight cannot be below empty weight.";
                // A lifted comparison against null is false, so a null theft-minutes value, fruit
                // weight or container name passes these checks.
                if (PossibleTheftMinutes < 0) return "Possible theft minutes cannot be negative.";
                if (FruitWeight < 0) return "Fruit weight cannot be negative.";
                if (ContainerName?.Length > 20) return "Container name cannot exceed 20 characters.";
                if (CanPayPerInner && PunnetType is null) return "Select a punnet type before enabling pay per inner container.";
                return null;
            }
        }

        /// <summary>
        /// Changed and ValidationChanged make the save command query this again after every
        /// validated edit.
        /// </summary>
        protected override bool CanSaveChanges() => base.CanSaveChanges() && Message is null;
        protected override bool CanDelete() => false;

        /// <summary>
        /// Text fields are trimmed, and a blank container name is stored as null. Division and
        /// punnet type become their keys, or null for the empty entry.
        /// </summary>
        public TrayDefinition ToReal() => new(
            Id,
            RangeStart,
            RangeEnd,
            Description?.Trim(),
            PayslipDesc?.Trim(),
            EmptyWeight,
            IsRubbish,
            MaxWeight,
            PossibleTheftMinutes,
            PunnetType?.PunnetTypeId,
            FruitWeight,
            Division?.DivisionCode,
            string.IsNullOrWhiteSpace(ContainerName) ? null : ContainerName.Trim(),
            CanPayPerInner);

        /// <summary>
        /// The null placeholders are filtered out because the constructor inserts its own; keeping
        /// them would duplicate the empty entry.
        /// </summary>
        public override TrayDefinitionEditViewModel ToInstance() => new(
            ToReal(),
            Divisions.Where(a => a is not null)!,
            PunnetTypes.Where(a => a is not null)!,
            IsEditable);

        /// <summary>
        /// Values go through the setters so that bindings and validation update. Division and
        /// punnet type are found by key in this instance's own lists, so the selection is an item
        /// the pickers contain. A backup with no selection picks the null entry.
        /// </summary>
        public override void RecoverFromBackup()
        {
            var backup = GetBackup();
            RangeStart = backup.RangeStart;
            RangeEnd = backup.RangeEnd;
            Description = backup.Description;
            PayslipDesc = backup.PayslipDesc;
            EmptyWeight = backup.EmptyWeight;
            IsRubbish = backup.IsRubbish;
            MaxWeight = backup.MaxWeight;
            PossibleTheftMinutes = backup.PossibleTheftMinutes;
            FruitWeight = backup.FruitWeight;
            ContainerName = backup.ContainerName;
            CanPayPerInner = backup.CanPayPerInner;
            Division = Divisions.FirstOrDefault(a => a?.DivisionCode == backup.Division?.DivisionCode);
            PunnetType = PunnetTypes.FirstOrDefault(a => a?.PunnetTypeId == backup.PunnetType?.PunnetTypeId);
        }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setters call Changed() with no
        /// argument.
        /// </summary>
        private void Changed([CallerMemberName] string? propertyName = null)
        {
            OnPropertyChanged(propertyName);
            ValidationChanged();
        }

        private void ValidationChanged()
        {
            // Message is computed, so its change is raised by hand whenever an input it reads
            // changes.
            OnPropertyChanged(nameof(Message));
            SaveCommand.RaiseCanExecuteChanged();
        }
    }
}
