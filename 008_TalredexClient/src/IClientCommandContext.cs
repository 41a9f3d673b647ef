/*
 * Exposes the device, organisation code and location that client commands run under.
 */
namespace Talredex.Client;

public interface IClientCommandContext
{
    Device Device { get; }
    string CurrentOrgCode { get; }
    string CurrentLocation { get; }
}
