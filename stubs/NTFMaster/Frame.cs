// Replacement for the flow sensor's protocol library: builds the sensor's request frames and
// checks its replies. Frames are [address][command][data], words big-endian.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NTFMaster.Registers;

namespace NTFMaster.Frame
{
    /// <summary>
    /// Builds requests; where the sensor answers, responseLength is the length of its reply.
    /// </summary>
    public static class RequestGenerator
    {
        public static byte[] GenerateReadFRom(byte address, FRomRegisterName start, ushort count, out ushort responseLength)
            => GenerateRead(address, 1, (ushort)start, count, out responseLength);

        public static byte[] GenerateReadFRomInFlash(byte address, FRomRegisterName start, ushort count, out ushort responseLength)
            => GenerateRead(address, 2, (ushort)start, count, out responseLength);

        public static byte[] GenerateReadFRomInDefault(byte address, FRomRegisterName start, ushort count, out ushort responseLength)
            => GenerateRead(address, 3, (ushort)start, count, out responseLength);

        public static byte[] GenerateReadSRam(byte address, SRamRegisterName start, ushort count, out ushort responseLength)
            => GenerateRead(address, 4, (ushort)start, count, out responseLength);

        public static byte[] GenerateWriteFRom(byte address, IReadOnlyList<Register> registers, out ushort responseLength)
            => GenerateWrite(address, 5, registers, out responseLength);

        public static byte[] GenerateWriteSRam(byte address, IReadOnlyList<Register> registers, out ushort responseLength)
            => GenerateWrite(address, 6, registers, out responseLength);

        /// <summary>
        /// Copies the FROM in RAM to flash; the sensor sends no reply.
        /// </summary>
        public static byte[] GenerateCopyFRomToFlash(byte address) => new byte[] { address, 7 };

        /// <summary>
        /// Copies the factory defaults to the FROM in RAM; the reply is [address][8].
        /// </summary>
        public static byte[] GenerateCopyFRomFromDefault(byte address, out ushort responseLength)
        {
            responseLength = 2;
            return new byte[] { address, 8 };
        }

        /// <summary>
        /// Resets the sensor; it sends no reply.
        /// </summary>
        public static byte[] GenerateSystemReset(byte address) => new byte[] { address, 9 };

        /// <summary>
        /// [address][command][start][count: 1 byte]; the reply repeats it, then count words.
        /// </summary>
        private static byte[] GenerateRead(byte address, byte command, ushort start, ushort count, out ushort responseLength)
        {
            responseLength = (ushort)(5 + 2 * count);
            return new byte[] { address, command, (byte)(start >> 8), (byte)start, (byte)count };
        }

        /// <summary>
        /// [address][command][n][n x (address, value)]; the reply is [address][command][n].
        /// </summary>
        private static byte[] GenerateWrite(byte address, byte command, IReadOnlyList<Register> registers, out ushort responseLength)
        {
            responseLength = 3;
            byte[] request = new byte[3 + 4 * registers.Count];
            request[0] = address;
            request[1] = command;
            request[2] = (byte)registers.Count;
            for (int i = 0; i < registers.Count; i++)
            {
                request[3 + 4 * i] = (byte)(registers[i].Address >> 8);
                request[4 + 4 * i] = (byte)registers[i].Address;
                request[5 + 4 * i] = (byte)(registers[i].Value >> 8);
                request[6 + 4 * i] = (byte)registers[i].Value;
            }
            return request;
        }
    }

    /// <summary>
    /// Checks each reply against its request and the sensor address.
    /// </summary>
    public static class ResponseParser
    {
        public static Register[] ParseReadFROMsInRAM(byte[] request, byte[] response, byte address) => ParseRead(request, response, address);

        public static Register[] ParseReadFROMsInROM(byte[] request, byte[] response, byte address) => ParseRead(request, response, address);

        public static Register[] ParseReadFROMsInFactorySettings(byte[] request, byte[] response, byte address) => ParseRead(request, response, address);

        public static Register[] ParseReadSRAM(byte[] request, byte[] response, byte address) => ParseRead(request, response, address);

        public static bool ParseWriteFROMsInRAM(byte[] request, byte[] response, byte address) => ParseWrite(request, response, address);

        public static bool ParseWriteSRAMs(byte[] request, byte[] response, byte address) => ParseWrite(request, response, address);

        /// <summary>
        /// Gives Register(start + i, word i) for each word of a reply that matches its request,
        /// and throws InvalidDataException for any other.
        /// </summary>
        private static Register[] ParseRead(byte[] request, byte[] response, byte address)
        {
            int count = request[4];
            if (response.Length != 5 + 2 * count || response[0] != address || !response.Take(5).SequenceEqual(request))
            {
                throw new InvalidDataException("The sensor's reply does not match the read request.");
            }
            ushort start = (ushort)(request[2] << 8 | request[3]);
            Register[] registers = new Register[count];
            for (int i = 0; i < count; i++)
            {
                registers[i] = new Register((ushort)(start + i), (ushort)(response[5 + 2 * i] << 8 | response[6 + 2 * i]));
            }
            return registers;
        }

        /// <summary>
        /// True only when the reply is the request's [address][command][n].
        /// </summary>
        private static bool ParseWrite(byte[] request, byte[] response, byte address)
        {
            return response.Length == 3 && response[0] == address && response.SequenceEqual(request.Take(3));
        }
    }
}
