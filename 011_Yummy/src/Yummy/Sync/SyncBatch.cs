/*
 * Protobuf contracts for a sync reply. SyncBatch carries a domain, RequestedAt and ServerAsOf
 * times, a freshness value, a cursor-expired flag and a list of SyncChange entries, each with a
 * key, an operation, a value and a modification time. SyncFreshnessResult reports the same timing
 * without changes, with freshness as a string. Field numbers are explicit, so members can be
 * reordered, but a number must not be reused.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Yummy.Sync
{
    [ProtoContract]
    public class SyncChange<T, TKey>
    {
        public SyncChange() { }
        public SyncChange(TKey key, SyncChangeOperation operation, T value, DateTimeOffset modifiedAt)
        {
            Key = key;
            Operation = operation;
            Value = value;
            ModifiedAt = modifiedAt;
        }
        [ProtoMember(1)]
        public TKey Key { get; private set; }
        [ProtoMember(2)]
        public SyncChangeOperation Operation { get; private set; }
        [ProtoMember(3)]
        public T Value { get; private set; }
        [ProtoMember(4)]
        public DateTimeOffset ModifiedAt { get; private set; }
    }

    [ProtoContract]
    public class SyncBatch<T, TKey>
    {
        public SyncBatch() { }
        public SyncBatch(string domain, DateTimeOffset requestedAt, DateTimeOffset serverAsOf, SyncResponseFreshness freshness, bool cursorExpired, IEnumerable<SyncChange<T, TKey>> changes)
        {
            Domain = domain;
            RequestedAt = requestedAt;
            ServerAsOf = serverAsOf;
            Freshness = freshness;
            CursorExpired = cursorExpired;
            // Copies the input into a new list, so later changes to the caller's collection do not
            // show here; null gives an empty list.
            Changes = changes == null ? new List<SyncChange<T, TKey>>() : new List<SyncChange<T, TKey>>(changes);
        }

        [ProtoMember(1)]
        public string Domain { get; private set; }
        [ProtoMember(2)]
        public DateTimeOffset RequestedAt { get; private set; }
        [ProtoMember(3)]
        public DateTimeOffset ServerAsOf { get; private set; }
        [ProtoMember(4)]
        public SyncResponseFreshness Freshness { get; private set; }
        [ProtoMember(5)]
        public bool CursorExpired { get; private set; }
        [ProtoMember(6)]
        public List<SyncChange<T, TKey>> Changes { get; private set; } = new List<SyncChange<T, TKey>>();

        /// <summary>
        /// Computed and not sent. It is true only when freshness is Fresh and ServerAsOf is not
        /// earlier than RequestedAt: asked at 10:00 and served as of 10:05 gives true, while served
        /// as of 09:59 gives false.
        /// </summary>
        [ProtoIgnore]
        public bool SatisfiesRequest => Freshness == SyncResponseFreshness.Fresh && ServerAsOf >= RequestedAt;
    }

    [ProtoContract]
    public class SyncFreshnessResult
    {
        public SyncFreshnessResult() { }
        public SyncFreshnessResult(DateTimeOffset requestedAt, DateTimeOffset serverAsOf, string domain, string freshness)
        {
            RequestedAt = requestedAt;
            ServerAsOf = serverAsOf;
            Domain = domain;
            Freshness = freshness;
        }

        [ProtoMember(1)]
        public DateTimeOffset RequestedAt { get; private set; }
        [ProtoMember(2)]
        public DateTimeOffset ServerAsOf { get; private set; }
        [ProtoMember(3)]
        public string Domain { get; private set; }
        [ProtoMember(4)]
        public string Freshness { get; private set; }

        /// <summary>
        /// Ignores Freshness and checks only the times, so a result that is not fresh can still
        /// satisfy the request.
        /// </summary>
        [ProtoIgnore]
        public bool SatisfiesRequest => ServerAsOf >= RequestedAt;
    }
}
