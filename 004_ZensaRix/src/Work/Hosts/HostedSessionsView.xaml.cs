using System.Windows.Controls;

namespace ZensaRix.Work.Hosts
{
	/// <summary>
	/// Interaction logic for HostedSessionsView.xaml
	/// </summary>
	public partial class HostedSessionsView : UserControl
	{
		public HostedSessionsView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Scrolls by the raw wheel delta and marks the event handled so nested controls cannot
		/// take the wheel.
		/// </summary>
		private void SessionScrollViewer_OnPreviewMouseWheel(object? sender, System.Windows.Input.MouseWheelEventArgs e)
		{
			if (sender is not ScrollViewer scrollViewer)
				return;

			scrollViewer.Focus();
			scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
			e.Handled = true;
		}

		/// <summary>
		/// Runs on every text change, including programmatic appends, so the log always ends
		/// scrolled to the bottom.
		/// </summary>
		private void CommandLogTextBox_OnTextChanged(object? sender, TextChangedEventArgs e)
		{
			if (sender is not TextBox textBox)
				return;

			// Keep the newest command text visible without moving keyboard focus.
			textBox.CaretIndex = textBox.Text.Length;
			textBox.ScrollToEnd();
		}
	}
}
