/*
 * Chooses a timesheet row's template from its TimesheetRecordVM flags. Editing is checked first,
 * so a deleted record being edited still shows the edit template; otherwise a deleted record gets
 * the deleted template and any other record gets the read template.
 */
using System.Windows;
using System.Windows.Controls;
using Yummy.Work;

namespace ZensaRix.Work.Timesheet
{
    public class WorkRecordTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var workRecord = item as TimesheetRecordVM;
            var frameworkElement = container as FrameworkElement;

            if (workRecord.IsEditing)
                return frameworkElement.FindResource("editWorkRecordTemplate") as DataTemplate;
            else if(workRecord.Deleted)
                return frameworkElement.FindResource("deletedWorkRecordTemplate") as DataTemplate;
            else
                return frameworkElement.FindResource("readWorkRecordTemplate") as DataTemplate;
        }
    }
}
