using ibex4.destinations;
using ibex4.collections;
using ibex4.constants;

namespace ibex4.interfaces
{
	internal interface IPDFWriter
	{
		/// <summary>
		/// Called once per pass type so backgrounds and borders can be written separately.
		/// </summary>
		void Write(WriterAdapter adapter, AreaStack stack,
			TransformationStack tstack, object obj,
			bool add_objects, //Whether or not additional PDF objects are required
			//to place or group the output in the PDF output.
			EPassType pass_type);
	}
}
