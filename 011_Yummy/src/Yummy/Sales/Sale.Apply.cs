using Yummy.Types;

namespace Yummy.Sales;

public partial class Sale
{
    /// <summary>
    /// Applies the sale office's edits (charges, payments, comment, tray prices) to this sale; other
    /// messages leave it as it is.
    /// </summary>
    public void Apply(IEnvelope env)
    {
        switch (env.GetMessage())
        {
            case SaleChargeAddedEvent e:
                Charges = Charges.Where(a => a.SaleChargeGuid != e.Charge.SaleChargeGuid).Append(e.Charge).ToArray();
                break;
            case SaleChargeDeletedEvent e:
                Charges = Charges.Where(a => a.SaleChargeGuid != e.SaleChargeGuid).ToArray();
                break;
            case SalePaymentAddedEvent e:
                Payments = Payments.Append(e.Payment).ToArray();
                break;
            case SalePaymentDeletedEvent e:
                Payments = Payments.Where(a => a != e.Payment).ToArray();
                break;
            case SaleCommentChangedEvent e:
                Comment = e.Comment;
                break;
            case SaleTraysPricedEvent e:
                foreach (var tray in Trays) tray.Apply(e);
                break;
        }
    }

    /// <summary>
    /// The pallets the shed has put on this sale.
    /// </summary>
    public void ApplyPallets(IEnumerable<Yummy.Packing.Pallet> pallets) => Pallets = pallets.ToArray();
}
