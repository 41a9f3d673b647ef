/*
 * Holds one activity-and-location pair with the MYOB job it maps to. The pair is fixed once built,
 * while the job can be edited and announces each change for binding.
 */
using Yummy.List;
using Yummy.Types;
using Yummy.Work;

namespace ZensaRix.Work.WorkReports
{
    public class ActivityLocationToMyobJobMapping : BindableBase
    {
        private string myobJob;

        public ActivityLocationToMyobJobMapping(TimesheetActivity activity, Location location, string myobJob)
        {
            Activity = activity;
            Location = location;
            MyobJob = myobJob;
        }

        public TimesheetActivity Activity { get; }
        public Location Location { get; }
        public string MyobJob
        {
            get { return myobJob; }
            set
            {
                myobJob = value;
                OnPropertyChanged("MyobJob");
            }
        }
    }
}
