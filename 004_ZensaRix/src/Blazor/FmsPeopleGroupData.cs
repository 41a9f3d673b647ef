using Yummy.Contractors;
using Yummy.Employees;
using Yummy.Logging;

namespace ZensaRix.Blazor;

/// <summary>
/// The farm's local data that the people group sources share: the contractors that name each
/// row's employer and recruiter, and the full employee records read for fields the summaries lack.
/// </summary>
internal static class FmsPeopleGroupData
{
    /// <summary>
    /// With no contractor query, or when it fails, the rows go without employer names rather than
    /// failing the group.
    /// </summary>
    public static async Task<IReadOnlyList<Contractor>> GetContractorsAsync(IContractorQuery? contractorQuery, ILoggerFacade logger)
    {
        if (contractorQuery is null) return [];
        try
        {
            return (await contractorQuery.GetAllAsync())?.ToList() ?? [];
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return [];
        }
    }

    /// <summary>
    /// Reads the employees' full records, keyed by employee id. A null dictionary means the read
    /// failed, and the message says why.
    /// </summary>
    public static async Task<(IReadOnlyDictionary<int, OrgEmployeeDto>? DtosById, string Message)> GetDtosAsync(
        IEmployeeQuery employeeQuery,
        IReadOnlyList<int> employeeIds,
        ILoggerFacade logger)
    {
        if (employeeIds.Count == 0) return (new Dictionary<int, OrgEmployeeDto>(), string.Empty);
        try
        {
            var result = await employeeQuery.GetEmployeeDtos(employeeIds.ToArray());
            if (!result.Success) return (null, string.IsNullOrWhiteSpace(result.Message) ? "The employee records could not be read." : result.Message);
            return ((result.Result ?? [])
                .Where(dto => dto.EmployeeId.HasValue)
                .GroupBy(dto => dto.EmployeeId!.Value)
                .ToDictionary(group => group.Key, group => group.First()), string.Empty);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return (null, "The employee records could not be read.");
        }
    }

    /// <summary>
    /// The employer (the contractor the employee reports under) and the recruiter, by name; an
    /// unknown one is blank.
    /// </summary>
    public static (string Employer, string Recruiter) GetEmployerNames(EmployeeSummary summary, IReadOnlyList<Contractor> contractors)
    {
        var employer = contractors.FirstOrDefault(c => c.Id == summary.ContractorId)?.ContractorName ?? string.Empty;
        var recruiter = summary.RecruiterId is { } recruiterId
            ? contractors.FirstOrDefault(c => c.Id == recruiterId)?.ContractorName ?? string.Empty
            : string.Empty;
        return (employer, recruiter);
    }
}
