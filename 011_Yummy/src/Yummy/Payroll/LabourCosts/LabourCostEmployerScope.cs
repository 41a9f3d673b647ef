/*
 * Carries the organisation code and IDs that scope a labour-cost run; Validate throws
 * InvalidOperationException at the first field that breaks its rule.
 */
namespace Yummy.Payroll.LabourCosts;

public sealed record LabourCostEmployerScope(
    string SourceOrgCode,
    int BusinessEmployerId,
    int SourceContractorId)
{
    public void Validate()
    {
        if (string.IsNullOrWhiteSpace(SourceOrgCode))
            throw new InvalidOperationException("A source organisation code is required.");

        if (BusinessEmployerId <= 0)
            throw new InvalidOperationException("A positive business employer ID is required.");

        // Zero is accepted here, unlike the business employer ID.
        if (SourceContractorId < 0)
            throw new InvalidOperationException("A non-negative FarmDb contractor ID is required.");
    }
}
