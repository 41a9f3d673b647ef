namespace ibex4.interfaces
{
	/// <summary>
	/// Receives progress reports while a PDF is generated.
	/// </summary>
	public interface IProgressCallback
	{
		/// <summary>Called with the share of the document written so far, from 0 to 100.</summary>
		void Report(double percent);
	}
}
