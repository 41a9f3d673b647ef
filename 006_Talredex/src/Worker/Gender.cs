/*
 * Lists gender values, numbered implicitly from zero in the order shown.
 */
namespace Talredex.Worker;

public enum Gender
{
    Female,
    Male,
    Other
}
