/*
 * Chooses the row template for a packer line by checking whether the item is the current item of
 * the sheet view model's DataCV; if so it gets the edit template, otherwise the plain one. The
 * view model is reached by walking up from the container to its templated ListBoxItem, then to the
 * ancestor named mainGrid.
 */
using System.Windows;
using System.Windows.Controls;
using ZensaRix.Shell.UICore;

namespace ZensaRix.Work.PunnetIssue
{
    public class PackerPissuTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var frameworkElement = container as FrameworkElement;

            var listItem = VisualTools.FindTemplatedParent<ListBoxItem>(frameworkElement);
            var listItemContainer = VisualTools.FindAncestor(listItem, "mainGrid");
            var viewModel = listItemContainer.DataContext as PissuSheetViewModel;
            var isListView = viewModel?.DataCV;
            // A missing view model short-circuits to false, so the plain template is used.
            var isEditing = viewModel != null && isListView.CurrentItem == item;

            if (isEditing)
                return frameworkElement.FindResource("PackerPissuEditTemplate") as DataTemplate;
            else
                return frameworkElement.FindResource("PackerPissuTemplate") as DataTemplate;
        }
    }
}
