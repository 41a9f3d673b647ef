/*
 * Declares the STP operations a pay event row calls. It can rebuild a stored submission from
 * payslips or payment summaries and employee records, or create a replacement or repeated final
 * update from a source record. It can also submit a record and poll its outcome. Each builder
 * returns the StpHistory it produced inside a ResultMessage.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.Payroll;
using Yummy.Types;

namespace ZensaRix.Payroll.Stp
{
    /// <summary>
    /// What a pay event row needs of the STP service: regenerating and replacing its payload,
    /// submitting it and reading the response.
    /// </summary>
    public interface IStpService
    {
        string SignedInUsername { get; }

        Task<ResultMessage<StpHistory>> RegenerateContractorPayrunAsync(StpHistory stpRecord, Contractor employer, IEnumerable<PayslipYtd> payslips, IEnumerable<OrgEmployeeDto> employees, bool isReplacement, string acceptedBy);

        Task<ResultMessage<StpHistory>> CreateFullFileReplacementAsync(StpHistory source, Contractor employer, IEnumerable<PayslipYtd> payslips, IEnumerable<OrgEmployeeDto> employees, string acceptedBy);

        Task<ResultMessage<StpHistory>> UpdateThisFinalEventAsync(StpHistory stpRecord, Contractor employer, IEnumerable<PaymentSummaryYtd> paygs, IEnumerable<OrgEmployeeDto> employees, string acceptedBy, string previousBMSId = null);

        Task<ResultMessage<StpHistory>> CreateRepeatedFinalUpdateAsync(StpHistory source, Contractor employer, IEnumerable<PaymentSummaryYtd> paygs, IEnumerable<OrgEmployeeDto> employees, string acceptedBy, string previousBMSId = null);

        /// <summary>
        /// Submitting and checking return a plain ResultMessage with no record, unlike the builders
        /// above.
        /// </summary>
        Task<ResultMessage> SubmitPayEventAsync(StpHistory stp);

        Task<ResultMessage> CheckResponseAsync(StpHistory stp, string registeredEmail);
    }
}
