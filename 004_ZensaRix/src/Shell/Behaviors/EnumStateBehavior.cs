/*
 * Moves the attached element into the visual state whose name is the string form of EnumProperty's
 * value, each time that value changes. For example, an enum value Loading selects a state named
 * Loading.
 */
using System.ComponentModel;
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace ZensaRix.Shell.Behaviors
{
    public class EnumStateBehavior : Behavior<FrameworkElement>
    {
        [Category("Common")]
        public object EnumProperty
        {
            get { return GetValue(EnumPropertyProperty); }
            set { SetValue(EnumPropertyProperty, value); }
        }

        public static readonly DependencyProperty EnumPropertyProperty =
            DependencyProperty.Register("EnumProperty", typeof(object), typeof(EnumStateBehavior),
                new UIPropertyMetadata(null, EnumPropertyChanged));


        private static void EnumPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender == null) { return; }

            var behavior = sender as EnumStateBehavior;
            // Changes that arrive while the behavior is detached, or that are null, do nothing.
            // GoToElementState looks for state groups defined on the element itself and uses
            // transitions.
            if (behavior.AssociatedObject == null) { return; }
            if (e.NewValue == null) { return; }

            VisualStateManager.GoToElementState(behavior.AssociatedObject, e.NewValue.ToString(), true);
        }
    }
}
