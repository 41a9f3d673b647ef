namespace ibex4.zip
{
	/// <summary> Interface to compute a data checksum used by checked input/output streams.
	/// A data checksum can be updated by one byte or with a byte array. After each
	/// update the value of the current checksum can be returned by calling
	/// getValue. The complete checksum object can also be reset
	/// so it can be used again with new data.
	/// </summary>
	internal interface IChecksum
	{
		/// <returns> returns the data checksum computed so far.
		/// </returns>
		long Value
		{
			// Read-only value of the checksum so far; it starts over after Reset.
			get;			
		}
		
		/// <summary> Resets the data checksum as if no update was ever called.</summary>
		void  Reset();
		
		/// <summary> Updates the checksum with the int bval.
		/// 
		/// </summary>
		/// <param name="bval"> (the byte is taken as the lower 8 bits of bval)
		/// </param>
		void  Update(int bval);
		
		/// <summary> Updates the checksum with the bytes taken from the array.
		/// 
		/// </summary>
		/// <param name="buffer">buffer an array of bytes
		/// </param>
		void  Update(byte[] buffer);
		
		/// <summary> Adds the byte array to the data checksum.
		/// 
		/// </summary>
		/// <param name="buf">the buffer which contains the data
		/// </param>
		/// <param name="off">the offset in the buffer where the data starts
		/// </param>
		/// <param name="len">the length of the data
		/// </param>
		void  Update(byte[] buf, int off, int len);
	}
}
