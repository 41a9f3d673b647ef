/*
 * Puts the barcode source and destination types together: a view model holding collections of
 * sources and destinations, one source that supplies an employee ID card barcode, and four
 * destinations for card, A4, label printer and PDF output. Each type has a fixed Name string that
 * tells it apart from the others.
 */
using Yummy.Hardware;
using Yummy.Reporter;

namespace Yummy.Reporter.Barcodes;

public class UniversalBarcodePrinterVM
{
    /// <summary>
    /// With no access modifier these get-only properties are private, so only this class can read
    /// them.
    /// </summary>
    IEnumerable<IBarcodeSource> Sources { get; }
    IEnumerable<IBarcodeDestination> Destinations { get; }

    public UniversalBarcodePrinterVM()
    {

    }


}

public class EmployeeBarcodeSourceVM : IBarcodeSource
{
    public string Name => "Employee ID card";

    public IEnumerable<Scancode> GetBarcodes()
    {
        // A collection expression yields a one-element sequence holding a fixed Code39 scancode.
        return [new Scancode(BarcodeType.Code39, "123")];
    }
}

public class CardPrinterDestinationVM : IBarcodeDestination
{
    public string Name => "Card / Label";

    public void Print(IEnumerable<Scancode> scancodes)
    {

    }
}

public class A4PrinterDestinationVM : IBarcodeDestination
{
    public string Name => "A4 Printer";

    public void Print(IEnumerable<Scancode> scancodes)
    {

    }
}

public class LabelPrinterDestinationVM : IBarcodeDestination
{
    public string Name => "Label Printer";

    public void Print(IEnumerable<Scancode> scancodes)
    {

    }
}

public class PDFBarcodeDestinationVM : IBarcodeDestination
{
    public string Name => "PDF";

    public void Print(IEnumerable<Scancode> scancodes)
    {

    }
}
