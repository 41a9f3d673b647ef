/*
 * Chooses a report tile's WPF template by its concrete type: the as-of-date template for
 * accumulated hours, the weekly-hours template for weekly hours, and the plain template for every
 * other tile.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.People.Tiles;

public class ReportTileTemplateSelector : DataTemplateSelector
{
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        var tile = item as IPeopleReportTile;
        var element = container as FrameworkElement;
        // The type checks come before the plain fallback. A tile type that needs editable settings
        // must be matched here, or it gets the plain template.
        if (tile is AccumulatedHoursReportTile)
        {
            // FindResource looks up the container's resources and its ancestors; it throws when no
            // resource with the key exists.
            return element.FindResource("asOfDateReportTemplate") as DataTemplate;
        }

        if (tile is EmployeeWeeklyHoursReportTile)
        {
            return element.FindResource("weeklyHoursReportTemplate") as DataTemplate;
        }
            
        return element.FindResource("plainReportTemplate") as DataTemplate;
    }
}
