/*
 * Immutable warning category with a numeric id, a description, and an optional system code that
 * defaults to null.
 */
namespace Yummy.List;

public class WarningType
{
     public WarningType(int id, string description, string? systemCode = null)
    {
        Id = id;
        Description = description;
        SystemCode = systemCode;
    }
    
    public int Id { get; private set; }
    public string Description { get; private set; }
    public string? SystemCode { get; private set; }
}
