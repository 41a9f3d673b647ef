/*
 * Chooses the row template for a timesheet record: a record in editing mode gets the edit template
 * and any other record gets the read template. Both templates are looked up by resource key,
 * starting from the container element.
 */
using System.Windows;
using System.Windows.Controls;
using Yummy.Performance;
using Yummy.Work;

namespace ZensaRix.Performance.PerfPage
{
    public class TimeRecordTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate? SelectTemplate(object item, DependencyObject container)
        {
            var record = item as TimesheetRecordVM;

            var element = container as FrameworkElement;

            if (record!.IsEditing)
            {
                return element!.FindResource("editTimeRecordTemplate") as DataTemplate;
            }
            else
            {
                return element!.FindResource("readTimeRecordTemplate") as DataTemplate;
            }
        }
    }
}
