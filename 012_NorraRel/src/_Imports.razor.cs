namespace NorraRel
{
	/// <summary>
	/// Declares _Imports with one protected, parameterless Execute method that does nothing.
	/// </summary>
	public class _Imports
	{
		protected void Execute()
		{
		}
	}
}
