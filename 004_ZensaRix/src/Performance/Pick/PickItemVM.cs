/*
 * Holds one editable pick line: an employee id, a weight in kilograms and outer and inner counts,
 * each number typed as text and parsed into a typed value. Every property setter raises a change
 * notification. Every assignment to EmployeeId also pushes the instance through EmployeeIdChanged,
 * so a listener can react whenever the id is typed or set.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.Types;

namespace ZensaRix.Performance.Pick;

public class PickItemVM :BindableBase
{
    private string? employeeIdText;
    private string? employeeName;
    private int? employeeId;
    private float kgs;
    private string kgsText = "0";
    private string outerCountText = "1";
    private string unitType = "kgs";
    private decimal outerCount = 1;
    private decimal innerCount;
    /// <summary>
    /// Backs EmployeeIdChanged; the EmployeeId setter is the only place that pushes into it.
    /// </summary>
    private Subject<PickItemVM> employeeIdChangedSubject=new Subject<PickItemVM> ();

    public string? EmployeeIdText
    {
        get => employeeIdText;
        set
        {
            employeeIdText = value;
            // Unparsable text, such as "12a", leaves EmployeeId at its previous value and emits
            // nothing.
            if(int.TryParse(employeeIdText, out var result))
            {
                EmployeeId=result;
            }
            RaisePropertyChanged(nameof(EmployeeIdText));
        }
    }
    public string KgsText
    {
        get => kgsText;
        set
        {
            kgsText = value;
            // TryParse writes the kgs field directly, not the Kgs setter, so only KgsText is
            // announced; text such as "abc" becomes 0.
            if( !float.TryParse(kgsText, out kgs))
                kgs = 0;
            RaisePropertyChanged(nameof(KgsText));
        }
    }
    public string OuterCountText
    {
        get => outerCountText;
        set
        {
            outerCountText = value;
            // Same pattern as KgsText; the default text "1" matches the initial outerCount of 1.
            if ( !decimal.TryParse(outerCountText, out outerCount))
                outerCount = 0;
            RaisePropertyChanged(nameof(OuterCountText));
        }
    }
    public string? EmployeeName
    {
        get => employeeName;
        set
        {
            employeeName = value;
            RaisePropertyChanged(nameof(EmployeeName));
        }
    }
    public int? EmployeeId
    {
        get => employeeId;
        set
        {
            employeeId=value;
            RaisePropertyChanged(nameof( EmployeeId));
            // Emits on every assignment, even when the id is unchanged.
            employeeIdChangedSubject.OnNext(this);
        }
    }
    public float Kgs
    {
        get => kgs;
        set
        {
            kgs = value;
            RaisePropertyChanged(nameof(Kgs));
        }
    }
    public decimal OuterCount
    {
        get => outerCount;
        set
        {
            outerCount = value;
            RaisePropertyChanged(nameof(OuterCount));
        }
    }
    public decimal InnerCount
    {
        get => innerCount;
        set
        {
            innerCount = value;
            RaisePropertyChanged(nameof(InnerCount));
        }
    }
    /// <summary>
    /// Emits itself when the employee Id changed
    /// </summary>
    public IObservable<PickItemVM> EmployeeIdChanged => employeeIdChangedSubject.AsObservable();

}
