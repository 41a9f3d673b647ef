/*
 * Wraps a hosted work session candidate as a bindable row. Most properties pass straight through
 * to the candidate, while selection, an attached scan session, a local imported flag and import
 * progress are held in the row itself. Each setter that changes held state raises PropertyChanged
 * for itself and for the derived properties that read it, so a bound view refreshes status text,
 * scan badges and progress together. Scan status and detail text come from the scan session's
 * readiness, counts and action point codes, checked in a fixed priority order.
 */
using System;
using System.Linq;
using Talredex.Work;
using Yummy.Work.Reporting;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZensaRix.Work.Hosts;

public sealed class HostedWorkSessionRow : INotifyPropertyChanged
{
    private HostedWorkScanSession? scanSession;
    /// <summary>
    /// Set only by MarkImportedLocally and never cleared; it lets the row report itself as imported
    /// and deletable while the candidate still says otherwise.
    /// </summary>
    private bool importedLocally;
    private bool isSelected;
    /// <summary>
    /// Progress counts are shown only while both this and importProgressTotal hold a value.
    /// </summary>
    private int? importProgressCurrent;
    private int? importProgressTotal;
    private bool importProgressComplete;

    public HostedWorkSessionRow(HostedWorkSessionCandidate candidate)
    {
        Candidate = candidate;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public HostedWorkSessionCandidate Candidate { get; }

    public bool IsSelected
    {
        get => isSelected;
        set
        {
            if (isSelected == value)
            {
                return;
            }

            isSelected = value;
            OnPropertyChanged();
        }
    }

    public HostedWorkScanSession? ScanSession
    {
        get => scanSession;
        set
        {
            // An unchanged value raises no notifications.
            if (scanSession == value)
            {
                return;
            }

            scanSession = value;
            // Every property that reads ScanSession is re-announced here; a new derived scan
            // property must be added to this list or bound views keep showing its old value.
            OnPropertyChanged();
            OnPropertyChanged(nameof(HasScanSession));
            OnPropertyChanged(nameof(ScanStatusText));
            OnPropertyChanged(nameof(ScanDetailText));
            OnPropertyChanged(nameof(HasVisibleScanStatus));
            OnPropertyChanged(nameof(IsScanReady));
            OnPropertyChanged(nameof(HasScanWarning));
            OnPropertyChanged(nameof(HasScanBlocker));
        }
    }

    public int? SessionId => Candidate.SessionId;
    public string SessionTitle => Candidate.SessionTitle;
    public DateTime WorkDate => Candidate.WorkDate;
    public string DivisionCode => Candidate.DivisionCode;
    public string DivisionName => Candidate.DivisionName;
    public int LocationId => Candidate.LocationId;
    public string LocationName => Candidate.LocationName;
    public int ActivityId => Candidate.ActivityId;
    public string ActivityName => Candidate.ActivityName;
    public int ContractorId => Candidate.ContractorId;
    public string ContractorName => Candidate.ContractorName;
    public int EmployerId => Candidate.EmployerId;
    public string OrgCode => Candidate.OrgCode;
    public int WorkerCount => Candidate.WorkerCount;
    public DateTimeOffset StartTime => Candidate.StartTime;
    public DateTimeOffset? FinishTime => Candidate.FinishTime;
    public bool IsOngoing => Candidate.IsOngoing;
    public string? PayCalculator => Candidate.PayCalculator;
    public int SourceTable => Candidate.SourceTable;
    /// <summary>
    /// Table 1 is never piecework and tables 3 to 7 always are. Any other table falls back to a
    /// case-insensitive search for "piece" in PayCalculator: table 2 with "Piecework-Standard"
    /// gives true, and a null calculator gives false because the lifted comparison null &gt;= 0 is
    /// false.
    /// </summary>
    public bool IsPiecework => SourceTable switch
    {
        1 => false,
        3 or 4 or 5 or 6 or 7 => true,
        _ => PayCalculator?.IndexOf("piece", StringComparison.OrdinalIgnoreCase) >= 0
    };

    /// <summary>
    /// Unknown table numbers map to an empty name, which then appears as an empty middle segment in
    /// ItemKey.
    /// </summary>
    public string SourceTableName => SourceTable switch
    {
        1 => "Timesheet",
        3 => "TeamPick",
        4 => "PickRecord",
        5 => "PackingPunnet",
        6 => "PackingTray",
        7 => "Piecework",
        _ => ""
    };

    /// <summary>
    /// Joins the work date as yyyy-MM-dd, the table name and the session id, with "unknown" when
    /// the id is null, separated by "|".
    /// </summary>
    public string ItemKey => $"{WorkDate:yyyy-MM-dd}|{SourceTableName}|{SessionId?.ToString() ?? "unknown"}";
    public string? SessionDescription => Candidate.SessionDescription;
    public bool IsImported => Candidate.IsImported || importedLocally;
    /// <summary>
    /// Also counts a finished progress run, so the row looks imported before MarkImportedLocally or
    /// a refreshed candidate says so.
    /// </summary>
    public bool IsDisplayImported => IsImported || ImportProgressComplete;
    public bool CanDelete => Candidate.CanDelete || importedLocally;
    public bool HasAnomaly => Candidate.HasAnomaly;
    public string StatusText
    {
        get
        {
            // Checks run in priority order: finished progress wins, then a running count such as
            // "12/40", then the imported flag, and only then the candidate's own text.
            if (ImportProgressComplete)
            {
                return "Imported";
            }
            if (HasImportProgress)
            {
                return $"{ImportProgressCurrent}/{ImportProgressTotal}";
            }
            if (IsImported)
            {
                return "Imported";
            }

            return Candidate.StatusText;
        }
    }
    public bool HasScanSession => ScanSession is not null;
    public bool HasVisibleScanStatus => ScanSession is not null;
    /// <summary>
    /// With no scan session both comparisons see null, so the result is false.
    /// </summary>
    public bool IsScanReady => ScanSession?.Readiness == HostedWorkScanReadiness.Ready ||
                               ScanSession?.Readiness == HostedWorkScanReadiness.BestEffort;
    /// <summary>
    /// Excludes blockers, so a row never reports a warning and a blocker at once; warning action
    /// points with the rate-approval-differs code do not count.
    /// </summary>
    public bool HasScanWarning => ScanSession is not null &&
                                  !HasScanBlocker &&
                                  (ScanSession.Readiness == HostedWorkScanReadiness.NeedsRepair ||
                                   ScanSession.MissingRateCount > 0 ||
                                   ScanSession.ActionPoints.Any(a => a.Severity == HostedWorkScanSeverity.Warning &&
                                                                     a.Code != "HOME_HOST_RATE_APPROVAL_DIFFERS"));
    /// <summary>
    /// The "== true" turns the null produced by a missing session into false.
    /// </summary>
    public bool HasScanBlocker => ScanSession?.Readiness == HostedWorkScanReadiness.Blocked ||
                                  ScanSession?.ActionPoints.Any(a => a.Severity == HostedWorkScanSeverity.Blocking) == true;

    public string ScanStatusText
    {
        get
        {
            // The first matching check wins, so a session with both ambiguous lineage and missing
            // rates shows "Duplicates"; a post-import rate difference and missing rates both show
            // "Rates".
            if (ScanSession is null)
            {
                return "-";
            }

            if (HasAmbiguousImportedLineage)
            {
                return "Duplicates";
            }
            if (HasRecordedWorkDifference)
            {
                return "Diff";
            }
            if (HasPostImportRateDifference)
            {
                return "Rates";
            }
            if (HasTimestampChangeSignal)
            {
                return "Changed";
            }
            if (HasNoImportableWork)
            {
                return "No work";
            }
            if (ScanSession.MissingRateCount > 0)
            {
                return "Rates";
            }
            if (HasEmploymentSetupIssue)
            {
                return "People";
            }
            // Reached only when none of the action point checks above matched, so an imported
            // session shows its reconciliation outcome.
            if (ScanSession.AlreadyImported)
            {
                if (ScanSession.Reconciliation?.Status is HostedWorkReconciliationStatus.DifferenceRecorded
                    or HostedWorkReconciliationStatus.PostImportRateDifference
                    or HostedWorkReconciliationStatus.PostImportChanged)
                {
                    return "Diff";
                }
                if (ScanSession.Reconciliation?.Status is HostedWorkReconciliationStatus.DuplicateImportedHomeSessions)
                {
                    return "Review";
                }

                return "Imported";
            }

            // A readiness value outside the four named ones shows its enum name.
            return ScanSession.Readiness switch
            {
                HostedWorkScanReadiness.Ready => "Ready",
                HostedWorkScanReadiness.BestEffort => "Best effort",
                HostedWorkScanReadiness.NeedsRepair => "Repair",
                HostedWorkScanReadiness.Blocked => "Blocked",
                _ => ScanSession.Readiness.ToString()
            };
        }
    }

    public string ScanDetailText
    {
        get
        {
            if (ScanSession is null)
            {
                return "";
            }

            // The first seven checks follow the same order as ScanStatusText, so the detail
            // explains the short status shown beside it.
            if (HasAmbiguousImportedLineage)
            {
                return "Multiple imported Home sessions exist. Select this session to delete the copies and re-import.";
            }
            if (HasRecordedWorkDifference)
            {
                return "Host and imported Home values differ. Select the session for the cause and repair action.";
            }
            if (HasPostImportRateDifference)
            {
                return "Host and imported Home rate values differ. Select the session for details.";
            }
            if (HasTimestampChangeSignal)
            {
                return "Host session changed after import. The value comparison determines whether re-import is useful.";
            }
            if (HasNoImportableWork)
            {
                return "No importable worker/time data was found. Correct the Host session, then scan again.";
            }
            if (ScanSession.MissingRateCount > 0)
            {
                return $"{ScanSession.MissingRateCount} unset or unapproved rate(s). Select the session for details.";
            }
            if (HasEmploymentSetupIssue)
            {
                return "Home - Host employment or pay setup differs. Resolve it in People - Employment.";
            }
            if (ScanSession.MissingDestinationEmployeeCount > 0)
            {
                return $"{ScanSession.MissingDestinationEmployeeCount} employee(s)";
            }
            if (ScanSession.MissingSourceWorkerIdCount > 0)
            {
                return $"{ScanSession.MissingSourceWorkerIdCount} worker ID(s)";
            }
            // Any reconciliation status other than matched reports missing time and piece rows
            // summed: 2 missing time rows and 3 missing piece rows give "5 missing row(s)".
            if (ScanSession.Reconciliation is not null &&
                ScanSession.Reconciliation.Status != HostedWorkReconciliationStatus.MatchedImportedHome)
            {
                return $"{ScanSession.Reconciliation.MissingTimeRowCount + ScanSession.Reconciliation.MissingPieceRowCount} missing row(s)";
            }
            if (ScanSession.AlreadyImported)
            {
                return "already in HomeDb";
            }

            return "";
        }
    }

    /// <summary>
    /// Each of these flags is true only when a scan session exists and at least one action point
    /// carries the exact code, compared case-sensitively.
    /// </summary>
    private bool HasAmbiguousImportedLineage =>
        ScanSession?.ActionPoints.Any(a => a.Code == "IMPORTED_SESSION_LINEAGE_AMBIGUOUS") == true;

    private bool HasPostImportChange =>
        HasRecordedWorkDifference || HasPostImportRateDifference || HasTimestampChangeSignal;

    private bool HasRecordedWorkDifference =>
        ScanSession?.ActionPoints.Any(action => action.Code == "HOME_HOST_WORK_DIFFERS") == true;

    private bool HasPostImportRateDifference =>
        ScanSession?.ActionPoints.Any(action => action.Code == "HOME_HOST_RATE_DIFFERS") == true;

    private bool HasTimestampChangeSignal =>
        ScanSession?.ActionPoints.Any(action => action.Code == "HOST_SESSION_CHANGED_AFTER_IMPORT") == true;

    private bool HasNoImportableWork =>
        ScanSession?.ActionPoints.Any(action => action.Code == "SourceSessionNoImportableWork") == true;

    /// <summary>
    /// Any one of these codes marks an employment or pay setup problem, shown as "People" in the
    /// status.
    /// </summary>
    private bool HasEmploymentSetupIssue =>
        ScanSession?.ActionPoints.Any(a =>
            a.Code is "HOST_WORKER_ID_MISSING" or
            "HOME_EMPLOYEE_MISSING" or
            "HOME_HOST_PAY_PROFILE_DIFFERS" or
            "SourceEmployeeMissingWorkerId" or
            "HOST_EMPLOYMENT_TIMELINE_NEEDS_REVIEW" or
            "HOME_EMPLOYMENT_TIMELINE_NEEDS_REVIEW" or
            "DestinationEmployeeMissing") == true;

    /// <summary>
    /// Changing either progress count re-announces the status text, since StatusText shows the
    /// count while progress is running.
    /// </summary>
    public int? ImportProgressCurrent
    {
        get => importProgressCurrent;
        set
        {
            if (importProgressCurrent == value)
            {
                return;
            }
            importProgressCurrent = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(HasImportProgress));
            OnPropertyChanged(nameof(ImportProgressText));
            OnPropertyChanged(nameof(StatusText));
            OnPropertyChanged(nameof(HasVisibleScanStatus));
        }
    }

    public int? ImportProgressTotal
    {
        get => importProgressTotal;
        set
        {
            if (importProgressTotal == value)
            {
                return;
            }
            importProgressTotal = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(HasImportProgress));
            OnPropertyChanged(nameof(ImportProgressText));
            OnPropertyChanged(nameof(StatusText));
            OnPropertyChanged(nameof(HasVisibleScanStatus));
        }
    }

    public bool ImportProgressComplete
    {
        get => importProgressComplete;
        set
        {
            if (importProgressComplete == value)
            {
                return;
            }
            importProgressComplete = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(IsDisplayImported));
            OnPropertyChanged(nameof(ImportProgressText));
            OnPropertyChanged(nameof(StatusText));
            OnPropertyChanged(nameof(HasVisibleScanStatus));
        }
    }

    /// <summary>
    /// Needs both counts, so setting only the total shows no progress.
    /// </summary>
    public bool HasImportProgress => ImportProgressCurrent.HasValue && ImportProgressTotal.HasValue;

    public string ImportProgressText
    {
        get
        {
            if (!HasImportProgress)
            {
                return "";
            }
            // With 12 of 40 workers done this gives "Import: 12/40 workers", and "Imported: 12/40
            // workers" once the run is marked complete.
            var prefix = ImportProgressComplete ? "Imported" : "Import";
            return $"{prefix}: {ImportProgressCurrent}/{ImportProgressTotal} workers";
        }
    }

    public void MarkImportedLocally()
    {
        // Repeat calls return early and raise no notifications.
        if (importedLocally)
        {
            return;
        }

        importedLocally = true;
        OnPropertyChanged(nameof(IsImported));
        OnPropertyChanged(nameof(IsDisplayImported));
        OnPropertyChanged(nameof(CanDelete));
        OnPropertyChanged(nameof(StatusText));
        OnPropertyChanged(nameof(HasVisibleScanStatus));
    }

    /// <summary>
    /// CallerMemberName fills in the calling property's name when no name is passed.
    /// </summary>
    private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
