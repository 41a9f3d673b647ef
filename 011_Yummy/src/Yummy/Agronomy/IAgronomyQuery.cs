using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Agronomy;
using Yummy.Types;

namespace Yummy.Agronomy
{
    /// <summary>
    /// Query that exposes agronomic data.
    /// No write operations are included here.
    /// </summary>
    public interface IAgronomyQuery
    {
        /// <summary>
        /// This takes a date range, whereas IProductionQuery selects the same data by season.
        /// </summary>
        Task<IEnumerable<FieldProductionDay>> GetFieldProductionAsync(IDateRange range);
    }
}
