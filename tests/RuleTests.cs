/*
 * Checks how the ERROR, WARN and INFO status words turn a set of bits into one name, how they
 * answer bit queries outside the word, and that ModbusUshort compares and hashes by value.
 */
using System;
using Xunit;

namespace Adapter.AdapterConnector.Tests
{
    /// <summary>
    /// The decoding rules of the adapter's ERROR, WARN and INFO words, and ModbusUshort's equality.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void ErrorPriorityPutsBreakdownBeforeTheLowestBit()
        {
            // 0x0003 sets bits 0 and 1, yet breakdown wins over the lowest set bit.
            Assert.Equal(AdapterError.Names.DetectedBreakedown, new AdapterError(0x0003).GetFirstPriorityError());
            // 0x0030 has no breakdown flag, so bits 4 and 5 fall back to the lowest one,
            // RESERVED_4.
            Assert.Equal(AdapterError.Names.RESERVED_4, new AdapterError(0x0030).GetFirstPriorityError());
            AdapterError all = new AdapterError(0xFFFF);
            Assert.True(all.IsError(15));
            // Bit indices outside 0 to 15 answer false instead of throwing.
            Assert.False(all.IsError(-1) || all.IsError(16));
            AdapterError none = new AdapterError(0);
            Assert.False(none.IsError());
            // With no bit set there is no name to return, so the call throws.
            Assert.Throws<InvalidOperationException>(() => none.GetFirstPriorityError());
        }

        [Fact]
        public void WarnAndInfoTakeTheLowestBit()
        {
            // 0x0006 sets bits 1 and 2. Both WARN and INFO pick bit 1.
            Assert.Equal(AdapterWarn.Names.RESERVED_1, new AdapterWarn(0x0006).GetFirstPriorityError());
            Assert.Equal(AdapterInfo.Names.RESERVED_1, new AdapterInfo(0x0006).GetFirstPriorityError());
            Assert.False(new AdapterWarn(0xFFFF).IsWarn(16) || new AdapterInfo(0xFFFF).IsInfo(-1));
            Assert.Throws<InvalidOperationException>(() => new AdapterWarn(0).GetFirstPriorityError());
            Assert.Throws<InvalidOperationException>(() => new AdapterInfo(0).GetFirstPriorityError());
        }

        [Fact]
        public void ModbusUshortEqualsTheSameValue()
        {
            // Built by implicit conversion from an integer literal.
            ModbusUshort value = 7;
            Assert.True(value.Equals(value) && value.Equals(new ModbusUshort(7)) && value.Equals((ushort)7));
            Assert.False(value.Equals(new ModbusUshort(8)));
            // HashSet lookup needs GetHashCode to agree with Equals for equal values.
            Assert.Contains(new ModbusUshort(7), new System.Collections.Generic.HashSet<ModbusUshort> { value });
        }
    }
}
