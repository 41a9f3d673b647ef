/*
 * Immutable pair of a display title and a barcode value, both set once by the constructor.
 */
namespace Yummy.Hardware;

public class BarcodeDisplayVM
{
    public BarcodeDisplayVM(string title, string code)
    {
        CodeTitle = title;
        Code = code;
    }
    
    public string CodeTitle { get; private set; } 
    public string Code { get; private set; }
}
