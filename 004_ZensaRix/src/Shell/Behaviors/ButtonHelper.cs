/*
 * Adds an attached CommandParameter for any ButtonBase. When it changes, the value is copied into
 * the button's own CommandParameter, and the same Command is then assigned again so the button
 * re-queries CanExecute with the new parameter.
 */
using System.Windows.Controls.Primitives;
using System.Windows;

namespace ZensaRix.Shell.Behaviors
{
    public static class ButtonHelper
    {


        public static DependencyProperty CommandParameterProperty =
            DependencyProperty.RegisterAttached(
                "CommandParameter",
                typeof(object),
                typeof(ButtonHelper), new PropertyMetadata(CommandParameter_Changed));

        private static void CommandParameter_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ButtonBase bb)
                return;

            // copies the new value
            bb.CommandParameter = e.NewValue;
            // refreshes the button state
            var command = bb.Command;
            // Assigning null and then the same command makes the button drop the command and hook
            // it up again, which re-evaluates CanExecute.
            bb.Command = null;
            bb.Command = command;
        }

        public static object GetCommandParameter(ButtonBase target)
        {
            return target.GetValue(CommandParameterProperty);
        }
        public static void SetCommandParameter(ButtonBase target, object value)
        {
            target.SetValue(CommandParameterProperty, value);
        }
    }
}
