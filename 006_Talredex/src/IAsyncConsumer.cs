/*
 * Declares an asynchronous handler that takes a postcard and returns a result task.
 */
using System.Threading.Tasks;

namespace Talredex
{
    public interface IAsyncConsumer<T> where T : IMessage
    {
        public Task<IResult> ConsumeAsync(IPostcard<T> card);
    }
}
