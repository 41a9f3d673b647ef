using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ZensaRix.Payroll
{
    /// <summary>
    /// Interaction logic for SingleTouchView.xaml
    /// </summary>
    public partial class SingleTouchView : UserControl
    {
        public SingleTouchView()
        {
            InitializeComponent();

            Loaded += SingleTouchView_Loaded;
        }

        private void SingleTouchView_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribes once, on the first Loaded, so each message is appended once.
            Loaded -= SingleTouchView_Loaded;
            VM.MessageReceived.Subscribe(newMessage);
        }

        private void newMessage(string msg)
        {
            // The view model and its pay event rows prefix their messages with "error" or
            // "success", so the prefix alone picks the colour; any other text stays white.
            var color = System.Windows.Media.Colors.White;

            if (msg.StartsWith("error"))
            {
                color = System.Windows.Media.Colors.LightPink;
            }
            else if (msg.StartsWith("success"))
            {
                color = System.Windows.Media.Colors.LightGreen;
            }

            var doc = this.MessageLogBox.Document;
            var newRun = new Paragraph() { FontWeight = System.Windows.FontWeights.Bold };
            newRun.Inlines.Add(new Run(msg));
            newRun.Foreground = new System.Windows.Media.SolidColorBrush(color);
            doc.Blocks.Add(newRun);

            // Keep the newest message visible, since the log only grows and is never trimmed here.
            MessageLogBox.ScrollToEnd();
        }

        /// <summary>
        /// Null until a SingleTouchViewModel is set as DataContext, so VM.MessageReceived in the
        /// Loaded handler needs that DataContext to be set before the control loads.
        /// </summary>
        public SingleTouchViewModel VM => DataContext as SingleTouchViewModel;
    }
}
