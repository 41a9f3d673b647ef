/*
 * Describes one line of a grower consignment: the tray count, the variety, grade and tray type
 * ids, punnets per tray, an optional pallet count and a delivery flag. Setters are private and the
 * constructor sets nothing.
 */
using System;

namespace Yummy.DC.Grower
{
    public class GrowerConsignmentLineItemDTO
    {
        public GrowerConsignmentLineItemDTO() { }

        public Guid Guid { get; private set; }
        public int? ID { get; private set; }
        public int GrowerConsignmentID { get; private set; }
        public int TrayCount { get; private set; }
        public int VarietyID { get; private set; }
        public int GradeID { get; private set; }
        public int TrayTypeID { get; private set; }
        public int PunnetsPerTray { get; private set; }
        public int? PalletCount { get; private set; }
        public bool DeliveryConfirmed { get; private set; }
    }
}
