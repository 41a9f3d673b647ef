// Stand-in for Microsoft.Xaml.Behaviors.Behavior and Behavior<T> (Microsoft.Xaml.Behaviors.Wpf):
// a piece of logic attached to one element, which it reaches through AssociatedObject.
using System.Windows;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors;

public abstract class Behavior : Animatable
{
    private readonly Type associatedType;

    internal Behavior(Type associatedType)
    {
        this.associatedType = associatedType;
    }

    protected DependencyObject? AssociatedObjectCore { get; private set; }

    /// <summary>Attaches the behavior to an element of the type it was written for.</summary>
    public void Attach(DependencyObject dependencyObject)
    {
        if (ReferenceEquals(dependencyObject, AssociatedObjectCore))
            return;
        if (AssociatedObjectCore is not null)
            throw new InvalidOperationException("The behavior is already attached to another element.");
        if (dependencyObject is not null && !associatedType.IsInstanceOfType(dependencyObject))
            throw new InvalidOperationException($"The behavior can only attach to a {associatedType.Name}.");
        WritePreamble();
        AssociatedObjectCore = dependencyObject;
        WritePostscript();
        OnAttached();
    }

    public void Detach()
    {
        OnDetaching();
        WritePreamble();
        AssociatedObjectCore = null;
        WritePostscript();
    }

    protected virtual void OnAttached()
    {
    }

    protected virtual void OnDetaching()
    {
    }

    protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType())!;
}

public abstract class Behavior<T> : Behavior where T : DependencyObject
{
    protected Behavior()
        : base(typeof(T))
    {
    }

    protected T? AssociatedObject => (T?)AssociatedObjectCore;
}
