/*
 * Builds two comparable snapshots of one recorded work session and reports where they disagree.
 * FromSessionQuery projects per-worker query rows, and FromFactSet projects the session's slice of
 * a normalized fact set, into the same RecordedWorkSessionEvidence shape of participant rows and
 * unit rows, validating each before returning it. Compare then matches participants by key and
 * units by participant plus source unit key, and walks the union of both sides in a fixed order.
 * It emits a difference for each row present on one side only and for each field that differs when
 * both sides have the row. Decimal fields are compared within a small tolerance, and all other
 * fields by default equality.
 */
using System.Globalization;
using Yummy.Performance;

namespace Yummy.Work.Reporting;

/// <summary>
/// Proves that a grouped session result and the normalized unit fact set describe the same work.
/// </summary>
public static partial class RecordedWorkSessionCompatibility
{
    /// <summary>
    /// Largest absolute gap still treated as equal by AddDecimal; for example 1.000005 against
    /// 1.00001 differ by 0.000005 and match, while 1.0 against 1.00002 is reported.
    /// </summary>
    private static readonly decimal DecimalTolerance = 0.00001m;

    /// <summary>Projects the production grouped session query into comparable participant and unit evidence.</summary>
    public static RecordedWorkSessionEvidence FromSessionQuery(
        RecordedWorkSessionReference session,
        IEnumerable<IPerfWorker> workers)
    {
        // Rejects a null reference, a blank organisation code or a non-positive session id before
        // any worker is read.
        ValidateReference(session);
        // A null worker sequence is treated as empty, which yields evidence with no participants
        // and no units.
        var rows = workers?.ToArray() ?? [];
        var participants = rows.Select(worker =>
        {
            // A worker with no time rows gets null hours and null lunch, and HasAnyTime is false,
            // so these compare equal to a fact side that also leaves them null.
            var times = worker.Times?.ToArray() ?? [];
            return new RecordedWorkSessionParticipantEvidence(
                new(session.SessionId, session.Source, worker.EmployeeId),
                worker.ContractorId,
                worker.EmployeeName,
                times.Length == 0 ? null : Convert.ToDecimal(worker.HoursWorked),
                times.Length == 0 ? null : worker.LunchTime,
                times.Length > 0,
                worker.DoTimesOverlap(),
                session.DivisionCode,
                session.ActivityId,
                session.LocationId);
        }).ToArray();
        // Units are flattened across all workers, and each unit carries its own participant key so
        // Compare can match it independently of participant rows.
        var units = rows.SelectMany(worker => ToSessionUnits(session, worker)).ToArray();
        var evidence = new RecordedWorkSessionEvidence(
            "ISessionQuery", session, participants, units);
        // The evidence is checked before it is returned, so Compare receives only evidence that
        // has already passed Validate once.
        evidence.Validate();
        return evidence;
    }

    /// <summary>Projects one pair of session-qualified fact sets into the same comparison shape.</summary>
    public static RecordedWorkSessionEvidence FromFactSet(
        RecordedWorkSessionReference session,
        RecordedWorkFactSet factSet)
    {
        ValidateReference(session);
        // The fact set is checked in its own right, then tied to the session's organisation with a
        // case-insensitive match, so "ABC" and "abc" are treated as the same organisation.
        if (factSet is null) throw new ArgumentNullException(nameof(factSet));
        factSet.Validate();
        if (!string.Equals(factSet.Context.OrgCode, session.OrgCode, StringComparison.OrdinalIgnoreCase))
            throw new InvalidOperationException("The fact set belongs to another organisation.");

        // Only facts for this session id and this source table are kept, so facts from other
        // sessions or sources in the same set are ignored.
        var facts = factSet.Facts
            .Where(fact => fact.Identity.SessionId == session.SessionId &&
                           fact.Identity.Source == session.Source).ToArray();
        var participants = facts
            .GroupBy(fact => new RecordedWorkSessionParticipantKey(
                fact.Identity.SessionId, fact.Identity.Source, fact.Identity.EmployeeId))
            .Select(group =>
            {
                // Participant-level values are read from the first fact of each employee's group,
                // so an employee with several unit facts still yields one participant row.
                var fact = group.First();
                // HasAnyTime is the inverse of a MissingTime review, and overlap is true when any
                // OverlappingTimeRows review is present on that first fact.
                var missingTime = fact.Reviews.Any(review => review.Code == RecordedWorkFactReviewCode.MissingTime);
                return new RecordedWorkSessionParticipantEvidence(
                    group.Key,
                    fact.Identity.ContractorId,
                    fact.EmployeeName,
                    fact.OperationalHours,
                    fact.LunchHours,
                    !missingTime,
                    fact.Reviews.Any(review =>
                        review.Code == RecordedWorkFactReviewCode.OverlappingTimeRows),
                    fact.DivisionCode,
                    fact.ActivityId,
                    fact.LocationId);
            }).ToArray();
        // Each kept fact becomes one unit row, keyed by its participant and its SourceUnitKey,
        // mirroring the per-work-unit rows built by ToSessionUnits.
        var units = facts.Select(fact => new RecordedWorkSessionUnitEvidence(
            new(fact.Identity.SessionId, fact.Identity.Source, fact.Identity.EmployeeId),
            fact.Identity.SourceUnitKey,
            fact.UnitName,
            fact.UnitMeasure,
            fact.RecordedQuantity,
            fact.Kilograms,
            fact.OuterCount,
            fact.InnerCount,
            fact.SourceRate,
            fact.RatePayBy)).ToArray();
        var evidence = new RecordedWorkSessionEvidence(
            "RecordedWorkFactSet", session, participants, units);
        evidence.Validate();
        return evidence;
    }

    /// <summary>Compares two projections and lists every participant and unit difference.</summary>
    public static RecordedWorkSessionComparison Compare(
        RecordedWorkSessionEvidence sessionQuery,
        RecordedWorkSessionEvidence factSet)
    {
        if (sessionQuery is null) throw new ArgumentNullException(nameof(sessionQuery));
        if (factSet is null) throw new ArgumentNullException(nameof(factSet));
        sessionQuery.Validate();
        factSet.Validate();
        // Both sides must name the same session, as judged by the reference type's != operator,
        // because differences are keyed only by participant and unit.
        if (sessionQuery.Session != factSet.Session)
            throw new InvalidOperationException(
                "Compatibility evidence must describe the same session.");

        var differences = new List<RecordedWorkSessionDifference>();
        // ToDictionary throws if either side holds two participants with the same key, so
        // duplicate participant rows stop the comparison rather than being merged.
        var leftParticipants = sessionQuery.Participants.ToDictionary(row => row.Key);
        var rightParticipants = factSet.Participants.ToDictionary(row => row.Key);
        // The keys are ordered by their zero-padded text form, so the list of differences comes
        // out in the same order on every run for the same inputs.
        foreach (var key in leftParticipants.Keys.Union(rightParticipants.Keys).OrderBy(KeyOrder))
        {
            var hasLeft = leftParticipants.TryGetValue(key, out var left);
            var hasRight = rightParticipants.TryGetValue(key, out var right);
            // A key found on only one side yields a single missing/present difference, and its
            // fields are not compared.
            if (!hasLeft)
                differences.Add(Difference(
                    RecordedWorkSessionDifferenceCode.ParticipantMissingFromSessionQuery,
                    key, null, "missing", "present"));
            else if (!hasRight)
                differences.Add(Difference(
                    RecordedWorkSessionDifferenceCode.ParticipantMissingFromFactSet,
                    key, null, "present", "missing"));
            else
            {
                Add(differences, key, null, RecordedWorkSessionDifferenceCode.Contractor,
                    left.ContractorId, right.ContractorId);
                Add(differences, key, null, RecordedWorkSessionDifferenceCode.EmployeeName,
                    left.EmployeeName, right.EmployeeName);
                AddDecimal(differences, key, null, RecordedWorkSessionDifferenceCode.OperationalHours,
                    left.OperationalHours, right.OperationalHours);
                AddDecimal(differences, key, null, RecordedWorkSessionDifferenceCode.LunchHours,
                    left.LunchHours, right.LunchHours);
                Add(differences, key, null, RecordedWorkSessionDifferenceCode.HasAnyTime,
                    left.HasAnyTime, right.HasAnyTime);
                Add(differences, key, null, RecordedWorkSessionDifferenceCode.OverlappingTimeRows,
                    left.HasOverlappingTimeRows, right.HasOverlappingTimeRows);
                Add(differences, key, null, RecordedWorkSessionDifferenceCode.Division,
                    left.DivisionCode, right.DivisionCode);
                Add(differences, key, null, RecordedWorkSessionDifferenceCode.Activity,
                    left.ActivityId, right.ActivityId);
                Add(differences, key, null, RecordedWorkSessionDifferenceCode.Location,
                    left.LocationId, right.LocationId);
            }
        }
        // Units are keyed by participant plus source unit key, and ToDictionary throws on a
        // duplicate pair within one side.
        var leftUnits = sessionQuery.Units.ToDictionary(row => (row.Participant, row.SourceUnitKey));
        var rightUnits = factSet.Units.ToDictionary(row => (row.Participant, row.SourceUnitKey));
        // Units are sorted by participant order and then by ordinal source unit key, so they
        // follow all participant differences in the result.
        foreach (var key in leftUnits.Keys.Union(rightUnits.Keys)
                     .OrderBy(row => KeyOrder(row.Participant))
                     .ThenBy(row => row.SourceUnitKey, StringComparer.Ordinal))
        {
            var hasLeft = leftUnits.TryGetValue(key, out var left);
            var hasRight = rightUnits.TryGetValue(key, out var right);
            if (!hasLeft)
                differences.Add(Difference(
                    RecordedWorkSessionDifferenceCode.UnitMissingFromSessionQuery,
                    key.Participant, key.SourceUnitKey, "missing", "present"));
            else if (!hasRight)
                differences.Add(Difference(
                    RecordedWorkSessionDifferenceCode.UnitMissingFromFactSet,
                    key.Participant, key.SourceUnitKey, "present", "missing"));
            else
            {
                Add(differences, key.Participant, key.SourceUnitKey,
                    RecordedWorkSessionDifferenceCode.UnitName, left.UnitName, right.UnitName);
                Add(differences, key.Participant, key.SourceUnitKey,
                    RecordedWorkSessionDifferenceCode.UnitMeasure, left.UnitMeasure, right.UnitMeasure);
                AddDecimal(differences, key.Participant, key.SourceUnitKey,
                    RecordedWorkSessionDifferenceCode.RecordedQuantity,
                    left.RecordedQuantity, right.RecordedQuantity);
                AddDecimal(differences, key.Participant, key.SourceUnitKey,
                    RecordedWorkSessionDifferenceCode.Kilograms, left.Kilograms, right.Kilograms);
                AddDecimal(differences, key.Participant, key.SourceUnitKey,
                    RecordedWorkSessionDifferenceCode.OuterCount, left.OuterCount, right.OuterCount);
                AddDecimal(differences, key.Participant, key.SourceUnitKey,
                    RecordedWorkSessionDifferenceCode.InnerCount, left.InnerCount, right.InnerCount);
                AddDecimal(differences, key.Participant, key.SourceUnitKey,
                    RecordedWorkSessionDifferenceCode.SourceRate, left.SourceRate, right.SourceRate);
                Add(differences, key.Participant, key.SourceUnitKey,
                    RecordedWorkSessionDifferenceCode.RatePayBy, left.RatePayBy, right.RatePayBy);
            }
        }
        // The counts report each side's own row totals, independent of how many differences were
        // found.
        return new RecordedWorkSessionComparison(
            sessionQuery.Session,
            sessionQuery.Participants.Count,
            factSet.Participants.Count,
            sessionQuery.Units.Count,
            factSet.Units.Count,
            differences);
    }

    private static IEnumerable<RecordedWorkSessionUnitEvidence> ToSessionUnits(
        RecordedWorkSessionReference session, IPerfWorker worker)
    {
        var participant = new RecordedWorkSessionParticipantKey(
            session.SessionId, session.Source, worker.EmployeeId);
        var rows = worker.WorkUnits ?? [];
        // A timesheet worker with no work units gets one synthetic unit whose key, name and
        // measure are all "hour", with every quantity and rate left null.
        if (session.Source == WorkSourceTable.Timesheet && rows.Length == 0)
        {
            yield return new RecordedWorkSessionUnitEvidence(
                participant, "hour", "hour", "hour", null, null, null, null, null, null);
            yield break;
        }
        foreach (var row in rows)
        {
            var variants = row.PayVariants ?? [];
            // Piecework units are keyed by unit name plus the first pay variant's name, for
            // example "Apples|Bin", or "Apples|" when there are no variants; other sources use the
            // unit id in invariant culture.
            var sourceUnitKey = session.Source == WorkSourceTable.Piecework
                ? row.UnitName + "|" + (variants.FirstOrDefault()?.Name ?? string.Empty)
                : row.UnitId.ToString(CultureInfo.InvariantCulture);
            // The recorded quantity comes from the variant with PayById 0 for pick records and
            // piecework and PayById 1 for packing trays; any other source leaves it null.
            var quantity = session.Source switch
            {
                WorkSourceTable.PickRecord => Quantity(variants, 0),
                WorkSourceTable.PackingTray => Quantity(variants, 1),
                WorkSourceTable.Piecework => Quantity(variants, 0),
                _ => null
            };
            // The measure is "kg" for pick records, the first variant's name for piecework, and
            // null otherwise; for those three sources PayById 0, 1 and 2 fill kilograms, outer
            // count and inner count in that order.
            yield return new RecordedWorkSessionUnitEvidence(
                participant,
                sourceUnitKey,
                row.UnitName,
                session.Source == WorkSourceTable.PickRecord ? "kg" :
                    session.Source == WorkSourceTable.Piecework ? variants.FirstOrDefault()?.Name : null,
                quantity,
                session.Source is WorkSourceTable.PickRecord or WorkSourceTable.PackingTray or WorkSourceTable.Piecework
                    ? Quantity(variants, 0) : null,
                session.Source is WorkSourceTable.PickRecord or WorkSourceTable.PackingTray or WorkSourceTable.Piecework
                    ? Quantity(variants, 1) : null,
                session.Source is WorkSourceTable.PickRecord or WorkSourceTable.PackingTray or WorkSourceTable.Piecework
                    ? Quantity(variants, 2) : null,
                row.Rate,
                row.PayBy);
        }
    }

    /// <summary>
    /// Returns the quantity of the first variant with the given PayById, or null when no variant
    /// has that id.
    /// </summary>
    private static decimal? Quantity(IEnumerable<PayVariantQuantity> variants, int payById)
        => variants.FirstOrDefault(row => row.PayById == payById)?.Quantity;

    private static void ValidateReference(RecordedWorkSessionReference session)
    {
        if (session is null) throw new ArgumentNullException(nameof(session));
        if (string.IsNullOrWhiteSpace(session.OrgCode) || session.SessionId <= 0)
            throw new InvalidOperationException("A valid organisation and session are required.");
    }

    /// <summary>
    /// Zero padding makes text order follow numeric order for non-negative values; session 42,
    /// source 3 and employee 7 give "0000000042|003|0000000007".
    /// </summary>
    private static string KeyOrder(RecordedWorkSessionParticipantKey key)
        => $"{key.SessionId:D10}|{(int)key.Source:D3}|{key.EmployeeId:D10}";

    private static void Add<T>(
        ICollection<RecordedWorkSessionDifference> differences,
        RecordedWorkSessionParticipantKey participant,
        string? sourceUnitKey,
        RecordedWorkSessionDifferenceCode code,
        T left,
        T right)
    {
        // Uses T's default equality, so strings differ on any case or whitespace change, and two
        // nulls count as equal.
        if (!EqualityComparer<T>.Default.Equals(left, right))
            differences.Add(Difference(code, participant, sourceUnitKey, Format(left), Format(right)));
    }

    private static void AddDecimal(
        ICollection<RecordedWorkSessionDifference> differences,
        RecordedWorkSessionParticipantKey participant,
        string? sourceUnitKey,
        RecordedWorkSessionDifferenceCode code,
        decimal? left,
        decimal? right)
    {
        // A value on one side and null on the other is always a difference, two nulls are equal,
        // and two values differ only when their gap exceeds DecimalTolerance.
        if ((left is null) != (right is null) ||
            (left is not null && right is not null &&
             Math.Abs(left.Value - right.Value) > DecimalTolerance))
            differences.Add(Difference(code, participant, sourceUnitKey, Format(left), Format(right)));
    }

    private static RecordedWorkSessionDifference Difference(
        RecordedWorkSessionDifferenceCode code,
        RecordedWorkSessionParticipantKey participant,
        string? sourceUnitKey,
        string? left,
        string? right)
        => new(code, participant, sourceUnitKey, left, right);
}
