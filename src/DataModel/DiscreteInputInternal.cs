namespace Adapter.AdapterConnector.DataModel
{
    /// <summary>
    /// Internal-use only
    /// </summary>
    public enum DiscreteInputInternal
    {
        /// <summary>
        /// The enum length sets the count read by GetDiscreteInputsInternal.
        /// </summary>
        discreteInput0 = 0,                                         //not exist
    }
}
