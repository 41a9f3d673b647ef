/*
 * Result records carry a success flag and a message, and the generic variant adds a value; the
 * factory methods set the flag and a default message.
 */
using System.Text.Json.Serialization;

namespace Talredex;

public record Result(bool Success, string Message) : IResult
{
    public static Result Succeed(string message = "ok") => new Result(true, message);
    public static Result Fail(string message) => new Result(false, message);

    public static Result<T> Succeed<T>(T value, string message = "ok") => new Result<T>(true, message, value!);
    /// <summary>
    /// A failed generic result holds default(T), which is null for reference types, so FailedOrNull
    /// is true.
    /// </summary>
    public static Result<T> Fail<T>(string message) => new Result<T>(false, message, default(T)!);

    /// <summary>
    /// Turns a nullable lookup into a result: a non-null value gives success with "ok", and null
    /// gives a failure with "not found".
    /// </summary>
    public static Result<T> Create<T>(T? value)
    {
        if (value is not null)
            return Result.Succeed(value!, "ok");
        return Result.Fail<T>("not found");
    }
}

public record Result<T> (bool Success, string Message, T Value) : IResult
{
    /// <summary>
    /// JsonIgnore keeps these derived flags out of serialized JSON.
    /// </summary>
    [JsonIgnore]
    public bool FailedOrNull => !Success || Value is null;

    [JsonIgnore]
    public bool SuccessWithValue => Success && Value is not null;
}
