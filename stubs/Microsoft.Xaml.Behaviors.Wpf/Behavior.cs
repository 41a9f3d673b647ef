// Stand-in for Microsoft.Xaml.Behaviors.Behavior and Behavior<T> (Microsoft.Xaml.Behaviors.Wpf):
// a piece of logic for one element, which it reaches through AssociatedObject (null until attached;
// nothing in this program attaches one).
using System.Windows;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors;

public abstract class Behavior : Animatable
{
    internal Behavior()
    {
    }

    protected DependencyObject? AssociatedObjectCore { get; private set; }

    protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType())!;
}

public abstract class Behavior<T> : Behavior where T : DependencyObject
{
    protected T? AssociatedObject => (T?)AssociatedObjectCore;
}
