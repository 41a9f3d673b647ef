namespace NorraRel.Farm.Contracts;

public enum BlocksSetupIssueKind
{
    NoActivePeriod,
    Gap,
    Overlap,
    OverlappingPeriods
}
