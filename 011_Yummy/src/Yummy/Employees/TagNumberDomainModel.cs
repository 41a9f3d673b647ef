namespace Yummy.Employees;

/// <summary>
/// Which employee holds which tag number at each location. A tag number is unique within a
/// location; if it is listed twice there, the last entry wins.
/// </summary>
public class TagNumberDomainModel
{
    private readonly Dictionary<(int TagNumber, int LocationId), int> employeeIds = new();

    public TagNumberDomainModel(IEnumerable<(int TagNumber, int LocationId, int EmployeeId)> tags)
    {
        foreach (var tag in tags ?? [])
            employeeIds[(tag.TagNumber, tag.LocationId)] = tag.EmployeeId;
    }

    public int? GetEmployeeId(int tagNumber, int locationId) =>
        employeeIds.TryGetValue((tagNumber, locationId), out var employeeId) ? employeeId : null;
}
