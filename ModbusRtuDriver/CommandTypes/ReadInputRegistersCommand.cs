/*
 * Builds a Modbus RTU read-input-registers request. Unlike the other readers, it keeps the base
 * class body of start address and register count. Validation runs the null, length, slave id, CRC,
 * exception response, exact length and function code checks in order, and returns an empty string
 * only when all pass. GetValue decodes the big-endian byte pair for one register. It returns null
 * for an index at or beyond the register count, or for any failure while reading.
 */
using System;
using System.Linq;

namespace ModbusRtuDriver.CommandTypes
{
    public class ReadInputRegistersCommand : ModbusRtuReadCommand
    {
        public ReadInputRegistersCommand()
            : base()
        {
            _type = ModbusCommandType.ReadInputRegisters;
        }

        public ReadInputRegistersCommand(byte slaveId, ushort startingAddress, ushort quantityOfRegisters)
            : base(slaveId, startingAddress, quantityOfRegisters) 
        {
            _type = ModbusCommandType.ReadInputRegisters;
        }

        public ushort QuantityOfRegisters 
        {
            get { return Quantity; }
            set { Quantity = value; }
        }
        
        public override string ValidateAnswer(byte[] answer)
        {
            if (answer == null) return "Ответ пуст";
            if (answer.Length < 5) return "Ошибка: слишком короткий ответ";
            if (answer[0] != SlaveId) return "Ошибка: не совпадает адрес подчиненного устройства";
            if(!CheckCrc(answer.ToList())) return "Ошибка контрольной суммы в ответе";
            else 
            {
                // A function code with bit 128 set means the device refused the request; byte 2 is
                // its exception code.
                if (answer[1] == (FunctionCode | 128))
                {
                    byte errorCodeIndex = 2;
                    byte errorCode = answer[errorCodeIndex];

                    return ModbusErrorCodesHelper.GetInfo(errorCode);
                }
                else
                {
                    if (answer.Length != BytesAmountInAnswer) return "Ошибка: число байт в ответе не совпадает с ожидаемым";
                    else if (answer[1] != FunctionCode) return "Ошибка: не совпадает код функции";
                    return String.Empty;
                }
            }
        }

        public override int BytesAmountInAnswer
        {
            get
            {
                // The frame is 5 fixed bytes plus two per register, so 10 registers expect 25
                // bytes.
                return 1 + 1 + 1 + QuantityOfRegisters * 2 + 2;
            }
        }

        public override object GetValue(byte[] answer, int index)
        {
            try
            {
                if (index < QuantityOfRegisters)
                {
                    
                    // Offset 3 skips slave id, function code and byte count, so register 0 is
                    // bytes 3 and 4.
                    int hiIndex = 3 + index * 2;
                    int loIndex = hiIndex + 1;

                    byte[] regBytes;
                    // The bytes are swapped on little-endian machines so that BitConverter still
                    // reads the high byte as the upper half.
                    if (BitConverter.IsLittleEndian) 
                    {
                        regBytes = new byte[2] { answer[loIndex], answer[hiIndex] };
                    }
                    else 
                    {
                        regBytes = new byte[2] { answer[hiIndex], answer[loIndex] };
                    }
                    return BitConverter.ToUInt16(regBytes, 0);
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
