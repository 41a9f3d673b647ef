using ibex4.collections;
using ibex4.constants;
using ibex4.destinations;
using ibex4.destinations.pdf.writers;

namespace ibex4.interfaces
{
	// Somewhere to write stuff to make it go away.  Used on a second pass
	// when doing an ID Collect so we don't get double letters etc but do
	// get the objects such as images and pdf fragments
	internal class NullWriter : IDCollector, IPDFWriter
    {

		// this does nothing because we don't write anything on the
		// second go round do we?
		public void Write(WriterAdapter adapter, AreaStack stack, TransformationStack tstack, object obj, bool add_objects, EPassType pass_type)
        {
        }
    }
}
