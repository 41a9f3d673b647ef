using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talredex.Work
{
    /// <summary>
    /// Starts at zero, while the other enums in this file start at 1.
    /// </summary>
    public enum HostedWorkImportStatus
    {
        NotImported = 0,
        Imported = 1,
        DuplicateImport = 2
    }

    public enum HostedWorkReconciliationStatus
    {
        /// <summary>
        /// NotImported is 1 here but 0 in HostedWorkImportStatus, so the two cannot be cast into
        /// each other.
        /// </summary>
        NotImported = 1,
        ImportedClean = 2,
        ImportedMissingRows = 3,
        ImportedExtraRows = 4,
        ImportedDifferent = 5,
        ImportedAmbiguous = 6,
        // Names callers use for the values above, and values they need beside them.
        Match = ImportedClean,
        MatchedImportedHome = ImportedClean,
        DifferenceRecorded = ImportedDifferent,
        DuplicateImportedHomeSessions = ImportedAmbiguous,
        PostImportChanged = 7,
        PostImportRateDifference = 8
    }

    public enum HostedWorkScanReadiness
    {
        /// <summary>
        /// Values rise with severity, from ready to blocked.
        /// </summary>
        ReadyForImport = 1,
        ReadyForBestEffortImport = 2,
        RepairRecommended = 3,
        Blocked = 4,
        // Names callers use for the values above; the values still rise with severity.
        Ready = ReadyForImport,
        ReadyForAuthorityReview = ReadyForImport,
        BestEffort = ReadyForBestEffortImport,
        ReadyWithApprovedMappings = ReadyForBestEffortImport,
        ReviewRequired = ReadyForBestEffortImport,
        NeedsRepair = RepairRecommended,
        NeedsConfirmation = RepairRecommended
    }

    public enum HostedWorkScanScope
    {
        /// <summary>
        /// Starts at 1, so zero is not a valid scope.
        /// </summary>
        HostWeek = 1,
        Session = 2,
        Employee = 3,
        Metadata = 4,
        Rate = 5,
        // Names callers use for the values above, and values they need beside them.
        Week = HostWeek,
        Employer = 6
    }

    public enum HostedWorkScanSeverity
    {
        /// <summary>
        /// Blocker is the highest value.
        /// </summary>
        Info = 1,
        Warning = 2,
        Blocker = 3,
        // Names callers use for the values above, and values they need beside them.
        Blocking = Blocker
    }

    public interface IHostedWorkImportStatusReader
    {
        /// <summary>
        /// employerIds defaults to null; startDate and endDate bound the range.
        /// </summary>
        Task<IEnumerable<HostedWorkImportReference>> GetImportedSessionReferencesAsync(
            string homeOrgCode,
            string hostOrgCode,
            DateTime startDate,
            DateTime endDate,
            int[] employerIds = null);
    }
}
