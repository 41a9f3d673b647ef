using Talredex.Worker;

namespace Yummy.Employees;

/// <summary>
/// One employee's details as an ID card prints them. The photo is kept as the caller's image
/// object (a bitmap on the desktop), so this type stays free of any UI library.
/// </summary>
public class EmployeeCardVM
{
    public EmployeeCardVM(int? employeeId, long? workerId, string firstName, string lastName, string knownAs,
        string? contractorName, string? recruiterName, string? farmName,
        object? idCardImage = null, string? passportNumber = null, string? employerName = null,
        IEnumerable<WorkerFarmId>? farmIds = null)
    {
        EmployeeId = employeeId;
        WorkerId = workerId;
        FirstName = firstName;
        LastName = lastName;
        KnownAs = knownAs;
        ContractorName = contractorName;
        RecruiterName = recruiterName;
        FarmName = farmName;
        IdCardImage = idCardImage;
        PassportNumber = passportNumber;
        // Without a given employer line, the contractor (and recruiter) make it up.
        EmployerName = employerName ?? EmployeeSummary.GetEmployerName(contractorName, recruiterName);
        FarmIds = farmIds?.ToList() ?? new List<WorkerFarmId>();
    }

    public int? EmployeeId { get; }
    public long? WorkerId { get; }
    public string FirstName { get; }
    public string LastName { get; }
    public string KnownAs { get; }
    public string? ContractorName { get; }
    public string? RecruiterName { get; }
    public string? FarmName { get; }
    public string? EmployerName { get; }
    public object? IdCardImage { get; }
    public string? PassportNumber { get; }
    /// <summary>The worker's employee ids on the farms it works at, printed on universal cards.</summary>
    public IReadOnlyList<WorkerFarmId> FarmIds { get; }

    public string DisplayName => EmployeeSummary.GetDisplayName(FirstName, LastName, KnownAs);
    public string ShortName => EmployeeSummary.GetShortName(FirstName, LastName, KnownAs);
    public string WorkerCode => WorkerSumm.GetWorkerCode(WorkerId);
    /// <summary>The local staff number as printed, four digits at least: 7 shows as "0007".</summary>
    public string IdDisplay => EmployeeId.HasValue ? EmployeeId.Value.ToString("0000") : "";
}
