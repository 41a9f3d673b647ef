/*
 * Maps a display-font name to a barcode FontFamily from the application's packed Resources: names
 * containing "3 of 9" get Free 3 of 9, and all others get Libre Barcode 128.
 */
using System;

using System.Linq;

using System.Windows;
using System.Windows.Media;


using Newtonsoft.Json;



namespace ZensaRix.Barcodes
{
    /// <summary>
    /// provide the barcode FontFamily for a display font
    /// </summary>
    public class FontTool
    {
        // @Public Tools

        public static FontFamily GetFontFamily(string displayFont)
        {
            FontFamily ff;

            // The match is a case-sensitive substring test, and a null name throws.
            if (displayFont.Contains("3 of 9"))
            {
                ff = new FontFamily(new Uri("pack://application:,,,/"), "./Resources/#Free 3 of 9");
            }
            else
            {
                ff = new FontFamily(new Uri("pack://application:,,,/"), "./Resources/#Libre Barcode 128");
            }
            
            return ff;
        }
    }
}
