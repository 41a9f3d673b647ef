/*
 * Models rows for a timeline of STP submissions, plus two plain records for transmission evidence
 * and super funds. StpRunVM wraps a PayrunSummary and derives dates, titles and a bindable status.
 * That status is recomputed from StpHistory entries through the static GetStatus, either in
 * UpdateStatus or by callers passing its result to the constructor. StpTransmissionEvidence and
 * SuperFund are set once in their constructors and not changed afterwards. SuperFund adds a
 * display name that merges the fund and product names.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using Yummy.Types;

namespace Yummy.Payroll
{
    public class StpRunVM : BindableBase
    {
        public const string TimelineKind_RegularPayrun = "RegularPayrun";
        public const string TimelineKind_EofyFinal = "EofyFinal";
        public const string TimelineKind_AdHocUpdate = "AdHocUpdate";

        public const string SubmitStatus_NotSent = "Not sent";
        public const string SubmitStatus_Sent = "Sent";

        string status;
        bool isFinal;
        
        public StpRunVM(PayrunSummary payrun, string status, bool isFinal)
        {
            this.Payrun = payrun;
            this.status = status;
            this.isFinal = isFinal;
            // The constructor can only produce a regular or an EOFY final row; an ad-hoc update
            // row exists only if a caller later assigns TimelineKind.
            TimelineKind = isFinal ? TimelineKind_EofyFinal : TimelineKind_RegularPayrun;
            // A null payrun gives DateTime.MinValue, so such rows have a fixed date for ordering
            // instead of throwing.
            TimelineDate = payrun?.PaymentDate ?? DateTime.MinValue;
        }

        public PayrunSummary Payrun { get; private set;}

        public string Status
        {
            get
            {
                if (Payrun == null)
                {
                    return "";
                }

                // Suppress the "Not sent" placeholder for regular payruns that
                // carry no payslips. Final and ad-hoc rows keep their status.
                if (Payrun.PayslipCount == 0 && !IsFinal && !IsAdHocUpdate)
                {
                    return "";
                }

                return status;
            }
        }

        // Derived from the held payroll week.
        public DateTime PayPeriodStart => Payrun.PayrollWeek.Date;
        /// <summary>
        /// The end is six days after the start, so the period covers seven days counting both ends.
        /// </summary>
        public DateTime PayPeriodEnd => Payrun.PayrollWeek.Date.AddDays(6);

        public DateTime PaymentDate => Payrun.PaymentDate;

        public bool IsFinal => isFinal;
        public string TimelineKind { get; set; }
        public DateTime TimelineDate { get; set; }
        public Guid? ReportingCaseGuid { get; set; }
        public string SubmissionPurpose { get; set; }

        public bool IsRegularPayrun => TimelineKind == TimelineKind_RegularPayrun;
        public bool IsAdHocUpdate => TimelineKind == TimelineKind_AdHocUpdate;

        public string DisplayTitle
        {
            get
            {
                if (IsAdHocUpdate)
                {
                    return "STP correction";
                }

                return IsFinal
                    ? "EOFY finalisation"
                    : $"Week starting {PayPeriodStart:yyyy-MM-dd}";
            }
        }

        public string DisplaySubtitle
        {
            get
            {
                if (IsAdHocUpdate)
                {
                    return SubmissionPurpose;
                }

                return IsFinal
                    ? $"Financial year ending {PaymentDate:yyyy}"
                    : $"{Payrun.PayslipCount} payslips";
            }
        }

        /// <summary>
        /// Only Status raises a change notification; the display properties do not depend on the
        /// stored status.
        /// </summary>
        public void UpdateStatus(StpHistory[] stps)
        {
            status = GetStatus(stps);

            OnPropertyChanged(nameof(Status));
        }

        public static string GetStatus(StpHistory[] stps)
        {
            // This check is needed because All returns true on an empty array, which would
            // otherwise report "Accepted".
            if (stps == null || stps.Length == 0)
            {
                return SubmitStatus_NotSent;
            }

            // The checks run in order: all accepted wins, then any bad state, then any sent state.
            // For example, one accepted entry plus one entry in NotGoodStates gives "Rejected",
            // even if other entries are in SentStates.
            if (stps.All(a => a.Status == "Accepted"))
            {
                return "Accepted";
            }

            if (stps.Any(a => StpHistory.NotGoodStates.Contains(a.Status)))
            {
                return "Rejected";
            }

            if (stps.Any(a => StpHistory.SentStates.Contains(a.Status)))
            {
                return SubmitStatus_Sent;
            }

            // This is reached when no entry is in either state set and not every entry is
            // accepted.
            return SubmitStatus_NotSent;
        }

        /// <summary>
        /// Returns true if any history has IsEOFYFinal equal to true; a null array or no such entry
        /// gives false.
        /// </summary>
        public static bool GetFinalStatus(StpHistory[] stps)
        {
            if (stps != null)
            {
                if(stps.Any(a=> a.IsEOFYFinal == true))
                {
                    return true;
                }
            }

            return false;
        }
    }

    public class StpTransmissionEvidence
    {
        /// <summary>
        /// These are the two values the class defines for EvidenceType; the constructor does not
        /// check them.
        /// </summary>
        public const string EvidenceType_Sent = "Sent";
        public const string EvidenceType_Response = "Response";

        public StpTransmissionEvidence(
            long id,
            Guid evidenceGuid,
            Guid stpGuid,
            string evidenceType,
            string status,
            DateTimeOffset occurredAt,
            string response,
            string acceptedBy,
            string username,
            string stationName)
        {
            Id = id;
            EvidenceGuid = evidenceGuid;
            StpGuid = stpGuid;
            EvidenceType = evidenceType;
            Status = status;
            OccurredAt = occurredAt;
            Response = response;
            AcceptedBy = acceptedBy;
            Username = username;
            StationName = stationName;
        }

        public long Id { get; private set; }
        public Guid EvidenceGuid { get; private set; }
        public Guid StpGuid { get; private set; }
        public string EvidenceType { get; private set; }
        public string Status { get; private set; }
        public DateTimeOffset OccurredAt { get; private set; }
        public string Response { get; private set; }
        public string AcceptedBy { get; private set; }
        public string Username { get; private set; }
        public string StationName { get; private set; }
    }

    public class SuperFund
    {
        /// <summary>
        /// Id is assigned before the null check, but a null SuperFundName throws before the object
        /// can be used. ProductName and USI may be null.
        /// </summary>
        public SuperFund(int Id, string SuperFundName, string ProductName, string USI)
        {
            this.Id = Id;
            if(SuperFundName == null) throw new ArgumentNullException(nameof(SuperFundName));
            
            this.SuperFundName = SuperFundName;
            this.ProductName = ProductName;
            this.USI = USI;
        }

        public static SuperFund Create(string SuperFundName, string USI)
        {
            // An Id of -1 and a null product mark a fund built only from a name and USI.
            return new SuperFund(-1, SuperFundName,null, USI);
        }

        public int Id { get; private set;}
        public string SuperFundName { get; private set; }
        public string ProductName { get; private set;}
        public string USI { get; private set; }

        /// <summary>
        /// GetDisplayName avoids repeating the fund name. The match ignores case: for fund "Alpha",
        /// product "alpha growth" returns "alpha growth", product "Balanced" returns "Alpha -
        /// Balanced", and a null or empty product returns "Alpha".
        /// </summary>
        public string GetDisplayName()
        {
            if(string.IsNullOrEmpty(ProductName))
            {
                return SuperFundName;
            }

            if (ProductName.ToLower().Contains(SuperFundName.ToLower()))
            {
                return ProductName;
            }

            return SuperFundName + " - " + ProductName;
        }
    }
}
