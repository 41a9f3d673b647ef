/*
 * Shows a print preview. The bound PreviewContent sits in a filling Viewbox inside a bordered box,
 * which is sized to the content's aspect ratio and centred within 90% of the control. Outside that
 * box, a semi-transparent black mask darkens the rest. Layout is done by hand on a Canvas: Redraw
 * recomputes the box, positions the border and mask, and moves the content into the Viewbox.
 * Redraw runs from the constructor, on every PreviewContent change and on every OnRender, so the
 * box follows both content and size changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZensaRix.Shell.Print
{
    public class PrintPreviewControl : UserControl
    {
        /// <summary>
        /// Every change goes through OnContentChanged, which updates the aspect ratio and redraws.
        /// </summary>
        public static readonly DependencyProperty PreviewContentProperty =
            DependencyProperty.Register(
                "PreviewContent",
                typeof(UserControl),
                typeof(PrintPreviewControl),
                new FrameworkPropertyMetadata(null, OnContentChanged));
        public UserControl PreviewContent
        {
            get
            {
                return (UserControl)GetValue(PreviewContentProperty);
            }
            set
            {
                SetValue(PreviewContentProperty, value);
            }
        }
        private Canvas rootCanvas;
        private Border contentBorder;
        private Viewbox contentBox;
        private Border outerMask;

        /// <summary>
        /// A value of 10 lets the content box use at most 90% of the control's width and height.
        /// </summary>
        private double outerCanvasPercent = 10; //percent of the parent canvas that the component will try not to scale beyond
        /// <summary>
        /// The content's width divided by its height. It is 1.0, a square box, when there is no
        /// content.
        /// </summary>
        private double aspectRatio = 1.0;
        private Size contentSize = new Size(0.0, 0.0);
        int renders = 0;
        int cChanges = 0;

        public PrintPreviewControl()
        {
            Background = new SolidColorBrush(Colors.White);
            rootCanvas = new Canvas()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
            };
            contentBorder = new Border()
            {
                BorderThickness = new Thickness(1),
                BorderBrush = new SolidColorBrush(Colors.Black),
                Margin = new Thickness(0),
                Background = new SolidColorBrush(Colors.White),
                CornerRadius = new CornerRadius(3),
            };
            // Fill stretches the content to the border exactly. Proportions are kept only because
            // the border itself is given the content's aspect ratio.
            contentBox = new Viewbox() { Stretch = Stretch.Fill };
            contentBorder.Child = contentBox;

            // Solid black here. updateOuterMask sets an opacity mask that leaves it at alpha 130
            // around the content and transparent over it.
            outerMask = new Border()
            {
                Background = new SolidColorBrush(Colors.Black)
            };

            rootCanvas.Children.Add(contentBorder);
            // The mask is added after the border so it draws on top; its hole keeps the content
            // visible.
            rootCanvas.Children.Add(outerMask);

            this.Content = rootCanvas;
            // At construction ActualWidth and ActualHeight are still 0, so real sizes come from
            // the later Redraw calls in OnRender.
            Redraw();
        }

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PrintPreviewControl obj = (PrintPreviewControl)d;
            if (obj.PreviewContent != null)
            {
                obj.contentSize = new Size(obj.PreviewContent.Width, obj.PreviewContent.Height);
                // Example: content 100 wide and 50 high gives 2.0. The content's own Width and
                // Height are used, not its measured size.
                obj.aspectRatio = obj.PreviewContent.Width / obj.PreviewContent.Height;
                obj.cChanges += 1;
            }
            else
            {
                // Clearing the content resets the ratio to square, while contentSize keeps its
                // last value.
                obj.aspectRatio = 1.0;
            }
            obj.Redraw();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            renders += 1;
            base.OnRender(drawingContext);
            // By the time OnRender runs, layout has set ActualWidth and ActualHeight, so redrawing
            // here keeps the box and mask matched to the current size.
            Redraw();
        }
        private void Redraw()
        {
            updateOuterMask();
            Rect containerRect = getContentRect();
            Size currentSize = contentSize;
            Canvas.SetLeft(contentBorder, containerRect.Left);
            Canvas.SetTop(contentBorder, containerRect.Top);
            contentBorder.Width = containerRect.Width;
            contentBorder.Height = containerRect.Height;

            //only reconnect the viewbox content if the preview content has changed
            if (PreviewContent is not null && contentBox.Child != PreviewContent)
            {
                // A WPF element can have only one parent, so the content is detached from its
                // earlier Viewbox before it is attached. Any existing parent must be a Viewbox, or
                // the cast throws.
                Viewbox parent = (Viewbox)PreviewContent.Parent;
                if (parent is not null)
                {
                    parent.Child = null;
                }
                contentBox.Child = PreviewContent;
            }
            else if (PreviewContent is null)
            {
                // A placeholder text is shown when there is nothing to preview. A new TextBlock is
                // created on each Redraw while the content is null.
                contentBox.Child = new TextBlock() { Text = "content" };
            }
                

            // Forces a layout pass right away, so the new positions and sizes apply without
            // waiting.
            this.UpdateLayout();
        }
        /// <summary>
        /// Example: a 1000×600 control gives a 900×540 area with ratio 1.667. Content with ratio
        /// 2.0 is not below that, so it gets 900×450 at (50, 75). Content with ratio 1.0 gets
        /// 540×540 at (230, 30).
        /// </summary>
        private Rect getContentRect()
        {
            //container dimensions based on the outer canvas percentage
            double final_container_width = this.ActualWidth * ((100.0 - outerCanvasPercent) / 100.0);
            double final_container_height = this.ActualHeight * ((100.0 - outerCanvasPercent) / 100.0);
            double container_ar = final_container_width / final_container_height;
            double width;
            double height;
            //if container is wider than the content, scale content based on height
            if (aspectRatio < container_ar)
            {
                width = final_container_height * aspectRatio;
                height = final_container_height;
            }
            else
            {
                width = final_container_width;
                height = width / aspectRatio;
            }

            //try center the content
            double x = (this.ActualWidth - width) / 2.0;
            double y = (this.ActualHeight - height) / 2.0;

            return new Rect(new Point(x, y), new Size(width, height));
        }
        private void updateOuterMask()
        {
            Rect containerRect = getContentRect();

            GeometryDrawing gd = new GeometryDrawing();
            gd.Brush = new SolidColorBrush(Color.FromArgb(130, 0, 0, 0));
            // Subtracts the content box, with 3-unit rounded corners to match the border's
            // CornerRadius, from the whole control's rectangle. The mask therefore covers only the
            // surround.
            CombinedGeometry cg = new CombinedGeometry(GeometryCombineMode.Exclude,
                new RectangleGeometry(new Rect(0, 0, this.ActualWidth, this.ActualHeight)),
                new RectangleGeometry(containerRect, 3.0, 3.0));
            gd.Geometry = cg; ;
            // The drawing spans the full control from (0, 0), so the brush maps it onto the mask
            // without shifting the hole.
            outerMask.OpacityMask = new DrawingBrush(gd);

            // The mask always covers the entire control area.
            Canvas.SetLeft(outerMask, 0);
            Canvas.SetTop(outerMask, 0);
            outerMask.Width = this.ActualWidth;
            outerMask.Height = this.ActualHeight;

        }
    }

}
