using System;
using System.IO.Ports;
using System.Linq;
using AdapterDevice;
using ModbusMaster;
using NTFMaster.Common;
using NTFMaster.Registers;
using Xunit;

namespace Adapter.AdapterConnector.Tests
{
    /// <summary>
    /// One test a job of the library, through AdapterConnectorEx on a SerialPort opened on the
    /// device stand-in's pseudo-terminal.
    /// </summary>
    public class JobTests : IClassFixture<AdapterStandIn>, IDisposable
    {
        /// <summary>
        /// Adapter address passed as the first argument of every connector call.
        /// </summary>
        private const byte Slave = 1;
        /// <summary>
        /// Sensor address behind the adapter; it also comes back as the first byte of encapsulated
        /// replies.
        /// </summary>
        private const byte Sensor = 2;

        /// <summary>
        /// Shared fixture, so register state persists from test to test.
        /// </summary>
        private readonly AdapterStandIn device;
        private AdapterConnectorEx adapter;

        public JobTests(AdapterStandIn device)
        {
            this.device = device;
        }

        /// <summary>
        /// Opened with the standard port kind on first use only; a test that never touches Adapter
        /// leaves the field null and Dispose does nothing.
        /// </summary>
        private AdapterConnectorEx Adapter => adapter ??= Connect(true);

        private AdapterConnectorEx Connect(bool isStandardPort)
        {
            // A 2000 ms ReadTimeout makes a missing reply end in a timeout rather than a hang.
            AdapterConnectorEx connector = new AdapterConnectorEx(new SerialPort(device.PortName, 9600) { ReadTimeout = 2000 }, isStandardPort);
            connector.Open();
            return connector;
        }

        public void Dispose() => adapter?.Close();

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Job01_ConnectsWithEitherPortKind(bool isStandardPort)
        {
            // Uses its own connector rather than Adapter, so both port kinds are opened fresh and
            // closed here.
            AdapterConnectorEx connector = Connect(isStandardPort);
            Assert.True(connector.IsOpen());
            device.InputRegisters[5] = 0x0A0D;
            // Register 5 of the input table holds the current measurement, as Job05 also relies
            // on.
            Assert.Equal(0x0A0D, connector.GetCurrentMeasurement(Slave));
            connector.Close();
            Assert.False(connector.IsOpen());
        }

        [Fact]
        public void Job02_ZeroAdjustSetsAndClearsTheCoil()
        {
            // Called without the flag, ZeroAdjust sets coil 0; Job02 then clears it by passing
            // false.
            Adapter.ZeroAdjust(Slave);
            Assert.True(device.Coils[0]);
            Assert.Equal(new[] { true }, Adapter.GetCoils(Slave));
            Adapter.ZeroAdjust(Slave, false);
            Assert.False(device.Coils[0]);
            Assert.Equal(new[] { false }, Adapter.GetCoils(Slave));
        }

        [Fact]
        public void Job03_SensorTypeAndHoldingRegisters()
        {
            // The sensor type lands in holding register 0.
            Adapter.SetSensorType(Slave, 0x1311);
            Assert.Equal(0x1311, device.HoldingRegisters[0]);
            Adapter.SetHoldingRegisters(Slave, new ushort[] { 0xFF0A });
            Assert.Equal(new ushort[] { 0xFF0A }, Adapter.GetHoldingRegisters(Slave));
        }

        [Fact]
        public void Job04_StatusWordsAreReadAndDecoded()
        {
            ushort[] words = { 0x0001, 0x0030, 0x0006, 4, 5, 6 };
            // GetInputRegisters must return exactly these six words for the equality to hold. Word
            // 0 is ERROR, word 1 WARN and word 2 INFO.
            words.CopyTo(device.InputRegisters, 0);
            ushort[] status = Adapter.GetInputRegisters(Slave);
            Assert.Equal(words, status);
            AdapterError error = new AdapterError(status[(int)DataModel.InputRegister.ERROR]);
            // 0x0001 sets only the disconnection flag, so the word counts as an error without the
            // breakdown flag.
            Assert.True(error.IsError() && error.DetectedDisconnection && !error.DetectedBreakedown);
            Assert.Equal(AdapterError.Names.DetectedDisconnection, error.GetFirstPriorityError());
            // 0x0030 sets bits 4 and 5. The lowest of them, bit 4, gives RESERVED_4.
            Assert.Equal(AdapterWarn.Names.RESERVED_4, new AdapterWarn(status[1]).GetFirstPriorityError());
            // 0x0006 sets bits 1 and 2, so RESERVED_2 (bit 2) reads as set.
            Assert.True(new AdapterInfo(status[2]).IsInfo(AdapterInfo.Names.RESERVED_2));
        }

        [Fact]
        public void Job05_CurrentMeasurement()
        {
            device.InputRegisters[5] = 0x7F03;
            Assert.Equal(0x7F03, Adapter.GetCurrentMeasurement(Slave));
        }

        [Fact]
        public void Job06_InternalCoilsAndDiscreteInputs()
        {
            // The internal coil and discrete input tables are each read and written as one-element
            // arrays.
            Adapter.SetCoilsInternal(Slave, new[] { true });
            Assert.True(device.CoilsInternal[0]);
            Assert.Equal(new[] { true }, Adapter.GetCoilsInternals(Slave));
            device.DiscreteInputsInternal[0] = true;
            Assert.Equal(new[] { true }, Adapter.GetDiscreteInputsInternal(Slave));
        }

        [Fact]
        public void Job07_InternalRegisters()
        {
            ushort[] values = { 10, 11, 12, 13, 14, 15, 16, 17, 18, 0xFFFF };
            // The internal holding table is ten words, and all ten go out in one call.
            Adapter.SetHoldingRegistersInternal(Slave, values);
            Assert.Equal(values, device.HoldingRegistersInternal.Take(10));
            Assert.Equal(values, Adapter.GetHoldingRegistersInternal(Slave));
            new ushort[] { 0x0100, 0x0D0A, 0x1113 }.CopyTo(device.InputRegistersInternal, 0);
            Assert.Equal(new ushort[] { 0x0100, 0x0D0A, 0x1113 }, Adapter.GetInputeRegistersInternal(Slave));
        }

        [Fact]
        public void Job08_CurrentConstants()
        {
            Adapter.SetCurrentConts(Slave, 1234, 5678);
            // The two current constants occupy internal holding registers 6 and 7.
            Assert.Equal(new ushort[] { 1234, 5678 }, device.HoldingRegistersInternal[6..8]);
            Assert.Equal(new ushort[] { 1234, 5678 }, Adapter.GetCurrentConsts(Slave));
        }

        [Fact]
        public void Job09_SerialAndLotNumber()
        {
            Adapter.SetSerialNo(Slave, 2026, 12, 345);
            // The serial number fills internal holding registers 2 to 4.
            Assert.Equal(new ushort[] { 2026, 12, 345 }, Adapter.GetHoldingRegistersInternal(Slave)[2..5]);
            Adapter.SetLotNo(Slave, 2027, 1);
            // The lot number rewrites only registers 2 and 3. The third serial word, 345, stays in
            // place, which shows the write is two words wide.
            Assert.Equal(new ushort[] { 2027, 1, 345 }, Adapter.GetHoldingRegistersInternal(Slave)[2..5]);
        }

        [Fact]
        public void Job10_EncapsulatedFrameAndSilentSensor()
        {
            device.SRam[1] = 0x0A0B;
            // The reply is seven bytes long: the five request bytes echoed, then SRam[1] with its
            // high byte first.
            byte[] reply = Adapter.SendEncapsulatedCode(Slave, new byte[] { Sensor, 4, 0, 1, 1 }, 7);
            Assert.Equal(new byte[] { Sensor, 4, 0, 1, 1, 0x0A, 0x0B }, reply);

            NTFDataLinkException e = Assert.Throws<NTFDataLinkException>(
                () => Adapter.SendEncapsulatedCode(Slave, new byte[] { 3, 4, 0, 1, 1 }, 7));
            // The failure arrives wrapped in NTFDataLinkException. The inner Modbus exception
            // carries code 0x0B, the standard gateway-target-failed-to-respond code.
            Assert.Equal(0x0B, Assert.IsType<ModbusApplicationException>(e.InnerException).ExceptionCode);
        }

        [Fact]
        public void Job11_ReadSensorRegisters()
        {
            new ushort[] { 101, 102 }.CopyTo(device.FRomInRam, 10);
            new ushort[] { 201, 202 }.CopyTo(device.FRomInFlash, 10);
            new ushort[] { 301, 302 }.CopyTo(device.FRomDefaults, 10);
            new ushort[] { 401, 402 }.CopyTo(device.SRam, 3);
            // FlowMoveAverage resolves to FROM address 10 and DTFalarm3 to SRAM address 3. The
            // returned registers carry these absolute addresses, not offsets from zero.
            AssertRegisters(10, new ushort[] { 101, 102 }, Adapter.ReadNTFFROMInRAM(Slave, Sensor, FRomRegisterName.FlowMoveAverage, 2));
            AssertRegisters(10, new ushort[] { 201, 202 }, Adapter.ReadNTFFROMInROM(Slave, Sensor, FRomRegisterName.FlowMoveAverage, 2));
            AssertRegisters(10, new ushort[] { 301, 302 }, Adapter.ReadNTFFROMInFactorySettings(Slave, Sensor, FRomRegisterName.FlowMoveAverage, 2));
            AssertRegisters(3, new ushort[] { 401, 402 }, Adapter.ReadNTFSRAM(Slave, Sensor, SRamRegisterName.DTFalarm3, 2));
        }

        [Fact]
        public void Job12_WriteSensorRegisters()
        {
            // Writes non-adjacent addresses in one call, up to 99, the last cell of the
            // 100-register FROM table.
            Assert.True(Adapter.WriteNTFFROMInRAM(Slave, Sensor, new[] { new Register(20, 0x0D0A), new Register(99, 7) }));
            Assert.Equal(new ushort[] { 0x0D0A, 7 }, new[] { device.FRomInRam[20], device.FRomInRam[99] });
            Assert.True(Adapter.WriteNTFSRAM(Slave, Sensor, new[] { new Register(6, 0x1311), new Register(7, 8) }));
            Assert.Equal(new ushort[] { 0x1311, 8 }, device.SRam[6..8]);
        }

        [Fact]
        public void Job13_SensorHousekeeping()
        {
            device.FRomInRam[30] = 7;
            // Copying RAM to flash returns an empty reply and puts RAM cell 30 (7) into flash.
            Assert.Empty(Adapter.CopyNTFFROMtoROM(Slave, Sensor));
            Assert.Equal(7, device.FRomInFlash[30]);

            device.FRomDefaults[30] = 9;
            // Restoring defaults answers with the sensor address and 8, and loads default 9 into
            // RAM.
            Assert.Equal(new byte[] { Sensor, 8 }, Adapter.CopyNTFFROMFromDefault(Slave, Sensor));
            Assert.Equal(9, device.FRomInRam[30]);

            device.SRam[0] = 5;
            // This step must come after the flash copy. Reset reloads RAM from flash, so cell 30
            // goes back to 7 rather than the default 9, and it also zeroes SRam[0].
            Assert.Empty(Adapter.ResetNTF(Slave, Sensor));
            Assert.Equal(7, device.FRomInRam[30]);
            Assert.Equal(0, device.SRam[0]);
        }

        [Fact]
        public void Job14_WholeTables()
        {
            ushort[] values = Enumerable.Range(0, 100).Select(i => (ushort)(1000 + i)).ToArray();
            Assert.True(Adapter.WriteAllNTFFROMInRAM(Slave, Sensor, values.Select((v, i) => new Register((ushort)i, v)).ToArray()));
            // Equality with the whole FRomInRam array fixes the FROM table at exactly 100
            // registers.
            Assert.Equal(values, device.FRomInRam);
            AssertRegisters(0, values, Adapter.ReadAllNTFFROMInRAM(Slave, Sensor, 0));

            // The reversed copy makes flash contents differ from RAM, so a read from the wrong
            // table fails.
            ushort[] flash = values.Reverse().ToArray();
            flash.CopyTo(device.FRomInFlash, 0);
            AssertRegisters(0, flash, Adapter.ReadAllNTFFROMInROM(Slave, Sensor, 0));

            // The SRAM table holds eight registers.
            ushort[] sram = { 1, 2, 3, 4, 5, 6, 7, 8 };
            sram.CopyTo(device.SRam, 0);
            AssertRegisters(0, sram, Adapter.ReadAllNTFSRAM(Slave, Sensor));
        }

        [Fact]
        public void Job15_NamedSensorSettings()
        {
            new ushort[] { 11, 12, 13 }.CopyTo(device.FRomInRam, 10);
            new ushort[] { 21, 22, 23 }.CopyTo(device.FRomInFlash, 10);
            // The three named settings sit at FROM addresses 10, 11 and 12.
            Assert.Equal(11, Adapter.ReadNTFFlowMoveAverageByFROMInRAM(Slave, Sensor).Value);
            Assert.Equal(12, Adapter.ReadNTFCorrectionSpanByFROMInRAM(Slave, Sensor).Value);
            Assert.Equal(13, Adapter.ReadNTFDrugConvByFROMInRAM(Slave, Sensor).Value);
            Assert.Equal(21, Adapter.ReadNTFFlowMoveAverageByFROMInROM(Slave, Sensor).Value);
            Assert.Equal(22, Adapter.ReadNTFCorrectionSpanByFROMInROM(Slave, Sensor).Value);
            Assert.Equal(23, Adapter.ReadNTFDrugConvByFROMInROM(Slave, Sensor).Value);

            // Each named write takes a Register that already carries its own address.
            Assert.True(Adapter.WriteNTFFlowMoveAverageToFROMInRAM(Slave, Sensor, new Register((ushort)FRomRegisterName.FlowMoveAverage, 31)));
            Assert.True(Adapter.WriteNTFCorrectionSpanToFROMInRAM(Slave, Sensor, new Register((ushort)FRomRegisterName.CorrectionSpan, 32)));
            Assert.True(Adapter.WriteNTFDrugConvToFROMInRAM(Slave, Sensor, new Register((ushort)FRomRegisterName.DrugConv, 33)));
            Assert.Equal(new ushort[] { 31, 32, 33 }, device.FRomInRam[10..13]);
        }

        [Fact]
        public void Job16_Alarms()
        {
            ushort[] alarms = { 0x8000, 0, 0x0A0D, 3, 0, 0, 0x1113, 1 };
            alarms.CopyTo(device.SRam, 0);
            // The eight alarm words are seeded from SRam[0], so this passes only if DTFalarm is
            // address 0 and the alarm block is eight words long.
            AssertRegisters((ushort)SRamRegisterName.DTFalarm, alarms, Adapter.ReadDTFAlarms(Slave, Sensor));
        }

        [Fact]
        public void ArraysOfTheWrongLengthSendNothing()
        {
            ushort[] internals = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
            internals.CopyTo(device.HoldingRegistersInternal, 0);
            device.HoldingRegisters[0] = 1;
            device.FRomInRam[0] = 1;
            // Two words where Job03 sends one, nine where ten are needed, and 99 registers where
            // 100 are needed. None of these should reach the device.
            Adapter.SetHoldingRegisters(Slave, new ushort[] { 2, 3 });
            Adapter.SetHoldingRegistersInternal(Slave, new ushort[9]);
            // Only the whole-table write reports the refusal, by returning false.
            Assert.False(Adapter.WriteAllNTFFROMInRAM(Slave, Sensor, Enumerable.Range(0, 99).Select(i => new Register((ushort)i, 2)).ToArray()));
            Assert.Equal(1, device.HoldingRegisters[0]);
            Assert.Equal(internals, device.HoldingRegistersInternal.Take(10));
            Assert.Equal(1, device.FRomInRam[0]);
        }

        private static void AssertRegisters(ushort start, ushort[] values, Register[] registers)
        {
            // Both sides are projected to int pairs, so start + i compares with the ushort
            // addresses. Order and count must match too.
            Assert.Equal(values.Select((v, i) => (start + i, (int)v)), registers.Select(r => ((int)r.Address, (int)r.Value)));
        }
    }
}
