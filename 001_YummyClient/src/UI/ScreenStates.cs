/*
 * States a screen can be in, from Loading through Main.
 */
namespace Yummy.Client.UI
{
	public enum ScreenStates
	{
		Loading,
		Ready,
		Done,
		NeedsInternet,
		GotNothing,
		Overview,
		Main
	}
}
