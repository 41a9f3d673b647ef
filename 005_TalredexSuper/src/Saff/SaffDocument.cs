namespace Talredex.Super.Saff;

public enum SaffMessageActionType
{
    ContributionTransactionRequest,
    MemberVerificationRequest
}

/// <summary>
/// Error is declared after Warning, so it sorts higher.
/// </summary>
public enum SaffValidationSeverity
{
    Warning,
    Error
}

/// <summary>
/// UnspecifiedInconsistentOrNotRecorded is first, so it is the default value.
/// </summary>
public enum SaffSexCode
{
    UnspecifiedInconsistentOrNotRecorded,
    Male,
    Female
}
