/*
 * Holds an immutable success flag, message and value; the helper properties combine the flag with
 * a null check on the value.
 */
namespace Yummy.Types;

public class ResultMessage<T>
{
    private readonly bool success;
    private readonly string message;
    private readonly T result;

    public ResultMessage(bool success, string message, T result)
    {
        this.success = success;
        this.message = message;
        this.result = result;
    }

    public bool Success => success;

    /// <summary>
    /// FailedOrNull is the exact negation of SuccessWithValue, and HasValue gives the same answer
    /// as SuccessWithValue.
    /// </summary>
    public bool FailedOrNull => !Success || Result == null;
    public bool SuccessWithValue => Success && Result != null;
    public string Message => message;
    public bool HasValue => success && result != null;
    public T Result => result;

    public static ResultMessage<T> Succeed(T result, string message = "")
    {
        return new ResultMessage<T>(true, message, result);
    }

    public static ResultMessage<T> Fail(string message)
    {
        // A failed result carries default(T), so Result is null or zero.
        return new ResultMessage<T>(false, message, default(T));
    }
}
