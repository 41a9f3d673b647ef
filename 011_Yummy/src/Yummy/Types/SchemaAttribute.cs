namespace Talredex.Schema;

/// <summary>
/// Names a message's schema: product, domain, name, version and content hash, e.g.
/// "Yummy People BeginEmployment 5 87cf...".
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
public sealed class SchemaAttribute : Attribute
{
	public SchemaAttribute(string schema)
	{
		Schema = schema;
	}

	public string Schema { get; }
}
