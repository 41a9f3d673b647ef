/*
 * Holds one performance row for a worker on a work date: picked and rubbish weight, hours picking,
 * and contractor and employee names.
 */
namespace Yummy.Performance;

public class PerfPackerPunnet
{
    /// <summary>
    /// Every property is assigned here and has a private setter, so the values stay as given;
    /// weights and hours are not checked.
    /// </summary>
    public PerfPackerPunnet(DateTime workDate,
        int employeeId,
        double pickedWeight,
        double rubbishWeight,
        double hoursPicking,
        string contractorName,
        string employeeName)
    {
        WorkDate = workDate;
        EmployeeId = employeeId;
        PickedWeight = pickedWeight;
        RubbishWeight = rubbishWeight;
        HoursPicking = hoursPicking;
        ContractorName = contractorName;
        EmployeeName = employeeName;
    }

    public DateTime WorkDate { get; private set; }
    public int EmployeeId { get; private set; }
    public double PickedWeight { get; private set; }
    public double RubbishWeight { get; private set; }
    public double HoursPicking { get; private set; }
    public string ContractorName { get; private set; }
    public string EmployeeName { get; private set; }
}
