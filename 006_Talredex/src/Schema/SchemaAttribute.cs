namespace Talredex.Schema;

/// <summary>
/// Names the wire schema of a message: its domain, area, name, version and a hash of its shape,
/// for example "Yummy People BeginEmployment 5 87cf...".
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public sealed class SchemaAttribute : Attribute
{
    public string Schema { get; }

    public SchemaAttribute(string schema)
    {
        Schema = schema;
    }
}
