using System.IO.Ports;
using Adapter.AdapterConnector.DataModel;
using ModbusMaster;

namespace Adapter.AdapterConnector
{
    /// <summary>
    /// Wraps the adapter's standard Modbus functions; each call goes to the adapter slave given by
    /// its address argument.
    /// </summary>
    public class AdapterConnector
    {
        /// <summary>
        /// Chosen once in the constructor from the port kind and never replaced afterwards.
        /// </summary>
        protected ModbusRtuMaster modbus { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="port">serial port</param>
        /// <param name="isStandardPort">is standard port?
        /// use StandardModbusRtuMaster class if true.
        /// use FTDIModbusRtuMaster class if false.</param>
        public AdapterConnector(SerialPort port, bool isStandardPort)
        {
            // The port object is handed to whichever master is chosen; this class never opens it
            // itself, so callers must call Open first.
            if (isStandardPort)
            {
                modbus = new StandardModbusRtuMaster(port);
            }
            else
            {
                modbus = new FTDIModbusRtuMaster(port);
            }
        }

        public void Open() => modbus.Open();

        public void Close() => modbus.Close();

        public bool IsOpen() => modbus.IsOpen();

        /// <summary>
        /// Converts the Force Single Coil to ModbusMaster.ModbusRtuMaster.WriteSingleCoil
        /// </summary>
        /// <param name="address">slave address</param>
        public void ZeroAdjust(byte address, bool value = true)
        {
            // Zero adjustment is the first coil, Coil.ZERO_ADJUST, at offset 0.
            ushort zeroAdjustOffset = (ushort)Coil.ZERO_ADJUST;
            modbus.WriteSingleCoil(address, zeroAdjustOffset, value);
        }

        /// <summary>
        /// Converts the Preset Single Register to ModbusMaster.ModbusRtuMaster.WriteSingleRegister.
        /// </summary>
        /// <param name="address">slave address</param>
        public void SetSensorType(byte address, ushort value)
        {
            // The enum value is the register offset, so reordering HoldingRegister changes which
            // register is written.
            ushort sensorTypeOffset = (ushort)HoldingRegister.SENSOR_TYPE;
            modbus.WriteSingleRegister(address, sensorTypeOffset, value);
        }

        /// <summary>
        /// Converts the Read Coil(s) to ModbusMaster.ModbusRtuMaster.ReadCoils
        /// </summary>
        /// <param name="address">slave address</param>
        /// <returns></returns>
        public bool[] GetCoils(byte address)
        {
            ushort coilOffset = 0;
            // The count comes from the enum length, so adding a member widens every read; with one
            // member this reads one coil.
            ushort coilCount = (ushort)System.Enum.GetValues(typeof(Coil)).Length;
            return modbus.ReadCoils(address, coilOffset, coilCount);
        }

        /// <summary>
        /// Converts the Read Holding Register(s) to ModbusMaster.ModbusRtuMaster.ReadHoldingRegisters.
        /// </summary>
        /// <param name="address">slave address</param>
        /// <returns>Required data</returns>
        public ushort[] GetHoldingRegisters(byte address)
        {
            ushort holdingRegisterOffset = 0;
            // Reads every register from offset 0 up to the number of HoldingRegister members.
            ushort holdingRegisterCount = (ushort)System.Enum.GetValues(typeof(HoldingRegister)).Length;
            return modbus.ReadHoldingRegisters(address, holdingRegisterOffset, holdingRegisterCount);
        }

        /// <summary>
        /// Converts the Preset Multiple Registers to ModbusMaster.ModbusRtuMaster.WriteMultipleRegsister.
        /// </summary>
        /// <param name="address">slave address</param>
        /// <param name="values">register value</param>
        public void SetHoldingRegisters(byte address, ushort[] values)
        {
            int holdingRegisterCount = System.Enum.GetValues(typeof(HoldingRegister)).Length;
            // An array of the wrong length is dropped without an exception and nothing is sent.
            if (values.Length == holdingRegisterCount)
            {
                ushort outputAddress = 0;
                modbus.WriteMultipleRegisters(address, outputAddress, values);
            }
        }

        /// <summary>
        /// Converts the Read Input Register(s) to ModbusMaster.ModbusRtuMaster.ReadInputRegisters.
        /// </summary>
        /// <param name="address">slave address</param>
        /// <returns>register value</returns>
        public ushort[] GetInputRegisters(byte address)
        {
            ushort inputRegisterOffset = 0;
            // With six InputRegister members this reads offsets 0 to 5 in a single request.
            ushort inputRegisterCount = (ushort)System.Enum.GetValues(typeof(InputRegister)).Length;
            return modbus.ReadInputRegisters(address, inputRegisterOffset, inputRegisterCount);
        }

        public ushort GetCurrentMeasurement(byte address)
        {
            // Reads a single register and returns element 0 only.
            ushort measurementOffset = (ushort)InputRegister.CURRENT_MEASURMENT;
            return modbus.ReadInputRegisters(address, measurementOffset, 1)[0];
        }
    }
}
