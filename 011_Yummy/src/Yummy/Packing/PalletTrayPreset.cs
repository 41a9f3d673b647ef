/*
 * Named tray preset holding a punnet type, grade, size, optional cultivar and optional quantity,
 * all fixed at construction.
 */
namespace Yummy.Packing;

public class PalletTrayPreset(
    string presetName,
    int punnetTypeId,
    string grade,
    string size,
    Guid? cultivarGuid,
    int? quantity)
{
    /// <summary>
    /// Parameterless path that leaves every string and nullable property null and PunnetTypeId
    /// zero.
    /// </summary>
    private PalletTrayPreset() : this(null, 0, null, null, null, null)
    {
    }

    public string PresetName { get; private set; } = presetName;
    public int PunnetTypeId { get; private set; } = punnetTypeId;
    public string Grade { get; private set; } = grade;
    public string Size { get; private set; } = size;
    public Guid? CultivarGuid { get; private set; } = cultivarGuid;
    public int? Quantity { get; private set; } = quantity;
}
