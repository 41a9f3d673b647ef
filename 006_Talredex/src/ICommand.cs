namespace Talredex;

/// <summary>
/// A message that asks for something to be done; events answer it (see Postcard.Create).
/// </summary>
public interface ICommand : IMessage
{
}
