namespace Yummy.Work;

/// <summary>
/// Reads the farm's timesheet activities.
/// </summary>
public interface IActivityQuery
{
    Task<IEnumerable<TimesheetActivity>> GetAllAsync();
}
