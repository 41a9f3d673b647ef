/*
 * Exposes a long message position for the types that implement it.
 */
namespace Talredex
{
    public interface IUseConcurrency
    {
        long MessagePosition { get; }
    }
}
