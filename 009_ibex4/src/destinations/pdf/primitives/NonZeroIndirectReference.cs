namespace ibex4.destinations.pdf.primitives
{
using ibex4.destinations.pdf;
using ibex4.renderer;

	/**
	 * This class represents a indirect reference to a PDF object, such as "123 0 R".
	 */
    class NonZeroIndirectReference : Primitive
    {
        private FPDFObjectNum _number;

        public NonZeroIndirectReference(FPDFObjectNum n)
        {
            _number = n;
        }

        /// <summary>
        /// Writes no leading space, unlike IndirectReference, so the caller must separate it from
        /// earlier output.
        /// </summary>
        public override void writeAsPDF(FRenderingContext rc)
        {
            rc.write(_number.Value);
            rc.write(" 0 R ");
        }
    }
}
