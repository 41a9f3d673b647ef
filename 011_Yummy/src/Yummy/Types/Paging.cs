/*
 * Paging metadata with page links, and a variant that carries the page's result.
 */
namespace Yummy.Types
{
  public interface IPagingInfo
  {
    int PageIndex { get; }
    int PageSize { get; }
    int TotalCount { get; }
    int TotalPages { get; }
    Uri PrevPage { get; }
    Uri NextPage { get; }
  }

  public interface IPagedResult<T> : IPagingInfo
  {
    T Result { get; }
  }
}
