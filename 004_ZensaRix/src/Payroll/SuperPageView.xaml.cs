using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using ZensaRix.Payroll;
using Yummy.Payroll;

namespace ZensaRix.Payroll {
    public partial class SuperPageView : UserControl {
        private IDisposable _messageSubscription;

        public SuperPageView() {
            InitializeComponent();
            this.Loaded += SuperPageView_Loaded;
            this.Unloaded += SuperPageView_Unloaded;
        }

        private void SuperPageView_Loaded(object sender, RoutedEventArgs e) {
            // The DataContext is read only once the control has loaded, so VM is null if it has
            // not been set by then. The subscription is replaced on each Loaded event and released
            // when the view unloads.
            if(_messageSubscription != null) {
                _messageSubscription.Dispose();
            }
            _messageSubscription = VM.MessageReceived.Subscribe((msg) => { newMessage(msg); });
        }

        private void SuperPageView_Unloaded(object sender, RoutedEventArgs e) {
            if(_messageSubscription != null) {
                _messageSubscription.Dispose();
                _messageSubscription = null;
            }
        }

        void newMessage(string msg) {
            System.Windows.Media.Color color = System.Windows.Media.Colors.White;

            FlowDocument mcFlowDoc = MessageLogBox.Document;
            // The exact text "clear" is a command from the view model and empties the log instead
            // of being shown.
            if(msg == "clear") {
                mcFlowDoc.Blocks.Clear();
                return;
            }
            // Create paragraph with run
            Paragraph myParagraph = new Paragraph();
            myParagraph.FontWeight = FontWeights.Bold;
            Run myRun = new Run(msg);
            myParagraph.Inlines.Add(myRun);
            myParagraph.Foreground = new SolidColorBrush(color);

            // Add paragraph to Blocks of the FlowDocument
            mcFlowDoc.Blocks.Add(myParagraph);
            // Keeps the newest message visible as the log grows.
            MessageLogBox.ScrollToEnd();
        }

        public SuperPageViewModel VM { get { return this.DataContext as SuperPageViewModel;} }
    }
}
