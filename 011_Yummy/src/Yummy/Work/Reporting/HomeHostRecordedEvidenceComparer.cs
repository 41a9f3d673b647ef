/*
 * Compares the recorded work facts of a linked Host session with those of one imported session and
 * returns a list of differences keyed by worker ID. Compare validates both fact sets and calls
 * Project once per side. Project groups each side's facts by employee, maps each employee to a
 * worker ID through the supplied identities, and collapses repeated rows into one
 * ComparableWorker. Employees without a worker ID become identity differences. Workers found on
 * only one side are reported as missing, and workers on both sides go through CompareWorker.
 * Repeated evidence that disagrees within one worker throws instead of being reported.
 */
using Yummy.Performance;

namespace Yummy.Work.Reporting;

/// <summary>
/// Performs a deterministic, read-only comparison of linked Host evidence and
/// one imported session's evidence.
/// </summary>
public static partial class HomeHostRecordedEvidenceComparer
{
    /// <summary>
    /// Absolute tolerance shared by hours, quantities and effective rates. For example, 7.500004
    /// against 7.5 differs by 0.000004 and counts as equal, while 7.50002 against 7.5 differs by
    /// 0.00002 and is reported.
    /// </summary>
    private const decimal DecimalTolerance = 0.00001m;

    /// <summary>
    /// The difference list has a fixed order: Host identity differences, then imported identity
    /// differences, then per-worker differences in ascending worker ID. The same input therefore
    /// always yields the same output.
    /// </summary>
    public static HomeHostRecordedEvidenceComparison Compare(
        int hostSessionId,
        RecordedWorkFactSet hostFacts,
        IEnumerable<HomeHostWorkerIdentity> hostWorkers,
        int importedSessionId,
        RecordedWorkFactSet importedFacts,
        IEnumerable<HomeHostWorkerIdentity> importedWorkers)
    {
        ArgumentNullException.ThrowIfNull(hostFacts);
        ArgumentNullException.ThrowIfNull(importedFacts);
        // Both fact sets are validated before the session IDs are checked, so an invalid fact set
        // throws from Validate even when an ID is also invalid.
        hostFacts.Validate();
        importedFacts.Validate();
        // Zero or negative IDs are rejected, because Project filters facts by exact session ID and
        // would otherwise quietly match nothing.
        if (hostSessionId <= 0 || importedSessionId <= 0)
            throw new InvalidOperationException("Valid linked Host and imported session IDs are required.");

        var host = Project(hostSessionId, hostFacts, hostWorkers, hostSide: true);
        var imported = Project(importedSessionId, importedFacts, importedWorkers, hostSide: false);

        var differences = new List<HomeHostRecordedEvidenceDifference>();
        differences.AddRange(host.IdentityDifferences);
        differences.AddRange(imported.IdentityDifferences);

        // The union of both sides' worker IDs is sorted ascending, so the output order does not
        // depend on dictionary enumeration order.
        foreach (long workerId in host.Workers.Keys.Union(imported.Workers.Keys).OrderBy(value => value))
        {
            bool hostExists = host.Workers.TryGetValue(workerId, out var hostWorker);
            bool importedExists = imported.Workers.TryGetValue(workerId, out var importedWorker);
            if (!hostExists)
            {
                // A worker found only on the imported side has a null Host employee ID and no
                // employee name, because names are carried only from the Host side.
                differences.Add(Difference(
                    HomeHostRecordedEvidenceDifferenceKind.WorkerMissingFromHost,
                    workerId, null, importedWorker.EmployeeId, null, "missing", "present"));
                continue;
            }
            if (!importedExists)
            {
                differences.Add(Difference(
                    HomeHostRecordedEvidenceDifferenceKind.WorkerMissingFromImported,
                    workerId, hostWorker.EmployeeId, null, null, "present", "missing",
                    hostWorker.EmployeeName));
                continue;
            }

            CompareWorker(differences, workerId, hostWorker, importedWorker);
        }

        // The worker counts include only projected workers, so employees skipped for a missing
        // worker identity are not counted.
        var comparison = new HomeHostRecordedEvidenceComparison(
            "home-host-recorded-evidence-v1",
            hostSessionId,
            importedSessionId,
            host.Workers.Count,
            imported.Workers.Count,
            differences);
        // The finished comparison runs its own validation and may throw before it is returned.
        comparison.Validate();
        return comparison;
    }

    /// <summary>
    /// Builds one side's worker map keyed by worker ID. Facts from any other session in the set are
    /// ignored.
    /// </summary>
    private static ProjectedSide Project(
        int sessionId,
        RecordedWorkFactSet facts,
        IEnumerable<HomeHostWorkerIdentity> identities,
        bool hostSide)
    {
        // A null identity list is treated as empty. Two identity rows with the same EmployeeId
        // make LINQ Single throw InvalidOperationException.
        Dictionary<int, HomeHostWorkerIdentity> identitiesByEmployee = (identities ?? [])
            .GroupBy(row => row.EmployeeId)
            .ToDictionary(group => group.Key, group => group.Single());
        var workers = new Dictionary<long, ComparableWorker>();
        var differences = new List<HomeHostRecordedEvidenceDifference>();

        foreach (var employeeGroup in facts.Facts
                     .Where(fact => fact.Identity.SessionId == sessionId)
                     .GroupBy(fact => fact.Identity.EmployeeId))
        {
            int employeeId = employeeGroup.Key;
            identitiesByEmployee.TryGetValue(employeeId, out var identity);
            // A non-blank identity name wins. Otherwise every fact for the employee must carry the
            // same name, or the class's Single throws.
            string employeeName = !string.IsNullOrWhiteSpace(identity?.EmployeeName)
                ? identity.EmployeeName
                : Single(employeeGroup.Select(fact => fact.EmployeeName));

            // If the employee has no identity row, or the row has a null WorkerId, an identity
            // difference is recorded and the employee is skipped. On the imported side that
            // difference has a null Host employee ID and an empty name.
            if (identity?.WorkerId is not long workerId)
            {
                differences.Add(Difference(
                    hostSide ? HomeHostRecordedEvidenceDifferenceKind.MissingHostWorkerIdentity
                        : HomeHostRecordedEvidenceDifferenceKind.MissingImportedWorkerIdentity,
                    null,
                    hostSide ? employeeId : null,
                    hostSide ? null : employeeId,
                    null,
                    hostSide ? "missing" : "not applicable",
                    hostSide ? "not applicable" : "missing",
                    hostSide ? employeeName : string.Empty));
                continue;
            }

            // The group is materialized because it is enumerated once per field below.
            var groupedFacts = employeeGroup.ToArray();
            // Each field must resolve to exactly one distinct value across the employee's facts,
            // or Single throws. Text fields are cleaned first, so " Packing" and "packing" agree.
            // The work date uses .Date, so times of day on the same day agree.
            var comparableWorker = new ComparableWorker(
                EmployeeId: employeeId,
                EmployeeName: employeeName,
                WorkDate: Single(groupedFacts.Select(row => row.WorkDate.Date)),
                OperationalHours: Single(groupedFacts.Select(row => row.OperationalHours)),
                PayableHours: Single(groupedFacts.Select(row => row.PayableHours)),
                LunchHours: Single(groupedFacts.Select(row => row.LunchHours)),
                Division: Single(groupedFacts.Select(row => Clean(row.DivisionCode))),
                Activity: Single(groupedFacts.Select(row => Clean(row.ActivityName))),
                Location: Single(groupedFacts.Select(row => Clean(row.LocationName))),
                Units: ProjectUnits(groupedFacts));
            // Two employees in one session that are linked to the same worker ID throw instead of
            // being merged.
            if (!workers.TryAdd(workerId, comparableWorker))
                throw new InvalidOperationException($"Worker {workerId} is represented by multiple employees in one session.");
        }

        return new ProjectedSide(workers, differences);
    }

    /// <summary>
    /// Builds an ordinal-keyed map of units for one employee's facts.
    /// </summary>
    private static IReadOnlyDictionary<string, ComparableUnit> ProjectUnits(
        IReadOnlyList<RecordedWorkFact> facts)
    {
        // A separate "hour" unit is used only when every fact comes from the timesheet source. A
        // mix of sources goes through the grouped branch below.
        bool timesheetFamily = facts.All(fact => fact.Identity.Source == WorkSourceTable.Timesheet);
        if (timesheetFamily)
        {
            return new Dictionary<string, ComparableUnit>(StringComparer.Ordinal)
            {
                ["hour"] = new(
                    UnitKey: "hour",
                    QuantityBasis: "hour",
                    Quantity: Single(facts.Select(fact => fact.PayableHours ?? fact.RecordedQuantity)),
                    ReferenceRate: Single(facts.Select(fact => fact.ReferenceRate)),
                    EffectiveRate: Single(facts.Select(fact => fact.EffectiveWorkerRate)),
                    RateState: Single(facts.Select(fact => RateState(fact.RateProvenance))))
            };
        }

        // Outside the timesheet branch, facts are grouped by cleaned unit name. Within a group the
        // basis, reference rate, effective rate and rate state must each agree, while quantities
        // are summed.
        return facts.GroupBy(fact => Clean(fact.UnitName)).ToDictionary(group => group.Key, group =>
        {
            var rated = group.Select(ToRatedQuantity).ToArray();
            string basis = Single(rated.Select(value => Clean(value.Basis)));
            // Null quantities are skipped, and the result is null only when every quantity is
            // null. For example, 3, null and 2.5 give 5.5.
            decimal? quantity = SumNullable(rated.Select(value => value.Quantity));
            return new ComparableUnit(
                group.Key,
                basis,
                quantity,
                Single(group.Select(fact => fact.ReferenceRate)),
                Single(group.Select(fact => fact.EffectiveWorkerRate)),
                Single(group.Select(fact => RateState(fact.RateProvenance))));
        }, StringComparer.Ordinal);
    }

    /// <summary>
    /// Picks the basis and quantity from the pay-by mode. When the measure for that mode is null,
    /// it falls through to the unit measure (or "recorded unit") with RecordedQuantity. The caller
    /// cleans the basis text afterwards.
    /// </summary>
    private static RatedQuantity ToRatedQuantity(RecordedWorkFact fact)
    {
        return fact.RatePayBy switch
        {
            RateUnitPayBy.Kg when fact.Kilograms is decimal kilograms => new RatedQuantity("kg", kilograms),
            RateUnitPayBy.OuterCount when fact.OuterCount is decimal outer => new RatedQuantity(
                ContainerName(fact.OuterContainerName, "outer"), outer),
            RateUnitPayBy.InnerCount when fact.InnerCount is decimal inner => new RatedQuantity(
                ContainerName(fact.InnerContainerName, "inner"), inner),
            _ => new RatedQuantity(
                string.IsNullOrWhiteSpace(fact.UnitMeasure) ? "recorded unit" : fact.UnitMeasure,
                fact.RecordedQuantity)
        };
    }

    /// <summary>
    /// Checks run in a fixed order: date, the three hour fields, division, activity, location, then
    /// units in ordinal key order.
    /// </summary>
    private static void CompareWorker(
        ICollection<HomeHostRecordedEvidenceDifference> differences,
        long workerId,
        ComparableWorker host,
        ComparableWorker imported)
    {
        // Dates are compared exactly by default equality, with no tolerance.
        Add(differences, HomeHostRecordedEvidenceDifferenceKind.WorkDate, workerId, host, imported, null,
            host.WorkDate, imported.WorkDate);
        AddDecimal(differences, HomeHostRecordedEvidenceDifferenceKind.OperationalHours, workerId, host, imported, null,
            host.OperationalHours, imported.OperationalHours);
        AddDecimal(differences, HomeHostRecordedEvidenceDifferenceKind.PayableHours, workerId, host, imported, null,
            host.PayableHours, imported.PayableHours);
        AddDecimal(differences, HomeHostRecordedEvidenceDifferenceKind.LunchHours, workerId, host, imported, null,
            host.LunchHours, imported.LunchHours);
        Add(differences, HomeHostRecordedEvidenceDifferenceKind.Division, workerId, host, imported, null,
            host.Division, imported.Division);
        Add(differences, HomeHostRecordedEvidenceDifferenceKind.Activity, workerId, host, imported, null,
            host.Activity, imported.Activity);
        Add(differences, HomeHostRecordedEvidenceDifferenceKind.Location, workerId, host, imported, null,
            host.Location, imported.Location);

        foreach (string unitKey in host.Units.Keys.Union(imported.Units.Keys, StringComparer.Ordinal).Order(StringComparer.Ordinal))
        {
            bool hostExists = host.Units.TryGetValue(unitKey, out var hostUnit);
            bool importedExists = imported.Units.TryGetValue(unitKey, out var importedUnit);
            if (!hostExists)
            {
                // A unit found only on the imported side carries no employee name, matching the
                // worker-level case.
                differences.Add(Difference(
                    HomeHostRecordedEvidenceDifferenceKind.UnitMissingFromHost,
                    workerId, host.EmployeeId, imported.EmployeeId, unitKey, "missing", "present"));
                continue;
            }
            if (!importedExists)
            {
                differences.Add(Difference(
                    HomeHostRecordedEvidenceDifferenceKind.UnitMissingFromImported,
                    workerId, host.EmployeeId, imported.EmployeeId, unitKey, "present", "missing",
                    host.EmployeeName));
                continue;
            }

            // Quantities are compared even when the basis differs, so a basis mismatch may also
            // produce a quantity difference.
            Add(differences, HomeHostRecordedEvidenceDifferenceKind.QuantityBasis, workerId, host, imported,
                unitKey, hostUnit.QuantityBasis, importedUnit.QuantityBasis);
            AddDecimal(differences, HomeHostRecordedEvidenceDifferenceKind.Quantity, workerId, host, imported,
                unitKey, hostUnit.Quantity, importedUnit.Quantity);
            // Only the effective rate decides whether a rate difference exists. Reference rates
            // and rate state are never compared on their own.
            AddRateDifference(differences, workerId, host, imported, unitKey, hostUnit, importedUnit);
        }
    }

    private static void AddRateDifference(
        ICollection<HomeHostRecordedEvidenceDifference> differences,
        long workerId,
        ComparableWorker host,
        ComparableWorker imported,
        string unitKey,
        ComparableUnit hostUnit,
        ComparableUnit importedUnit)
    {
        // Rates are equal when both are null, or when both are present and within tolerance. A
        // null on one side only always counts as a difference.
        bool rateEqual = hostUnit.EffectiveRate.HasValue == importedUnit.EffectiveRate.HasValue
            && (!hostUnit.EffectiveRate.HasValue
                || Math.Abs(hostUnit.EffectiveRate.Value - importedUnit.EffectiveRate.Value) <= DecimalTolerance);
        if (rateEqual)
            return;

        // Unlike the other differences, this one also fills the reference-rate and effective-rate
        // slots so both sides' rates travel with it.
        differences.Add(new HomeHostRecordedEvidenceDifference(
            HomeHostRecordedEvidenceDifferenceKind.EffectiveRate,
            workerId,
            host.EmployeeId,
            imported.EmployeeId,
            unitKey,
            Format(hostUnit.EffectiveRate),
            Format(importedUnit.EffectiveRate),
            hostUnit.ReferenceRate,
            importedUnit.ReferenceRate,
            hostUnit.EffectiveRate,
            importedUnit.EffectiveRate,
            host.EmployeeName));
    }

    /// <summary>
    /// Uses default equality for T. Strings are therefore compared exactly, which is why Project
    /// cleans text fields before they get here.
    /// </summary>
    private static void Add<T>(
        ICollection<HomeHostRecordedEvidenceDifference> differences,
        HomeHostRecordedEvidenceDifferenceKind kind,
        long workerId,
        ComparableWorker host,
        ComparableWorker imported,
        string? unitKey,
        T hostValue,
        T importedValue)
    {
        if (!EqualityComparer<T>.Default.Equals(hostValue, importedValue))
            differences.Add(Difference(kind, workerId, host.EmployeeId, imported.EmployeeId, unitKey,
                Format(hostValue), Format(importedValue), host.EmployeeName));
    }

    private static void AddDecimal(
        ICollection<HomeHostRecordedEvidenceDifference> differences,
        HomeHostRecordedEvidenceDifferenceKind kind,
        long workerId,
        ComparableWorker host,
        ComparableWorker imported,
        string? unitKey,
        decimal? hostValue,
        decimal? importedValue)
    {
        // Because && binds tighter than ||, .Value is read only when both sides have a value. A
        // null against a number is a difference, and two nulls are equal.
        if (hostValue.HasValue != importedValue.HasValue
            || hostValue.HasValue && Math.Abs(hostValue.Value - importedValue.Value) > DecimalTolerance)
        {
            differences.Add(Difference(kind, workerId, host.EmployeeId, imported.EmployeeId, unitKey,
                Format(hostValue), Format(importedValue), host.EmployeeName));
        }
    }

    /// <summary>
    /// Leaves the four rate slots null and turns a null unit key or name into an empty string.
    /// </summary>
    private static HomeHostRecordedEvidenceDifference Difference(
        HomeHostRecordedEvidenceDifferenceKind kind,
        long? workerId,
        int? hostEmployeeId,
        int? importedEmployeeId,
        string? unitKey,
        string hostValue,
        string importedValue,
        string hostEmployeeName = "")
    {
        return new HomeHostRecordedEvidenceDifference(
            kind, workerId, hostEmployeeId, importedEmployeeId, unitKey ?? string.Empty,
            hostValue, importedValue, null, null, null, null, hostEmployeeName ?? string.Empty);
    }

    /// <summary>
    /// Throws when there are no values as well as when values disagree, so an empty sequence also
    /// gets the inconsistent-evidence message.
    /// </summary>
    private static T Single<T>(IEnumerable<T> values)
    {
        var distinct = values.Distinct().ToArray();
        if (distinct.Length != 1)
            throw new InvalidOperationException("One worker/session contains inconsistent repeated evidence.");
        return distinct[0];
    }

    private static decimal? SumNullable(IEnumerable<decimal?> values)
    {
        var nonNull = values.Where(value => value.HasValue).Select(value => value!.Value).ToArray();
        return nonNull.Length == 0 ? null : nonNull.Sum();
    }

    /// <summary>
    /// Turns null into empty, then trims and lowercases invariantly. For example, " Packing "
    /// becomes "packing".
    /// </summary>
    private static string Clean(string? value) => (value ?? string.Empty).Trim().ToLowerInvariant();
    private static string ContainerName(string? value, string fallback) =>
        string.IsNullOrWhiteSpace(value) ? fallback : value;

    /// <summary>
    /// Gives each known provenance a readable label. Any other enum value falls back to its name,
    /// and null reads as "not set".
    /// </summary>
    private static string RateState(WorkReportValueProvenance? provenance)
    {
        return provenance switch
        {
            null => "not set",
            WorkReportValueProvenance.SessionApproved => "approved",
            WorkReportValueProvenance.SessionRecordedRate => "not approved",
            WorkReportValueProvenance.EmploymentAgreement => "employment agreement",
            WorkReportValueProvenance.BasePreset => "base preset",
            WorkReportValueProvenance.HistoricalPreset => "historical preset",
            WorkReportValueProvenance.LimitedPreset => "limited preset",
            WorkReportValueProvenance.ExternalAgreement => "external agreement",
            _ => provenance.Value.ToString()
        };
    }

    /// <summary>
    /// Holds one side's projection: workers keyed by worker ID, plus the identity differences found
    /// while building them.
    /// </summary>
    private sealed record ProjectedSide(
        IReadOnlyDictionary<long, ComparableWorker> Workers,
        IReadOnlyList<HomeHostRecordedEvidenceDifference> IdentityDifferences);
    /// <summary>
    /// One employee's collapsed, comparable evidence for the session, with units keyed by cleaned
    /// unit name or "hour".
    /// </summary>
    private sealed record ComparableWorker(
        int EmployeeId,
        string EmployeeName,
        DateTime WorkDate,
        decimal? OperationalHours,
        decimal? PayableHours,
        decimal? LunchHours,
        string Division,
        string Activity,
        string Location,
        IReadOnlyDictionary<string, ComparableUnit> Units);
    private sealed record ComparableUnit(
        string UnitKey,
        string QuantityBasis,
        decimal? Quantity,
        decimal? ReferenceRate,
        decimal? EffectiveRate,
        string RateState);
    /// <summary>
    /// The basis label and quantity chosen for one fact according to its pay-by mode.
    /// </summary>
    private sealed record RatedQuantity(string Basis, decimal? Quantity);
}
