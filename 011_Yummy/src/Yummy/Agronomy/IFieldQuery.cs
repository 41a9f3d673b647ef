/*
 * Read-only field queries: fields for a season, season field summaries wrapped in a ResultMessage,
 * and field rows as of a date.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Agronomy;
using Yummy.Types;

namespace Yummy.Agronomy
{
    public interface IFieldQuery
    {
        Task<IEnumerable<Field>> GetFieldsAsync(YummySeason season);
        Task<ResultMessage<IEnumerable<FieldSummary>>> GetFieldSummariesAsync(YummySeason season);
        Task<IEnumerable<FieldRow>> GetFieldRowsAsync(DateTime asOfDate);
    }
}
