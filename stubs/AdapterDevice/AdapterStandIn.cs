// Stand-in for the device: the adapter (Modbus RTU slave 1) and the flow sensor behind it (address
// 2), answering on a pseudo-terminal so that the library can run with no device attached. It is
// not the device: it serves only what the library's jobs reach, from the public tables below.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using ModbusMaster;

namespace AdapterDevice
{
    public class AdapterStandIn
    {
        public const byte Slave = 1;
        public const byte SensorAddress = 2;

        /// <summary>
        /// Tables of the standard function codes 1, 3, 4, 5, 6 and 16.
        /// </summary>
        public readonly bool[] Coils = new bool[16];
        public readonly ushort[] HoldingRegisters = new ushort[16];
        public readonly ushort[] InputRegisters = new ushort[16];

        /// <summary>
        /// Tables of the vendor function codes 65 to 72, which mirror 1 to 6, 15 and 16.
        /// </summary>
        public readonly bool[] CoilsInternal = new bool[16];
        public readonly bool[] DiscreteInputsInternal = new bool[16];
        public readonly ushort[] HoldingRegistersInternal = new ushort[16];
        public readonly ushort[] InputRegistersInternal = new ushort[16];

        /// <summary>
        /// The sensor's FROM in RAM, in flash and its factory defaults, and its SRAM.
        /// </summary>
        public readonly ushort[] FRomInRam = new ushort[100];
        public readonly ushort[] FRomInFlash = new ushort[100];
        public readonly ushort[] FRomDefaults = new ushort[100];
        public readonly ushort[] SRam = new ushort[8];

        /// <summary>
        /// The pseudo-terminal's slave side, to open as a SerialPort.
        /// </summary>
        public string PortName { get; }

        private readonly int master;

        [DllImport("libc")]
        private static extern int posix_openpt(int flags);

        [DllImport("libc")]
        private static extern int grantpt(int fd);

        [DllImport("libc")]
        private static extern int unlockpt(int fd);

        [DllImport("libc")]
        private static extern IntPtr ptsname(int fd);

        [DllImport("libc")]
        private static extern nint read(int fd, byte[] buffer, nint count);

        [DllImport("libc")]
        private static extern nint write(int fd, byte[] buffer, nint count);

        public AdapterStandIn()
        {
            // O_RDWR | O_NOCTTY
            master = posix_openpt(0x102);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
            {
                throw new InvalidOperationException("No pseudo-terminal could be opened.");
            }
            PortName = Marshal.PtrToStringAnsi(ptsname(master));
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            byte[] buffer = new byte[512];
            List<byte> received = new List<byte>();
            while (true)
            {
                int count = (int)read(master, buffer, buffer.Length);
                if (count <= 0)
                {
                    // EIO while no one holds the slave side open.
                    received.Clear();
                    Thread.Sleep(10);
                    continue;
                }
                received.AddRange(buffer[..count]);
                int length;
                while (received.Count >= 2 && received.Count >= (length = FrameLength(received)))
                {
                    byte[] reply = Answer(received.GetRange(0, length).ToArray());
                    received.RemoveRange(0, length);
                    if (reply != null)
                    {
                        ModbusRtuMaster.AppendCrc(reply);
                        write(master, reply, reply.Length);
                    }
                }
            }
        }

        /// <summary>
        /// The length of the request frame that starts the buffer, or int.MaxValue until enough of
        /// it has come to tell.
        /// </summary>
        private static int FrameLength(List<byte> received)
        {
            switch (received[1])
            {
                case 16:
                case 71:
                case 72:
                    return received.Count < 7 ? int.MaxValue : 9 + received[6];
                case 100:
                    return received.Count < 4 ? int.MaxValue : 6 + received[3];
                default:
                    return 8;
            }
        }

        /// <summary>
        /// The reply frame, its last two bytes left for the CRC, or null to keep quiet.
        /// </summary>
        private byte[] Answer(byte[] request)
        {
            int length = request.Length;
            if (request[0] != Slave || ModbusRtuMaster.Crc16(request, length - 2) != (request[length - 2] | request[length - 1] << 8))
            {
                return null;
            }
            return request[1] switch
            {
                1 => ReadBits(request, Coils),
                65 => ReadBits(request, CoilsInternal),
                66 => ReadBits(request, DiscreteInputsInternal),
                3 => ReadWords(request, HoldingRegisters),
                67 => ReadWords(request, HoldingRegistersInternal),
                4 => ReadWords(request, InputRegisters),
                68 => ReadWords(request, InputRegistersInternal),
                5 => WriteCoil(request, Coils),
                69 => WriteCoil(request, CoilsInternal),
                6 => WriteRegister(request, HoldingRegisters),
                70 => WriteRegister(request, HoldingRegistersInternal),
                71 => WriteBits(request, CoilsInternal),
                16 => WriteWords(request, HoldingRegisters),
                72 => WriteWords(request, HoldingRegistersInternal),
                100 => SendToSensor(request),
                _ => null,
            };
        }

        private static byte[] ReadBits(byte[] request, bool[] table)
        {
            int offset = Word(request, 2), count = Word(request, 4);
            if (offset + count > table.Length)
            {
                return null;
            }
            byte[] reply = Reply(request, 1 + (count + 7) / 8);
            reply[2] = (byte)((count + 7) / 8);
            for (int i = 0; i < count; i++)
            {
                if (table[offset + i])
                {
                    reply[3 + i / 8] |= (byte)(1 << (i % 8));
                }
            }
            return reply;
        }

        private static byte[] ReadWords(byte[] request, ushort[] table)
        {
            int offset = Word(request, 2), count = Word(request, 4);
            if (offset + count > table.Length)
            {
                return null;
            }
            byte[] reply = Reply(request, 1 + 2 * count);
            reply[2] = (byte)(2 * count);
            for (int i = 0; i < count; i++)
            {
                PutWord(reply, 3 + 2 * i, table[offset + i]);
            }
            return reply;
        }

        /// <summary>
        /// Function 5 or 69: the value is 0xFF00 for on and 0x0000 for off; the request is echoed.
        /// </summary>
        private static byte[] WriteCoil(byte[] request, bool[] table)
        {
            int offset = Word(request, 2), value = Word(request, 4);
            if (offset >= table.Length || (value != 0xFF00 && value != 0))
            {
                return null;
            }
            table[offset] = value == 0xFF00;
            return request;
        }

        private static byte[] WriteRegister(byte[] request, ushort[] table)
        {
            int offset = Word(request, 2);
            if (offset >= table.Length)
            {
                return null;
            }
            table[offset] = Word(request, 4);
            return request;
        }

        /// <summary>
        /// Function 71: [offset][count][byteCount][bits, low bit first]; the reply is [offset][count].
        /// </summary>
        private static byte[] WriteBits(byte[] request, bool[] table)
        {
            int offset = Word(request, 2), count = Word(request, 4);
            if (offset + count > table.Length || request[6] != (count + 7) / 8)
            {
                return null;
            }
            for (int i = 0; i < count; i++)
            {
                table[offset + i] = (request[7 + i / 8] & (1 << (i % 8))) != 0;
            }
            return WriteReply(request);
        }

        /// <summary>
        /// Function 16 or 72: [offset][count][byteCount][words]; the reply is [offset][count].
        /// </summary>
        private static byte[] WriteWords(byte[] request, ushort[] table)
        {
            int offset = Word(request, 2), count = Word(request, 4);
            if (offset + count > table.Length || request[6] != 2 * count)
            {
                return null;
            }
            for (int i = 0; i < count; i++)
            {
                table[offset + i] = Word(request, 7 + 2 * i);
            }
            return WriteReply(request);
        }

        private static byte[] WriteReply(byte[] request)
        {
            byte[] reply = Reply(request, 4);
            Array.Copy(request, 2, reply, 2, 4);
            return reply;
        }

        /// <summary>
        /// Function 100: [MEI type 1][n][n bytes of sensor frame]; the reply is [1][m][m bytes of the
        /// sensor's reply], or exception code 0x0B when the sensor gives no answer.
        /// </summary>
        private byte[] SendToSensor(byte[] request)
        {
            byte[] answer = Sensor(request[4..^2]);
            if (answer == null)
            {
                return new byte[] { request[0], 100 | 0x80, 0x0B, 0, 0 };
            }
            byte[] reply = Reply(request, 2 + answer.Length);
            reply[2] = 1;
            reply[3] = (byte)answer.Length;
            answer.CopyTo(reply, 4);
            return reply;
        }

        /// <summary>
        /// The sensor's reply to one frame, or null when it gives no answer.
        /// </summary>
        private byte[] Sensor(byte[] frame)
        {
            if (frame.Length < 2 || frame[0] != SensorAddress)
            {
                return null;
            }
            switch (frame[1])
            {
                case 1:
                    return ReadSensor(frame, FRomInRam);
                case 2:
                    return ReadSensor(frame, FRomInFlash);
                case 3:
                    return ReadSensor(frame, FRomDefaults);
                case 4:
                    return ReadSensor(frame, SRam);
                case 5:
                    return WriteSensor(frame, FRomInRam);
                case 6:
                    return WriteSensor(frame, SRam);
                case 7:
                    FRomInRam.CopyTo(FRomInFlash, 0);
                    return new byte[0];
                case 8:
                    FRomDefaults.CopyTo(FRomInRam, 0);
                    return frame[..2];
                case 9:
                    FRomInFlash.CopyTo(FRomInRam, 0);
                    Array.Clear(SRam);
                    return new byte[0];
                default:
                    return null;
            }
        }

        /// <summary>
        /// [address][command][start][count: 1 byte]; the reply repeats it, then count words.
        /// </summary>
        private static byte[] ReadSensor(byte[] frame, ushort[] table)
        {
            if (frame.Length != 5 || Word(frame, 2) + frame[4] > table.Length)
            {
                return null;
            }
            int start = Word(frame, 2), count = frame[4];
            byte[] reply = new byte[5 + 2 * count];
            Array.Copy(frame, reply, 5);
            for (int i = 0; i < count; i++)
            {
                PutWord(reply, 5 + 2 * i, table[start + i]);
            }
            return reply;
        }

        /// <summary>
        /// [address][command][n][n x (address, value)]; the reply is [address][command][n].
        /// </summary>
        private static byte[] WriteSensor(byte[] frame, ushort[] table)
        {
            int count = frame.Length < 3 ? 0 : frame[2];
            if (frame.Length != 3 + 4 * count || Enumerable.Range(0, count).Any(i => Word(frame, 3 + 4 * i) >= table.Length))
            {
                return null;
            }
            for (int i = 0; i < count; i++)
            {
                table[Word(frame, 3 + 4 * i)] = Word(frame, 5 + 4 * i);
            }
            return frame[..3];
        }

        /// <summary>
        /// A reply frame [slave][function][dataLength bytes][CRC] with the request's header.
        /// </summary>
        private static byte[] Reply(byte[] request, int dataLength)
        {
            byte[] reply = new byte[dataLength + 4];
            reply[0] = request[0];
            reply[1] = request[1];
            return reply;
        }

        private static ushort Word(byte[] bytes, int index) => (ushort)(bytes[index] << 8 | bytes[index + 1]);

        private static void PutWord(byte[] bytes, int index, ushort value)
        {
            bytes[index] = (byte)(value >> 8);
            bytes[index + 1] = (byte)value;
        }
    }
}
