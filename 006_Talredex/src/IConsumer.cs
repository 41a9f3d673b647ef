/*
 * Declares a synchronous handler that takes a postcard and returns a result directly.
 */
namespace Talredex
{
    public interface IConsumer<T> where T : IMessage
    {
        public IResult Consume(IPostcard<T> card);
    }
}
