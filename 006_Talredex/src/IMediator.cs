/*
 * Declares a mediator that sends postcards for a result and lets handlers subscribe in three
 * forms.
 */
using System;
using System.Threading.Tasks;

namespace Talredex
{
    public interface IMediator
    {
        Task<IResult> SendAsync<T>(IPostcard<T> env) where T : IMessage;
        void Subscribe<T>(IAsyncConsumer<T> consumer) where T : IMessage;
        void Subscribe<T>(Action<IPostcard<T>> consumer) where T : IMessage;
        void Subscribe<T>(Func<IPostcard<T>, Task<IResult>> consumer) where T : IMessage;
        /// <summary>
        /// Only the consumer-object form can be removed; no overload takes an action or a function.
        /// </summary>
        void Unsubscribe<T>(IAsyncConsumer<T> consumer) where T : IMessage;
    }
}
