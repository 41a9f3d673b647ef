namespace Yummy.Employees.Employment;

/// <summary>
/// Serializable row used to preview how a viewed payroll month would switch employment-condition labels from a target date onward.
/// </summary>
/// <param name="EmployeeId">Employee identifier.</param>
/// <param name="DisplayName">Employee display name.</param>
/// <param name="ContractorId">Current contractor identifier.</param>
/// <param name="ContractorName">Current contractor name.</param>
/// <param name="EmployerId">Current payroll employer identifier, when available.</param>
/// <param name="EmploymentStartDate">Current employee employment start date.</param>
/// <param name="RequestedEffectiveDate">Date requested by the operator.</param>
/// <param name="EffectiveDate">Clamped effective date that will be saved.</param>
/// <param name="PreviousPaySetupEffectiveDate">Current active pay-setup effective date, when available.</param>
/// <param name="PreviousTaxType">Current effective tax type.</param>
/// <param name="PreviousEmploymentBasis">Current effective employment basis.</param>
/// <param name="PreviousClassificationLevel">Current effective classification level.</param>
/// <param name="PreviousHourlyRateBase">Current effective hourly base.</param>
/// <param name="TaxType">New effective tax type.</param>
/// <param name="EmploymentBasis">New effective employment basis.</param>
/// <param name="ClassificationLevel">New effective classification level.</param>
/// <param name="HourlyRateBase">New effective hourly base.</param>
/// <param name="CanApply">True when the row can be submitted safely.</param>
/// <param name="AlreadyApplied">True when the effective row already exists and is active.</param>
/// <param name="Summary">Human-readable summary.</param>
/// <param name="Blockers">Dialog-level blockers shown to the operator.</param>
public sealed record EmploymentConditionsPreviewItem(
    int EmployeeId,
    string DisplayName,
    int ContractorId,
    string ContractorName,
    int? EmployerId,
    DateTime EmploymentStartDate,
    DateTime RequestedEffectiveDate,
    DateTime EffectiveDate,
    DateTime? PreviousPaySetupEffectiveDate,
    string PreviousTaxType,
    string PreviousEmploymentBasis,
    string PreviousClassificationLevel,
    decimal? PreviousHourlyRateBase,
    string TaxType,
    string EmploymentBasis,
    string ClassificationLevel,
    decimal? HourlyRateBase,
    bool CanApply,
    bool AlreadyApplied,
    string Summary,
    IReadOnlyList<string> Blockers);

/// <summary>
/// Preview payload returned by the employment-conditions dialog browse action.
/// </summary>
/// <param name="Items">Rows that fall within the viewed payroll month.</param>
/// <param name="StatusMessage">Optional status text for ephemeral UI.</param>
public sealed record EmploymentConditionsPreviewPayload(
    IReadOnlyList<EmploymentConditionsPreviewItem> Items,
    string? StatusMessage = null);

/// <summary>
/// Serializable bulk-save result row returned to the employment-conditions UI.
/// </summary>
/// <param name="EmployeeId">Employee identifier.</param>
/// <param name="DisplayName">Employee display name.</param>
/// <param name="Success">True when the effective pay setup was ready.</param>
/// <param name="AlreadyApplied">True when the exact effective row already existed.</param>
/// <param name="Message">Human-readable outcome.</param>
public sealed record LocalEmploymentBulkResultItem(
    int EmployeeId,
    string DisplayName,
    bool Success,
    bool AlreadyApplied,
    string Message);
