/*
 * Holds a barcode's display title together with its Scancode; both are set in the constructor and
 * stay settable.
 */
using Yummy.Hardware;

namespace Yummy.Reporter.Barcodes;

public class BarcodeShortVM
{
    public BarcodeShortVM(string title, Scancode scancode)
    {
        Title = title;
        Scancode = scancode;
    }

    public string Title { get; set; }
    public Scancode Scancode { get; set; }
}
