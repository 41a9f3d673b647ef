/*
 * Decides what a user may do with stored STP history rows. GetRegenerationAction maps a row's
 * status and flags to a regeneration action, and GetActionText turns that action into button text,
 * which is empty for None or unlisted values. CanSend decides whether a row may be transmitted.
 * StpTransmissionEvidenceVM wraps stored evidence records as display rows ordered by time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Payroll;

namespace ZensaRix.Payroll.Stp
{
    /// <summary>Presentation action resolver for StpHistory transaction rows.</summary>
    public static class StpSubmissionActionPolicy
    {
        /// <summary>Resolves a submission action from immutable ATO history metadata only.</summary>
        public static StpRegenerationAction GetRegenerationAction(string status, bool isEofyFinal, bool isReplacement, bool isUpdate, bool isMostRecent)
        {
            // An accepted row is never regenerated in place. Only the most recent accepted row can
            // start a new file: a revised final when it is an EOFY final update that is not a
            // replacement, or a full-file replacement when it is a plain regular submission.
            if (status == "Accepted")
            {
                if (isEofyFinal && isUpdate && !isReplacement && isMostRecent) return StpRegenerationAction.CreateRepeatedMegaFinalUpdate;
                if (!isEofyFinal && !isUpdate && !isReplacement && isMostRecent) return StpRegenerationAction.CreateFullFileReplacement;
                return StpRegenerationAction.None;
            }
            // Rows that are not accepted but whose payload cannot be changed get no action.
            if (!StpHistory.CanMutatePayload(status)) return StpRegenerationAction.None;
            // An EOFY final is regenerated whatever its update, replacement or recency flags are,
            // because it is checked before isUpdate.
            if (isEofyFinal) return StpRegenerationAction.RegenerateMegaFinalUpdate;
            if (isUpdate) return StpRegenerationAction.None;
            // For example, a replacement with isMostRecent false gets None; only the newest
            // replacement is regenerated.
            if (isReplacement) return isMostRecent ? StpRegenerationAction.RegenerateFullFileReplacement : StpRegenerationAction.None;
            // This is reached only by a changeable row that is not a final, an update or a
            // replacement.
            return StpRegenerationAction.RegenerateRegularSubmission;
        }

        /// <summary>Determines if a submission can be sent to the ATO.</summary>
        public static bool CanSend(StpHistory history, bool canSendAdHoc = false)
        {
            // Non-final updates are blocked unless canSendAdHoc is true and the purpose is one of
            // the three listed. EOFY finals and non-updates skip this check, and every allowed row
            // must still pass CanSubmit.
            if (history.IsUpdate && !history.IsEOFYFinal)
            {
                var adHocPurposes = history.SubmissionPurpose == "AdHocZeroingUpdate"
                    || history.SubmissionPurpose == "AdHocYtdUpdate"
                    || history.SubmissionPurpose == "SandboxPriorYearSetup";
                if (!canSendAdHoc || !adHocPurposes) return false;
            }

            return history.CanSubmit();
        }

        /// <summary>Gets a friendly label for a regeneration action.</summary>
        public static string GetActionText(StpRegenerationAction action) => action switch
        {
            StpRegenerationAction.RegenerateRegularSubmission => "Regenerate",
            StpRegenerationAction.CreateFullFileReplacement => "Create replacement",
            StpRegenerationAction.RegenerateFullFileReplacement => "Regenerate replacement",
            StpRegenerationAction.RegenerateMegaFinalUpdate => "Regenerate final",
            StpRegenerationAction.CreateRepeatedMegaFinalUpdate => "Create revised final",
            _ => string.Empty
        };
    }

    /// <summary>Presentation row for one stored attempt transition.</summary>
    public sealed class StpTransmissionEvidenceVM
    {
        private StpTransmissionEvidenceVM(StpTransmissionEvidence evidence)
        {
            EvidenceType = evidence.EvidenceType;
            Status = evidence.Status;
            OccurredAt = evidence.OccurredAt;
            Response = evidence.Response;
            // Prefers AcceptedBy, falls back to Username, and uses "Unknown" when both are blank.
            Actor = FirstValue(evidence.AcceptedBy, evidence.Username);
            StationName = evidence.StationName;
        }
        public string EvidenceType { get; }
        /// <summary>
        /// Null when EvidenceType is null.
        /// </summary>
        public string? EvidenceTypeLabel => EvidenceType?.ToUpperInvariant();
        public string? Status { get; }
        public DateTimeOffset OccurredAt { get; }
        public string? Response { get; }
        public string Actor { get; }
        public string? StationName { get; }
        /// <summary>
        /// With no station this gives the actor alone, for example "Unknown".
        /// </summary>
        public string ActorAndStation => string.IsNullOrWhiteSpace(StationName) ? Actor : $"{Actor} · {StationName}";
        public bool HasResponse => !string.IsNullOrWhiteSpace(Response);

        /// <summary>
        /// A null input gives an empty list. Sorting by OccurredAt and then Id gives records with
        /// the same timestamp a fixed order.
        /// </summary>
        public static IReadOnlyList<StpTransmissionEvidenceVM> Create(IEnumerable<StpTransmissionEvidence> evidence) =>
            (evidence ?? Enumerable.Empty<StpTransmissionEvidence>()).OrderBy(a => a.OccurredAt)
                .ThenBy(a => a.Id)
                .Select(a => new StpTransmissionEvidenceVM(a))
                .ToArray();

        /// <summary>
        /// Whitespace-only values count as missing, just like null.
        /// </summary>
        private static string FirstValue(params string?[] values) => values.FirstOrDefault(a => !string.IsNullOrWhiteSpace(a)) ?? "Unknown";
    }
}
