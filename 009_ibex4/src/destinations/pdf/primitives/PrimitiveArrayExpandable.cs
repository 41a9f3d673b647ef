/*
 * Growable PDF array. add appends a value and returns the array so calls can be chained, and
 * writeAsPDF writes the values separated by spaces inside square brackets.
 */
namespace ibex4.destinations.pdf.primitives
{
	using ibex4.destinations.pdf;
	using ibex4.formattingobjects;
	using ibex4.interfaces;
	using ibex4.renderer;

    class PrimitiveArrayExpandable : Primitive
    {
        private ExtendedList<object> _values = new ExtendedList<object>();

        public override void writeAsPDF(FRenderingContext rc)
        {
            // An empty array writes nothing at all, not even "[]"; isEmpty lets a caller check
            // this first.
            if (this._values.Count == 0)
            {
                return;
            }

            rc.openSquare();

            for (int j = 0; j < this._values.Count; j++)
            {
                if (this._values[j] is IWriteableAsPDF)
                {
                    ((IWriteableAsPDF)this._values[j]).writeAsPDF(rc);
                    // The space goes only between elements, never after the last one.
                    if ((j + 1) < this._values.Count)
                    {
                        rc.space();
                    }
                }
            }

            rc.closeSquare();
        }

        public PrimitiveArrayExpandable add(IWriteableAsPDF w)
        {
            this._values.push_back(w);
            return this;
        }

        public bool isEmpty()
        {
            return (this._values.Count == 0);
        }

        public int size()
        {
            if (this._values == null)
            {
                return 0;
            }
            return this._values.Count;
        }
    }
}
