/*
 * Holds a read-only summary for an activity that has the same activity, piecemeal and worker-count
 * fields as WorkSummary, with a text reason it is incomplete in place of pay figures.
 */
namespace Yummy.Work;

public class WorkSummaryIncomplete
{
    public WorkSummaryIncomplete(
        int activityId,
        string activityDescription,
        bool isPiecemeal,
        int workerCount,
        string reasonIncomplete)
    {
        ActivityId = activityId;
        ActivityDescription = activityDescription;
        WorkerCount = workerCount;
        IsPiecemeal = isPiecemeal;
        ReasonIncomplete = reasonIncomplete;
    }

    public int ActivityId { get; private set; }

    public string ActivityDescription { get; private set; }

    public bool IsPiecemeal { get; private set; }

    public int WorkerCount { get; private set; }

    public string ReasonIncomplete { get; private set; }
}
