/*
 * Lists the six standard input registers in address order. Each enum value is the register offset,
 * and the member count sets how many registers GetInputRegisters reads.
 */
namespace Adapter.AdapterConnector.DataModel
{
    /// <summary>
    /// List of Input registers.
    /// </summary>
    public enum InputRegister
    {
        ERROR,                                                              //0
        WARN,                                                               //1
        INFO,                                                               //2
        SENSOR_TYPE,                                                        //3
        SENSOR_STATE,                                                       //4
        /// <summary>
        /// GetCurrentMeasurement reads this single register at offset 5.
        /// </summary>
        CURRENT_MEASURMENT,                                                 //5
    }
}
