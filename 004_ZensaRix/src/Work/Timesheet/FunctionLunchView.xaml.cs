/*
 * Code-behind for the lunch form that speeds up keyboard entry. A focused text box selects its
 * whole contents, and Enter moves focus to the next control in tab order. Once the batch view
 * model signals that its lists are loaded, focus goes to the minimum hours box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZensaRix.Work.Timesheet {
    public partial class FunctionLunchView : UserControl {

        public FunctionLunchView() {
            InitializeComponent();
        }

        private void textBox_GotFocus(object sender, RoutedEventArgs e) {
            if (sender is TextBox tbx) {
                tbx.SelectAll();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            (base.DataContext as FunctionBatchViewModel)?.Loaded.Subscribe(vm_Loaded);
        }

        private void vm_Loaded(bool ok) {
            FocusManager.SetFocusedElement(this, minimumHoursTextBox);
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e) {
            // Boxes that accept returns keep Enter for new lines.
            if (e.Key == Key.Enter && !(sender as TextBox).AcceptsReturn) {
                MoveToNextUIElement(e);
            }
        }

        void MoveToNextUIElement(KeyEventArgs e) {
            // Request a move to the next element in tab order.
            TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);

            // Gets the element with keyboard focus.
            UIElement elementWithFocus = Keyboard.FocusedElement as UIElement;

            // Change keyboard focus.
            if (elementWithFocus != null) {
                // The key is marked handled only when focus actually moved, so Enter on the last
                // control still reaches other handlers.
                if (elementWithFocus.MoveFocus(request)) {
                    e.Handled = true;
                }
            }
        }
    }
}
