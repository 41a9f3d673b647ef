// Stand-in for Microsoft.Xaml.Behaviors.TriggerBase, TriggerAction and their collections
// (Microsoft.Xaml.Behaviors.Wpf): a trigger watches something and, when it fires, invokes its
// actions against the element it is attached to. Both are Freezables held in Freezable collections
// on the element, so bindings on them resolve against the element's DataContext.
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors;

[ContentProperty(nameof(Actions))]
public abstract class TriggerBase : Animatable
{
    private static readonly DependencyPropertyKey ActionsPropertyKey =
        DependencyProperty.RegisterReadOnly(nameof(Actions), typeof(TriggerActionCollection), typeof(TriggerBase), new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

    protected TriggerBase()
    {
        SetValue(ActionsPropertyKey, new TriggerActionCollection());
    }

    public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsProperty);

    public DependencyObject? AssociatedObject { get; private set; }

    internal void Attach(DependencyObject associatedObject)
    {
        AssociatedObject = associatedObject;
        OnAttached();
    }

    internal void Detach()
    {
        OnDetaching();
        AssociatedObject = null;
    }

    protected virtual void OnAttached()
    {
    }

    protected virtual void OnDetaching()
    {
    }

    /// <summary>Runs every action of this trigger against the element it is attached to.</summary>
    protected void InvokeActions(object? parameter)
    {
        if (AssociatedObject is null)
            return;
        foreach (var action in Actions)
            action.CallInvoke(AssociatedObject, parameter);
    }

    protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType())!;
}

public abstract class TriggerAction : Animatable
{
    internal void CallInvoke(DependencyObject associatedObject, object? parameter) => Invoke(associatedObject, parameter);

    protected abstract void Invoke(DependencyObject associatedObject, object? parameter);

    protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType())!;
}

public sealed class TriggerActionCollection : FreezableCollection<TriggerAction>
{
    protected override Freezable CreateInstanceCore() => new TriggerActionCollection();
}

/// <summary>The triggers of one element; each trigger added is attached to that element.</summary>
public sealed class TriggerCollection : FreezableCollection<TriggerBase>
{
    private readonly List<TriggerBase> attached = new();

    internal TriggerCollection(DependencyObject associatedObject)
    {
        AssociatedObject = associatedObject;
        ((System.Collections.Specialized.INotifyCollectionChanged)this).CollectionChanged += (_, _) => SyncAttached();
    }

    public DependencyObject AssociatedObject { get; }

    private void SyncAttached()
    {
        foreach (var trigger in attached.Where(t => !Contains(t)).ToList())
        {
            trigger.Detach();
            attached.Remove(trigger);
        }
        foreach (var trigger in this.Where(t => !attached.Contains(t)))
        {
            trigger.Attach(AssociatedObject);
            attached.Add(trigger);
        }
    }

    protected override Freezable CreateInstanceCore() => throw new NotSupportedException("A trigger collection belongs to one element.");
}
