/*
 * Returns int ids for a day, location and division code.
 */
namespace Yummy.Work
{
  public interface  IDidntClockQuery
  {
    Task<IEnumerable<int>> GetUnclockedIds(DateTime day, int locationId, string divisionCode);
  }
}
