using ProtoBuf;
using Talredex.Worker;

namespace Yummy.Employees;

/// <summary>
/// The short form of an employee that lists, pickers and tags work from.
/// </summary>
[ProtoContract]
public record EmployeeSummary
{
    public EmployeeSummary(int employeeId, string firstName, string lastName, string knownAs, bool isActive, int contractorId, int? recruiterId = null, long? workerId = null)
    {
        EmployeeId = employeeId;
        FirstName = firstName;
        LastName = lastName;
        KnownAs = knownAs;
        IsActive = isActive;
        ContractorId = contractorId;
        RecruiterId = recruiterId;
        WorkerId = workerId;
    }

    /// <summary>
    /// For protobuf-net, which sets the members after construction.
    /// </summary>
    private EmployeeSummary()
    {
    }

    [ProtoMember(1)] public int EmployeeId { get; init; }
    [ProtoMember(2)] public string FirstName { get => firstName; init => firstName = value; }
    private string firstName;
    [ProtoMember(3)] public string LastName { get => lastName; init => lastName = value; }
    private string lastName;
    [ProtoMember(4)] public string KnownAs { get => knownAs; init => knownAs = value; }
    private string knownAs;
    [ProtoMember(5)] public bool IsActive { get => isActive; init => isActive = value; }
    private bool isActive;
    [ProtoMember(6)] public int ContractorId { get => contractorId; init => contractorId = value; }
    private int contractorId;
    [ProtoMember(7)] public int? RecruiterId { get => recruiterId; init => recruiterId = value; }
    private int? recruiterId;
    [ProtoMember(8)] public long? WorkerId { get => workerId; init => workerId = value; }
    private long? workerId;

    public string DisplayName => GetDisplayName(FirstName, LastName, KnownAs);

    public void Apply(EmployeeDeactivatedEvent e) => isActive = false;

    public void Apply(EmployeeActivatedEvent e) => isActive = true;

    /// <summary>
    /// A saved employee's row takes the names, state and employer the saved record holds.
    /// </summary>
    public void Apply(UpdateEmployeeDtoCommand cmd)
    {
        var saved = cmd.Employee.ToSummary();
        firstName = saved.FirstName;
        lastName = saved.LastName;
        knownAs = saved.KnownAs;
        isActive = saved.IsActive;
        contractorId = saved.ContractorId;
        recruiterId = saved.RecruiterId;
        workerId = saved.WorkerId;
    }

    /// <summary>
    /// The same display and short names as a worker's: the known-as name first, the real names
    /// after it in brackets.
    /// </summary>
    public static string GetDisplayName(string? firstName, string? lastName, string? knownAs = null) =>
        WorkerSumm.GetDisplayName(firstName, lastName, knownAs);

    public static string GetShortName(string? firstName, string? lastName, string? knownAs = null) =>
        WorkerSumm.GetShortName(firstName, lastName, knownAs);

    /// <summary>The worker's universal code, as WorkerSumm writes it.</summary>
    public static string GetWorkerCode(long? workerId) => WorkerSumm.GetWorkerCode(workerId);

    /// <summary>
    /// The employer is the contractor; a worker placed by a recruiter shows it after, as
    /// "Contractor (Recruiter)". Null when neither is known.
    /// </summary>
    public static string? GetEmployerName(string? contractorName, string? recruiterName)
    {
        var hasContractor = !string.IsNullOrWhiteSpace(contractorName);
        var hasRecruiter = !string.IsNullOrWhiteSpace(recruiterName) && recruiterName != contractorName;
        if (hasContractor && hasRecruiter) return $"{contractorName} ({recruiterName})";
        if (hasContractor) return contractorName;
        return hasRecruiter ? recruiterName : null;
    }
}
