/*
 * Carries one grower consignment between layers: its grower id, its packing, dispatch, arrival,
 * confirmation, finalising and payment dates, extra name-value fields and its line items. The
 * constructor sets the values once and the setters are private.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Yummy.DC.Grower
{
    public class GrowerConsignmentDTO
    {
        /// <summary>
        /// Holds the list passed in, not a copy, so a caller's later edits to that list show up in
        /// GetLineItems and GetTotalTrays.
        /// </summary>
        readonly IList<GrowerConsignmentLineItemDTO> lineItems;

        /// <summary>
        /// The growerName argument is an int and is stored in GrowerID. Because contentsConfirmedBy
        /// is a plain int, ContentsConfirmedBy is never null for instances built here.
        /// </summary>
        public GrowerConsignmentDTO(int? id, int growerName, DateTime datePacked, string consignmentReference,
            int? idFromGrower, DateTime? dispatchDate, DateTime? arrivalDate, int? contentMismatchId, DateTime? contentsConfirmed,
            int contentsConfirmedBy, DateTime? finalisedDate, DateTime? growerPaidDate, IEnumerable<Tuple<string, object>> extendedFields, List<GrowerConsignmentLineItemDTO> lineItems)
        {
            this.ID = id;
            GrowerID = growerName;
            DatePacked = datePacked;
            ConsignmentReference = consignmentReference;
            IdFromGrower = idFromGrower;
            DispatchDate = dispatchDate;
            ArrivalDate = arrivalDate;
            ContentMismatchId = contentMismatchId;
            ContentsConfirmed = contentsConfirmed;
            ContentsConfirmedBy = contentsConfirmedBy;
            FinalisedDate = finalisedDate;
            GrowerPaidDate = growerPaidDate;
            ExtendedFields = extendedFields;
            this.lineItems = lineItems;
        }

        public int? ID { get; private set; }
        public int GrowerID { get; private set; }
        public DateTime DatePacked { get; private set; }
        public string ConsignmentReference { get; private set; }
        public int? IdFromGrower { get; private set; }
        public string Notes { get; private set; }
        public DateTime? DispatchDate { get; private set; }
        public DateTime? ArrivalDate { get; private set; }
        public int? ContentMismatchId { get; private set; }
        public DateTime? ContentsConfirmed { get; private set; }
        public int? ContentsConfirmedBy { get; private set; }
        public DateTime? FinalisedDate { get; private set; }
        public DateTime? GrowerPaidDate { get; private set; }
        public IEnumerable<System.Tuple<string, object>> ExtendedFields { get; private set; }

        /// <summary>
        /// Returns a new array on each call, so adding or removing entries in it leaves the stored
        /// list alone, though the item objects are shared.
        /// </summary>
        public GrowerConsignmentLineItemDTO[] GetLineItems() => lineItems.ToArray();
        /// <summary>
        /// Adds up the int TrayCount of each line item and widens the result to decimal; for
        /// example, items of 12 and 8 trays give 20. An empty list gives 0, and a total past
        /// int.MaxValue throws OverflowException before the widening.
        /// </summary>
        public decimal GetTotalTrays() => lineItems.Sum(li => li.TrayCount);
    }
}
