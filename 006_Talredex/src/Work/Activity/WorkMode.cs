/*
 * Numbers work modes from Hourly 0 through Piecework 4, splitting packing into punnet and tray.
 */
namespace Talredex.Work.Activity
{
    public enum WorkMode
    {
        Hourly = 0,
        Picking = 1,
        PackingPunnet = 2,
        PackingTray = 3,
        Piecework = 4
    }
}
