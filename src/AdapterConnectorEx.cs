/*
 * Extends the adapter connector with two kinds of traffic over the same Modbus master that the
 * base constructor creates. Vendor function codes 65 to 72 reach the adapter's internal coils,
 * discrete inputs and registers through ReadBits, WriteBits, ReadUshorts and WriteUshorts, with
 * counts taken from the DataModel enums. Function code 100 carries frames built by
 * RequestGenerator to an NTF device addressed by ntfSlaveAddress behind the adapter addressed by
 * slave. SendEncapsulatedCode wraps and unwraps those frames, and ResponseParser decodes the
 * result. The bulk helpers split whole-table FROM reads into chunks of at most 40 and write the
 * FROM table one register per request, with retries.
 */
using NTFMaster.Common;
using NTFMaster.Frame;
using NTFMaster.Registers;
using System.IO.Ports;

namespace Adapter.AdapterConnector
{
    using ModbusMaster;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Adapter.AdapterConnector.DataModel;

    /// <summary>
    /// Adds no state of its own. Every method goes through the inherited modbus master, so the port
    /// is opened, closed and checked with the base class methods.
    /// </summary>
    public class AdapterConnectorEx : AdapterConnector
    {

        #region Function code

        /// <summary>
        /// These codes are passed as the function code argument of the master's generic ReadBits,
        /// ReadUshorts, WriteBits and WriteUshorts calls, in place of the standard codes the base
        /// class relies on.
        /// </summary>
        public const byte ReadCoilsInternal = 65;
        public const byte ReadDiscreteInputsInternal = 66;
        public const byte ReadHoldingRegistersInternal = 67;
        public const byte ReadInputRegistersInternal = 68;

        public const byte WriteSingleCoilInternal = 69;
        public const byte WriteSingleRegisterInternal = 70;
        public const byte WriteMultipleCoilsInternal = 71;
        public const byte WriteMultipleRegistersInternal = 72;

        /// <summary>
        /// Function code under which SendEncapsulatedCode sends every NTF request.
        /// </summary>
        public const byte FuncCodeSendEncapsulatedCode = 100;

        #endregion

        #region const parameter

        /// <summary>
        /// Written as the first byte of each encapsulated request, ahead of the length byte.
        /// </summary>
        public const byte MEIType = 0x1;
        /// <summary>
        /// Number of consecutive SRAM registers that ReadDTFAlarms reads, starting at DTFalarm.
        /// </summary>
        public const byte DTFAlarmLength = 8;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="port">serial port</param>
        /// <param name="isStandardPort">is standard port?
        /// use StandardModbusRtuMaster class if true.
        /// use FTDIModbusRtuMaster class if false.</param>
        public AdapterConnectorEx(SerialPort port, bool isStandardPort) : base(port, isStandardPort)
        {
            
        }


        #region Use adapter original protocol

        #region internal registers

        /// <summary>
        /// Converts the Read Coil(s) to ModbusMaster.ModbusRtuMaster.ReadBits
        /// </summary>
        /// <param name="address">slave address</param>
        /// <returns></returns>
        public bool[] GetCoilsInternals(byte address)
        {
            // Reads the whole internal coil table from offset 0. Its size is the number of
            // CoilInternal members, which is one, so one coil is read.
            ushort coilOffset = 0;
            ushort coilCount = (ushort)Enum.GetValues(typeof(CoilInternal)).Length;
            return modbus.ReadBits(address, ReadCoilsInternal, coilOffset, coilCount);
        }

        /// <summary>
        /// Converts the Preset Multiple Coils to ModbusMaster.ModbusRtuMaster.WriteBits.
        /// </summary>
        /// <param name="address">slave address</param>
        /// <param name="values">coil value</param>
        public void SetCoilsInternal(byte address, bool[] values)
        {
            // Only a full-table write is sent. An array of any other length returns silently,
            // without sending anything and without an error.
            int coilInternalCount = Enum.GetValues(typeof(CoilInternal)).Length;
            if (values.Length == coilInternalCount)
            {
                ushort outputAddress = 0;
                modbus.WriteBits(address, WriteMultipleCoilsInternal, outputAddress, values);
            }
        }

        /// <summary>
        /// Converts the Read Discret Input(s) to ModbusMaster.ModbusRtuMaster.ReadBits.
        /// </summary>
        /// <param name="address">slave address</param>
        /// <returns>coil value</returns>
        public bool[] GetDiscreteInputsInternal(byte address)
        {
            // Reads every discrete input from offset 0, using the count of DiscreteInputInternal
            // members, which is one.
            ushort discreteInputOffset = 0;
            ushort discreteInputCount = (ushort)Enum.GetValues(typeof(DiscreteInputInternal)).Length;
            return modbus.ReadBits(address, ReadDiscreteInputsInternal, discreteInputOffset, discreteInputCount);
        }

        /// <summary>
        /// Converts the Read Holding Register(s) to ModbusMaster.ModbusRtuMaster.ReadUshorts.
        /// </summary>
        /// <param name="address">slave address</param>
        /// <returns>register value</returns>
        public ushort[] GetHoldingRegistersInternal(byte address)
        {
            // Reads holding registers 0 through 9 in one request, one for each of the ten
            // HoldingRegisterInternal members, so the result index matches the enum value.
            ushort holdingRegisterOffset = 0;
            ushort holdingRegisterCount = (ushort)Enum.GetValues(typeof(HoldingRegisterInternal)).Length;
            return modbus.ReadUshorts(address, ReadHoldingRegistersInternal, holdingRegisterOffset, holdingRegisterCount);
        }

        /// <summary>
        /// Converts the Preset Multiple Registers to ModbusMaster.ModbusRtuMaster.WriteUshorts.
        /// </summary>
        /// <param name="address">slave address</param>
        /// <param name="values">register value</param>
        public void SetHoldingRegistersInternal(byte address, ushort[] values)
        {
            // Follows the same full-table rule as SetCoilsInternal. values must hold exactly ten
            // entries, one per HoldingRegisterInternal member, or nothing is written.
            ushort holdingRegisterCount = (ushort)Enum.GetValues(typeof(HoldingRegisterInternal)).Length;
            if (values.Length == holdingRegisterCount)
            {
                ushort outputAddress = 0;
                modbus.WriteUshorts(address, WriteMultipleRegistersInternal, outputAddress, values);
            }
        }

        /// <summary>
        /// Converts the Read Input Register(s) to ModbusMaster.ModbusRtuMaster.ReadUshorts.
        /// </summary>
        /// <param name="address">sleve address</param>
        /// <returns>register value</returns>
        public ushort[] GetInputeRegistersInternal(byte address)
        {
            // Reads input registers from offset 0 for the three InputRegisterInternal members, so
            // result[1] is AnalogMeasurement and result[2] is RawDigitalMeasurement.
            ushort inputRegisterOffset = 0;
            ushort inputRegisterCount = (ushort)Enum.GetValues(typeof(InputRegisterInternal)).Length;
            return modbus.ReadUshorts(address, ReadInputRegistersInternal, inputRegisterOffset, inputRegisterCount);
        }

        /// <summary>
        /// Element 0 is constant A from offset 6 and element 1 is constant B from offset 7, the
        /// same order in which SetCurrentConts writes them.
        /// </summary>
        public ushort[] GetCurrentConsts(byte address)
        {
            // The two registers read are CURRENT_CONSTA and CURRENT_CONSTB.
            ushort coefficientOffset = (ushort)HoldingRegisterInternal.CURRENT_CONSTA;
            return modbus.ReadUshorts(address, ReadHoldingRegistersInternal, coefficientOffset, 2);
        }

        /// <summary>
        /// Writes both constants in one multiple-register request starting at offset 6, so A lands
        /// in register 6 and B in register 7.
        /// </summary>
        public void SetCurrentConts(byte address, ushort constA, ushort constB)
        {
            ushort coefficientOffset = (ushort)HoldingRegisterInternal.CURRENT_CONSTA;
            modbus.WriteUshorts(address, WriteMultipleRegistersInternal, coefficientOffset, new ushort[] { constA, constB, });
        }

        /// <summary>
        /// Writes year, month and number to offsets 2, 3 and 4 (SERIAL_YEAR, SERIAL_MONTH,
        /// SERIAL_NO) in one request, so the array order must match that register order.
        /// </summary>
        public void SetSerialNo(byte address, ushort year, ushort month, ushort number)
        {
            ushort serialOffset = (ushort)HoldingRegisterInternal.SERIAL_YEAR;
            modbus.WriteUshorts(address, WriteMultipleRegistersInternal, serialOffset, new ushort[] { year, month, number, });
        }

        /// <summary>
        /// Starts at the same SERIAL_YEAR offset as SetSerialNo but sends only two values, year to
        /// offset 2 and month to offset 3, and sends nothing for offset 4.
        /// </summary>
        public void SetLotNo(byte address, ushort year, ushort month)
        {
            ushort serialOffset = (ushort)HoldingRegisterInternal.SERIAL_YEAR;
            modbus.WriteUshorts(address, WriteMultipleRegistersInternal, serialOffset, new ushort[] { year, month, });
        }


        #endregion

        #region NTF register

        /// <summary>
        /// Wraps an NTF frame for function code 100 and returns only the NTF payload of the reply.
        /// encapsulatedResponseLength is the payload size the caller expects. Two is added for the
        /// header so the master reads the full reply, then Skip and Take cut off the header and
        /// trim the result to that size. For example, a 5-byte request becomes 7 bytes starting
        /// with MEIType and 5, and an expected 12-byte payload is read as 14 bytes.
        /// </summary>
        public byte[] SendEncapsulatedCode(byte slave, byte[] encapsulatedCodes, ushort encapsulatedResponseLength)
        {
            // The layout is [MEIType][payload length][payload], which accounts for the two extra
            // bytes.
            byte[] sendEncapsulatedCode = new byte[encapsulatedCodes.Length + 2];
            sendEncapsulatedCode[0] = MEIType;
            sendEncapsulatedCode[1] = (byte)encapsulatedCodes.Length; //can send encapsulated code length max 0xFF.
            Buffer.BlockCopy(encapsulatedCodes, 0, sendEncapsulatedCode, 2, encapsulatedCodes.Length);

            try
            {
                //  NTF adapter send [MEI Type-1byte] + [MEI length-1byte] + [MEI data -?byte]
                //  MEI length is 1byte only. therefore, MEI data length can send only under 0xFF.
                //  response whole length is 2byte + [MEI length-1byte] + [MEI data -?byte]
                //  if response shortie then MEI response data length, slave return exception code.

                return modbus
                    .SendBytes(
                        slave,
                        FuncCodeSendEncapsulatedCode,
                        sendEncapsulatedCode,
                        (ushort)(encapsulatedResponseLength + 2))
                    .Skip(2) //remove MEI response header.
                    .Take(encapsulatedResponseLength)
                    .ToArray();
            }
            catch (ModbusApplicationException e)
            {
                // Only exception code 0x0B becomes an NTFDataLinkException, with the Modbus
                // exception kept as its inner exception. Any other code is rethrown as is, keeping
                // its stack trace.
                switch(e.ExceptionCode)
                {
                    case 0x0B:
                        throw new NTFDataLinkException("IO failed or timeout sending frame", e);

                    default:
                        throw;
                }
            }

        }


        /// <summary>
        /// read NTF register from FROM RAM
        /// </summary>
        /// <param name="slave"></param>
        /// <param name="startRegisterName"></param>
        /// <param name="registerCount"></param>
        /// <returns>registers</returns>
        public Register[] ReadNTFFROMInRAM(byte slave, byte ntfSlaveAddress, FRomRegisterName startRegisterName, ushort registerCount)
        {
            byte[] request;
            ushort encapsulatedCodesReceiveLength;

            // Through the out parameter, the generator also reports how many payload bytes the
            // reply will carry, and SendEncapsulatedCode waits for exactly that many.
            request = RequestGenerator.GenerateReadFRom(ntfSlaveAddress, startRegisterName, registerCount, out encapsulatedCodesReceiveLength);

            byte[] response = SendEncapsulatedCode(slave, request, encapsulatedCodesReceiveLength);

            return ResponseParser.ParseReadFROMsInRAM(request, response, ntfSlaveAddress);
        }

        /// <summary>
        /// read NTF register from FROM ROM
        /// </summary>
        /// <param name="slave"></param>
        /// <param name="startRegisterName"></param>
        /// <param name="registerCount"></param>
        /// <returns>registers</returns>
        public Register[] ReadNTFFROMInROM(byte slave, byte ntfSlaveAddress, FRomRegisterName startRegisterName, ushort registerCount)
        {
            byte[] request;
            ushort encapsulatedCodesReceiveLength;

            // Takes the same three steps as ReadNTFFROMInRAM and differs only in its generator and
            // parser pair.
            request = RequestGenerator.GenerateReadFRomInFlash(ntfSlaveAddress, startRegisterName, registerCount, out encapsulatedCodesReceiveLength);

            byte[] response = SendEncapsulatedCode(slave, request, encapsulatedCodesReceiveLength);

            return ResponseParser.ParseReadFROMsInROM(request, response, ntfSlaveAddress);
        }

        /// <summary>
        /// read NTF register from FROM factory setting
        /// </summary>
        /// <param name="slave"></param>
        /// <param name="startRegisterName"></param>
        /// <param name="registerCount"></param>
        /// <returns>registers</returns>
        public Register[] ReadNTFFROMInFactorySettings(byte slave, byte ntfSlaveAddress, FRomRegisterName startRegisterName, ushort registerCount)
        {
            byte[] request;
            ushort encapsulatedCodesReceiveLength;

            // Takes the same three steps again, using the factory-settings generator and parser.
            request = RequestGenerator.GenerateReadFRomInDefault(ntfSlaveAddress, startRegisterName, registerCount, out encapsulatedCodesReceiveLength);

            byte[] response = SendEncapsulatedCode(slave, request, encapsulatedCodesReceiveLength);

            return ResponseParser.ParseReadFROMsInFactorySettings(request, response, ntfSlaveAddress);
        }

        /// <summary>
        /// read NTF register from Try Read SRAM
        /// </summary>
        /// <param name="slave"></param>
        /// <param name="startRegisterName"></param>
        /// <param name="registerCount"></param>
        /// <returns>registers</returns>
        public Register[] ReadNTFSRAM(byte slave, byte ntfSlaveAddress, SRamRegisterName startRegisterName, ushort registerCount)
        {
            byte[] request;
            ushort encapsulatedCodesReceiveLength;

            // Takes the same three steps, addressing the SRAM table by SRamRegisterName.
            request = RequestGenerator.GenerateReadSRam(ntfSlaveAddress, startRegisterName, registerCount, out encapsulatedCodesReceiveLength);

            byte[] response = SendEncapsulatedCode(slave, request, encapsulatedCodesReceiveLength);
            
            return ResponseParser.ParseReadSRAM(request, response, ntfSlaveAddress);
        }

        /// <summary>
        /// Try Write NTF register to FROM RAM
        /// </summary>
        /// <param name="slave"></param>
        /// <param name="FRomRegistersList"></param>
        /// <returns>Success</returns>
        public bool WriteNTFFROMInRAM(byte slave, byte ntfSlaveAddress, IReadOnlyList<Register> FRomRegistersList)
        {
            byte[] request;
            ushort encapsulatedCodesReceiveLength;

            // The registers to write travel inside the request. The returned bool comes from
            // ParseWriteFROMsInRAM, while transport failures and Modbus exceptions still propagate
            // as exceptions.
            request = RequestGenerator.GenerateWriteFRom(ntfSlaveAddress, FRomRegistersList, out encapsulatedCodesReceiveLength);

            byte[] response = SendEncapsulatedCode(slave, request, encapsulatedCodesReceiveLength);

            return ResponseParser.ParseWriteFROMsInRAM(request, response, ntfSlaveAddress);
        }

        /// <summary>
        /// Try Write NTF register to SRAM
        /// </summary>
        /// <param name="slave"></param>
        /// <param name="sramRegisterList"></param>
        /// <returns>Success</returns>
        public bool WriteNTFSRAM(byte slave, byte ntfSlaveAddress, IReadOnlyList<Register> sramRegisterList)
        {
            byte[] request;
            ushort encapsulatedCodesReceiveLength;

            // Follows the same pattern as WriteNTFFROMInRAM, with the SRAM generator and parser.
            request = RequestGenerator.GenerateWriteSRam(ntfSlaveAddress, sramRegisterList, out encapsulatedCodesReceiveLength);

            byte[] response = SendEncapsulatedCode(slave, request, encapsulatedCodesReceiveLength);

            return ResponseParser.ParseWriteSRAMs(request, response, ntfSlaveAddress);
        }

        public byte[] CopyNTFFROMtoROM(byte slave, byte ntfSlaveAddress)
        {
            byte[] request = RequestGenerator.GenerateCopyFRomToFlash(ntfSlaveAddress);

            // Passes 0 as the expected payload length, so only the two-byte header is read and the
            // returned array is empty after trimming.
            return SendEncapsulatedCode(slave, request, 0);
        }
        
        public byte[] CopyNTFFROMFromDefault(byte slave, byte ntfSlaveAddress)
        {
            byte[] request;
            ushort encapsulatedCodesReceiveLength;

            // Unlike the copy to ROM, this request's reply length is reported by the generator,
            // and the payload is returned to the caller without parsing.
            request = RequestGenerator.GenerateCopyFRomFromDefault(ntfSlaveAddress, out encapsulatedCodesReceiveLength);

            return SendEncapsulatedCode(slave, request, encapsulatedCodesReceiveLength);
        }

        public byte[] ResetNTF(byte slave, byte ntfSlaveAddress)
        {
            byte[] request = RequestGenerator.GenerateSystemReset(ntfSlaveAddress);

            // Like CopyNTFFROMtoROM, this expects no payload and returns an empty array when the
            // call succeeds.
            return SendEncapsulatedCode(slave, request, 0);
        }

        #region from Ram/Flash/Factory settings

        /// <summary>
        /// read All NTF register from FROM RAM
        /// </summary>
        /// <param name="slave"></param>
        /// <returns>registers</returns>
        public Register[] ReadAllNTFFROMInRAM(byte slave, byte ntfSlaveAddress ,int sleepTime = 100)
        {
            // Reads registers 0 to 39, then 40 to 79, then 80 through the last FRomRegisterName,
            // in three requests of at most 40 registers each, pausing sleepTime milliseconds
            // between requests. With 95 names, for example, the last read would cover 15
            // registers. More than 80 names are required, because a smaller count makes the ushort
            // cast wrap to a huge value.
            Register[] registers_0 = ReadNTFFROMInRAM(
                slave,
                ntfSlaveAddress,
                (FRomRegisterName)0,
                40
                );

            Thread.Sleep(sleepTime);

            Register[] registers_40 = ReadNTFFROMInRAM(
                slave,
                ntfSlaveAddress,
                (FRomRegisterName)40,
                40
                );

            Thread.Sleep(sleepTime);

            Register[] registers_80 = ReadNTFFROMInRAM(
                slave,
                ntfSlaveAddress,
                (FRomRegisterName)80,
                (ushort)(Enum.GetNames(typeof(FRomRegisterName)).Length - 80)
                );

            // Concatenation keeps request order, so as long as each parser returns its registers
            // in order, index i of the result is register i.
            return
                registers_0
                .Concat(registers_40)
                .Concat(registers_80)
                .ToArray();
        }

        /// <summary>
        /// read All NTF register from FROM ROM
        /// </summary>
        /// <param name="slave"></param>
        /// <returns>registers</returns>
        public Register[] ReadAllNTFFROMInROM(byte slave, byte ntfSlaveAddress, int sleepTime = 100)
        {
            // Uses the same three-chunk split and pauses as ReadAllNTFFROMInRAM, reading through
            // ReadNTFFROMInROM instead.
            Register[] registers_0 = ReadNTFFROMInROM(
                slave,
                ntfSlaveAddress,
                (FRomRegisterName)0,
                40
                );

            Thread.Sleep(sleepTime);

            Register[] registers_40 = ReadNTFFROMInROM(
                slave,
                ntfSlaveAddress,
                (FRomRegisterName)40,
                40
                );

            Thread.Sleep(sleepTime);

            Register[] registers_80 = ReadNTFFROMInROM(
                slave,
                ntfSlaveAddress,
                (FRomRegisterName)80,
                (ushort)(Enum.GetNames(typeof(FRomRegisterName)).Length - 80)
                );

            return
                registers_0
                .Concat(registers_40)
                .Concat(registers_80)
                .ToArray();
        }

        #endregion

        #region from Write FROM RAM

        /// <summary>
        /// Try Write All NTF register to FROM RAM
        /// </summary>
        /// <param name="slave"></param>
        /// <param name="registers"></param>
        /// <returns></returns>
        public bool WriteAllNTFFROMInRAM(byte slave, byte ntfSlaveAddress, Register[] registers, int sleepTime = 1)
        {
            // The number of register names; the loop writes every one of them.
            int registerLength = Enum.GetNames(typeof(FRomRegisterName)).Length;
            // Each request carries one register. The loop index advances by one on each pass, so
            // the batch size must stay 1 unless the loop step changes with it, because a larger
            // value would resend overlapping registers.
            int packetLength = 1; // it mean batches
            // The input must cover the whole table, one Register per FRomRegisterName name, or the
            // method returns false before sending anything.
            if (registers.Length != registerLength)
            {
                return false;
            }

            for (int i = 0; i < registerLength; i++)
            {

                // Holds the remaining register count, clamped to the batch size, so with a batch
                // of 1 it is always 1.
                int length = registerLength - i;

                length = Math.Min(length, packetLength);

                // Each register gets up to three attempts. An exception on attempt 0 or 1 retries
                // the same register, and on attempt 2 it is rethrown, abandoning the remaining
                // registers. A false reply is not retried: it ends the whole write with false, and
                // the registers already written stay written.
                for (int retry = 0; retry < 3; retry++)
                {
                    try
                    {
                        if (!WriteNTFFROMInRAM(slave, ntfSlaveAddress, registers.Skip(i).Take(length).ToList()))
                        {
                            return false;
                        }
                    }
                    catch (Exception e)
                    {
                        if (retry != 2)
                        {
                            continue;
                        }
                        throw e;
                    }
                    // Reached only after a write returned true, so the loop moves on to the next
                    // register.
                    break;
                }
            }
            return true;
        }

        #endregion

        #region from Read SRAM

        /// <summary>
        /// read All NTF register from SRAM
        /// </summary>
        /// <param name="slave"></param>
        /// <returns>registers</returns>
        public Register[] ReadAllNTFSRAM(byte slave, byte ntfSlaveAddress)
        {
            // Reads the whole SRAM table in a single request starting at 0, unlike the chunked
            // FROM reads.
            return ReadNTFSRAM(
                slave,
                ntfSlaveAddress,
                (SRamRegisterName)0,
                (ushort)Enum.GetNames(typeof(SRamRegisterName)).Length
                );
        }

        #endregion

        #region FlowMoveAverage

        /// <summary>
        /// The FlowMoveAverage, CorrectionSpan and DrugConv read helpers each read one register
        /// starting at that name and return element 0, so an empty parse result throws
        /// IndexOutOfRangeException.
        /// </summary>
        public Register ReadNTFFlowMoveAverageByFROMInRAM(byte slave, byte ntfSlaveAddress)
        {
            return ReadNTFFROMInRAM(
                slave,
                ntfSlaveAddress,
                FRomRegisterName.FlowMoveAverage,
                1
                )
                [0];
        }

        public Register ReadNTFFlowMoveAverageByFROMInROM(byte slave, byte ntfSlaveAddress)
        {
            return ReadNTFFROMInROM(
                slave,
                ntfSlaveAddress,
                FRomRegisterName.FlowMoveAverage,
                1
                )
                [0];
        }

        /// <summary>
        /// Writes the given register on its own to FROM RAM. The target register comes from the
        /// Register object itself, not from this method, so whatever register is passed in gets
        /// written.
        /// </summary>
        public bool WriteNTFFlowMoveAverageToFROMInRAM(byte slave, byte ntfSlaveAddress, Register register)
        {
            return WriteNTFFROMInRAM(
                slave,
                ntfSlaveAddress,
                new Register[] { register, }
                );
        }

        #endregion

        #region CorrectionSpan

        public Register ReadNTFCorrectionSpanByFROMInRAM(byte slave, byte ntfSlaveAddress)
        {
            return ReadNTFFROMInRAM(
                slave,
                ntfSlaveAddress,
                FRomRegisterName.CorrectionSpan,
                1
                )
                [0];
        }

        public Register ReadNTFCorrectionSpanByFROMInROM(byte slave, byte ntfSlaveAddress)
        {
            return ReadNTFFROMInROM(
                slave,
                ntfSlaveAddress,
                FRomRegisterName.CorrectionSpan,
                1
                )
                [0];
        }

        /// <summary>
        /// Works like WriteNTFFlowMoveAverageToFROMInRAM: the target is whatever register is passed
        /// in.
        /// </summary>
        public bool WriteNTFCorrectionSpanToFROMInRAM(byte slave, byte ntfSlaveAddress, Register register)
        {
            return WriteNTFFROMInRAM(
                slave,
                ntfSlaveAddress,
                new Register[] { register, }
                );
        }
        #endregion

        #region DrugConv

        public Register ReadNTFDrugConvByFROMInRAM(byte slave, byte ntfSlaveAddress)
        {
            return ReadNTFFROMInRAM(
                slave,
                ntfSlaveAddress,
                FRomRegisterName.DrugConv,
                1
                )
                [0];
        }

        public Register ReadNTFDrugConvByFROMInROM(byte slave, byte ntfSlaveAddress)
        {
            return ReadNTFFROMInROM(
                slave,
                ntfSlaveAddress,
                FRomRegisterName.DrugConv,
                1
                )
                [0];
        }

        /// <summary>
        /// The target is again whatever register is passed in.
        /// </summary>
        public bool WriteNTFDrugConvToFROMInRAM(byte slave, byte ntfSlaveAddress, Register register)
        {
            return WriteNTFFROMInRAM(
                slave,
                ntfSlaveAddress,
                new Register[] { register, }
                );
        }
        #endregion


        #region  DTf
        /// <summary>
        /// Reads DTFAlarmLength (8) consecutive SRAM registers starting at DTFalarm in one request.
        /// </summary>
        public Register[] ReadDTFAlarms(byte slave, byte ntfSlaveAddress)
        {
            return ReadNTFSRAM(
                slave,
                ntfSlaveAddress,
                SRamRegisterName.DTFalarm,
                DTFAlarmLength
                    );
        }
        #endregion
        #endregion

        #endregion
    }
}
