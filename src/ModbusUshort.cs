/*
 * Wraps a ushort so that it converts implicitly to and from ushort and compares, hashes and prints
 * as the plain value.
 */
namespace Adapter.AdapterConnector
{
    class ModbusUshort
    {
        private ushort value;
        private readonly bool isSigned;

        public ModbusUshort() : this(0x00, true) { }
        /// <summary>
        /// new ModbusUshort() binds to the parameterless constructor instead of this one. Both give
        /// the value 0 with isSigned true, as does the implicit conversion from ushort.
        /// </summary>
        public ModbusUshort(ushort value = 0x00, bool isSigned = true)
        {
            this.value = value;
            this.isSigned = isSigned;
        }

        public override bool Equals(object obj)
        {
            // True when obj is a ModbusUshort or a ushort of the same value.
            return value.Equals(obj is ModbusUshort other ? other.value : obj);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override string ToString()
        {
            return value.ToString();
        }

        public static implicit operator ushort(ModbusUshort modbusUshort)
        {
            return modbusUshort.value;
        }
        public static implicit operator ModbusUshort(ushort value)
        {
            return new ModbusUshort(value);
        }

    }

}
