namespace Adapter.AdapterConnector.DataModel
{
    /// <summary>
    /// List of holding registers
    /// </summary>
    public enum HoldingRegister
    {
        /// <summary>
        /// Offset 0; the enum length sets the block size for holding register reads and writes.
        /// </summary>
        SENSOR_TYPE,                                                //0 saved
    }
}
