using System;
using System.Collections.Generic;

namespace Yummy.Types
{
    public class PagedResult<T> : IPagedResult<T>
    {
        public PagedResult(int pageIndex, int pageSize, int totalCount, Uri prevPage, Uri nextPage, T result)
        {
            PageIndex = pageIndex;
            PageSize = pageSize;
            TotalCount = totalCount;
            // Integer division rounded up, at least one. Example: 25 items at 10 per page gives 3, and 0 items
            // gives 1. A page size of 0 throws DivideByZeroException.
            TotalPages = Math.Max(1, totalCount / pageSize + (totalCount % pageSize == 0 ? 0 : 1));
            PrevPage = prevPage;
            NextPage = nextPage;
            Result = result;
        }
        public int PageIndex { get; private set; }
        /// <summary>
        /// PageIndex is zero-based, so index 0 is page 1.
        /// </summary>
        public int PageNumber => PageIndex + 1;
        public int PageSize { get; private set; }
        public int TotalCount { get; private set; }
        public int TotalPages { get; private set; }
        public Uri PrevPage { get; private set; }
        public Uri NextPage { get; private set; }
        public T Result { get; private set; }
    }

    /// <summary>
    /// The base constructor copies the sequence, so later changes to the source are not seen.
    /// Records returns this same collection, so binding to it gets the change notifications.
    /// </summary>
    public class GroupedRecord<T, GK> : System.Collections.ObjectModel.ObservableCollection<T>
    {
        public GroupedRecord(GK groupKey, IEnumerable<T> collection) : base(collection)
        {
            this.GroupKey = groupKey;
        }

        public GK GroupKey { get; private set; }
        public System.Collections.ObjectModel.ObservableCollection<T> Records => this;
    }

    public class DateGroupedRecordsCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>,
    IDateGroupedRecordsCollection
    {
        /// <summary>
        /// Copies the sequence, as GroupedRecord does.
        /// </summary>
        public DateGroupedRecordsCollection(DateTime belongsToDate, IEnumerable<T> collection) : base(collection)
        {
            //record the day the observable series of TBaseData entities are captured on.
            //this aids in providing the ability to aggregate observable series collections in 'days';
            //this makes it work in DataVisulation scenarios where the user wants to see how dates
            //compare to eachother.
            this.BelongsToDate = belongsToDate;
        }

        public DateTime BelongsToDate { get; private set; }

        public System.Collections.ObjectModel.ObservableCollection<T> Records => this;
    }
}
