/*
 * Interprets a 16-bit error word one bit per Names member, with bit 0 as DetectedDisconnection and
 * bit 1 as DetectedBreakedown. IsError with no argument reports whether any bit is set, the
 * indexed forms test one bit, and GetFirstPriorityError picks the error to report. A
 * default-constructed instance holds 0 and reports no error.
 */
using System;

namespace Adapter.AdapterConnector
{
    public class AdapterError
    {
        public enum Names
        {
            DetectedDisconnection,
            DetectedBreakedown,
            
            RESUERVED_2,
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

        public bool DetectedDisconnection => IsError(Names.DetectedDisconnection);
        public bool DetectedBreakedown => IsError(Names.DetectedBreakedown);

        private readonly ushort register;

        public AdapterError() { }
        public AdapterError(ushort register) : this() 
        {
            this.register = register;
        }

        public bool IsError()
        {
            bool isError = false;
            if (register > 0x00)
            {
                isError = true;
            }
            return isError;
        }
        
        /// <summary>
        /// Builds the mask 1 &lt;&lt; index by repeated shifting, so index 3 gives 8. An index
        /// outside 0..15 returns false instead of throwing.
        /// </summary>
        public bool IsError(int index)
        {
            bool isError = false;
            if (0 <= index && index < 16)
            {
                uint bit = 1;
                for (int i = 0; i < index; i++)
                {
                    bit <<= 1;
                }
                if ((register & bit) == bit)
                {
                    isError = true;
                }
            }
            return isError;
        }

        public bool IsError(Names errornNme)
        {
            return IsError((int)errornNme);
        }

        /// <summary>
        /// DetectedBreakedown (bit 1) takes priority over all other bits; otherwise the lowest set
        /// bit is chosen. So 0x0003 yields DetectedBreakedown and 0x0005 yields
        /// DetectedDisconnection. A zero word throws InvalidOperationException, so check IsError()
        /// first.
        /// </summary>
        public Names GetFirstPriorityError()
        {
            if (DetectedBreakedown)
            {
                return Names.DetectedBreakedown;
            }

            uint bit = 1;
            for (int i = 0; i < 16; i++)
            {
                if ((register & bit) == bit)
                {
                    return (Names)i;
                }
                bit <<= 1;
            }
            throw new InvalidOperationException("No Error!");
        }
    }

}
