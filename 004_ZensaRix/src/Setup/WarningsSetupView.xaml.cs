/*
 * Holds the code-behind for the warnings setup view and a comparer that orders warning-type
 * editors by description. Nulls sort first, and the string comparison's result is reduced to -1, 0
 * or 1.
 */
using System.Collections;
using System.Windows.Controls;

namespace ZensaRix.Setup;

/// <summary>
/// Interaction logic for WarningsSetupView.xaml
/// </summary>
public partial class WarningsSetupView : UserControl
{
    public WarningsSetupView()
    {
        InitializeComponent();
    }
}
public class WarningComparer : IComparer
{
    public int Compare(object? x, object? y)
    {
        if (x == null && y == null) return 0;
        if (x == null) return -1;
        if (y == null) return 1;

        var warning1 = x as WarningTypeEditViewModel;
        var warning2 = y as WarningTypeEditViewModel;

        // string.Compare with two arguments is culture-sensitive and case-sensitive.
        var compareResult = string.Compare(warning1.Description, warning2.Description);
        
        if (compareResult == 0)
        {
            return 0; // Equal
        }
        else if (compareResult > 0)
        {
            return 1; // warning1 is greater
        }
        else
        {
            return -1; // warning2 is greater
        }
    }
}
