using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace ZensaRix.Shell.Print
{
    /// <summary>
    /// Prints one label a page. A page is one outer cell of the outer options' size in millimetres,
    /// with the label placed in it by PerformTransform.
    /// </summary>
    public class MinimalistPaginator : DocumentPaginator
    {
        protected readonly IList<UserControl> labels;
        protected readonly PrintOptionsOuterContainer optionsOuter;
        protected readonly PrintOptionsInner optionsInner;
        protected FrameworkElement containerVisual;
        protected Size pageSize;
        private readonly IDocumentPaginatorSource source;

        public MinimalistPaginator(IList<UserControl> labels, PrintOptionsOuterContainer optionsOuter, PrintOptionsInner optionsInner)
        {
            this.labels = labels;
            this.optionsOuter = optionsOuter;
            this.optionsInner = optionsInner;
            this.pageSize = new Size(WpfUnits.MmToDots(optionsOuter.Width), WpfUnits.MmToDots(optionsOuter.Height));
            this.source = new ZensaRix.Printing.WtfDocumentPaginatorSource(this);
        }

        public override int PageCount => labels.Count;
        public override bool IsPageCountValid => true;
        public override Size PageSize
        {
            get { return pageSize; }
            set { pageSize = value; }
        }
        public override IDocumentPaginatorSource Source => source;

        public override DocumentPage GetPage(int pageNumber)
        {
            if (pageNumber < 0 || pageNumber >= labels.Count)
            {
                return DocumentPage.Missing;
            }

            containerVisual = PerformTransform(labels[pageNumber], optionsOuter, optionsInner);
            containerVisual.Measure(pageSize);
            containerVisual.Arrange(new Rect(new Point(), pageSize));
            containerVisual.UpdateLayout();

            Rect box = new Rect(new Point(0, 0), pageSize);
            return new DocumentPage(containerVisual, pageSize, box, box);
        }

        /// <summary>
        /// Puts the label in a white cell of the outer size: the label takes the inner width,
        /// height (millimetres, when given) and rotation, and sits in the cell by the outer
        /// alignment and padding, moved by the outer offset (millimetres).
        /// </summary>
        protected UserControl PerformTransform(UserControl label, PrintOptionsOuterContainer outer, PrintOptionsInner inner)
        {
            // A label printed before is still the content of its earlier cell.
            if (label.Parent is ContentControl previousCell)
            {
                previousCell.Content = null;
            }
            if (inner.Width.HasValue)
            {
                label.Width = WpfUnits.MmToDots(inner.Width.Value);
            }
            if (inner.Height.HasValue)
            {
                label.Height = WpfUnits.MmToDots(inner.Height.Value);
            }
            label.LayoutTransform = new RotateTransform(inner.Rotation);
            label.RenderTransform = new TranslateTransform(WpfUnits.MmToDots(outer.OffsetX), WpfUnits.MmToDots(outer.OffsetY));
            label.HorizontalAlignment = outer.HorizontalContentAlignment;
            label.VerticalAlignment = outer.VerticalContentAlignment;

            return new UserControl
            {
                Width = WpfUnits.MmToDots(outer.Width),
                Height = WpfUnits.MmToDots(outer.Height),
                Padding = outer.Padding,
                Background = Brushes.White,
                Content = label
            };
        }
    }
}
