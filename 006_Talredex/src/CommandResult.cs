using System.Text.Json;

namespace Talredex;

/// <summary>
/// Generic success/failure result with an optional typed response payload.
///
/// The ResponsePayload property stores the actual payload object at runtime.
/// Callers use GetPayloadAs&lt;T&gt;() to obtain the payload as a typed value.
/// </summary>
/// <seealso cref="Talredex.IResult"/>
public record CommandResult(bool Success, string Message,
    object? ResponsePayload, string? ResponseType) : IResult
{
    /// <summary>
    /// Applies the appropriate conversion from the stored payload to
    /// <typeparamref name="T"/> and returns the result.
    ///
    /// <para>
    /// If the stored object is already <c>T</c>, it is returned directly
    /// (fast path).  Otherwise, if it is a <see cref="JsonElement"/>, it is
    /// deserialized using <see cref="TalredexJsonSerializer.Options"/>.
    /// </para>
    /// </summary>
    /// <typeparam name="T">
    /// The payload type expected by the caller.
    /// </typeparam>
    /// <returns>
    /// The payload converted to <typeparamref name="T"/>, or
    /// <c>default(<typeparamref name="T"/>)</c> if the conversion is not
    /// possible.
    /// </returns>
    public T GetPayloadAs<T>()
    {
        // Pattern matching fails on null, so a null payload never returns here; for a reference or
        // nullable T it falls to default, which is also null.
        if (ResponsePayload is T typed)
            return typed;

        // A payload read back from JSON arrives as a JsonElement rather than its original type, so
        // it must be deserialized into T here.
        if (ResponsePayload is JsonElement jsonElement)
        {
            try
            {
                // The null-forgiving operator hides a null result; a JSON null deserializes to
                // null for reference types.
                return JsonSerializer.Deserialize<T>(jsonElement, TalredexJsonSerializer.Options)!;
            }
            catch
            {
                // Deserialization failed -- fall through to default
            }
        }

        // Callers cannot tell "no payload" from "conversion failed": both yield default(T), for
        // example 0 for int.
        return default!;
    }

    /// <summary>
    /// Creates a successful command result.
    /// </summary>
    /// <param name="responsePayload">
    /// An optional payload to include in the result.
    /// </param>
    /// <param name="message">The success message. Defaults to "ok".</param>
    /// <returns>A result with <c>Success = true</c>.</returns>
    public static CommandResult Succeed(object? responsePayload = null, string message = "ok") =>
        new(true, message, responsePayload, responsePayload?.GetType().FullName);

    /// <summary>
    /// Creates a failed command result.
    /// </summary>
    /// <param name="responsePayload">
    /// If a string, it is used as the failure message.
    /// Otherwise, the failure message defaults to "failed".
    /// </param>
    /// <returns>A result with <c>Success = false</c> and the provided message.</returns>
    public static CommandResult Fail(object? responsePayload = null)
    {
        // Only a string payload becomes the message. The string is also kept as the payload, so
        // ResponseType becomes "System.String".
        var message = responsePayload is string str ? str.ToString() ?? "failed" : "failed";
        // ResponseType records the runtime type's full name, or null when there is no payload.
        return new(false, message, responsePayload, responsePayload?.GetType().FullName);
    }

    /// <summary>
    /// Creates a failed command result with a custom message.
    /// </summary>
    /// <param name="message">The failure message. Defaults to "failed".</param>
    /// <returns>A result with <c>Success = false</c> and the provided message and no payload.</returns>
    public static CommandResult FailWithMessage(string message = "failed") => new(false, message, null, null);
}
