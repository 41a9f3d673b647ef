/*
 * Records for a time zone description and for an Australian state or territory, with a factory
 * that maps the eight states and territories to Windows time zone IDs.
 */
namespace Yummy.List;

public record Timezone(string Name, string CurrentOffset, bool IsCurrentlyDst);

public record State(string Name, string ShortName, string Timezone)
{
    /// <summary>
    /// Returns a new array on each call; ACT, NSW and VIC share one zone ID, while QLD has its own.
    /// </summary>
    public static State[] GetAustralianStates()
    {
        return
        [
            new("Australian Capital Territory", "ACT", "AUS Eastern Standard Time"),
            new("New South Wales", "NSW", "AUS Eastern Standard Time"),
            new("Northern Territory", "NT", "AUS Central Standard Time"),
            new("Queensland", "QLD", "E. Australia Standard Time"),
            new("South Australia", "SA", "Cen. Australia Standard Time"),
            new("Tasmania", "TAS", "Tasmania Standard Time"),
            new("Victoria", "VIC", "AUS Eastern Standard Time"),
            new("Western Australia", "WA", "W. Australia Standard Time")
        ];
    }
}
