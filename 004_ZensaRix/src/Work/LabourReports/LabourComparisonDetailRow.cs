namespace ZensaRix.Work.LabourReports
{
    /// <summary>
    /// One source-preserving detail row for a one-to-one authoritative comparison case.
    /// </summary>
    public sealed class LabourComparisonDetailRow
    {
        /// <summary>Gets the stable identity of the authoritative comparison row.</summary>
        public string ComparisonKey { get; init; } = "";

        /// <summary>Gets the supported worker display key.</summary>
        public string Worker { get; init; } = "";

        /// <summary>Gets the source session set.</summary>
        public string Sessions { get; init; } = "";

        /// <summary>Gets the existing pay-outcome state.</summary>
        public string PayOutcomes { get; init; } = "";

        /// <summary>Gets the source rates.</summary>
        public string Rates { get; init; } = "";

        /// <summary>Gets the worker-host-work path and amount.</summary>
        public string HostBasis { get; init; } = "";

        /// <summary>Gets the imported host-work support rows and amount.</summary>
        public string ImportedBasis { get; init; } = "";

        /// <summary>Gets the bounded payslip support rows and amount.</summary>
        public string PayslipBasis { get; init; } = "";

        /// <summary>Gets the comparison result.</summary>
        public string Status { get; init; } = "";

        /// <summary>Gets the concrete source cause when one was identified.</summary>
        public string Cause { get; init; } = "";

        /// <summary>Gets the host-recorded work amount.</summary>
        public decimal? HostWorkAmount { get; init; }

        /// <summary>Gets the imported work amount.</summary>
        public decimal? ImportedWorkAmount { get; init; }

        /// <summary>Gets the imported work amount minus the host work amount.</summary>
        public decimal? ImportDifference { get; init; }

        /// <summary>Gets the payslip amount.</summary>
        public decimal? PayslipAmount { get; init; }

        /// <summary>Gets the payslip amount minus the imported work amount.</summary>
        public decimal? PayslipDifference { get; init; }
    }
}
