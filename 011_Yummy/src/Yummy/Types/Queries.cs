/*
 * Generic lookup contracts by primary key, plus small shapes for date-grouped records, date ranges
 * and list items.
 */
namespace Yummy.Types
{
  public interface IBasicQuery<T, PK>
  {
    Task<T> GetAsync(PK key);
    Task<IEnumerable<T>> GetAllAsync();
  }

  public interface IBasicSingleQuery<T, PK>
  {
    /// <summary>
    /// Unlike IBasicQuery, results here come wrapped in ResultMessage.
    /// </summary>
    Task<ResultMessage<T>> GetAsync(PK key);
    Task<ResultMessage<IEnumerable<T>>> GetMultipleByPrimaryKeyAsync(IEnumerable<PK> keys);
  }

  public interface IDateGroupedRecordsCollection
  {
    DateTime BelongsToDate { get; }
  }

  public interface IDateRange
  {
    DateTime StartDate { get; }
    DateTime EndDate { get; }
    DateTime From { get; }
    DateTime To { get; }
  }

  public interface IYummyListItem
  {
    Type ListType { get; }
    int Id { get; }
    string Description { get; }
    /// <summary>
    /// Order and Archived are nullable, so an item may carry neither.
    /// </summary>
    int? Order { get; }
    bool? Archived { get; }
  }
}
