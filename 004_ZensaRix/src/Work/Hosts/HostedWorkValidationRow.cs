/*
 * Holds one worker's validation issues for display and decides whether that worker can be selected
 * for copying Home pay setup. Selection is refused unless the copy is allowed, and each accepted
 * change notifies bound views and then runs the optional callback supplied at construction. Issue
 * summaries are built per issue, labelled, deduplicated and joined.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Yummy.Work.Reporting;

namespace ZensaRix.Work.Hosts;

public sealed class HostedWorkValidationRow : INotifyPropertyChanged
{
    private readonly Action? selectionChanged;
    private bool isSelected;

    public HostedWorkValidationRow(
        string employeeName,
        long? workerId,
        IReadOnlyList<HostedWorkValidationIssue> issues,
        Action? selectionChanged = null)
    {
        EmployeeName = employeeName;
        WorkerId = workerId;
        // A null list becomes empty, so every query on Issues works; with no issues
        // CanCopyHomePaySetup is false because Any finds nothing.
        Issues = issues ?? Array.Empty<HostedWorkValidationIssue>();
        this.selectionChanged = selectionChanged;
    }

    public string EmployeeName { get; }
    public long? WorkerId { get; }
    public IReadOnlyList<HostedWorkValidationIssue> Issues { get; }

    /// <summary>
    /// Requires a worker ID, no timeline issue of either side, and at least one of the listed
    /// mismatch kinds.
    /// </summary>
    public bool CanCopyHomePaySetup =>
        WorkerId.HasValue &&
        Issues.All(a => a.Kind is not (HostedWorkValidationIssueKind.HostEmploymentTimelineIssue or HostedWorkValidationIssueKind.HomeEmploymentTimelineIssue)) &&
        Issues.Any(a => a.Kind is
            HostedWorkValidationIssueKind.EmploymentBasisMismatch or
            HostedWorkValidationIssueKind.ClassificationLevelMismatch or
            HostedWorkValidationIssueKind.BaseHourlyRateMismatch or
            HostedWorkValidationIssueKind.EffectiveHourlyRateMismatch or
            HostedWorkValidationIssueKind.EmploymentPeriodMismatch or
            HostedWorkValidationIssueKind.InactiveDivisionMismatch or
            HostedWorkValidationIssueKind.CustomHourlyRateMismatch);

    /// <summary>
    /// Identical descriptions collapse into one before joining with "; ".
    /// </summary>
    public string IssueSummary =>
        string.Join("; ", Issues
            .Select(DescribeIssue)
            .Distinct());

    public string ResolutionText
    {
        get
        {
            // The first matching issue kind decides the text, in the same order of severity as the
            // checks below.
            if (Issues.Any(a => a.Kind == HostedWorkValidationIssueKind.MissingHostWorkerId))
            {
                return "Resolve this worker's identity before importing.";
            }
            if (Issues.Any(a => a.Kind == HostedWorkValidationIssueKind.MissingHomeEmployee))
            {
                return "Link or create this employee in Home before importing.";
            }
            if (Issues.Any(a => a.Kind is HostedWorkValidationIssueKind.HostEmploymentTimelineIssue or HostedWorkValidationIssueKind.HomeEmploymentTimelineIssue))
            {
                return "Correct the Home employment timeline before repairing this Host.";
            }
            if (!CanCopyHomePaySetup)
            {
                return "Review before importing.";
            }

            return "Canonical Host employment and Home pay history can be repaired.";
        }
    }

    public bool IsSelected
    {
        get => isSelected;
        set
        {
            // Selecting a row that cannot copy pay setup is silently ignored, while deselecting is
            // always accepted.
            if (isSelected == value || value && !CanCopyHomePaySetup)
            {
                return;
            }

            isSelected = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            // The callback runs after the event, so it sees the new IsSelected value.
            selectionChanged?.Invoke();
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private static string DescribeIssue(HostedWorkValidationIssue issue)
    {
        // If either side has a non-blank value both are shown, with null shown as "not set": a
        // base rate of Host "25.00" and Home null gives "Base rate: Host 25.00 / Home not set".
        if (!string.IsNullOrWhiteSpace(issue.HostValue) || !string.IsNullOrWhiteSpace(issue.HomeValue))
        {
            return $"{Label(issue.Kind)}: Host {issue.HostValue ?? "not set"} / Home {issue.HomeValue ?? "not set"}";
        }

        return issue.Message;
    }

    /// <summary>
    /// Kinds without their own label show their enum name.
    /// </summary>
    private static string Label(HostedWorkValidationIssueKind kind) => kind switch
    {
        HostedWorkValidationIssueKind.EmploymentBasisMismatch => "Employment basis",
        HostedWorkValidationIssueKind.ClassificationLevelMismatch => "Classification",
        HostedWorkValidationIssueKind.BaseHourlyRateMismatch => "Base rate",
        HostedWorkValidationIssueKind.EffectiveHourlyRateMismatch => "Effective rate",
        HostedWorkValidationIssueKind.CustomHourlyRateMismatch => "Custom rate",
        _ => kind.ToString()
    };
}
