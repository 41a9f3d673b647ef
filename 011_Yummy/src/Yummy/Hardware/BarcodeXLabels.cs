/*
 * Defines five-character control barcode values and builds a list pairing each value with a
 * readable title as BarcodeDisplayVM items.
 */
namespace Yummy.Hardware;

public static class BarcodeXLabels
{
    public const string Confirm = "CNFRM";
    public const string Cancel = "CANCL";
    public const string LunchTime00 = "LUN00";
    public const string LunchTime15 = "LUN15";
    public const string LunchTime30 = "LUN30";
    public const string LunchTime45 = "LUN45";
    public const string LunchTime60 = "LUN60";
    public const string WeighIn = "WEIGH";
    public const string ViewWarnings = "VWARN";
    
    public static IEnumerable<BarcodeDisplayVM> GetControlCodes()
    {
        // A new list is built on each call, in the order the constants are declared, so a caller
        // can change it without affecting other callers.
        var result = new List<BarcodeDisplayVM>
        {
            new BarcodeDisplayVM("Confirm", Confirm),
            new BarcodeDisplayVM("Cancel", Cancel),
            new BarcodeDisplayVM("LunchTime00", LunchTime00),
            new BarcodeDisplayVM("LunchTime15", LunchTime15),
            new BarcodeDisplayVM("LunchTime30", LunchTime30),
            new BarcodeDisplayVM("LunchTime45", LunchTime45),
            new BarcodeDisplayVM("LunchTime60", LunchTime60),
            new BarcodeDisplayVM("WeighIn", WeighIn),
            new BarcodeDisplayVM("ViewWarnings", ViewWarnings)
        };
        
        return result;
    }
}
