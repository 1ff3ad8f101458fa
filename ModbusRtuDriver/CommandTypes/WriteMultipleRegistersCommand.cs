/*
 * Collects 16-bit values and builds a Modbus RTU write-multiple-registers request from them, then
 * checks the device's confirmation. AddValue converts and appends each value while raising
 * Quantity, so the order of the list becomes the register order starting at StartingAddress.
 * Building needs at least one value. The body is address, count, byte count, then each value as
 * GetHiByte followed by GetLoByte. The confirmation is validated in the same order as the other
 * commands and is a fixed 8 bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ModbusRtuDriver.CommandTypes
{
    public class WriteMultipleRegistersCommand : ModbusRtuWriteCommand
    {
        /// <summary>
        /// Values in the order they were added; within this class, their count always matches
        /// Quantity.
        /// </summary>
        List<UInt16> _registerValues;

        public WriteMultipleRegistersCommand()
            : base()
        {
            _type = ModbusCommandType.WriteMultipleRegisters;
            _registerValues = new List<UInt16>();
        }

        public WriteMultipleRegistersCommand(byte slaveId, UInt16 startingAddress) : base(slaveId, startingAddress)
        {
            _type = ModbusCommandType.WriteMultipleRegisters;
            _registerValues = new List<UInt16>();
        }

        public UInt16 QuantityOfRegisters
        {
            get { return Quantity; }
        }
        
        protected override List<byte> BuildBodyMessageBytes()
        {
            // With no values, building throws instead of producing a request with a zero count.
            if (Quantity == 0) throw new Exception("Команда записи нескольких флагов не может быть построена, поскольку не было добавлено ни одного значения.");

            // The byte count is two per register, so 3 registers give 6, cast to byte.
            List<byte> result = new List<byte>() 
            {
                StartingAddress.GetHiByte(),
                StartingAddress.GetLoByte(),
                QuantityOfRegisters.GetHiByte(),
                QuantityOfRegisters.GetLoByte(),
                (byte)(QuantityOfRegisters*2)
            };

            // Values are written in the same order they were added, so _registerValues[0] goes to
            // StartingAddress.
            for (int i = 0; i < _registerValues.Count; i++)
            {
                result.Add(_registerValues[i].GetHiByte());
                result.Add(_registerValues[i].GetLoByte());
            }
            return result;
        }

        public override string ValidateAnswer(byte[] answer)
        {
            if (answer == null) return "Ответ пуст";
            if (answer.Length < 5) return "Ошибка: слишком короткий ответ";
            if (answer[0] != SlaveId) return "Ошибка: не совпадает адрес подчиненного устройства";
            if (!CheckCrc(answer.ToList())) return "Ошибка контрольной суммы в ответе";
            else
            {
                // Bit 128 on the function code marks an exception response, and its error code
                // sits at index 2.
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
                // The confirmation holds slave id, function code, the echoed start address and
                // quantity, and the CRC, which makes 8 bytes.
                return 1 + 1 + 2 + 2 + 2;
            }
        }

        public override void AddValue(object val)
        {
            try
            {
                // Convert.ToUInt16 rejects values outside 0 to 65535, such as -1 or 70000, and
                // non-numeric strings. The conversion runs before the Add, so a failure leaves
                // both the list and Quantity unchanged before the general exception is thrown.
                UInt16 value = Convert.ToUInt16(val);
                _registerValues.Add(value);
                Quantity++;
            }
            catch (Exception)
            {
                throw new Exception("Ошибка при добавлении значения в команду записи нескольких флагов.");
            }
        }
    }
}
