namespace ibex4.zip
{
	/// <summary>
	/// A fixed-size buffer that holds compressed output until it is written out.
	/// </summary>
	internal class PendingBuffer
	{
		protected readonly byte[] buffer;

		public PendingBuffer(int bufferSize)
		{
			buffer = new byte[bufferSize];
		}
	}
}
