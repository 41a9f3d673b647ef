/*
 * Anything that carries a Guid message id.
 */
namespace Yummy.Client.Performance
{
	public interface IDeepMessage
	{
		Guid MessageId { get; }
	}
}
