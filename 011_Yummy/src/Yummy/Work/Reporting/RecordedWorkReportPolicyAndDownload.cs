/*
 * Holds one organisation's rate-use settings, plus the request and error shapes for downloading a
 * recorded-work report artifact. FromSettings turns string settings into a validated policy, and
 * ExecutionPolicy pairs that policy with an intent for a single lens. Download requests are
 * normalised and then validated.
 */
using Yummy.Work.Reporting;

namespace Yummy.Work.Reporting;

public sealed record RecordedWorkOrganisationPolicy(
    string OrgCode,
    RecordedWorkRateUsePolicy RateUsePolicy)
{
    public void Validate()
    {
        if (string.IsNullOrWhiteSpace(OrgCode))
            throw new InvalidOperationException("A Work-report organisation policy requires an organisation code.");
        if (RateUsePolicy is null)
            throw new InvalidOperationException("A Work-report rate-use policy is required.");
    }

    public RecordedWorkReportExecutionPolicy ExecutionPolicy(WorkReportLens lens)
    {
        // IsDefined rejects numbers cast into the enum that name no member.
        if (!Enum.IsDefined(lens))
            throw new InvalidOperationException("A recognised Work-report lens is required.");
        // The chosen lens is also the intent's only lens.
        return new RecordedWorkReportExecutionPolicy(
            new WorkReportIntent(lens, [lens]),
            RateUsePolicy);
    }

    /// <summary>
    /// Nothing is validated here: a null or blank code becomes an empty OrgCode, which Validate
    /// later rejects.
    /// </summary>
    public static RecordedWorkOrganisationPolicy Conservative(string orgCode)
    {
        return new RecordedWorkOrganisationPolicy(
            orgCode?.Trim() ?? "",
            RecordedWorkRateUsePolicy.DescribeOnly);
    }

    public static RecordedWorkOrganisationPolicy FromSettings(
        string orgCode,
        IReadOnlyDictionary<string, string>? settings)
    {
        if (string.IsNullOrWhiteSpace(orgCode))
            throw new ArgumentException("Organisation code is required.", nameof(orgCode));
        // With null settings, both flags fall back to false.
        settings ??= new Dictionary<string, string>();
        var policy = new RecordedWorkOrganisationPolicy(
            orgCode.Trim(),
            new RecordedWorkRateUsePolicy(
                Boolean(settings,
                    "WorkReportingPresetsSupportInternalEstimate", false),
                Boolean(settings,
                    "WorkReportingSessionApprovedRatesSupportPayrollCompatibility", false)));
        policy.Validate();
        return policy;
    }

    private static bool Boolean(
        IReadOnlyDictionary<string, string> settings,
        string key,
        bool defaultValue)
    {
        // Exact "1" and "0" are accepted, then anything bool.TryParse takes, such as "True". A
        // value like "yes" throws with the key named.
        if (!settings.TryGetValue(key, out var raw) || string.IsNullOrWhiteSpace(raw))
            return defaultValue;
        return raw is "1"
            ? true
            : raw is "0"
                ? false
                : bool.TryParse(raw, out var parsed)
                    ? parsed
                    : throw new InvalidOperationException(
                        $"Work-report setting '{key}' is not a boolean.");
    }
}

public sealed record RecordedWorkReportDownloadRequest(
    RecordedWorkReportScope Scope,
    RecordedWorkReportArtifactId ArtifactId)
{
    public RecordedWorkReportDownloadRequest Normalize()
    {
        // The copy keeps ArtifactId. A null scope stays null, so Validate reports it.
        return this with { Scope = Scope?.Normalize() };
    }

    public void Validate()
    {
        if (Scope is null)
            throw new InvalidOperationException("A recorded-work download scope is required.");
        Scope.Validate();
        if (!Enum.IsDefined(ArtifactId))
            throw new InvalidOperationException("A recognised recorded-work artifact is required.");
    }
}

public sealed record RecordedWorkReportDownloadError(
    RecordedWorkReportDownloadErrorCode Code,
    string? ServerCode,
    string? Message,
    int? HttpStatusCode);
