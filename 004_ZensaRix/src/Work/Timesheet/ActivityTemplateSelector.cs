/*
 * Picks the row template for a timesheet activity. Uncategorised activities get their own
 * template. A categorised one gets the headed template only when it starts a run of its category
 * in the shared active list, so each group shows one header.
 */
using Prism.Commands;
using System;
using System.ComponentModel;
using System.Windows.Controls;
using Yummy;
using Yummy.Employees;
using Yummy.List;
using Yummy.Work;
using Yummy.Types;
using Yummy.App;
using System.Windows;

namespace ZensaRix.Work.Timesheet {
    public class ActivityTemplateSelector : DataTemplateSelector {

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            TimesheetActivity activity = item as TimesheetActivity;
            FrameworkElement element = container as FrameworkElement;

            if (string.IsNullOrEmpty(activity.Category)) {
                return element.FindResource("seriousActivityTemplate") as DataTemplate;
            } else {
                // When there is no shared list, or the activity is not in it, the plain template
                // is used.
                if (TimesheetViewModel.StaticActivitiesActive == null) {
                    return element.FindResource("plainActivityTemplate") as DataTemplate;
                }
                int index = TimesheetViewModel.StaticActivitiesActive.IndexOf(activity);
                if (index == -1) {
                    return element.FindResource("plainActivityTemplate") as DataTemplate;
                } else {
                    // Compares with the previous entry, so categories A, A, B give headed, plain,
                    // headed, and a category that returns after a break gets another header.
                    if (index == 0 || TimesheetViewModel.StaticActivitiesActive[index - 1].Category != activity.Category) {
                        return element.FindResource("headeredActivityTemplate") as DataTemplate;
                    } else {
                        return element.FindResource("plainActivityTemplate") as DataTemplate;
                    }
                }
            }
        }
    }
}
