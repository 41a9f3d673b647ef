/*
 * Scores how strongly two identity snapshots describe the same worker and packages the result as
 * evidence. Evaluate adds a fixed weight for each matching field and records a conflict where both
 * sides hold differing values. It then derives whether the pair can link and which match kind
 * applies. CanApproveWithinEmployer only reads evidence that Evaluate has already produced.
 */
namespace Talredex.Worker;

public static class WorkerIdentityEvidenceEvaluator
{
    /// <summary>
    /// Determines whether an employer can approve linking a worker within its own namespace.
    /// A sufficiently strong score is acceptable; clear identity conflicts still require manual review.
    /// </summary>
    public static bool CanApproveWithinEmployer(WorkerIdentityEvidence evidence) =>
        evidence.CanLink || (evidence.MatchScore >= 0.25m && evidence.ConflictReasons.Length == 0);

    public static WorkerIdentityEvidence Evaluate(WorkerIdentitySnapshot source, WorkerIdentitySnapshot candidate)
    {
        var reasons = new List<string>();
        var conflicts = new List<string>();
        decimal score = 0;

        bool passportMatch = WorkerIdentityNormalizer.SameIdentityValue(source.PassportNumber, candidate.PassportNumber);
        bool emailMatch = WorkerIdentityNormalizer.SameEmail(source.Email, candidate.Email);
        bool dobMatch = source.DateOfBirth != null
            && candidate.DateOfBirth != null
            && source.DateOfBirth.Value.Date == candidate.DateOfBirth.Value.Date;
        bool firstNameMatch = WorkerIdentityNormalizer.SameText(source.FirstName, candidate.FirstName);
        bool lastNameMatch = WorkerIdentityNormalizer.SameText(source.LastName, candidate.LastName);
        bool knownAsMatch = WorkerIdentityNormalizer.SameText(source.KnownAs, candidate.KnownAs);

        // The weights total 1.5 when every field matches, hence the clamp below. For example, date
        // of birth plus last name gives 0.20 + 0.15 = 0.35, which clears the 0.25 approval
        // threshold when there are no conflicts.
        if (passportMatch) { score += 0.55m; reasons.Add("same passport"); }
        if (emailMatch) { score += 0.45m; reasons.Add("same email"); }
        if (dobMatch) { score += 0.20m; reasons.Add("same date of birth"); }
        if (firstNameMatch) { score += 0.10m; reasons.Add("same first name"); }
        if (lastNameMatch) { score += 0.15m; reasons.Add("same last name"); }
        if (knownAsMatch) { score += 0.05m; reasons.Add("same known-as name"); }

        // A conflict needs a value on both sides, so a blank or missing field on either snapshot
        // counts as absent rather than as a mismatch.
        if (source.DateOfBirth != null
            && candidate.DateOfBirth != null
            && !dobMatch)
        {
            conflicts.Add("date of birth differs");
        }

        if (!string.IsNullOrWhiteSpace(source.PassportNumber)
            && !string.IsNullOrWhiteSpace(candidate.PassportNumber)
            && !passportMatch)
        {
            conflicts.Add("passport differs");
        }

        if (!string.IsNullOrWhiteSpace(source.FirstName)
            && !string.IsNullOrWhiteSpace(candidate.FirstName)
            && !firstNameMatch)
        {
            conflicts.Add("first name differs");
        }

        if (!string.IsNullOrWhiteSpace(source.LastName)
            && !string.IsNullOrWhiteSpace(candidate.LastName)
            && !lastNameMatch)
        {
            conflicts.Add("last name differs");
        }

        score = Math.Min(1.0m, score);
        // A strong key is a passport match, an email match, or birth date, first and last name
        // matching together; names alone never qualify.
        bool hasStrongKey = passportMatch || emailMatch || (dobMatch && firstNameMatch && lastNameMatch);
        // A differing passport is recorded but does not block linking; only a differing birth date
        // or name does. So a passport match with a different birth date stays unlinkable.
        bool materialConflict = conflicts.Contains("date of birth differs")
            || conflicts.Contains("first name differs")
            || conflicts.Contains("last name differs");
        // Match kinds are tried in order: Exact when linking is allowed through passport or email;
        // Strong for any strong key, even one blocked by a conflict; Probable for some match
        // without a key; Conflict when only differences were found; otherwise None.
        bool canLink = hasStrongKey && !materialConflict;

        // Exact matches are intentionally separated from fuzzy matches so callers
        // do not have to interpret score ranges to decide whether a record is usable.
        var matchKind = canLink && (passportMatch || emailMatch)
            ? WorkerIdentityMatchKind.Exact
            : hasStrongKey
                ? WorkerIdentityMatchKind.Strong
                : reasons.Count > 0
                    ? WorkerIdentityMatchKind.Probable
                    : conflicts.Count > 0
                        ? WorkerIdentityMatchKind.Conflict
                        : WorkerIdentityMatchKind.None;

        return new WorkerIdentityEvidence(
            matchKind,
            score,
            canLink,
            reasons.ToArray(),
            conflicts.ToArray());
    }
}
