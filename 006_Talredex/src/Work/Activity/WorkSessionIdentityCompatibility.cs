using System.Globalization;

namespace Talredex.Work.Activity;

/// <summary>
/// Compatibility helpers around the new cross-source session identity and legacy
/// <see cref="WorkSessionKey"/> composite.
/// </summary>
public static class WorkSessionIdentityCompatibility
{
    /// <summary>
    /// Uses the supplied identity when specified; otherwise maps the FarmDB composite.
    /// </summary>
    public static Talredex.Work.Sessions.WorkSessionIdentity Resolve(
        Talredex.Work.Sessions.WorkSessionIdentity? identity,
        WorkSessionKey legacyKey)
    {
        if (!IsSpecified(identity))
            return FromLegacy(legacyKey);

        // Non-null here because IsSpecified returns false for null.
        return identity!;
    }

    /// <summary>True when any non-default identity field was supplied.</summary>
    public static bool IsSpecified(Talredex.Work.Sessions.WorkSessionIdentity? identity)
    {
        if (identity is null)
            return false;

        // Title, dates and other descriptive fields alone do not count; an identity carrying only
        // those is replaced by the legacy mapping.
        return !string.IsNullOrWhiteSpace(identity.OrganisationCode)
            || !string.IsNullOrWhiteSpace(identity.Source?.System)
            || !string.IsNullOrWhiteSpace(identity.SourceSessionId);
    }

    /// <summary>Maps the legacy FarmDB composite into the generic identity envelope.</summary>
    public static Talredex.Work.Sessions.WorkSessionIdentity FromLegacy(WorkSessionKey key)
    {
        return new Talredex.Work.Sessions.WorkSessionIdentity
        {
            OrganisationCode = key.OrganisationCode,
            Source = new Talredex.Work.Sessions.WorkSessionSource {
                System = "FarmDb",
                Kind = key.SourceTable.ToString(),
                NativeCode = ((int)key.SourceTable).ToString(CultureInfo.InvariantCulture),
            },
            SourceSessionId = key.SessionId > 0 ? key.SessionId.ToString(CultureInfo.InvariantCulture) : null,
            WorkDate = DateOnly.FromDateTime(key.WorkDate),
            Title = key.SessionTitle,
            DivisionCode = key.DivisionCode,
            LocationId = key.LocationId.ToString(CultureInfo.InvariantCulture),
            ActivityId = key.ActivityId.ToString(CultureInfo.InvariantCulture),
        };
    }

    /// <summary>
    /// Parses the source FarmDB primary key from a generic identity when present; otherwise
    /// returns the legacy key value when it is positive.
    /// </summary>
    public static int? LegacySessionId(Talredex.Work.Sessions.WorkSessionIdentity identity, WorkSessionKey legacyKey)
    {
        // A source id that parses as an integer wins even when it is zero or negative; a null,
        // blank or non-numeric id falls through to the legacy key.
        if (int.TryParse(identity.SourceSessionId, NumberStyles.Integer, CultureInfo.InvariantCulture, out var id))
            return id;

        if (legacyKey.SessionId > 0)
            return legacyKey.SessionId;

        return null;
    }
}
