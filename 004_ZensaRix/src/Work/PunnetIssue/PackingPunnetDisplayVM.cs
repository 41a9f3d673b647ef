using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.List;
using Yummy.Packing.PunnetIssue;

namespace ZensaRix.Work.PunnetIssue
{
    /// <summary>
    /// One punnet issue, opening or closing balance as a history row, with the employee, their
    /// contractor and the punnet type named from the lists given; an id not in its list shows no
    /// name.
    /// </summary>
    public record PackingPunnetDisplayVM(
        DateTime IssuedAt,
        int EmployeeId,
        string? EmployeeName,
        string? ContractorName,
        string? PunnetType,
        int Quantity,
        PunnetIssueType IssueType,
        string Username)
    {
        public static PackingPunnetDisplayVM From(
            PackingPunnet punnet,
            IEnumerable<EmployeeSummary> employees,
            IEnumerable<PunnetType> punnetTypes,
            IEnumerable<Contractor> contractors)
        {
            var employee = employees?.FirstOrDefault(a => a.EmployeeId == punnet.EmployeeId);
            var contractor = employee == null ? null : contractors?.FirstOrDefault(a => a.Id == employee.ContractorId);
            var punnetType = punnetTypes?.FirstOrDefault(a => a.PunnetTypeId == punnet.PunnetTypeId);
            return new PackingPunnetDisplayVM(
                punnet.IssuedAt,
                punnet.EmployeeId,
                employee?.DisplayName,
                contractor?.ContractorName,
                punnetType?.Description,
                punnet.Quantity,
                punnet.IssueType,
                punnet.Username);
        }
    }
}
