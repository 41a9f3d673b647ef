using System.Threading.Tasks;
using Talredex.Worker.Employment;

namespace Talredex.Worker;

public interface IEmployerOrgLinkWriter
{
    /// <summary>
    /// Changes only the dates of the employer-organisation link.
    /// </summary>
    Task<Result> UpdateDatesAsync(UpdateEmployerOrgLinkDatesCommand command);
}
