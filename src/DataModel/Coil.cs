namespace Adapter.AdapterConnector.DataModel
{
    /// <summary>
    /// List of Coils
    /// </summary>
    public enum Coil
    {
        /// <summary>
        /// Offset 0 is the coil that ZeroAdjust writes.
        /// </summary>
        ZERO_ADJUST,                                   
    }
}
