namespace ibex4.destinations.pdf.primitives
{
	/**
	 * The /Resources dictionary of a page or form: fonts, XObjects, patterns, shadings, graphics
	 * states and the procedure sets it names.
	 */
	class ResourcesDictionary : FPrimitiveDictionary
	{
		private ProcSet _procSet = new ProcSet();

		/// <summary>
		/// The procedure sets of this dictionary; callers add to it and then add it as /ProcSet.
		/// </summary>
		public ProcSet getProcSet()
		{
			return _procSet;
		}
	}
}
