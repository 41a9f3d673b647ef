/*
 * Names the three API scope strings as shared constants.
 */
namespace Talredex
{
    public static class ApiScopes
    {
        public const string FarmApi = "farm_api";
        public const string WorkerApi = "worker_api";
        public const string AssetApi = "asset_api";
    }
}
