namespace Yummy.Plonk.Schema;

/// <summary>
/// What kind of personal data a redactable field holds.
/// </summary>
public enum RedactionCategory
{
	Auxiliary,
}

/// <summary>
/// Marks a field that holds personal data and may be redacted.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
public sealed class RedactableFieldAttribute : Attribute
{
	public RedactableFieldAttribute(RedactionCategory category)
	{
		Category = category;
	}

	public RedactionCategory Category { get; }
}
