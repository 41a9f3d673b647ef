/*
 * Day states 0 to 4; Off is 0 and so is the default.
 */
namespace Yummy.Dashboard;

public enum AwolWorkerAttendanceDayState
{
	Off = 0,
	Present = 1,
	Missed = 2,
	Seen = 3,
	NotExpected = 4
}
