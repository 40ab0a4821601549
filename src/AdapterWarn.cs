/*
 * Wraps a 16-bit warning word in which each bit stands for one Names member, all of them reserved.
 * It offers an any-bit query, a single-bit test and a lowest-set-bit lookup, with no bit given
 * priority.
 */
using System;

namespace Adapter.AdapterConnector
{
    public class AdapterWarn
    {
        public enum Names
        {
            RESERVED_0,
            RESERVED_1,
            RESERVED_2,
            RESERVED_3,
            RESERVED_4,
            RESERVED_5,
            RESERVED_6,
            RESERVED_7,
            RESERVED_8,
            RESERVED_9,
            RESERVED_10,
            RESERVED_11,
            RESERVED_12,
            RESERVED_13,
            RESERVED_14,
            RESERVED_15,
        }

        private readonly ushort register;

        public AdapterWarn(ushort register)
        {
            this.register = register;
        }

        public bool IsWarn()
        {
            bool isWarn = false;
            if (register > 0x00)
            {
                isWarn = true;
            }
            return isWarn;
        }

        /// <summary>
        /// An index outside 0..15 returns false. Otherwise only that bit is tested, so index 2 uses
        /// the mask 0x4.
        /// </summary>
        public bool IsWarn(int index)
        {
            bool isWarn = false;
            if (0 <= index && index < 16)
            {
                uint bit = 1;
                for (int i = 0; i < index; i++)
                {
                    bit <<= 1;
                }
                if ((register & bit) == bit)
                {
                    isWarn = true;
                }
            }
            return isWarn;
        }

        public bool IsWarn(Names warnNme)
        {
            return IsWarn((int)warnNme);
        }

        /// <summary>
        /// Returns the lowest set warning bit, so 0x0018, with bits 3 and 4 set, yields RESERVED_3.
        /// A zero word throws InvalidOperationException.
        /// </summary>
        public Names GetFirstPriorityError()
        {
            uint bit = 1;
            for (int i = 0; i < 16; i++)
            {
                if ((register & bit) == bit)
                {
                    return (Names)i;
                }
                bit <<= 1;
            }
            throw new InvalidOperationException("No Warn!");
        }
    }

}
