/*
 * Groups two editable mappings for one activity, both keyed by its id. The description mapping
 * carries the activity's description as its field, and the job mapping has an empty field.
 */
using Yummy.Types;

namespace ZensaRix.Work.WorkReports
{
    public class ActivityMapping : BindableBase
    {
        public ActivityMapping(int activityId, string description, string descriptionMapping, string jobMapping)
        {
            ActivityId = activityId;
            DescriptionMapping = new ReportFieldMapping<int>(activityId, description, descriptionMapping);
            JobMapping = new ReportFieldMapping<int>(activityId, string.Empty, jobMapping);
        }

        public int ActivityId { get; private set; }
        public ReportFieldMapping<int> DescriptionMapping { get; private set; }
        public ReportFieldMapping<int> JobMapping { get; private set; }
    }
}
