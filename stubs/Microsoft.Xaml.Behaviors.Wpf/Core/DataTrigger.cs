// Stand-in for Microsoft.Xaml.Behaviors.Core.DataTrigger (Microsoft.Xaml.Behaviors.Wpf): invokes
// its actions whenever the bound value becomes equal to Value.
using System.ComponentModel;
using System.Windows;

namespace Microsoft.Xaml.Behaviors.Core;

/// <summary>
/// Runs its actions when Binding equals Value, checked on attaching and on each change of either;
/// this stub tests only equality, unlike the library's DataTrigger, whose Comparison property
/// offers other tests.
/// </summary>
public class DataTrigger : TriggerBase
{
    public static readonly DependencyProperty BindingProperty =
        DependencyProperty.Register(nameof(Binding), typeof(object), typeof(DataTrigger), new PropertyMetadata(null, OnConditionChanged));

    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register(nameof(Value), typeof(object), typeof(DataTrigger), new PropertyMetadata(null, OnConditionChanged));

    public object? Binding
    {
        get => GetValue(BindingProperty);
        set => SetValue(BindingProperty, value);
    }

    public object? Value
    {
        get => GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        Evaluate();
    }

    private static void OnConditionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((DataTrigger)d).Evaluate();

    private void Evaluate()
    {
        if (AssociatedObject is not null && Matches(Binding, Value))
            InvokeActions(Binding);
    }

    /// <summary>
    /// Compares the bound value with Value; a Value written as text in XAML (e.g. "True") is first
    /// converted to the bound value's type.
    /// </summary>
    private static bool Matches(object? bound, object? value)
    {
        if (bound is null || value is null)
            return bound is null && value is null;
        if (value is string text && bound is not string)
        {
            var converter = TypeDescriptor.GetConverter(bound.GetType());
            if (!converter.CanConvertFrom(typeof(string)))
                return false;
            try
            {
                value = converter.ConvertFromInvariantString(text);
            }
            catch (Exception ex) when (ex is FormatException or NotSupportedException or ArgumentException)
            {
                return false;
            }
        }
        return Equals(bound, value);
    }
}
