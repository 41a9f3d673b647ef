/*
 * Holds an immutable success flag and message, with factories that build either this type or the
 * generic ResultMessage<T>.
 */
namespace Yummy.Types;

public class ResultMessage
{
    public ResultMessage(bool success, string message)
    {
        this.success = success;
        this.message = message;
    }

    public bool Success => success;
    public string Message => message;

    public static ResultMessage Succeed(string msg)
    {
        return new ResultMessage(true, msg);
    }

    public static ResultMessage Fail(string msg)
    {
        return new ResultMessage(false, msg);
    }

    public static ResultMessage<T> Succeed<T>(T result, string message = "")
    {
        return new ResultMessage<T>(true, message, result);
    }

    /// <summary>
    /// Success depends only on value being non-null: null or an empty Nullable fails, and any
    /// non-nullable value type always succeeds.
    /// </summary>
    public static ResultMessage<T> Create<T>(T value, string message = null)
    {
        return value != null ? ResultMessage<T>.Succeed(value, message) : ResultMessage<T>.Fail(message);
    }

    /// <summary>
    /// A single shared success instance with an empty message.
    /// </summary>
    public static ResultMessage EmptySuccess = new ResultMessage(true, string.Empty);
    private readonly bool success;
    private readonly string message;
}
