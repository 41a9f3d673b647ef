/*
 * Declares a message record that carries only a Guid and counts as an IMessage.
 */
namespace Talredex.EventSource;

public record WakeUpAndRead(Guid MessageGuid) : IMessage;
