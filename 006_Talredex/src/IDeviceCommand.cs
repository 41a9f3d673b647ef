/*
 * Declares a command message whose device IP address is set through a method.
 */
namespace Talredex
{
    public interface IDeviceCommand : ICommand, IMessage
    {
        string IpAddress { get; }

        void SetIpAddress(string ip);
    }
}
