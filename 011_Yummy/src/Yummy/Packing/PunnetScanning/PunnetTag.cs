using Yummy.Hardware;

namespace Yummy.Packing.PunnetScanning;

/// <summary>
/// The tag on a packer's punnet: employee, punnet type and sequence in fixed-width base 62
/// (3, 2 and 4 characters), so the label length tells where each part starts.
/// </summary>
public class PunnetTag
{
    const int Base = 62;
    const int EmployeeLength = 3;
    const int PunnetTypeLength = 2;
    const int SequenceLength = 4;

    public PunnetTag(int employeeId, int punnetTypeId, int sequence)
    {
        EmployeeId = employeeId;
        PunnetTypeId = punnetTypeId;
        Sequence = sequence;
    }

    public int EmployeeId { get; private set; }
    public int PunnetTypeId { get; private set; }
    public int Sequence { get; private set; }

    public Scancode GetBarcode() => MakeLabel(EmployeeId, PunnetTypeId, Sequence);

    public static Scancode MakeLabel(int employeeId, int punnetTypeId, int sequence)
    {
        var code = Part(employeeId, EmployeeLength, nameof(employeeId))
            + Part(punnetTypeId, PunnetTypeLength, nameof(punnetTypeId))
            + Part(sequence, SequenceLength, nameof(sequence));
        return new Scancode(BarcodeType.PunnetTag, code);
    }

    static string Part(int value, int length, string name)
    {
        if (value < 0 || value >= Math.Pow(Base, length))
            throw new OverflowException($"PunnetTag: {name} ({value}) too large to fit into barcode format!");
        return Base62.ToString62(value).PadLeft(length, '0');
    }
}
