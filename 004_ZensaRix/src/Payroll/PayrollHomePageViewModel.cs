/*
 * View model for a navigation page titled "Home". Arriving at the page runs the base navigation
 * handling first and then starts RunQuery without awaiting it.
 */
using Prism.Commands;
using Yummy.Client.UI;
using Yummy.Payroll;
using Yummy.Logging;

namespace ZensaRix.Payroll;

public class PayrollHomePageViewModel : NavigationViewModelBase
{
    private IPayrollCostQuery? payrollCostQuery;
    private ILoggerFacade? logger;

    public PayrollHomePageViewModel()
    {
    }

    public PayrollHomePageViewModel(ILoggerFacade logger)
    {
        this.logger = logger;
    }

    private async void RunQuery()
    {
    }

    public DelegateCommand DoSomethingCommand { get; private set; }

    public override string Title => "Home";

    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        // RunQuery is async void, so OnNavigatedTo returns before it finishes and cannot catch its
        // exceptions.
        RunQuery();
    }
}
