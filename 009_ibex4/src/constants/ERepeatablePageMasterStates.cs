/*
 * Progress states of a repeatable page master: before its first call, running, completed, or
 * error.
 */
namespace ibex4.constants
{
	internal enum ERepeatablePageMasterStates
	{
		BeforeFirstCall,
		Completed,
		Running,
		Error
	};
}
