using System.Text.Json;
using Punfai.Report;
using Punfai.Report.Module;
using Punfai.Jasper.Module;
using Yummy.Payroll;
using Punfai.Report.Model;

namespace Yummy.Reporter.Payroll
{
    public partial class PayrunReporter
    {
    }
}
