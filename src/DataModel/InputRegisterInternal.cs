/*
 * Names the three internal input registers by offset, and GetInputeRegistersInternal reads all
 * three starting from 0.
 */
namespace Adapter.AdapterConnector.DataModel
{
    /// <summary>
    /// Internal-use only
    /// </summary>
    public enum InputRegisterInternal
    {
        VERSION,                                        //0
        AnalogMeasurement,                              //1       
        RawDigitalMeasurement,                          //2
    }
}
