namespace Talredex;

/// <summary>
/// Marks a message that is kept on the device that raised it and not sent on to the server.
/// </summary>
public interface IStayLocal
{
}
