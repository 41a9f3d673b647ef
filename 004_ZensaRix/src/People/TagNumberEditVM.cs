/*
 * Edits a single tag number and publishes the result as TagNumber values on three observables:
 * added, updated and removed. Id sets the mode: null when nothing is loaded, -1 while adding, and
 * positive while editing. Edit, Add and Clear set Id together with the input fields, then raise
 * every change notice at once. The number and employee ID are entered as text, and their setters
 * parse it; the employee ID is also looked up through the employee client to fill the name. Add
 * and Edit reparse and look up again before publishing, while Remove only parses.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Prism.Commands;
using Yummy.Employees;
using Yummy.Types;
using Yummy.Work;

namespace ZensaRix.People
{
    public class TagNumberEditVM : BindableBase
    {
        #region lifecycle
        /* constructors */
        private readonly IEmployeeClient? employeeQuery;
        // dummy constructor
        public TagNumberEditVM()
        {
            this.Id = -1;
            this.EmployeeName = "New dude";
            numberInput = "9";
            TagEditMessage = $"Please enter a valid number";
            AddCommand = new(ExecuteAdd);
            EditCommand = new(ExecuteEdit);
            RemoveCommand = new(ExecuteRemove);
        }
        // simple constructor (not currently editing anything)
        public TagNumberEditVM(
            IEmployeeClient employeeQuery
        )
        {
            this.employeeQuery = employeeQuery;
            this.Id = null;
            AddCommand = new(ExecuteAdd);
            // Edit and Remove stay disabled until Id is positive; raise() re-queries them after
            // every Id change.
            EditCommand = new(ExecuteEdit, () => IsEditing);
            RemoveCommand = new(ExecuteRemove, () => IsEditing);
        }

        /// <summary>
        /// Ids other than null, -1 or a positive number, such as 0, count as loaded but neither
        /// adding nor editing.
        /// </summary>
        public bool IsLoaded => Id.HasValue;
        public bool IsAdding => Id == -1;
        public bool IsEditing => Id > 0;

        #endregion
        #region properties
        // contextual properties
        public int? Id { get; private set; }
        public string NumberInput
        {
            get => numberInput;
            set
            {
                numberInput = value;
                RaisePropertyChanged(nameof(NumberInput));
                // Each assignment reparses the text, updating the cached number and
                // TagEditMessage; the returned flag is ignored here.
                readNumber();
            }

        }
        public string EmployeeIdInput
        {
            get => employeeIdInput;
            set
            {
                employeeIdInput = value;
                RaisePropertyChanged(nameof(EmployeeIdInput));
                // The lookup is started without awaiting, so EmployeeName and the message change
                // only when GetAsync completes.
                readEmployeeId();
            }
        }
        public string EmployeeName { get; private set; }
        public string Region { get; private set; }

        // status properties
        public string TagEditMessage
        {
            get => tagEditMessage;
            set
            {
                tagEditMessage = value;
                RaisePropertyChanged(nameof(TagEditMessage));
            }
        }
        #endregion
        #region loading a tag
        // methods for loading a tag into editor
        public void Edit(TagNumberDisplayVM tag)
        {
            if (tag is null) throw new ArgumentNullException();
            this.Id = tag.Id;
            // Writes the backing fields directly, so the setters' parsing and lookup don't run;
            // the cached number and employeeId stay as they were until a command reparses.
            numberInput = tag.Number.ToString();
            employeeIdInput = tag.EmployeeId.ToString();
            EmployeeName = tag.EmployeeName;
            this.Region = tag.Region;
            TagEditMessage = null;
            raise();
        }
        public void Add(int number, string region)
        {
            // Id -1 puts the editor in adding mode with the given number and region and blank
            // employee fields.
            this.Id = -1;
            numberInput = number.ToString();
            employeeIdInput = "";
            EmployeeName = "";
            this.Region = region;
            TagEditMessage = null;
            raise();
        }
        public void Clear()
        {
            // A null Id leaves nothing loaded, which disables Edit and Remove after raise().
            this.Id = null;
            numberInput = "";
            employeeIdInput = "";
            EmployeeName = "";
            this.Region = null;
            TagEditMessage = null;
            raise();
        }
        private void raise()
        {
            // Edit, Add and Clear bypass the property setters, so every bound property and both
            // guarded commands are notified here in one pass.
            RaisePropertyChanged(nameof(Id));
            RaisePropertyChanged(nameof(NumberInput));
            RaisePropertyChanged(nameof(EmployeeIdInput));
            RaisePropertyChanged(nameof(EmployeeName));
            RaisePropertyChanged(nameof(Region));
            RaisePropertyChanged(nameof(IsEditing));
            RaisePropertyChanged(nameof(IsAdding));
            RaisePropertyChanged(nameof(IsLoaded));
            EditCommand.RaiseCanExecuteChanged();
            RemoveCommand.RaiseCanExecuteChanged();
        }
        #endregion
        #region validation/verification
        // validation logic
        private int? number;
        private int? employeeId;
        private string numberInput;
        private string employeeIdInput;
        private string tagEditMessage;
        private bool readNumber()
        {
            // For example, "12" sets number to 12 and clears the message, while "12a" or an empty
            // string sets number to null and shows a prompt.
            if (int.TryParse(NumberInput, out var x))
            {
                number = x;
                TagEditMessage = null;
                return true;
            }
            else
            {
                number = null;
                TagEditMessage = "Please enter a number";
                return false;
            }
        }
        private async Task<bool> readEmployeeId()
        {
            // An ID that parses still fails when GetAsync returns null, which leaves employeeId
            // null and asks the user to check the ID.
            if (int.TryParse(EmployeeIdInput, out var x))
            {
                var result = await this.employeeQuery.GetAsync(x);
                if (result is not null)
                {
                    employeeId = x;
                    EmployeeName = result.DisplayName;
                    RaisePropertyChanged(nameof(EmployeeName));
                    TagEditMessage = null;
                    return true;
                }
                else
                {
                    employeeId = null;
                    EmployeeName = null;
                    RaisePropertyChanged(nameof(EmployeeName));
                    TagEditMessage = $"Employee not found. Check the ID.";;
                    return false;
                }
            }
            else
            {
                employeeId = null;
                EmployeeName = null;
                TagEditMessage = "Please enter a valid Employee ID";
                return false;
            }
        }
        #endregion
        #region commands

        // commands
        public DelegateCommand AddCommand { get; private set; }
        private async void ExecuteAdd()
        {
            bool result;
            // Short-circuit: the employee lookup runs only after the number parses. The published
            // tag carries Id -1, the same value that marks adding mode.
            if ((result = readNumber()) && (result = await readEmployeeId()))
            {
                var newTag = new TagNumber(-1, number.Value, employeeId.Value, this.Region);
                addSubject.OnNext(newTag);
            }
        }
        public DelegateCommand EditCommand { get; private set; }
        private async void ExecuteEdit()
        {
            bool result;
            if ((result = readNumber()) && (result = await readEmployeeId()))
            {
                // The command runs only while a tag is edited, so Id has a value.
                var newTag = new TagNumber(this.Id.Value, number.Value, employeeId.Value, this.Region);
                editSubject.OnNext(newTag);
            }
        }
        public DelegateCommand RemoveCommand { get; private set; }
        private void ExecuteRemove()
        {
            bool result;
            // Removal only needs the number and employee ID to parse, so a tag whose employee
            // no longer exists can still be removed here.
            if ((result = readNumber()) && int.TryParse(EmployeeIdInput, out var removeEmployeeId))
            {
                var newTag = new TagNumber(this.Id.Value, number.Value, removeEmployeeId, this.Region);
                removeSubject.OnNext(newTag);
            }
        }
        #endregion
        #region observables
        // subjects
        private Subject<TagNumber> addSubject = new();
        private Subject<TagNumber> editSubject = new();
        private Subject<TagNumber> removeSubject = new();
        public IObservable<TagNumber> TagAdded => addSubject.AsObservable();
        public IObservable<TagNumber> TagUpdated => editSubject.AsObservable();
        public IObservable<TagNumber> TagRemoved => removeSubject.AsObservable();

        #endregion

    }
}
