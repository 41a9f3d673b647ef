/*
 * Pairs division codes with location ids as one immutable filter record.
 */
using Talredex.Work;

namespace Talredex.App
{
    public record DivLocFilter(string[] DivisionCodes, int[] LocationIds);
}
