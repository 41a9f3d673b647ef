// Stand-in for Microsoft.Xaml.Behaviors.Interaction (Microsoft.Xaml.Behaviors.Wpf): the attached
// Triggers collection that XAML fills with <i:Interaction.Triggers>.
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

public static class Interaction
{
    // Registered under another name than "Triggers", so that XAML goes through GetTriggers (which
    // creates the element's collection) and adds its items there instead of setting the property.
    private static readonly DependencyProperty TriggersProperty =
        DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new FrameworkPropertyMetadata(null));

    public static TriggerCollection GetTriggers(DependencyObject obj)
    {
        ArgumentNullException.ThrowIfNull(obj);
        if (obj.GetValue(TriggersProperty) is not TriggerCollection triggers)
        {
            triggers = new TriggerCollection(obj);
            obj.SetValue(TriggersProperty, triggers);
        }
        return triggers;
    }
}
