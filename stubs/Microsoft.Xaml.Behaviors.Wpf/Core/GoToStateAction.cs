// Stand-in for Microsoft.Xaml.Behaviors.Core.GoToStateAction (Microsoft.Xaml.Behaviors.Wpf): moves
// an element (the one named TargetName, else the attached element) into a visual state.
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Xaml.Behaviors.Core;

public class GoToStateAction : TriggerAction
{
    public static readonly DependencyProperty TargetNameProperty =
        DependencyProperty.Register(nameof(TargetName), typeof(string), typeof(GoToStateAction), new PropertyMetadata(null));

    public static readonly DependencyProperty StateNameProperty =
        DependencyProperty.Register(nameof(StateName), typeof(string), typeof(GoToStateAction), new PropertyMetadata(null));

    public string? TargetName
    {
        get => (string?)GetValue(TargetNameProperty);
        set => SetValue(TargetNameProperty, value);
    }

    public string? StateName
    {
        get => (string?)GetValue(StateNameProperty);
        set => SetValue(StateNameProperty, value);
    }

    protected override void Invoke(DependencyObject associatedObject, object? parameter)
    {
        if (string.IsNullOrEmpty(StateName) || associatedObject is not FrameworkElement element)
            return;
        var target = string.IsNullOrEmpty(TargetName) ? element : element.FindName(TargetName) as FrameworkElement;
        if (target is null)
            return;
        // A control takes the states of its template; any other element the states set on itself.
        if (target is Control control && VisualStateManager.GoToState(control, StateName, true))
            return;
        VisualStateManager.GoToElementState(target, StateName, true);
    }
}
