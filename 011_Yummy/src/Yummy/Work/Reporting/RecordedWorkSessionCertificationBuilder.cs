/*
 * Certifies that two projections of one recorded work session agree: a session query over perf
 * workers and a materialized fact set. Each side becomes RecordedWorkSessionEvidence and is
 * validated, then compared row by row through RecordedWorkSessionCompatibility. Totals and
 * missing-value counts are also summarized per side and checked against each other as conservation
 * measures. Row differences are sorted into expected semantic gaps or contradictions, and each
 * side gets an order-independent SHA-256 fingerprint of its canonical content. Everything is
 * gathered, with caller-supplied elapsed timings, into one versioned certification record.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Yummy.Performance;

namespace Yummy.Work.Reporting;

public static class RecordedWorkSessionCertificationBuilder
{
    /// <summary>
    /// Written as the first field of every certification this builder produces.
    /// </summary>
    public const string Version = "recorded-work-session-certification-v1";
    /// <summary>
    /// Decimal totals whose absolute gap is at most this are treated as equal; only a strictly
    /// larger gap is reported.
    /// </summary>
    private static readonly decimal DecimalTolerance = 0.00001m;

    /// <summary>
    /// Both raw inputs are projected into evidence against the same session reference, so the
    /// session query and the fact set are judged for one identity. Elapsed times default to zero
    /// when the caller does not measure them.
    /// </summary>
    public static RecordedWorkSessionCertification Build(
        RecordedWorkSessionReference session,
        IEnumerable<IPerfWorker> sessionQueryWorkers,
        RecordedWorkFactSet factSet,
        TimeSpan sessionQueryElapsed = default,
        TimeSpan factSetElapsed = default)
    {
        ArgumentNullException.ThrowIfNull(session);
        ArgumentNullException.ThrowIfNull(sessionQueryWorkers);
        ArgumentNullException.ThrowIfNull(factSet);

        var sessionQuery = RecordedWorkSessionCompatibility.FromSessionQuery(
            session,
            sessionQueryWorkers);
        var materialized = RecordedWorkSessionCompatibility.FromFactSet(
            session,
            factSet);
        return Build(
            sessionQuery,
            materialized,
            sessionQueryElapsed,
            factSetElapsed);
    }

    /// <summary>
    /// Both evidence objects are validated up front, so malformed input throws before any
    /// comparison work. Summarize and CreateFingerprint validate again on their own because they
    /// are public too.
    /// </summary>
    public static RecordedWorkSessionCertification Build(
        RecordedWorkSessionEvidence sessionQuery,
        RecordedWorkSessionEvidence factSet,
        TimeSpan sessionQueryElapsed = default,
        TimeSpan factSetElapsed = default)
    {
        ArgumentNullException.ThrowIfNull(sessionQuery);
        ArgumentNullException.ThrowIfNull(factSet);
        sessionQuery.Validate();
        factSet.Validate();

        var comparison = RecordedWorkSessionCompatibility.Compare(sessionQuery, factSet);
        var sessionQuerySummary = Summarize(sessionQuery);
        var factSetSummary = Summarize(factSet);
        // Every row-level difference is kept and only labelled, never dropped, so expected gaps
        // stay visible in the certification.
        var differences = comparison.Differences
            .Select(Classify)
            .ToArray();
        // Looks only at the aggregate totals and missing counts of the two summaries, separately
        // from the row comparison above.
        var measureDifferences = CompareMeasures(sessionQuerySummary, factSetSummary);

        return new RecordedWorkSessionCertification(
            Version,
            comparison.Session,
            new RecordedWorkCertificationSourceMetrics(
                sessionQuery.SourceName,
                CreateFingerprint(sessionQuery),
                sessionQueryElapsed,
                sessionQuerySummary),
            new RecordedWorkCertificationSourceMetrics(
                factSet.SourceName,
                CreateFingerprint(factSet),
                factSetElapsed,
                factSetSummary),
            comparison,
            differences,
            measureDifferences);
    }

    /// <summary>
    /// A null measure adds zero to its sum and is counted separately. For example, operational
    /// hours 8, null and 0 give OperationalHours 8 and MissingOperationalHoursCount 1, so a missing
    /// value and a recorded zero stay distinguishable.
    /// </summary>
    public static RecordedWorkSessionMeasureSummary Summarize(
        RecordedWorkSessionEvidence evidence)
    {
        ArgumentNullException.ThrowIfNull(evidence);
        evidence.Validate();

        return new RecordedWorkSessionMeasureSummary(
            evidence.Participants.Count,
            evidence.Units.Count,
            evidence.Participants.Sum(row => row.OperationalHours.GetValueOrDefault()),
            evidence.Participants.Count(row => !row.OperationalHours.HasValue),
            evidence.Participants.Sum(row => row.LunchHours.GetValueOrDefault()),
            evidence.Participants.Count(row => !row.LunchHours.HasValue),
            evidence.Units.Sum(row => row.RecordedQuantity.GetValueOrDefault()),
            evidence.Units.Count(row => !row.RecordedQuantity.HasValue),
            evidence.Units.Sum(row => row.Kilograms.GetValueOrDefault()),
            evidence.Units.Count(row => !row.Kilograms.HasValue),
            evidence.Units.Sum(row => row.OuterCount.GetValueOrDefault()),
            evidence.Units.Count(row => !row.OuterCount.HasValue),
            evidence.Units.Sum(row => row.InnerCount.GetValueOrDefault()),
            evidence.Units.Count(row => !row.InnerCount.HasValue));
    }

    /// <summary>
    /// Builds one canonical text row for the session, one for each participant and one for each
    /// unit, then hashes the sorted rows into 64 lowercase hex characters.
    /// </summary>
    public static string CreateFingerprint(
        RecordedWorkSessionEvidence evidence)
    {
        ArgumentNullException.ThrowIfNull(evidence);
        evidence.Validate();
        var rows = new List<string>();
        // WorkDate is reduced to its date part before formatting, so a time-of-day component never
        // changes the fingerprint.
        rows.Add(string.Join('|',
            "session",
            Encode(evidence.Session.OrgCode),
            evidence.Session.SessionId.ToString(CultureInfo.InvariantCulture),
            ((int)evidence.Session.Source).ToString(CultureInfo.InvariantCulture),
            evidence.Session.WorkDate.Date
                .ToString("O", CultureInfo.InvariantCulture),
            Encode(evidence.Session.DivisionCode),
            Format(evidence.Session.ActivityId),
            Format(evidence.Session.LocationId)));
        // The leading tag keeps participant rows and unit rows from ever producing identical text.
        rows.AddRange(evidence.Participants.Select(row => string.Join('|',
            "participant",
            Key(row.Key),
            row.ContractorId.ToString(CultureInfo.InvariantCulture),
            Encode(row.EmployeeName),
            Format(row.OperationalHours),
            Format(row.LunchHours),
            row.HasAnyTime ? "1" : "0",
            row.HasOverlappingTimeRows ? "1" : "0",
            Encode(row.DivisionCode),
            Format(row.ActivityId),
            Format(row.LocationId))));
        rows.AddRange(evidence.Units.Select(row => string.Join('|',
            "unit",
            Key(row.Participant),
            Encode(row.SourceUnitKey),
            Encode(row.UnitName),
            Encode(row.UnitMeasure),
            Format(row.RecordedQuantity),
            Format(row.Kilograms),
            Format(row.OuterCount),
            Format(row.InnerCount),
            Format(row.SourceRate),
            Format(row.RatePayBy))));

        // Ordinal sorting makes the hash independent of the order in which participants and units
        // arrive. Duplicate rows are not removed, so they still affect the result.
        var content = string.Join("\n",
            rows.OrderBy(row => row, StringComparer.Ordinal));
        return Convert.ToHexStringLower(
            SHA256.HashData(Encoding.UTF8.GetBytes(content)));
    }

    private static RecordedWorkCertificationDifference Classify(
        RecordedWorkSessionDifference difference)
    {
        // A rate mismatch is an expected gap only when the session query says "0" and the fact set
        // says "unavailable". The same codes with any other pair of values, and every other code,
        // are contradictions.
        var compatibilityGap = difference.Code is
            RecordedWorkSessionDifferenceCode.RatePayByMismatch or
            RecordedWorkSessionDifferenceCode.SourceRateMismatch &&
            difference.SessionQueryValue == "0" &&
            difference.FactSetValue == "unavailable";
        return compatibilityGap
            ? new RecordedWorkCertificationDifference(
                difference,
                RecordedWorkCertificationDifferenceDisposition.ExpectedSourceSemanticGap,
                "ISessionQuery represents a missing rate value as zero; the fact set retains explicit unavailability.")
            : new RecordedWorkCertificationDifference(
                difference,
                RecordedWorkCertificationDifferenceDisposition.Contradiction,
                "The two projections disagree at their declared common grain.");
    }

    /// <summary>
    /// Checks fourteen measures in a fixed order and returns only those that differ, so an empty
    /// list means every total and missing count agrees.
    /// </summary>
    private static IReadOnlyList<RecordedWorkConservationDifference>
        CompareMeasures(
            RecordedWorkSessionMeasureSummary left,
            RecordedWorkSessionMeasureSummary right)
    {
        var result = new List<RecordedWorkConservationDifference>();
        Add(result, RecordedWorkConservationMeasure.ParticipantCount,
            left.ParticipantCount, right.ParticipantCount);
        Add(result, RecordedWorkConservationMeasure.UnitBucketCount,
            left.UnitBucketCount, right.UnitBucketCount);
        Add(result, RecordedWorkConservationMeasure.OperationalHours,
            left.OperationalHours, right.OperationalHours);
        Add(result, RecordedWorkConservationMeasure.MissingOperationalHoursCount,
            left.MissingOperationalHoursCount,
            right.MissingOperationalHoursCount);
        Add(result, RecordedWorkConservationMeasure.LunchHours,
            left.LunchHours, right.LunchHours);
        Add(result, RecordedWorkConservationMeasure.MissingLunchHoursCount,
            left.MissingLunchHoursCount, right.MissingLunchHoursCount);
        Add(result, RecordedWorkConservationMeasure.RecordedQuantity,
            left.RecordedQuantity, right.RecordedQuantity);
        Add(result, RecordedWorkConservationMeasure.MissingRecordedQuantityCount,
            left.MissingRecordedQuantityCount,
            right.MissingRecordedQuantityCount);
        Add(result, RecordedWorkConservationMeasure.Kilograms,
            left.Kilograms, right.Kilograms);
        Add(result, RecordedWorkConservationMeasure.MissingKilogramsCount,
            left.MissingKilogramsCount, right.MissingKilogramsCount);
        Add(result, RecordedWorkConservationMeasure.OuterCount,
            left.OuterCount, right.OuterCount);
        Add(result, RecordedWorkConservationMeasure.MissingOuterCountCount,
            left.MissingOuterCountCount, right.MissingOuterCountCount);
        Add(result, RecordedWorkConservationMeasure.InnerCount,
            left.InnerCount, right.InnerCount);
        Add(result, RecordedWorkConservationMeasure.MissingInnerCountCount,
            left.MissingInnerCountCount, right.MissingInnerCountCount);
        return result;
    }

    private static void Add(
        ICollection<RecordedWorkConservationDifference> result,
        RecordedWorkConservationMeasure measure,
        int left,
        int right)
    {
        // Counts must match exactly; no tolerance applies to integers.
        if (left != right)
        {
            result.Add(new RecordedWorkConservationDifference(
                measure,
                left.ToString(CultureInfo.InvariantCulture),
                right.ToString(CultureInfo.InvariantCulture)));
        }
    }

    private static void Add(
        ICollection<RecordedWorkConservationDifference> result,
        RecordedWorkConservationMeasure measure,
        decimal left,
        decimal right)
    {
        // Example: 12.5 against 12.500004 differs by 0.000004 and is not reported, while 12.5
        // against 12.50002 differs by 0.00002 and is.
        if (Math.Abs(left - right) > DecimalTolerance)
        {
            result.Add(new RecordedWorkConservationDifference(
                measure,
                Format(left),
                Format(right)));
        }
    }

    /// <summary>
    /// Produces, for example, "42:1:7" for session 42, source value 1 and employee 7; the source
    /// enum is written as its integer.
    /// </summary>
    private static string Key(RecordedWorkSessionParticipantKey key) =>
        string.Join(':',
            key.SessionId.ToString(CultureInfo.InvariantCulture),
            ((int)key.Source).ToString(CultureInfo.InvariantCulture),
            key.EmployeeId.ToString(CultureInfo.InvariantCulture));
    /// <summary>
    /// Prefixing the UTF-8 byte length makes each field self-delimiting, so a value containing '|'
    /// cannot shift the fields of a row: "a|b" becomes "3:a|b". Null is written the same as an
    /// empty string.
    /// </summary>
    private static string Encode(string? value)
    {
        value ??= string.Empty;
        return Encoding.UTF8.GetByteCount(value)
            .ToString(CultureInfo.InvariantCulture) + ":" + value;
    }

    /// <summary>
    /// Null becomes an empty field, which stays distinct from "0".
    /// </summary>
    private static string Format(int? value) =>
        value?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;

    /// <summary>
    /// Invariant culture keeps the dot separator whatever the locale. Decimal scale is preserved,
    /// so 1.50 and 1.5 give different text and therefore different fingerprints.
    /// </summary>
    private static string Format(decimal? value) =>
        value?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;

    private static string Format(decimal value) =>
        value.ToString(CultureInfo.InvariantCulture);
}
