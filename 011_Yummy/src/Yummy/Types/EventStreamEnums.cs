namespace Yummy.Types
{
  /// <summary>
  /// Named streams, with the numbers of YummyEventStreams.
  /// </summary>
  public enum EventStreamEnum
  {
    ListEngine = YummyEventStreams.Cultivar,
    BlockPeriodPlanning = YummyEventStreams.Agronomy,
  }

  public enum StreamEvents
  {
    EmploymentPayAnchorInitialized = YummyEventStreams.Employee,
  }

  public enum YummyStreamType
  {
    HealthMessage = YummyEventStreams.App,
  }
}
