namespace Yummy.Types.Attributes;

/// <summary>
/// The text shown for an enum member or property.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class DisplayAttribute : Attribute
{
	public DisplayAttribute(string name)
	{
		Name = name;
	}

	public string Name { get; }
}
