/*
 * Holds a serializable preview of moving a boundary date between two blocks in a field. It records
 * the current and proposed boundary, the transfer window, the source and destination blocks,
 * counts of affected records, block names and a list of blockers. The protobuf member numbers fix
 * the wire layout.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Yummy.Agronomy
{
    [ProtoContract]
    public sealed class BlockBoundaryAdjustmentPreview
    {
        [ProtoMember(1)]
        public int PreviousBlockId { get; set; }

        [ProtoMember(2)]
        public int TargetBlockId { get; set; }

        [ProtoMember(3)]
        public int FieldNumber { get; set; }

        [ProtoMember(4)]
        public DateTime CurrentBoundary { get; set; }

        [ProtoMember(5)]
        public DateTime ProposedBoundary { get; set; }

        [ProtoMember(6)]
        public DateTime TransferFrom { get; set; }

        [ProtoMember(7)]
        public DateTime TransferTo { get; set; }

        [ProtoMember(8)]
        public int SourceBlockId { get; set; }

        [ProtoMember(9)]
        public int DestinationBlockId { get; set; }

        [ProtoMember(10)]
        public int PickRecordCount { get; set; }

        [ProtoMember(11)]
        public int StructuredPickRecordCount { get; set; }

        [ProtoMember(12)]
        public int TeamPickCount { get; set; }

        [ProtoMember(13)]
        public int PieceRecordCount { get; set; }

        [ProtoMember(14)]
        public int InvalidPickRecordCount { get; set; }

        [ProtoMember(15)]
        public List<string> Blockers { get; set; } = new List<string>();

        [ProtoMember(16)]
        public string PreviousBlockName { get; set; } = string.Empty;

        [ProtoMember(17)]
        public string TargetBlockName { get; set; } = string.Empty;

        /// <summary>
        /// Applying is allowed only when no blocker text is present. A newly constructed preview
        /// starts with an empty list, so it reports true until a blocker is added.
        /// </summary>
        public bool CanApply => Blockers.Count == 0;
    }
}
