/*
 * Presents a grower consignment for listing, with the grower and the confirming person as strings,
 * a precomputed int tray total and a status. GrowerConsignmentDTO, by contrast, holds ids and
 * computes its total from its line items. All values are set once by the constructor and have
 * private setters.
 */
using System;
using System.Collections.Generic;

namespace Yummy.DC.Grower
{
    public class GrowerConsignmentSummary
    {
        /// <summary>
        /// The tuple assignment pairs each argument with the property in the same position. Several
        /// neighbours share a type, such as dispatchDate and arrivalDate, so reordering one side
        /// without the other would still compile and put values in the wrong properties.
        /// </summary>
        public GrowerConsignmentSummary
            (
            int id,
            string growerName,
            DateTime datePacked,
            string consignmentReference,
            DateTime? dispatchDate,
            DateTime? arrivalDate,
            int? contentMismatchId,
            DateTime? contentsConfirmed,
            string contentsConfirmedBy,
            int totalTrays,
            DateTime? finalisedDate,
            DateTime? growerPaidDate,
            GrowerConsignmentStatus status,
            IEnumerable<Tuple<string, object>> extendedFields
            )
            => (ID, GrowerName, DatePacked, ConsignmentReference, DispatchDate, ArrivalDate, ContentMismatchId, ContentsConfirmed, ContentsConfirmedBy, TotalTrays, FinalisedDate, GrowerPaidDate, Status, ExtendedFields) =
                (id, growerName, datePacked, consignmentReference, dispatchDate, arrivalDate, contentMismatchId, contentsConfirmed, contentsConfirmedBy, totalTrays, finalisedDate, growerPaidDate, status, extendedFields);

        public int ID { get; private set; }
        public string GrowerName { get; private set; }
        public DateTime DatePacked { get; private set; }
        public string ConsignmentReference { get; private set; }
        public DateTime? DispatchDate { get; private set; }
        public DateTime? ArrivalDate { get; private set; }
        public int? ContentMismatchId { get; private set; }
        public DateTime? ContentsConfirmed { get; private set; }
        public string ContentsConfirmedBy { get; private set; }
        public int TotalTrays { get; private set; }
        public DateTime? FinalisedDate { get; private set; }
        public DateTime? GrowerPaidDate { get; private set; }
        public GrowerConsignmentStatus Status { get; private set; }
        public IEnumerable<Tuple<string, object>> ExtendedFields { get; private set; }
    }
}
