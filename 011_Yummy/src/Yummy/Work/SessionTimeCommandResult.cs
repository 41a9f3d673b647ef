/*
 * Counts and ids of records affected and employees skipped by a session time command.
 */
namespace Yummy.Work
{
    public record SessionTimeCommandResult(int AffectedEmployeeCount, int AffectedRecordCount, 
		int[] AffectedRecordIds, int SkippedEmployeeCount, int[] SkippedEmployeeIds);
}
