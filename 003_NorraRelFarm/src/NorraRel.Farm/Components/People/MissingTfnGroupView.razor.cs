using Talredex;

namespace NorraRel.Farm.Components.People;

/// <summary>
/// The employees who still have no TFN on file, shown as an inline-edit table.
///
/// <para>
/// Every TFN entered here is validated locally via
/// <c>Employee.ValidateTFN</c>, so a bad one is rejected before it is saved.
/// </para>
/// </summary>
public partial class MissingTfnGroupView : RemediationGroupViewBase
{
    protected override string Field { get; } = "tfn";
    protected override string FieldLabel { get; } = "TFN";
    protected override string FieldLabelPlural { get; } = "TFNs";

    /// <summary>
    /// A TFN that fails this check is rejected here and never reaches the save.
    /// </summary>
    protected override (bool isValid, string? message) ValidateLocal(string value)
        => Employee.ValidateTFN(value);
}
