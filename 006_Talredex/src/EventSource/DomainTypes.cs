/*
 * Holds the lowercase domain type names for devices, operators, assets and service records.
 */
namespace Talredex.EventSource
{
    public static class DomainTypes
    {
        public const string Device = "device";
        public const string Operator = "operator";
        public const string Asset = "asset";
        public const string ServiceRecord = "servicerecord";
    }
}
