// Replacement for the adapter's Modbus library: a small working Modbus RTU master over a
// SerialPort, with only the members that AdapterConnector and AdapterConnectorEx call.
using System;
using System.IO;
using System.IO.Ports;

namespace ModbusMaster
{
    /// <summary>
    /// Modbus RTU master. Every request is the frame [slave][function][data][CRC, low byte first].
    /// </summary>
    public abstract class ModbusRtuMaster
    {
        private readonly SerialPort port;

        protected ModbusRtuMaster(SerialPort port)
        {
            this.port = port;
        }

        public void Open() => port.Open();

        public void Close() => port.Close();

        public bool IsOpen() => port.IsOpen;

        public bool[] ReadCoils(byte slave, ushort offset, ushort count) => ReadBits(slave, 1, offset, count);

        public ushort[] ReadHoldingRegisters(byte slave, ushort offset, ushort count) => ReadUshorts(slave, 3, offset, count);

        public ushort[] ReadInputRegisters(byte slave, ushort offset, ushort count) => ReadUshorts(slave, 4, offset, count);

        public void WriteSingleCoil(byte slave, ushort offset, bool value)
        {
            SendBytes(slave, 5, Words(offset, (ushort)(value ? 0xFF00 : 0x0000)), 4);
        }

        public void WriteSingleRegister(byte slave, ushort offset, ushort value)
        {
            SendBytes(slave, 6, Words(offset, value), 4);
        }

        public void WriteMultipleRegisters(byte slave, ushort offset, ushort[] values) => WriteUshorts(slave, 16, offset, values);

        /// <summary>
        /// Reads count bits; the reply is [byteCount][bits, low bit first].
        /// </summary>
        public bool[] ReadBits(byte slave, byte functionCode, ushort offset, ushort count)
        {
            byte[] response = SendBytes(slave, functionCode, Words(offset, count), (ushort)(1 + (count + 7) / 8));
            bool[] bits = new bool[count];
            for (int i = 0; i < count; i++)
            {
                bits[i] = (response[1 + i / 8] & (1 << (i % 8))) != 0;
            }
            return bits;
        }

        /// <summary>
        /// Reads count words; the reply is [byteCount][words, big-endian].
        /// </summary>
        public ushort[] ReadUshorts(byte slave, byte functionCode, ushort offset, ushort count)
        {
            byte[] response = SendBytes(slave, functionCode, Words(offset, count), (ushort)(1 + 2 * count));
            ushort[] values = new ushort[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = (ushort)(response[1 + 2 * i] << 8 | response[2 + 2 * i]);
            }
            return values;
        }

        public void WriteBits(byte slave, byte functionCode, ushort offset, bool[] values)
        {
            byte[] bits = new byte[(values.Length + 7) / 8];
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i])
                {
                    bits[i / 8] |= (byte)(1 << (i % 8));
                }
            }
            WriteBlock(slave, functionCode, offset, values.Length, bits);
        }

        public void WriteUshorts(byte slave, byte functionCode, ushort offset, ushort[] values)
        {
            WriteBlock(slave, functionCode, offset, values.Length, Words(values));
        }

        /// <summary>
        /// Sends data as [offset][count][byteCount][data]; the reply is [offset][count].
        /// </summary>
        private void WriteBlock(byte slave, byte functionCode, ushort offset, int count, byte[] data)
        {
            byte[] request = new byte[5 + data.Length];
            Words(offset, (ushort)count).CopyTo(request, 0);
            request[4] = (byte)data.Length;
            data.CopyTo(request, 5);
            SendBytes(slave, functionCode, request, 4);
        }

        /// <summary>
        /// One transaction: writes the frame, reads [slave][function][responseLength bytes][CRC]
        /// and returns the bytes between header and CRC. An exception reply throws
        /// ModbusApplicationException; a silent device gives the port's TimeoutException.
        /// </summary>
        public byte[] SendBytes(byte slave, byte functionCode, byte[] data, ushort responseLength)
        {
            byte[] request = new byte[data.Length + 4];
            request[0] = slave;
            request[1] = functionCode;
            data.CopyTo(request, 2);
            AppendCrc(request);
            port.Write(request, 0, request.Length);

            byte[] response = new byte[Math.Max(responseLength + 4, 5)];
            ReadExactly(response, 0, 2);
            bool isException = (response[1] & 0x80) != 0;
            int length = isException ? 5 : response.Length;
            ReadExactly(response, 2, length - 2);
            if (Crc16(response, length - 2) != (ushort)(response[length - 2] | response[length - 1] << 8))
            {
                throw new InvalidDataException("Bad CRC in the reply.");
            }
            if (response[0] != slave || (response[1] & 0x7F) != functionCode)
            {
                throw new InvalidDataException("The reply is from another slave or function.");
            }
            if (isException)
            {
                throw new ModbusApplicationException(response[2]);
            }
            return response[2..^2];
        }

        private void ReadExactly(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int read = port.Read(buffer, offset, count);
                offset += read;
                count -= read;
            }
        }

        private static byte[] Words(params ushort[] values)
        {
            byte[] bytes = new byte[values.Length * 2];
            for (int i = 0; i < values.Length; i++)
            {
                bytes[2 * i] = (byte)(values[i] >> 8);
                bytes[2 * i + 1] = (byte)values[i];
            }
            return bytes;
        }

        /// <summary>
        /// CRC-16/MODBUS of the first length bytes.
        /// </summary>
        internal static ushort Crc16(byte[] bytes, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= bytes[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
                }
            }
            return crc;
        }

        /// <summary>
        /// Writes the CRC of all but the last two bytes into those two, low byte first.
        /// </summary>
        internal static void AppendCrc(byte[] frame)
        {
            ushort crc = Crc16(frame, frame.Length - 2);
            frame[^2] = (byte)crc;
            frame[^1] = (byte)(crc >> 8);
        }
    }

    /// <summary>
    /// A master for a standard serial port.
    /// </summary>
    public class StandardModbusRtuMaster : ModbusRtuMaster
    {
        public StandardModbusRtuMaster(SerialPort port) : base(port) { }
    }

    /// <summary>
    /// A master for an FTDI cable, reached here through the same serial device as any port.
    /// </summary>
    public class FTDIModbusRtuMaster : ModbusRtuMaster
    {
        public FTDIModbusRtuMaster(SerialPort port) : base(port) { }
    }

    /// <summary>
    /// An exception reply from the slave, with its exception code.
    /// </summary>
    public class ModbusApplicationException : Exception
    {
        public byte ExceptionCode { get; }

        public ModbusApplicationException(byte exceptionCode)
            : base($"Modbus exception code 0x{exceptionCode:X2}")
        {
            ExceptionCode = exceptionCode;
        }
    }
}
