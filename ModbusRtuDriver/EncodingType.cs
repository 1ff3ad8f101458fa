/*
 * Names two number notations, decimal and hexadecimal.
 */
namespace ModbusRtuDriver
{
    public enum EncodingType
    {
        Dec,
        Hex
    }
}
