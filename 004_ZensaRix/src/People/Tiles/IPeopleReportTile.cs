using Yummy.Types;

namespace ZensaRix.People.Tiles;

/// <summary>
/// A report the people power panel offers for the employees on screen: it is fed their ids, then
/// generates its file when run.
/// </summary>
public interface IPeopleReportTile
{
    string Name { get; }
    string Icon { get; }
    IObservable<IPeopleReportTile> TileClicked { get; }
    Task FeedMe(int[] employeeIds);
    Task<ResultMessage> GenerateReport();
}

/// <summary>
/// An action the people power panel offers for the employees on screen; it is fed their ids.
/// </summary>
public interface IPeopleActionTile
{
    Task FeedMe(int[] employeeIds);
}
