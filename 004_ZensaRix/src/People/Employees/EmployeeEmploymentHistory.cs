/*
 * View-model types that wrap stored employment records and pay-variable versions for display. Each
 * wrapper keeps the underlying domain object, exposes its fields as read-only pass-through
 * properties and derives the status, source and period text. A virtual flag marks rows that are
 * not stored records but are built from employee details or fallback data, and it changes the
 * derived text. Two immutable records hold a single timeline event and a single data-quality
 * finding, with no logic of their own.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Yummy.Employees;
using EmploymentRecord = Talredex.Workplace.EmploymentRecord;
using EmploymentVars = Talredex.Workplace.EmploymentVars;

namespace ZensaRix.People.Employees
{
    /// <summary>
    /// Durable employment relationship. Distinguishes stored employment
    /// records from virtual display rows derived from employee details.
    /// </summary>
    public class EmploymentRecordVM
    {
        /// <summary>
        /// Both record and contractorNames must be non-null because both are read here. If the
        /// contractor id is not in the dictionary, the name falls back to the id, so id 42 with no
        /// entry shows "Contractor 42".
        /// </summary>
        public EmploymentRecordVM(EmploymentRecord record, IReadOnlyDictionary<int, string> contractorNames, bool isVirtual = false)
        {
            Record       = record;
            ContractorName = contractorNames.TryGetValue(record.ContractorId, out var name) ? name : $"Contractor {record.ContractorId}";
            IsVirtual    = isVirtual;
        }

        public EmploymentRecord Record { get; }
        public string ContractorName { get; }
        public bool IsVirtual { get; }

        public int ContractorId => Record.ContractorId;
        public int EmployerId => Record.EmployerId;
        public DateTime StartDate => Record.StartDate;
        public DateTime? TerminationDate => Record.TerminationDate;
        public int PayslipCount => Record.PayslipCount;
        public bool HasPayslips => PayslipCount > 0;
        /// <summary>
        /// A record with no termination date is treated as open-ended and therefore current.
        /// </summary>
        public bool IsCurrent => Record.TerminationDate == null;
        /// <summary>
        /// The virtual check comes first, so a virtual row reads "Virtual" even when it has no
        /// termination date. A terminated stored record yields null, which makes StatusText fall
        /// through to "Historical".
        /// </summary>
        public string CurrentText => IsVirtual ? "Virtual" : (IsCurrent ? "Current" : null);
        public bool HasCurrentText => CurrentText != null;
        public string StatusText => CurrentText ?? "Historical";
        public string SourceText => IsVirtual ? "Derived from employee details" : "Employment record";
    }

    /// <summary>
    /// Pay/classification variable version. Fallback rows are virtual.
    /// </summary>
    public class EmploymentVarsVM
    {
        /// <summary>
        /// Only vars is required, and it must be non-null because EffectiveDate reads from it. All
        /// other arguments default to a persisted, non-anchor row with an open end and no warning.
        /// </summary>
        public EmploymentVarsVM(
            EmploymentVars vars,
            DateTime? effectiveThrough = null,
            bool isEmploymentAnchor = false,
            string timelineWarning = null,
            bool isVirtual = false)
        {
            Vars = vars;
            EffectiveThrough = effectiveThrough;
            IsEmploymentAnchor = isEmploymentAnchor;
            TimelineWarning = timelineWarning;
            IsVirtual = isVirtual;
        }

        public EmploymentVars Vars { get; }
        public DateTime EffectiveDate => Vars.EffectiveDate;
        public DateTime? EffectiveThrough { get; }
        public bool IsEmploymentAnchor { get; }
        public bool IsVirtual { get; }
        public string TimelineWarning { get; }
        /// <summary>
        /// A warning made only of whitespace counts as no warning.
        /// </summary>
        public bool HasTimelineWarning => !string.IsNullOrWhiteSpace(TimelineWarning);
        /// <summary>
        /// A null EffectiveThrough means the version has no end, so only the start is shown. Both
        /// dates use a day/month/year format.
        /// </summary>
        public string EffectivePeriodText => EffectiveThrough == null
            ? $"Effective from {EffectiveDate:dd/MM/yyyy}"
            : $"Effective {EffectiveDate:dd/MM/yyyy} through {EffectiveThrough:dd/MM/yyyy}";
        /// <summary>
        /// The virtual check takes precedence, so a fallback row marked as an anchor still reads as
        /// not persisted.
        /// </summary>
        public string SourceText => IsVirtual
            ? "Fallback employee details — not persisted"
            : (IsEmploymentAnchor ? "Persisted employment pay anchor" : "Persisted pay change");
        public string TaxType => Vars.TaxType;
        public string EmploymentBasis => Vars.EmploymentBasis;
        public string ClassificationLevel => Vars.ClassificationLevel;
        public decimal? HourlyRateBase => Vars.HourlyRateBase;
        /// <summary>
        /// A null base rate means the award rate applies. A custom rate is shown as currency with
        /// two decimals in the current culture's format.
        /// </summary>
        public string HourlyRateText => HourlyRateBase == null ? "Configured award rate" : $"Custom {HourlyRateBase.Value:C2}";
    }

    /// <summary>
    /// One unified employment timeline event.
    /// </summary>
    public sealed record EmployeeEmploymentTimelineItemVM(
        DateTime Date,
        string Kind,
        string Title,
        string Detail,
        bool IsVirtual);

    /// <summary>
    /// A plain-English data-quality finding.
    /// </summary>
    public sealed record EmployeeEmploymentScanFindingVM(
        string Scope,
        string Severity,
        string Message,
        DateTime? Date);
}
