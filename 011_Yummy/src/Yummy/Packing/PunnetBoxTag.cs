using Yummy.Hardware;

namespace Yummy.Packing;

/// <summary>
/// The tag on a box of empty punnets: punnet type, punnets in the box, the box's sequence number
/// and the packer it is issued to, in fixed-width base 62 (2, 3, 4 and 3 characters). A box with no
/// sequence carries zeros there; the packer part is left off when there is none.
/// </summary>
public class PunnetBoxTag
{
    const int Base = 62;
    const int PunnetTypeLength = 2;
    const int QuantityLength = 3;
    const int SequenceLength = 4;
    const int EmployeeLength = 3;

    public PunnetBoxTag(int punnetTypeId, int quantity, int? sequence, int? employeeId)
    {
        PunnetTypeId = punnetTypeId;
        Quantity = quantity;
        Sequence = sequence;
        EmployeeId = employeeId;
    }

    public int PunnetTypeId { get; private set; }
    public int Quantity { get; private set; }
    public int? Sequence { get; private set; }
    public int? EmployeeId { get; private set; }

    public Scancode GetBarcode()
    {
        var code = Part(PunnetTypeId, PunnetTypeLength, nameof(PunnetTypeId))
            + Part(Quantity, QuantityLength, nameof(Quantity))
            + Part(Sequence ?? 0, SequenceLength, nameof(Sequence))
            + (EmployeeId.HasValue ? Part(EmployeeId.Value, EmployeeLength, nameof(EmployeeId)) : "");
        return new Scancode(BarcodeType.PunnetBox, code);
    }

    static string Part(int value, int length, string name)
    {
        if (value < 0 || value >= Math.Pow(Base, length))
            throw new OverflowException($"PunnetBoxTag: {name} ({value}) too large to fit into barcode format!");
        return Base62.ToString62(value).PadLeft(length, '0');
    }
}
