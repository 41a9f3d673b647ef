/*
 * Declares season statistics for a year that take in session crunch results through Apply.
 */
namespace Yummy.Performance;

public interface ISeasonStats
{
    public int SeasonYear { get; }
    
    void Apply(ISessionCrunchResult scr);
}
