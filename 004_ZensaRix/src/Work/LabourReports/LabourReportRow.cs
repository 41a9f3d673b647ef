using System;

namespace ZensaRix.Work.LabourReports
{
    /// <summary>
    /// One actual-session view row.
    /// </summary>
    public sealed class LabourReportRow
    {
        /// <summary>Gets the work date.</summary>
        public DateTime WorkDate { get; init; }

        /// <summary>Gets the contractor identity.</summary>
        public int ContractorId { get; init; }

        /// <summary>Gets the contractor name.</summary>
        public string ContractorName { get; init; } = "";

        /// <summary>Gets the host organisation code.</summary>
        public string HostOrgCode { get; init; } = "";

        /// <summary>Gets the worker display key.</summary>
        public string Worker { get; init; } = "";

        /// <summary>Gets the work activity key.</summary>
        public string Activity { get; init; } = "";

        /// <summary>Gets the location key where one session had one location.</summary>
        public string Location { get; init; } = "";

        /// <summary>Gets the work detail key where one session had one detail.</summary>
        public string WorkDetail { get; init; } = "";

        /// <summary>Gets the operational quantity display.</summary>
        public string QuantityDisplay { get; init; } = "";

        /// <summary>Gets the actual rate display.</summary>
        public string RateDisplay { get; init; } = "";

        /// <summary>Gets the reference rate display.</summary>
        public string ReferenceRateDisplay { get; init; } = "";

        /// <summary>Gets the pay-basis display.</summary>
        public string RateBasis { get; init; } = "";

        /// <summary>Gets the amount-basis display.</summary>
        public string AmountBasis { get; init; } = "";

        /// <summary>Gets the rate-status display.</summary>
        public string RateStatus { get; init; } = "";

        /// <summary>Gets the operational review state.</summary>
        public string Review { get; init; } = "";

        /// <summary>Gets the current host rates for the same work.</summary>
        public string HostRatesDisplay { get; init; } = "";

        /// <summary>Gets the latest imported host rates for the same work.</summary>
        public string ImportedRatesDisplay { get; init; } = "";

        /// <summary>Gets the latest payslip rates for the same work.</summary>
        public string PayslipRatesDisplay { get; init; } = "";

        /// <summary>Gets the one-to-one comparison status when the row has one case.</summary>
        public string ComparisonStatus { get; init; } = "";

        /// <summary>Gets the one-to-one comparison key when the row has one case.</summary>
        public string ComparisonKey { get; init; } = "";

        /// <summary>Gets the worker key.</summary>
        public string WorkerKey { get; init; } = "";

        /// <summary>Gets the session key.</summary>
        public string SessionKey { get; init; } = "";

        /// <summary>Gets the operational hours.</summary>
        public decimal? OperationalHours { get; init; }

        /// <summary>Gets the payable hours.</summary>
        public decimal? PayableHours { get; init; }

        /// <summary>Gets the amount.</summary>
        public decimal? Amount { get; init; }

        /// <summary>Gets the host-recorded work amount.</summary>
        public decimal? HostWorkAmount { get; init; }

        /// <summary>Gets the latest imported work amount.</summary>
        public decimal? ImportedWorkAmount { get; init; }

        /// <summary>Gets the imported amount minus the host-recorded amount.</summary>
        public decimal? ImportDifference { get; init; }

        /// <summary>Gets the latest payslip amount.</summary>
        public decimal? PayslipAmount { get; init; }

        /// <summary>Gets the payslip amount minus the imported amount.</summary>
        public decimal? PayslipDifference { get; init; }

        /// <summary>Gets the number of workers.</summary>
        public int WorkerCount { get; init; }

        /// <summary>Gets the number of source sessions.</summary>
        public int SessionCount { get; init; }

        /// <summary>Gets the number of source lines.</summary>
        public int LineCount { get; init; }

        /// <summary>Gets the amount ready for client invoicing.</summary>
        public decimal? InvoiceReadyAmount { get; init; }

        /// <summary>Gets whether the row is operationally reviewable.</summary>
        public bool HasReview { get; init; }
    }
}
