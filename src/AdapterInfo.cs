/*
 * Wraps a 16-bit info word in which each bit stands for one Names member, all of them reserved. It
 * offers an any-bit query, a single-bit test and a lowest-set-bit lookup, with no bit given
 * priority.
 */
using System;

namespace Adapter.AdapterConnector
{
    public class AdapterInfo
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

        public AdapterInfo(ushort register)
        {
            this.register = register;
        }

        public bool IsInfo()
        {
            bool isInfo = false;
            if (register > 0x00)
            {
                isInfo = true;
            }
            return isInfo;
        }

        /// <summary>
        /// An index outside 0..15 returns false. Otherwise only that bit is tested, so index 4 uses
        /// the mask 0x10.
        /// </summary>
        public bool IsInfo(int index)
        {
            bool isInfo = false;
            if (0 <= index && index < 16)
            {
                uint bit = 1;
                for (int i = 0; i < index; i++)
                {
                    bit <<= 1;
                }
                if ((register & bit) == bit)
                {
                    isInfo = true;
                }
            }
            return isInfo;
        }

        public bool IsInfo(Names infoName)
        {
            return IsInfo((int)infoName);
        }

        /// <summary>
        /// Returns the lowest set info bit, so 0x0014, with bits 2 and 4 set, yields RESERVED_2. A
        /// zero word throws InvalidOperationException.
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
            throw new InvalidOperationException("No Info!");
        }
    }

}
