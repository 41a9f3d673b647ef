namespace Yummy.Work.Reporting;

/// <summary>Software reason for withholding a report from an operator.</summary>
public sealed record WorkReportCapabilityReason(WorkReportCapabilityReasonCode Code, string Message);
