namespace Yummy.List;

/// <summary>
/// Reads the farm's divisions.
/// </summary>
public interface IDivisionQuery
{
    Task<IEnumerable<Division>> GetAllAsync();
}
