/*
 * Gives the current packer row of DailyPunnetFunctionsVM's collection view the edit template and
 * every other row the read template. The view model is taken from the DataContext of the ancestor
 * named mainGrid; if none is found, the row gets the read template.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Yummy.Packing.PunnetIssue;

namespace ZensaRix.Performance.Pack
{
    public class PackerPissuTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            var model = Shell.UICore.VisualTools.FindAncestor(Shell.UICore.VisualTools.FindTemplatedParent<ListBoxItem>(element), "mainGrid").DataContext as DailyPunnetFunctionsVM;

            if (model != null && model.DataCV.CurrentItem == item)
                return element.FindResource("PackerPissuEditTemplate") as DataTemplate;
            else
                return element.FindResource("PackerPissuTemplate") as DataTemplate;
        }
    }
}
