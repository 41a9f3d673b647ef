/*
 * Checks a CreateOrganisationCommand and collects every problem it finds instead of stopping at
 * the first one. Validate normalises the target org code, applies the org code rules, checks that
 * name, short code and database type are present, and checks that DbType is exactly "FarmDb". It
 * then parses the initialisation JSON for that type. The result always carries the normalised
 * code, whether it is valid or not, so callers see the code exactly as it was checked.
 */
using System.Text.Json;

namespace Talredex.Central.Provisioning;

public record CreateOrganisationValidationError(
    string Field,
    string Message);

public record CreateOrganisationValidationResult(
    bool IsValid,
    string TargetOrgCode,
    CreateOrganisationValidationError[] Errors)
{
    public static CreateOrganisationValidationResult Valid(string targetOrgCode)
        => new(true, targetOrgCode, Array.Empty<CreateOrganisationValidationError>());

    /// <summary>
    /// The error sequence is copied into an array once here, so later changes to the caller's list
    /// do not reach the result.
    /// </summary>
    public static CreateOrganisationValidationResult Invalid(
        string targetOrgCode,
        IEnumerable<CreateOrganisationValidationError> errors)
        => new(false, targetOrgCode, errors.ToArray());
}

public static class CreateOrganisationValidator
{
    /// <summary>
    /// The length is measured after trimming and lower-casing, so surrounding spaces do not count
    /// towards the 20.
    /// </summary>
    private const int MaxOrgCodeLength = 20;

    /// <summary>
    /// The lookup ignores case. Codes are already lower-cased before the lookup, so for example
    /// "workerdb" is blocked by "WorkerDb".
    /// </summary>
    private static readonly HashSet<string> ReservedOrgCodes = new(StringComparer.OrdinalIgnoreCase)
    {
        "AspIdentity",
        "AspIdentityDev",
        "CentralCommand",
        "DeepBerry",
        "WorkerDb",
        "WorkerDbDev",
        "Forecaster",
        "TestDb1",
        "TestDb2",
        "StpTesting",
        "DevFarm",
        "WallaceRoad",
        "central"
    };

    /// <summary>
    /// Null becomes an empty string, which later fails the required check. For example, "  Farm.One
    /// " becomes "farm.one".
    /// </summary>
    public static string NormalizeOrgCode(string orgCode)
        => (orgCode ?? string.Empty).Trim().ToLowerInvariant();

    public static CreateOrganisationValidationResult Validate(CreateOrganisationCommand command)
    {
        var orgCode = NormalizeOrgCode(command.TargetOrgCode);
        var errors = new List<CreateOrganisationValidationError>();

        ValidateOrgCode(orgCode, errors);

        if (string.IsNullOrWhiteSpace(command.Name))
            errors.Add(new CreateOrganisationValidationError("name", "Organisation name is required."));

        if (string.IsNullOrWhiteSpace(command.ShortCode))
            errors.Add(new CreateOrganisationValidationError("shortCode", "Short code is required."));

        if (string.IsNullOrWhiteSpace(command.DbType))
            errors.Add(new CreateOrganisationValidationError("dbType", "Database type is required."));
        else if (!string.Equals(command.DbType, "FarmDb", StringComparison.Ordinal))
            errors.Add(new CreateOrganisationValidationError("dbType", $"Database type '{command.DbType}' is not supported yet."));

        ValidateInitialisation(command, errors);

        return errors.Count == 0
            ? CreateOrganisationValidationResult.Valid(orgCode)
            : CreateOrganisationValidationResult.Invalid(orgCode, errors);
    }

    private static void ValidateOrgCode(string orgCode, List<CreateOrganisationValidationError> errors)
    {
        if (string.IsNullOrWhiteSpace(orgCode))
        {
            errors.Add(new CreateOrganisationValidationError("targetOrgCode", "Organisation code is required."));
            // This early return is required because the checks below index orgCode[0] and
            // orgCode[^1], which would throw on an empty string.
            return;
        }

        if (orgCode.Length > MaxOrgCodeLength)
            errors.Add(new CreateOrganisationValidationError(
                "targetOrgCode",
                $"Organisation code must be {MaxOrgCodeLength} characters or fewer."));

        if (ReservedOrgCodes.Contains(orgCode))
            errors.Add(new CreateOrganisationValidationError("targetOrgCode", "Organisation code is reserved."));

        // Only a to z and dots are allowed. Digits, hyphens and inner spaces fail, but uppercase
        // cannot reach this point because of the normalisation.
        if (!orgCode.All(c => (c >= 'a' && c <= 'z') || c == '.'))
            errors.Add(new CreateOrganisationValidationError(
                "targetOrgCode",
                "Organisation code can only contain lowercase letters and dots."));

        // The rules are not exclusive, so one code can collect several errors. For example,
        // ".farm." fails both the start rule and the end rule.
        if (!char.IsAsciiLetterLower(orgCode[0]))
            errors.Add(new CreateOrganisationValidationError(
                "targetOrgCode",
                "Organisation code must start with a letter."));

        if (!char.IsAsciiLetterLower(orgCode[^1]))
            errors.Add(new CreateOrganisationValidationError(
                "targetOrgCode",
                "Organisation code must end with a letter."));

        // The character rule already allows dots, so "farm..one" passes every other rule and fails
        // only here.
        if (orgCode.Contains("..", StringComparison.Ordinal))
            errors.Add(new CreateOrganisationValidationError(
                "targetOrgCode",
                "Organisation code cannot contain consecutive dots."));
    }

    private static void ValidateInitialisation(
        CreateOrganisationCommand command,
        List<CreateOrganisationValidationError> errors)
    {
        // Any other DbType already has its error recorded, so there is no payload format to check.
        if (!string.Equals(command.DbType, "FarmDb", StringComparison.Ordinal))
            return;

        FarmDbOrganisationInitialisation? initialisation;
        try
        {
            initialisation = JsonSerializer.Deserialize<FarmDbOrganisationInitialisation>(command.InitialisationJson, TalredexJsonSerializer.Options);
        }
        catch (JsonException ex)
        {
            errors.Add(new CreateOrganisationValidationError(
                "initialisation",
                $"Initialisation payload could not be read. {ex.Message}"));
            return;
        }

        // A JSON literal null deserialises to null rather than throwing, so it needs its own error
        // here.
        if (initialisation is null)
        {
            errors.Add(new CreateOrganisationValidationError(
                "initialisation",
                "Initialisation payload is required."));
            return;
        }

        // The accepted range is 1 to 12 inclusive. For example, 0 and 13 both add this error.
        if (initialisation.SeasonStartMonth is < 1 or > 12)
            errors.Add(new CreateOrganisationValidationError(
                "initialisation.seasonStartMonth",
                "Season start month must be between 1 and 12."));
    }
}
