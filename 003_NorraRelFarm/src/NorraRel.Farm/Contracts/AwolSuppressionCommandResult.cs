namespace NorraRel.Farm.Contracts;

/// <summary>
/// Command-style result of an AWOL suppression or discard: a success flag
/// paired with a confirmation message.
/// </summary>
/// <param name="Success">Whether the addressed AWOL rows were closed or
/// discarded.</param>
/// <param name="Message">The confirmation message.</param>
public sealed record AwolSuppressionCommandResult(bool Success, string Message)
{
    /// <summary>Creates a successful result carrying the given message.</summary>
    /// <param name="message">The confirmation message.</param>
    /// <returns>A successful <see cref="AwolSuppressionCommandResult"/>.</returns>
    public static AwolSuppressionCommandResult Ok(string message) => new(true, message);

    /// <summary>Creates a declined result carrying the given message.</summary>
    /// <param name="message">The confirmation message.</param>
    /// <returns>A declined <see cref="AwolSuppressionCommandResult"/>.</returns>
    public static AwolSuppressionCommandResult Fail(string message) => new(false, message);
}
