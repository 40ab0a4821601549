// Replacement for the flow sensor's protocol library: its register names and the register value.
namespace NTFMaster.Registers
{
    /// <summary>
    /// One sensor register: its address and a 16-bit value.
    /// </summary>
    public class Register
    {
        public ushort Address { get; }
        public ushort Value { get; }

        public Register(ushort address, ushort value)
        {
            Address = address;
            Value = value;
        }
    }

    /// <summary>
    /// The 100 FROM registers, each name's value its address.
    /// </summary>
    public enum FRomRegisterName
    {
        Reserved00, Reserved01, Reserved02, Reserved03, Reserved04,
        Reserved05, Reserved06, Reserved07, Reserved08, Reserved09,
        FlowMoveAverage, CorrectionSpan, DrugConv, Reserved13, Reserved14,
        Reserved15, Reserved16, Reserved17, Reserved18, Reserved19,
        Reserved20, Reserved21, Reserved22, Reserved23, Reserved24,
        Reserved25, Reserved26, Reserved27, Reserved28, Reserved29,
        Reserved30, Reserved31, Reserved32, Reserved33, Reserved34,
        Reserved35, Reserved36, Reserved37, Reserved38, Reserved39,
        Reserved40, Reserved41, Reserved42, Reserved43, Reserved44,
        Reserved45, Reserved46, Reserved47, Reserved48, Reserved49,
        Reserved50, Reserved51, Reserved52, Reserved53, Reserved54,
        Reserved55, Reserved56, Reserved57, Reserved58, Reserved59,
        Reserved60, Reserved61, Reserved62, Reserved63, Reserved64,
        Reserved65, Reserved66, Reserved67, Reserved68, Reserved69,
        Reserved70, Reserved71, Reserved72, Reserved73, Reserved74,
        Reserved75, Reserved76, Reserved77, Reserved78, Reserved79,
        Reserved80, Reserved81, Reserved82, Reserved83, Reserved84,
        Reserved85, Reserved86, Reserved87, Reserved88, Reserved89,
        Reserved90, Reserved91, Reserved92, Reserved93, Reserved94,
        Reserved95, Reserved96, Reserved97, Reserved98, Reserved99,
    }

    /// <summary>
    /// The SRAM registers: the alarm block that ReadDTFAlarms reads.
    /// </summary>
    public enum SRamRegisterName
    {
        DTFalarm, DTFalarm1, DTFalarm2, DTFalarm3, DTFalarm4, DTFalarm5, DTFalarm6, DTFalarm7,
    }
}
