/*
 * Carries one assessed amount with its identity, basis, scope, version and printable components,
 * and checks on demand that these are present and reconcile.
 */
namespace Yummy.Work.Reporting;

public sealed record RecordedWorkAmountAssessment(
	RecordedWorkAmountIdentity Identity,
	RecordedWorkAmountBasis Basis,
	string Scope,
	decimal? Amount,
	string CalculationVersion,
	DateTimeOffset ObservedAt,
	bool? IsFloored,
	IReadOnlyList<RecordedWorkOutstandingRule> OutstandingRules,
	IReadOnlyList<RecordedWorkAmountComponent> Components)
{
	public void Validate()
	{
		if (Identity is null)
			throw new InvalidOperationException("Amount identity is required.");
		if (string.IsNullOrWhiteSpace(Scope) || string.IsNullOrWhiteSpace(CalculationVersion))
			throw new InvalidOperationException("Amount scope and calculation version are required.");
		if (Components is null || OutstandingRules is null)
			throw new InvalidOperationException("Amount components and outstanding rules are required.");
		// Reconciliation uses exact decimal equality: components of 10.50 and 4.25 pass only with
		// an Amount of 14.75, and an empty list sums to zero.
		if (Amount.HasValue && Components.Sum(component => component.PayableAmount) != Amount.Value)
			throw new InvalidOperationException("Amount components must reconcile to the assessed amount.");
		// A null Amount means unavailable, so no components may accompany it.
		if (!Amount.HasValue && Components.Count > 0)
			throw new InvalidOperationException("An unavailable amount cannot contain payable components.");
	}
}
