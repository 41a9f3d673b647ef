using System;
using Yummy.Types;

namespace Yummy.Payroll
{
    /// <summary>
    /// Asks for the payment summaries of an employer's employees for a financial year to be
    /// emailed to them.
    /// </summary>
    public class EmailPaymentSummariesCommand : IYummyCommand
    {
        public Guid Id { get; private set; }
        public YummyYear FinancialYear { get; private set; }
        public int EmployerId { get; private set; }

        public EmailPaymentSummariesCommand(Guid id, YummyYear financialYear, int employerId)
        {
            Id = id;
            FinancialYear = financialYear;
            EmployerId = employerId;
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<EmailPaymentSummariesCommand>.Create(this, orgCode, username, stationName);
        }
    }
}
