using Yummy.Hardware;

namespace Yummy.Picking;

/// <summary>
/// The label that sets a picked container quantity: the tray definition (container type), whether
/// the quantity counts outer or inner containers, and the quantity, in fixed-width base 62 (2, 1
/// and 2 characters), so ids and quantities must stay below 3,844.
/// </summary>
public static class ContainerQuantity
{
    const int Base = 62;
    const int ContainerTypeLength = 2;
    const int PayByTypeLength = 1;
    const int QuantityLength = 2;

    public static Scancode MakeContainerQuantityLabel(int containerType, int payByType, int quantity)
    {
        var code = Part(containerType, ContainerTypeLength, nameof(containerType))
            + Part(payByType, PayByTypeLength, nameof(payByType))
            + Part(quantity, QuantityLength, nameof(quantity));
        return new Scancode(BarcodeType.ContainerQuantity, code);
    }

    static string Part(int value, int length, string name)
    {
        if (value < 0 || value >= Math.Pow(Base, length))
            throw new OverflowException($"ContainerQuantity: {name} ({value}) too large to fit into barcode format!");
        return Base62.ToString62(value).PadLeft(length, '0');
    }
}
