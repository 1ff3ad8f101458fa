/*
 * Builds a Modbus RTU read-holding-registers request and decodes 16-bit register values from the
 * answer. The body is the start address and the register count. ValidateAnswer checks null,
 * minimum length, slave id, CRC, exception response, exact length and function code, in that
 * order, and returns an empty string when all pass. GetValue assumes such a validated answer and
 * turns each pair of data bytes, high byte first, into a ushort.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ModbusRtuDriver.CommandTypes
{
    public class ReadHoldingRegistersCommand : ModbusRtuReadCommand
    {
        public ReadHoldingRegistersCommand()
            : base()
        {
            _type = ModbusCommandType.ReadHoldingRegisters;
        }

        public ReadHoldingRegistersCommand(byte slaveId, ushort startingAddress, ushort quantityOfRegisters) 
            : base(slaveId, startingAddress, quantityOfRegisters) 
        {
            _type = ModbusCommandType.ReadHoldingRegisters;
        }

        public ushort QuantityOfRegisters 
        {
            get { return Quantity; }
            set { Quantity = value; }
        }
        protected override List<byte> BuildBodyMessageBytes()
        {
            return new List<byte>() 
            {
                StartingAddress.GetHiByte(),
                StartingAddress.GetLoByte(),
                Quantity.GetHiByte(),
                Quantity.GetLoByte(),
            };
        }

        public override string ValidateAnswer(byte[] answer)
        {
            if (answer == null) return "Ответ пуст";
            // Five bytes covers the shortest valid frame, an exception response of slave id,
            // function code, error code and CRC.
            if (answer.Length < 5) return "Ошибка: слишком короткий ответ";
            if (answer[0] != SlaveId) return "Ошибка: не совпадает адрес подчиненного устройства";
            if(!CheckCrc(answer.ToList())) return "Ошибка контрольной суммы в ответе";
            else 
            {
                // An exception response is recognised by bit 128 on the function code, and its
                // byte 2 holds the code passed to ModbusErrorCodesHelper.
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
                // The frame has two bytes per register after slave id, function code and byte
                // count, plus the CRC. So 2 registers give 3 + 4 + 2 = 9 bytes.
                return 1 + 1 + 1 + QuantityOfRegisters * 2 + 2;
            }
        }

        public override object GetValue(byte[] answer, int index)
        {
            try
            {
                if (index < QuantityOfRegisters)
                {
                    
                    // Data start at offset 3 and each register takes two bytes, high byte first,
                    // so register 1 sits at bytes 5 and 6.
                    int hiIndex = 3 + index * 2;
                    int loIndex = hiIndex + 1;

                    byte[] regBytes;
                    // BitConverter reads in machine order, so on little-endian hardware the pair
                    // is reversed first. Either way, wire bytes 0x01, 0x2C decode to 300.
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
