// Example caller: opens an AdapterConnectorEx on the port named by the first argument and runs a
// few jobs against the adapter at address 1 and the flow sensor at address 2 behind it.
using System;
using System.IO.Ports;
using Adapter.AdapterConnector;
using NTFMaster.Registers;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            const byte address = 1;
            const byte ntfSlaveAddress = 2;
            // ReadTimeout is in milliseconds, so a reply that takes more than one second throws
            // TimeoutException instead of blocking. The port name must be passed as the first
            // argument, or indexing args throws.
            SerialPort port = new SerialPort(args[0], 9600) { ReadTimeout = 1000 };
            AdapterConnectorEx adapter = new AdapterConnectorEx(port, true);
            // The port has to be opened before any of the requests below are sent.
            adapter.Open();

            adapter.SetSensorType(address, 3);
            Console.WriteLine($"Sensor type: {adapter.GetHoldingRegisters(address)[0]}");

            // The first three input registers are decoded in order as the error, warning and info
            // words.
            ushort[] status = adapter.GetInputRegisters(address);
            AdapterError error = new AdapterError(status[0]);
            Console.WriteLine($"Error: {error.IsError()} (disconnection {error.DetectedDisconnection}, breakdown {error.DetectedBreakedown})");
            Console.WriteLine($"Warn: {new AdapterWarn(status[1]).IsWarn()}, Info: {new AdapterInfo(status[2]).IsInfo()}");
            Console.WriteLine($"Current measurement: {adapter.GetCurrentMeasurement(address)}");

            Register average = adapter.ReadNTFFlowMoveAverageByFROMInRAM(address, ntfSlaveAddress);
            Console.WriteLine($"FlowMoveAverage at {average.Address}: {average.Value}");
            // The incremented value is cast back to ushort, so 65535 wraps to 0. The write reuses
            // the address returned by the read.
            adapter.WriteNTFFlowMoveAverageToFROMInRAM(address, ntfSlaveAddress, new Register(average.Address, (ushort)(average.Value + 1)));
            // Reading back after the write shows the value the sensor now reports.
            Console.WriteLine($"FlowMoveAverage written: {adapter.ReadNTFFlowMoveAverageByFROMInRAM(address, ntfSlaveAddress).Value}");

            adapter.Close();
        }
    }
}
