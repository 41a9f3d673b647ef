/*
 * Declares an async update of an employer-organisation link's dates, returning a Result.
 */
using System.Threading.Tasks;

namespace Talredex.Worker;

public interface IEmployerOrgLinkWriter
{
    Task<Result> UpdateDatesAsync(UpdateEmployerOrgLinkDatesCommand command);
}
