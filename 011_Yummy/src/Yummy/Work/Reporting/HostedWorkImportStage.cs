namespace Yummy.Work.Reporting;

/// <summary>
/// The phases a hosted work import reports its progress under: the scan of the host's sessions,
/// then the import itself.
/// </summary>
public enum HostedWorkImportStage
{
  Scan,
  Import
}
