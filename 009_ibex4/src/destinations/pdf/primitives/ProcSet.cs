namespace ibex4.destinations.pdf.primitives
{
	/**
	 * The /ProcSet array of a resources dictionary, such as [/PDF /Text /ImageC].
	 */
	class ProcSet : PrimitiveArrayExpandable
	{
	}
}
