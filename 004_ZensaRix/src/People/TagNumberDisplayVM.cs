/*
 * Holds one tag number row for display, pairing a tag's Id, number, employee ID and region with
 * the employee's name. Only the employee fields can change, through Update, which notifies
 * bindings; From builds a row from a TagNumber, and ToTag turns it back into one.
 */
using Yummy.Work;

namespace ZensaRix.People
{
    public class TagNumberDisplayVM : Yummy.Types.BindableBase
    {
        public int? Id { get; }
        public int Number { get; }
        public int EmployeeId { get; private set; }
        public string EmployeeName { get; private set; }
        public string Region { get; private set; }

        public TagNumberDisplayVM(int? id, int number, int employeeId, string employeeName, string region)
        {
            this.Id = id;
            this.Number = number;
            this.EmployeeId = employeeId;
            this.EmployeeName = employeeName;
            this.Region = region;
        }
        /// <summary>
        /// Both fields are assigned before either change notice is raised.
        /// </summary>
        public void Update(int employeeId, string employeeName)
        {
            this.EmployeeId = employeeId;
            this.EmployeeName = employeeName;
            RaisePropertyChanged(nameof(EmployeeId));
            RaisePropertyChanged(nameof(EmployeeName));
        }
        /// <summary>
        /// Id.Value throws InvalidOperationException when Id is null, so only rows with an Id can
        /// be converted.
        /// </summary>
        public TagNumber ToTag() => new TagNumber(Id.Value, this.Number,
            this.EmployeeId,
            this.Region);
        public static TagNumberDisplayVM From(TagNumber tag, string employeeName)
            => new(tag.Id,
            tag.Number,
            tag.EmployeeId,
            employeeName,
            tag.Region);

    }
}
