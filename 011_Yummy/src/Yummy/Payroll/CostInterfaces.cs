/*
 * Declares a cost as a type id and a decimal amount, and a pay cost that adds optional location
 * and activity ids.
 */
namespace Yummy.Payroll
{
    public interface ICost
    {
        int CostTypeId { get; }
        decimal Cost { get; }
    }

    public interface IPayCost : ICost
    {
        int? LocationId { get; }
        int? ActivityId { get; }
    }
}
