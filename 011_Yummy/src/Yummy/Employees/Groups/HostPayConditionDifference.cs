/*
 * Records one pay condition whose host and home values differ, from a start date to an end date
 * that may be null.
 */
namespace Yummy.Employees.Groups;

public sealed record HostPayConditionDifference(
    DateTime EffectiveFrom,
    DateTime? EffectiveThrough,
    string Condition,
    string HostValue,
    string HomeValue);
