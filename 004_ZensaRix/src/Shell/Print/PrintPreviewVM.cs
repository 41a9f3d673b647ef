/*
 * View model holding the control shown in the print preview. Setting PreviewContent always raises
 * a change notification, even when the value is the same.
 */
using Yummy.Types;

namespace ZensaRix.Shell.Print
{
    public class PrintPreviewVM : BindableBase
    {
        private System.Windows.Controls.UserControl previewContent;
        public System.Windows.Controls.UserControl PreviewContent
        {
            get
            {
                return previewContent;
            }
            set
            {
                previewContent = value;
                OnPropertyChanged(nameof(PreviewContent));
            }
        }
    }
}
