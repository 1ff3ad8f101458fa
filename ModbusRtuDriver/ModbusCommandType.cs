/*
 * Lists the Modbus function codes used by the command classes; the byte value of each member is
 * the function code number.
 */
namespace ModbusRtuDriver
{
    public enum ModbusCommandType : byte
    {
        ReadCoils = 0x01,
        ReadDiscreteInputs = 0x02,
        ReadHoldingRegisters = 0x03,
        ReadInputRegisters = 0x04,
        WriteSingleCoil = 0x05,
        WriteSingleRegister = 0x06,
        WriteMultipleCoils = 0x0F,
        WriteMultipleRegisters = 0x10
    }
}
