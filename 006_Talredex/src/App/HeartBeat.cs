/*
 * A message record whose only data is its MessageGuid.
 */
namespace Talredex.App
{
    public record HeartBeat(Guid MessageGuid) : IMessage;
}
