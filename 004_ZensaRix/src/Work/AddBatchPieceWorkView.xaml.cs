using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZensaRix.Work
{
	/// <summary>
	/// Interaction logic for AddBatchPieceWorkView.xaml
	/// </summary>
	public partial class AddBatchPieceWorkView : UserControl
	{
		public AddBatchPieceWorkView()
		{
			InitializeComponent();
		}

		private void TextBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter moves focus only in single-line boxes; boxes with AcceptsReturn keep Enter for
			// new lines. The non-short-circuit & still evaluates the cast when the key isn't
			// Enter.
			if (e.Key == Key.Enter & !((sender as TextBox).AcceptsReturn))
			{
				MoveToNextUIElement(e);
			}
		}
		private void MoveToNextUIElement(KeyEventArgs e)
		{
			// Creating a TraversalRequest towards the next focusable element
			TraversalRequest focusDirection = new TraversalRequest(FocusNavigationDirection.Next);
			// MoveFocus takes a TraversalRequest as its argument.
			UIElement elementWithFocus = Keyboard.FocusedElement as UIElement;
			// Marks the key handled only if focus actually moved, so at the last element Enter
			// still falls through.
			if (elementWithFocus != null)
			{
				// Execute a FocusNavigation
				if (elementWithFocus.MoveFocus(focusDirection))
					e.Handled = true;
			}
		}

	}
}
