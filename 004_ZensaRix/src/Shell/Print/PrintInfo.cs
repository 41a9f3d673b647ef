/*
 * Immutable option holders for printing. PrintOptionsOuterContainer describes a label's outer box:
 * its size, offset, content alignment and padding. PrintOptionsInner carries the inner content's
 * optional size and a rotation.
 */
using System.Windows;

namespace ZensaRix.Shell.Print
{
    /// <summary>
    /// Width and Height are nullable so that an unset size can be told apart from zero. Rotation
    /// always has a value.
    /// </summary>
    public class PrintOptionsInner
    {
        private double rotation;
        private double? width;
        private double? height;

        public PrintOptionsInner(double? width, double? height, double rotation)
        {
            this.width = width;
            this.height = height;
            this.rotation = rotation;
        }

        public double? Width { get { return width; } }
        public double? Height { get { return height; } }
        public double Rotation { get { return rotation; } }
    }
    /// <summary>
    /// MultiMinimalistPaginator reads Width and Height as millimetres and converts them to WPF
    /// units for page layout.
    /// </summary>
    public class PrintOptionsOuterContainer
    {
        private double offsetX;
        private double offsetY;
        private double width;
        private double height;
        private HorizontalAlignment horizontalContentAlignment;
        private VerticalAlignment verticalContentAlignment;
        private Thickness padding;

        /// <summary>
        /// Callers pass the size first, then the offsets, then alignment and padding. Nothing can
        /// change after construction.
        /// </summary>
        public PrintOptionsOuterContainer(double width, double height, double offsetX, double offsetY, HorizontalAlignment horizontalContentAlignment, VerticalAlignment verticalContentAlignment, Thickness padding)
        {
            this.width = width;
            this.height = height;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.horizontalContentAlignment = horizontalContentAlignment;
            this.verticalContentAlignment = verticalContentAlignment;
            this.padding = padding;
        }

        public double Width { get { return width; } }
        public double Height { get { return height; } }
        public double OffsetX { get { return offsetX; } }
        public double OffsetY { get { return offsetY; } }
        public HorizontalAlignment HorizontalContentAlignment { get { return horizontalContentAlignment; } }
        public VerticalAlignment VerticalContentAlignment { get { return verticalContentAlignment; } }
        public Thickness Padding { get { return padding; } }
    }
}
