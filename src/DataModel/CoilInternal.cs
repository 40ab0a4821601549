namespace Adapter.AdapterConnector.DataModel
{
    /// <summary>
    /// Internal-use only
    /// </summary>
    public enum CoilInternal
    {
        /// <summary>
        /// The enum length sets the coil count used by the internal reads and writes.
        /// </summary>
        coil0 = 0,                                      //not exist
    }
}
