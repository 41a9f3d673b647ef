/*
 * Declares a named target that receives a sequence of Scancode values to print.
 */
using System.Collections.Generic;
using Yummy.Hardware;

namespace Yummy.Reporter.Barcodes;

public interface IBarcodeDestination
{
    string Name { get; }
    void Print(IEnumerable<Scancode> scancodes);
}
