/*
 * Makes the Enter key act like Tab in this view's text boxes. A key-down handler checks the key
 * and the box's AcceptsReturn setting, then asks the focused element to move focus to the next
 * one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;



namespace ZensaRix.Performance.PerfPage
    {
    /// <summary>
    /// Interaction logic for AddPieceSessionView.xaml
    /// </summary>
    public partial class AddPieceSessionView : UserControl
        {
        public AddPieceSessionView()
            {
            InitializeComponent();
            }
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
            {
            // Multi-line boxes keep Enter for new lines. A sender that is not a TextBox counts as
            // not accepting returns, so Enter still moves focus.
            if (e.Key == Key.Enter && !((sender as TextBox)?.AcceptsReturn ?? false))
                {
                MoveToNextUIElement(e);
                }
            }
        private void MoveToNextUIElement(KeyEventArgs e)
            {
            FocusNavigationDirection direction = FocusNavigationDirection.Next;

            TraversalRequest request = new(direction);

            if (Keyboard.FocusedElement is UIElement elementWithFocus1)
                {
                // The event is handled only when focus actually moved, so Enter is left alone at
                // the end of the tab order.
                if (elementWithFocus1.MoveFocus(request))
                    {
                    // Mark the event as handled so that a new line will not be inserted
                    e.Handled = true;
                    }
                }
            }
        }
    }
