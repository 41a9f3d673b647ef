/*
 * Pairs a numeric work category id with its description, and both stay settable after
 * construction.
 */
namespace Yummy.Employees;

public class WorkCategory
{
    public int WorkCategoryId { get; set; }

    public string Description { get; set; }

    public WorkCategory(int workCategoryId, string description)
    {
        this.WorkCategoryId = workCategoryId;
        this.Description = description;
    }
}
