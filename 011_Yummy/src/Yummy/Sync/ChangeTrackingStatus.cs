/*
 * Carries a retention period and a sync version over protobuf. Fields are numbered implicitly by
 * member name, and the empty constructor lets protobuf-net create the object before setting them.
 */
using ProtoBuf;
using System;

namespace Yummy.Sync
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ChangeTrackingStatus
    {
        public TimeSpan RetentionTime { get; private set; }
        public long SyncVersion { get; private set; }
        public ChangeTrackingStatus() { }
        public ChangeTrackingStatus(TimeSpan retentionTime, long syncVersion)
        {
            RetentionTime = retentionTime;
            SyncVersion = syncVersion;
        }
    }
}
