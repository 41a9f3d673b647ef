/*
 * Turns a worker intake outcome or readiness result into a display-ready resolution for placing a
 * worker with a host. Both factories pass their data to Create, which replaces null arrays with
 * empty ones, takes the first host employee candidate, merges blocking and conflict reasons, and
 * builds the title, action and candidate text ahead of time. Most Can flags only test whether
 * NextActions contains a given code. The same-worker flag and the usable-contractor flag are
 * computed once in Create, because they need inputs the object does not keep. The setters are
 * private, so only code in this class assigns the values.
 */
using System;
using System.Linq;
using Talredex.Worker;

namespace ZensaRix.People.Employees
{
    public class WorkerHostPlacementResolution
    {
        public string HostOrgCode { get; private set; }
        public int? HostContractorId { get; private set; }
        public string Message { get; private set; }
        public WorkerIntakeOutcomeCode Code { get; private set; }
        public WorkerIntakeSeverity Severity { get; private set; }
        /// <summary>
        /// These start empty, and Create always assigns non-null arrays, so Length and Contains on
        /// them need no null checks.
        /// </summary>
        public WorkerIntakeNextActionCode[] NextActions { get; private set; } = Array.Empty<WorkerIntakeNextActionCode>();
        public HostEmployeeCandidate[] Candidates { get; private set; } = Array.Empty<HostEmployeeCandidate>();
        public HostEmployeeCandidate Candidate { get; private set; }
        public HostContractorOption[] ContractorOptions { get; private set; } = Array.Empty<HostContractorOption>();
        public string Title { get; private set; }
        public string ActionLine { get; private set; }
        public string CandidateLine { get; private set; }
        public string MatchLine { get; private set; }
        public string BlockingLine { get; private set; }

        public bool CanChooseDestinationContractor => HasNextAction(WorkerIntakeNextActionCode.OpenContractorMatch);
        public bool CanSwitchHostContractor => HasNextAction(WorkerIntakeNextActionCode.SwitchHostContractor);
        public bool CanCreateHostEmploymentRecord => HasNextAction(WorkerIntakeNextActionCode.CreateHostEmploymentRecord);
        public bool CanAddAsNewHostEmployee => HasNextAction(WorkerIntakeNextActionCode.AddAsNewHostEmployee);
        public bool CanLinkHostEmployee => HasNextAction(WorkerIntakeNextActionCode.LinkHostEmployee);
        /// <summary>
        /// This is stored rather than derived because it depends on the intake worker id, which the
        /// object does not keep.
        /// </summary>
        public bool CanUpdateSameWorkerHostEmployee { get; private set; }
        public bool CanRetry => HasNextAction(WorkerIntakeNextActionCode.Retry);
        /// <summary>
        /// Creating a record counts as manual only when the first candidate is not the same worker;
        /// in the same-worker case it is treated as an update instead.
        /// </summary>
        public bool HasManualAction => CanCreateHostEmploymentRecord && !CanUpdateSameWorkerHostEmployee;
        /// <summary>
        /// Choosing a destination contractor and retrying are not counted here, so a result
        /// offering only those reports no automatic action.
        /// </summary>
        public bool HasAutomaticAction => CanSwitchHostContractor || HasManualAction || CanAddAsNewHostEmployee || CanLinkHostEmployee;
        public bool HasCandidate => Candidate is not null;
        public bool HasCandidates => Candidates.Length > 0;
        /// <summary>
        /// Candidate is the first array element, so it is null with one candidate only when that
        /// element itself is null.
        /// </summary>
        public bool HasSingleHostEmployeeCandidate => Candidates.Length == 1 && Candidate is not null;
        /// <summary>
        /// True when there are no candidates, the severity is Info and record creation is offered;
        /// any other severity makes this false even with no candidates.
        /// </summary>
        public bool IsNoHostEmployeeMatch => Candidates.Length == 0 && Severity == WorkerIntakeSeverity.Info && CanCreateHostEmploymentRecord;
        /// <summary>
        /// Clean means one candidate and an empty merged list of blocking reasons and candidate
        /// conflicts.
        /// </summary>
        public bool IsCleanSingleHostEmployeeMatch => HasSingleHostEmployeeCandidate && string.IsNullOrWhiteSpace(BlockingLine);
        public bool HasContractorOptions => ContractorOptions.Length > 0;
        /// <summary>
        /// Archived options are excluded here, while HasContractorOptions counts every option,
        /// archived or not.
        /// </summary>
        public bool HasSingleUsableContractor { get; private set; }
        public bool HasBlockingLine => !string.IsNullOrWhiteSpace(BlockingLine);

        /// <summary>
        /// The caller's contractor id is used as given, with no recommended-contractor lookup.
        /// </summary>
        public static WorkerHostPlacementResolution FromOutcome(string hostOrgCode, int hostContractorId, WorkerIntakeCommandOutcome outcome)
        {
            return Create(
                hostOrgCode,
                hostContractorId,
                outcome.Code,
                outcome.Severity,
                outcome.Message,
                outcome.NextActions,
                outcome.BlockingReasons,
                outcome.HostEmployeeCandidates,
                outcome.HostContractorOptions,
                outcome.WorkerId);
        }

        /// <summary>
        /// An explicit hostContractorId wins; otherwise the recommendation is used, which may be
        /// null.
        /// </summary>
        public static WorkerHostPlacementResolution FromReadiness(WorkerIntakeReadiness readiness, int? hostContractorId = null)
        {
            return Create(
                readiness.HostOrgCode,
                hostContractorId ?? GetRecommendedHostContractorId(readiness.HostContractorOptions),
                readiness.Code,
                readiness.Severity,
                readiness.Message,
                readiness.NextActions,
                readiness.BlockingReasons,
                readiness.HostEmployeeCandidates,
                readiness.HostContractorOptions,
                readiness.WorkerId);
        }

        /// <summary>
        /// Picks exactly one recommended, non-archived option; failing that, it picks the sole
        /// option if it is not archived. Examples: two recommended options among three give null,
        /// because the fallback needs Length 1, and a single archived option also gives null.
        /// </summary>
        private static int? GetRecommendedHostContractorId(HostContractorOption[] options)
        {
            options ??= Array.Empty<HostContractorOption>();
            var recommended = options.Where(a => a.IsRecommended && !a.Archived).ToArray();
            if (recommended.Length == 1)
            {
                return recommended[0].LocalContractorId;
            }

            return options.Length == 1 && !options[0].Archived ? options[0].LocalContractorId : null;
        }

        private static WorkerHostPlacementResolution Create(
            string hostOrgCode,
            int? hostContractorId,
            WorkerIntakeOutcomeCode code,
            WorkerIntakeSeverity severity,
            string message,
            WorkerIntakeNextActionCode[] nextActions,
            string[] blockingReasons,
            HostEmployeeCandidate[] candidates,
            HostContractorOption[] contractorOptions,
            long? workerId)
        {
            // Normalising these lets Contains, FirstOrDefault and Concat run on null input, so
            // none of the resulting array properties is ever null.
            nextActions ??= Array.Empty<WorkerIntakeNextActionCode>();
            blockingReasons ??= Array.Empty<string>();
            candidates ??= Array.Empty<HostEmployeeCandidate>();
            contractorOptions ??= Array.Empty<HostContractorOption>();

            // The candidate is taken by array order; MatchScore plays no part in the choice.
            var candidate = candidates.FirstOrDefault();
            // All five conditions must hold. For example, with CreateHostEmploymentRecord offered,
            // candidate WorkerId 42 and workerId 42, this is true; if either id is missing or they
            // differ, it is false.
            var canUpdateSameWorkerHostEmployee = nextActions.Contains(WorkerIntakeNextActionCode.CreateHostEmploymentRecord)
                && candidate is not null
                && candidate.WorkerId.HasValue
                && workerId.HasValue
                && candidate.WorkerId.Value == workerId.Value;
            // Only non-archived options count toward HasSingleUsableContractor.
            var usableContractorOptions = contractorOptions.Where(a => !a.Archived).ToArray();
            return new WorkerHostPlacementResolution
            {
                HostOrgCode = hostOrgCode,
                HostContractorId = hostContractorId,
                Code = code,
                Severity = severity,
                Message = message,
                NextActions = nextActions,
                Candidate = candidate,
                Candidates = candidates,
                ContractorOptions = contractorOptions,
                Title = GetTitle(nextActions, code),
                ActionLine = GetActionLine(nextActions),
                CandidateLine = candidate is null ? null : $"{candidate.DisplayName} #{candidate.EmployeeId} on {candidate.OrgCode}",
                MatchLine = candidate is null ? null : $"Current contractor: {candidate.ContractorName}. Match score: {candidate.MatchScore:0.##}",
                BlockingLine = string.Join(Environment.NewLine, blockingReasons.Concat(candidate?.ConflictReasons ?? Array.Empty<string>()).Distinct()),
                CanUpdateSameWorkerHostEmployee = canUpdateSameWorkerHostEmployee,
                HasSingleUsableContractor = usableContractorOptions.Length == 1
            };
        }

        private bool HasNextAction(WorkerIntakeNextActionCode action)
        {
            return NextActions.Contains(action);
        }

        /// <summary>
        /// Retry takes precedence, so a ContractorSelectionRequired code still gets the identity
        /// title when Retry is offered.
        /// </summary>
        private static string GetTitle(WorkerIntakeNextActionCode[] nextActions, WorkerIntakeOutcomeCode code)
        {
            if (nextActions.Contains(WorkerIntakeNextActionCode.Retry))
            {
                return "Identity needs attention";
            }
            if (code == WorkerIntakeOutcomeCode.ContractorSelectionRequired)
            {
                return "Choose destination contractor";
            }
            return "Resolution available";
        }

        /// <summary>
        /// Retry is checked before OpenContractorMatch, so when both are offered only the retry
        /// instructions are shown.
        /// </summary>
        private static string GetActionLine(WorkerIntakeNextActionCode[] nextActions)
        {
            if (nextActions.Contains(WorkerIntakeNextActionCode.Retry))
            {
                return "Correct DOB, email, passport, or WorkerId on the matching employee, then retry. You can add a separate host employee when the live job must continue.";
            }
            if (nextActions.Contains(WorkerIntakeNextActionCode.OpenContractorMatch))
            {
                return "Choose the contractor to use on this host farm.";
            }
            return "Choose a resolution action for this host placement.";
        }
    }
}
