namespace ibex4.constants
{
	/// <summary>
	/// Unicode bidirectional character types, in the order of the reference algorithm's tables.
	/// </summary>
	internal enum EBidiType
	{
		L, LRE, LRO, R, AL, RLE, RLO, PDF, EN, ES, ET, AN, CS, NSM, BN, B, S, WS, ON
	}
}
