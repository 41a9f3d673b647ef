/*
 * Code-behind for the midnight clock-off view. Text boxes select all their text on focus, and
 * Enter in a single-line text box moves keyboard focus to the next element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZensaRix.Work.Timesheet
{
    /// <summary>
    /// Interaction logic for FunctionMidnightView.xaml
    /// </summary>
    public partial class FunctionMidnightView : UserControl
    {
        public FunctionMidnightView()
        {
            InitializeComponent();
        }
        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var box = sender as TextBox;
            if (box != null)
                box.SelectAll();
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Multi-line boxes keep Enter so it can insert a line break.
            if (e.Key == Key.Enter && !(sender as TextBox).AcceptsReturn)
                MoveToNextUIElement(e);
        }
        private void MoveToNextUIElement(KeyEventArgs e)
        {
            TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);
            UIElement elementWithFocus = Keyboard.FocusedElement as UIElement;

            // The key is marked handled only when focus actually moved, so Enter on the last
            // element still passes on.
            if (elementWithFocus != null && elementWithFocus.MoveFocus(request))
                e.Handled = true;

        }
    }
}
