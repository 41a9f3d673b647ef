namespace Yummy.Employees;

/// <summary>
/// An award classification level an employee is paid at; the id is what an employee record
/// stores and the description ("Level 2") is what pay setups carry.
/// </summary>
public record ClassificationLevel(int Id, string Description)
{
    /// <summary>
    /// Levels 1 to 5, used when a farm has no list of its own.
    /// </summary>
    public static IEnumerable<ClassificationLevel> GetStandardList() =>
        Enumerable.Range(1, 5).Select(level => new ClassificationLevel(level, $"Level {level}"));
}
