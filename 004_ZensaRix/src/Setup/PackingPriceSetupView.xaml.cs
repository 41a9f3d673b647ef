/*
 * Code-behind that only loads the packing price view's markup, plus a comparer that orders punnet
 * type price rows.
 */
using Microsoft.Xaml.Behaviors.Core;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Windows.Controls;
using Yummy.Client.UI;

namespace ZensaRix.Setup;

public partial class PackingPriceSetupView : UserControl
{
    public PackingPriceSetupView() => InitializeComponent();
}

public class PunnetTypeComparer : IComparer
{
    public int Compare(object x, object y)
    {

        if (x == null && y == null) return 0;
        if (x == null) return -1;
        if (y == null) return 1;

        var punnetType1 = x as PunnetTypePriceEditViewModel;
        var punnetType2 = y as PunnetTypePriceEditViewModel;

        // Unarchived rows sort first, with a null Archived counting as unarchived; within each
        // group rows order by Description, so an archived "Apple" still follows an unarchived
        // "Zucchini".
        if (punnetType1.Archived.GetValueOrDefault() != punnetType2.Archived.GetValueOrDefault())
        {
            if (!punnetType1.Archived.GetValueOrDefault()) return -1;
            else return 1;

        }

        return string.Compare(punnetType1.Description, punnetType2.Description);
    }
}
