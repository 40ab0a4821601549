namespace Adapter.AdapterConnector.DataModel
{
    /// <summary>
    /// Internal-use only
    /// </summary>
    public enum HoldingRegisterInternal
    {
        /// <summary>
        /// Members must stay in address order, since the values are offsets and the count sets the
        /// block size of internal reads and writes.
        /// </summary>
        PRODUCT_TYPE = 0,                                               //0 Read only
        SERIAL_PRODUCT,                                                 //1  Read only

        /// <summary>
        /// SetSerialNo and SetLotNo depend on YEAR, MONTH and NO staying next to each other in this
        /// order.
        /// </summary>
        SERIAL_YEAR,                                                    //2
        SERIAL_MONTH,                                                   //3
        SERIAL_NO,                                                      //4

        DIGITAL_VALUE_RESOLUTION,                                       //5

        /// <summary>
        /// GetCurrentConsts and SetCurrentConts use these two together, from CURRENT_CONSTA.
        /// </summary>
        CURRENT_CONSTA,                                                 //6  saved
        CURRENT_CONSTB,                                                 //7  saved

        MOVING_AVERAGE_INTERVAL,                                        //8 unused
        MOVING_AVERAGE_COUNT,                                           //9 unused
    }
}
