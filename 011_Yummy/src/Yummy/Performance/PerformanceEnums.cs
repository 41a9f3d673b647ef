/*
 * Defines the session pay modes and the work source tables.
 */
namespace Yummy.Performance
{
    public enum SessionPayModes
    {
        HourlyMode,
        PieceRateMode,
        BonusMode
    }
    
    public enum WorkSourceTable 
    {
        Aggregate,
        Timesheet,
        /// <summary>
        /// The explicit 3 leaves 2 unused, and the members after it run on from 4 to 7.
        /// </summary>
        TeamPick = 3,
        PickRecord,
        PackingPunnet,
        PackingTray,
        Piecework,
        Hour = Timesheet
    }
}
