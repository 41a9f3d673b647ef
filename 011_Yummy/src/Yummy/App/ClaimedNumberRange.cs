/*
 * Plain data holders for numbering: one records a number range claimed for a domain by user,
 * station and app, and the other tracks a domain's next number and range end.
 */
namespace Yummy.App;

public class ClaimedNumberRange
{
    
    public string Domain { get; set; }

    public string Username { get; set; }
    
    public string StationName { get; set; }
    
    public string AppName { get; set; }

    public int RangeStart { get; set; }
    public int RangeEnd { get; set; }
    public int LoopNumber { get; set; }

   
}

public class ClientClaimedNumberRange
{
    public string Domain { get; set; }
    public int NextNumber { get; set; }
    public int RangeEnd { get; set; }
}
