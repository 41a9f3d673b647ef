/*
 * Holds one tracked change: a value, an operation code and the version it was recorded at.
 * Protobuf-net numbers the public members implicitly in name order, so renaming or adding one
 * shifts the field numbers of stored data.
 */
using ProtoBuf;

namespace Yummy.Sync
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ChangeTrackingRecord<T>
    {
        T value;
        char operation;
        long currentVersion;
        public ChangeTrackingRecord() { }
        public ChangeTrackingRecord(T value, char operation, long version)
        {
            Value = value;
            Operation = operation;
            CurrentVersion = version;
        }
        public T Value { get => value; private set => this.value = value; }
        public char Operation { get => operation; private set => operation = value; }
        public long CurrentVersion { get => currentVersion; private set => currentVersion = value; }

    }
}
