/*
 * Collects references and inline objects in order and writes them as one PDF array. Entries are
 * separated by single spaces and cast to IWriteableAsPDF when written, with a line break at fixed
 * intervals.
 */
namespace ibex4.destinations.pdf.primitives
{
	using ibex4.destinations.pdf;
    using ibex4.formattingobjects;
    using ibex4.interfaces;
    using ibex4.renderer;

	/**
	 * Valid PDF literal
	 */
    class ListOfIndirectReferences : Primitive
	{
        private ExtendedList<object> data = new ExtendedList<object>();

        public void add(IndirectReference reference)
        {
            data.push_back(reference);
        }

        public void add(IndirectReferenceStub reference)
        {
            data.push_back(reference);
        }

        public void add(PrimitiveInlineObject reference)
        {
            data.push_back(reference);
        }

        public long size()
        {
            return data.Count;
        }

		public override void writeAsPDF(FRenderingContext rc)
		{
			rc.openSquare();
            for (int j = 0; j < data.Count; j++)
            {
                if (j > 0)
                {
                    rc.space();
                }

                object o = data[j];

                ( (IWriteableAsPDF) o ).writeAsPDF( rc);

                if (j != 0 && (j % 12) == 0)
                {
                    rc.cr();
                }
            }
            
			rc.closeSquare();
		}
	}
}
