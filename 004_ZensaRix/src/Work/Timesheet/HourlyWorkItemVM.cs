/*
 * Binds a selected work item's employee id and name to edit boxes. Each id assignment is also
 * published so a listener can fill in the name, for example with LookupName.
 */
using System;
using System.Linq;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using Yummy.Types;
using Yummy.Work;
using Yummy.Employees;

namespace ZensaRix.Work.Timesheet
{
    /// <summary>
    /// Allows data association fo selected workitems with the edit boxes
    /// </summary>
    public class HourlyWorkItemVM : BindableBase
    {
        private int? employeeId;
        private string employeeName;
        private Subject<HourlyWorkItemVM> idSubject = new Subject<HourlyWorkItemVM>();

        public IObservable<HourlyWorkItemVM> EmployeeIdChange { get { return idSubject.AsObservable(); } }
        public int? EmployeeId
        {
            // Emits on every assignment, including one that repeats the current id.
            set { employeeId = value; OnPropertyChanged(nameof(EmployeeId)); idSubject.OnNext(this); }
            get { return employeeId; }
        }
        
        public string EmployeeName
        {
            set { employeeName = value; OnPropertyChanged(nameof(EmployeeName)); }
            get { return employeeName; }
        }
        /// <summary>
        /// Takes the first employee whose id matches. If none matches, the previous name is left
        /// unchanged.
        /// </summary>
        public static void LookupName(HourlyWorkItemVM vm, EmployeeSummary[] employees)
        {
            var employee = employees.FirstOrDefault(a => a.EmployeeId == vm.EmployeeId);

            if (employee != null)
                vm.EmployeeName = employee.DisplayName;
        }
    }
}
