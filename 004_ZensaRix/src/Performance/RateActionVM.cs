/*
 * A view model implementing ISessionAction whose title is set once in the constructor to "Rates"
 * and cannot be changed from outside, since its setter is private.
 */
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Yummy.Types;
using Yummy.Performance;
using ZensaRix.Shell;

namespace ZensaRix.Performance
{
    #region public class RateActionVM : BindableBase, ISessionAction

    public class RateActionVM : BindableBase, ISessionAction
    {
        #region constructor

        public RateActionVM()
        {
            this.Title = "Rates";
        }

        #endregion

        public string Title { get; private set; }

        #region SnapOnCommand

        public DelegateCommand<object> SnapOnCommand { get; private set; }

        private void ExecuteSnapOn(object param)
        {
            
        }

        #endregion

        #region private System.DateTime workDay;

        private System.DateTime workDay;

        #endregion

        #region public async Task LoadSession(ISessionStats session, IEnumerable<PerfWorkerPay> sessionRecords)

        public async Task LoadSession(ISessionStats session, IEnumerable<PerfWorkerPay> sessionRecords)
        {
            
        }

        #endregion

        #region public void Clear()

        public void Clear()
        {
            
        }

        #endregion
    }

    #endregion
}
