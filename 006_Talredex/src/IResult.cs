/*
 * Declares an outcome as a success flag plus a message string.
 */
namespace Talredex
{
    public interface IResult
    {
        bool Success { get; }
        string Message { get; }
    }
}
