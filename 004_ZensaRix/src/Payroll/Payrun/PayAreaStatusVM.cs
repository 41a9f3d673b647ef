/*
 * Bindable status holder whose ReadyToPay flag can only be set inside the class.
 */
using Yummy.Types;

namespace ZensaRix.Payroll.Payrun
{
    public class PayAreaStatusVM : BindableBase
    {
        public PayAreaStatusVM()
        {

        }

        public bool ReadyToPay { get; private set; }

    }
}
