/*
 * Defines the three kinds of punnet issue record: opening, issue and closing.
 */
namespace Yummy.Packing.PunnetIssue;

public enum PunnetIssueType
{
    Opening,
    Issue,
    Closing
}
