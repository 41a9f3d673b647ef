using ibex4.constants;
using ibex4.destinations.pdf;
using ibex4.logging;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.imageloaders.neutral
{
    /// <summary>
    /// Provides the infrastructure for dealing with variable quality (aka compression) images, like JPEG.
    /// </summary>
    abstract class VariableQualityImageLoader_Neutral : BaseImageLoader_Neutral
    {
        /// <summary>Highest quality compression value of the PDF Compression filter (in .NET it's the reverse!) </summary>
        public const float HIGHEST_QUALITY = 100;

        /// <summary>Middle quality compression value of the PDF Compression filter (in .NET it's the reverse!) </summary>
        public const float MIDDLE_QUALITY = 60;

        /// <summary>Lowest quality compression value of the PDF Compression filter (in .NET it's the reverse!) </summary>
        public const float LOWEST_QUALITY = 1;

        /// <summary>
        /// Defaults to the top of the 1 to 100 range shared by the constants above.
        /// </summary>
        public const float DEFAULT_QUALITY = HIGHEST_QUALITY;

        /// <summary>
        /// -1 means no DPI has been specified by the user. createLoader sets it for every loader of
        /// this kind.
        /// </summary>
        private int m_userSpecifiedDPI = -1;

        public VariableQualityImageLoader_Neutral(byte[] data, string fileName) : base(data, fileName) { }

        protected long getQuality(FRenderingContext rc)
        {
            return rc.Settings.ImageQuality;
        }

        public void setDPI(int dpi)
        {
            m_userSpecifiedDPI = dpi;
        }
        protected int getDPI()
        {
            return m_userSpecifiedDPI;
        }
    }
}
