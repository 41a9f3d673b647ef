namespace ibex4.interfaces
{
	/// <summary>
	/// Marks an inline whose text is a number formatted when it is written.
	/// </summary>
	internal interface AnObjectNeedingNumberFormats
	{
	}
}
