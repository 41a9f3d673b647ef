/*
 * Pairs a Scancode with a title and a caption; the constructor fills all three, and each can be
 * replaced later through its setter.
 */
using Yummy.Hardware;

namespace Yummy.Reporter.Barcodes;

public class BarcodeTitleCaptionVM
{
    public BarcodeTitleCaptionVM(string title, string caption, Scancode scancode)
    {
        Title = title;
        Caption = caption;
        Scancode = scancode;
    }

    public string Title { get; set; }
    public string Caption { get; set; }
    public Scancode Scancode { get; set; }

}
