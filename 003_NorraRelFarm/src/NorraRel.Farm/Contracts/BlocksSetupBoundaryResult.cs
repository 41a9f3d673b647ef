/*
 * Holds a blocks setup outcome: success flag, message and pick record count.
 */
namespace NorraRel.Farm.Contracts;

/// <summary>
/// PickRecordCount defaults to zero when omitted.
/// </summary>
public sealed record BlocksSetupBoundaryResult(
    bool Success,
    string Message,
    int PickRecordCount = 0);
