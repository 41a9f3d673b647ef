/*
 * Holds the packing data passed between layers: a flat tray record, a protobuf-serialised event
 * announcing scanned packed trays, and a tray label model that encodes and decodes 8-character
 * tray barcodes. MakeAPackTrayLabel34 packs the employee, punnet type and sequence numbers into
 * fixed-width base-34 fields, and ParseLabel reverses that layout. The two must agree on widths,
 * base and the O/Z swap.
 */
using ProtoBuf;
using System;
using System.Linq;
using Yummy.Hardware;
using Yummy.Types;
using Yummy.List;

namespace Yummy.Packing
{
    /// <summary>
    /// The nullable sequence, payslip, pallet and location fields may be absent, so readers must
    /// allow for null.
    /// </summary>
    public class PackingTrayDto
    {
        public Guid PackingTrayId { get; set; }
        public int EmployeeId { get; set; }
        public DateTime PacketAt { get; set; }
        public string StationName { get; set; }
        public int PunnetTypeId { get; set; }
        public int? SequenceNumber { get; set; }
        public Guid CultivarId { get; set; }
        public int GradingId { get; set; }
        public string Size { get; set; }
        public int? PayslipId { get; set; }
        public int? PalletNumber { get; set; }
        public int? LocationId { get; set; }
    }

    /// <summary>
    /// Domain Event DTO for scanning new packed trays.
    /// This is used to tell clients that new packed trays exist in the database relating to specific orders.
    /// </summary>
    [ProtoContract]
    public class PackTraysScannedEvent : IYummyEvent, IMessage
    {
        /// <summary>
        /// Both constructors fix this at 50, and it is left out of serialisation, so a deserialised
        /// event takes its value from the parameterless constructor rather than from the wire.
        /// </summary>
        [ProtoIgnore]
        public int EventStream { get; private set; }

        private PackTraysScannedEvent()
        {
           EventStream = 50;
        }

        public PackTraysScannedEvent(Guid id, PackedTray[] trays, string batchNumberCode, int? locationId)
        {
            this.Id = id;
            this.Trays = trays;
            this.BatchNumberCode = batchNumberCode;
            this.LocationId = locationId;
            this.EventStream = 50;
        }

        /// <summary>
        /// Protobuf field numbers identify members in the encoded message, so changing or reusing
        /// 1, 2, 3 or 5 breaks the reading of messages already written.
        /// </summary>
        [ProtoMember(1)]
        public Guid Id { get; private set; }

        [ProtoMember(2)]
        public PackedTray[] Trays { get; private set; }

        [ProtoMember(3)]
        public string BatchNumberCode { get; private set; }

        [ProtoMember(5)]
        public int? LocationId { get; private set; }

        /// <summary>
        /// Wraps the event with organisation, user and station context through Envelope.Create.
        /// </summary>
        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            var envelope = Envelope<PackTraysScannedEvent>.Create(this, orgCode, username, stationName);
            return envelope;
        }
    }

    public class TrayLabelViewModel
    {
        public TrayLabelViewModel(string barcodeEncodedValue, string barcodeLabel, string employeeId, string employeeName, string punnetTypeId, string punnetTypeDescription, string sequenceNumber)
        {
            this.BarcodeEncodedValue = barcodeEncodedValue;
            this.BarcodeLabel = barcodeLabel;
            this.EmployeeId = employeeId;
            this.EmployeeName = employeeName;
            this.PunnetTypeId = punnetTypeId;
            this.PunnetTypeDescription = punnetTypeDescription;
            this.SequenceNumber = sequenceNumber;
        }

        public string BarcodeEncodedValue { get; private set; }
        public string? BarcodeEncodedWithStartAndStop { get; private set; }
        public string BarcodeLabel { get; private set; }
        public string EmployeeId { get; private set; }
        public string EmployeeName { get; private set; }
        public string PunnetTypeId { get; private set; }
        public string PunnetTypeDescription { get; private set; }
        public string SequenceNumber { get; private set; }

        /// <summary>
        /// Turns the stored strings back into numbers with int.Parse, which throws on non-numeric
        /// text, then rebuilds the barcode rather than reusing BarcodeEncodedValue.
        /// </summary>
        public Scancode GetBarcode()
        {
            return TrayLabelViewModel.MakeAPackTrayLabel34(int.Parse(EmployeeId), int.Parse(PunnetTypeId), int.Parse(SequenceNumber));
        }

        public static Scancode MakeAPackTrayLabel34(int employeeId, int punnetTypeId, int sequenceNo)
        {
            const int BASE = 34;
            const int START_CHAR = 1;
            const char MinChar = '1';

            // The limits are 34^3 = 39304 for the three-character fields and 34^2 = 1156 for the
            // two-character punnet field, so 39303 is the largest employee or sequence number
            // accepted.
            if (employeeId >= 39304) // base 36 (0-9, A-Z) but exclude 0 and O (36 - 2)
                throw new System.OverflowException($"MakeAPackTrayLabel: EmployeeId ({employeeId}) too large to fit into barcode format!");

            if (punnetTypeId >= 1156) // base 36 (0-9, A-Z) but exclude 0 and O (36 - 2)
                throw new System.OverflowException($"MakeAPackTrayLabel: PunnetTypeId ({punnetTypeId}) too large to fit into barcode format!");

            if (sequenceNo >= 39304) // base 36 (0-9, A-Z) but exclude 0 and O (36 - 2)
                throw new System.OverflowException($"MakeAPackTrayLabel: SequenceNo ({sequenceNo}) too large to fit into barcode format!");

            // Assemble value
            string value = Base36.ToStringWithBase(employeeId, BASE, START_CHAR).Replace('O', 'Z');
            // Padding with MinChar keeps each field at a fixed width of 3, 2 and 3, so the value
            // is always 8 characters and ParseLabel can split it by position.
            value = value.PadLeft(3, MinChar);

            string ptid = Base36.ToStringWithBase(punnetTypeId, BASE, START_CHAR).Replace('O', 'Z');
            ptid = ptid.PadLeft(2, MinChar);

            string seqno = Base36.ToStringWithBase(sequenceNo, BASE, START_CHAR).Replace('O', 'Z');
            seqno = seqno.PadLeft(3, MinChar);

            value = value + ptid + seqno;

            var barcode = new Scancode(BarcodeType.TrayLabel, value);
            return barcode;
        }

        public static (bool ok, int employeeId, int punnetTypeId, int seqNo) ParseLabel(string trayLabel)
        {
            const int BASE = 34;
            const int START_CHAR = 1;

            bool ok = true;
            // Z is mapped back to O because the encoder replaced O with Z; the O check below looks
            // at the raw label, so a scanned label that really contains O is rejected.
            string value = trayLabel.Trim().ToUpper().Replace('Z', 'O');
            int barcodeEmployeeId = 0;
            int barcodePunnetTypeId = 0;
            int barcodePackSeqNo = 0;

            if (value.Length != 8 || trayLabel.ToUpper().Contains('O'))
                ok = false;
            else
            {
                // Offsets 0-2, 3-4 and 5-7 match the field widths written by MakeAPackTrayLabel34.
                bool empOk = Base36.Int32TryParseWithBase(value.Substring(0, 3), BASE, START_CHAR, out barcodeEmployeeId);
                bool ptOk = Base36.Int32TryParseWithBase(value.Substring(3, 2), BASE, START_CHAR, out barcodePunnetTypeId);
                bool packNoOk = Base36.Int32TryParseWithBase(value.Substring(5, 3), BASE, START_CHAR, out barcodePackSeqNo);
                // If any field fails, ok is false but the numbers are still returned, so callers
                // must check ok first; after a length or O failure all three stay 0.
                ok = empOk && ptOk && packNoOk;
            }

            return (ok, barcodeEmployeeId, barcodePunnetTypeId, barcodePackSeqNo);
        }
    }
}
