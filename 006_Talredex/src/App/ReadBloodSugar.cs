/*
 * A worker command record that carries only its MessageGuid.
 */
namespace Talredex.App
{
    public record ReadBloodSugar(Guid MessageGuid) : IWorkerCommand;
}
