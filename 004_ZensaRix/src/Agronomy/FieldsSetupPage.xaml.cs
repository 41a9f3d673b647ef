/*
 * Code-behind for the fields setup page, plus a comparer that orders field edit view models by
 * location, then cultivar division code, then display name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Yummy.List;
using ZensaRix.Setup;

namespace ZensaRix.Agronomy
{
    public partial class FieldsSetupPage : UserControl
    {
        public FieldsSetupPage()
        {
            InitializeComponent();
        }
    }
    public class FieldComparer : System.Collections.IComparer
    {
        /// <summary>
        /// Null entries sort first. Locations are compared with ==, and only when they are equal is
        /// the division code checked, then the display name. For example, two fields at the same
        /// location and division sort by DisplayName, and string.Compare places a null name before
        /// any text.
        /// </summary>
        public int Compare(object? x, object? y)
        {
            if (x == null && y == null) return 0;
            if (x == null) return -1;
            if (y == null) return 1;
           
            var fe = x as FieldEditViewModel;
            var se = y as FieldEditViewModel;
            if (fe.Location == se.Location)
            {
                if (fe.Cultivar?.DivisionCode == se.Cultivar?.DivisionCode)
                {
                    return string.Compare(fe.DisplayName, se.DisplayName);
                }
                else return string.Compare(fe.Cultivar?.DivisionCode, se.Cultivar?.DivisionCode);
            }
            else return string.Compare(fe.Location?.LocationName, se.Location?.LocationName);
        }
    }
}
