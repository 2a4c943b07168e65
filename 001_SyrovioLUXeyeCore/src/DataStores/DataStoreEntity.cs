namespace Syrovio.LUXeye.Core.DataStores
{
    /// <summary>
    /// Table names for hand-written SQL. SQLite-net names each table after its entity class.
    /// </summary>
    public static class DataStoreEntity
    {
        public const string Commissioning = "Commissioning";

        public const string DeviceInfo = "DeviceInfo";
    }
}
