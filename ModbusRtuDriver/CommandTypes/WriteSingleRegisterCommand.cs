/*
 * Holds one 16-bit value and builds a Modbus RTU write-single-register request for it. AddValue
 * stores the value and sets Quantity to 1, so a later call overwrites it. The body is the address
 * and the value, each written GetHiByte then GetLoByte. The device's answer passes only if, after
 * slave id, CRC, exception, length and function code checks, it matches the request byte for byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ModbusRtuDriver.CommandTypes
{
    public class WriteSingleRegisterCommand : ModbusRtuWriteCommand
    {
        /// <summary>
        /// Holds a value only after AddValue has set Quantity to 1.
        /// </summary>
        UInt16 _regValue;

        public WriteSingleRegisterCommand() : base() 
        {
            _type = ModbusCommandType.WriteSingleRegister;
        }

        public WriteSingleRegisterCommand(byte slaveId, UInt16 startingAddress) : base(slaveId, startingAddress) 
        {
            _type = ModbusCommandType.WriteSingleRegister;
        }

        public UInt16 QuantityOfRegisters
        {
            get { return Quantity; }
        }

        protected override List<byte> BuildBodyMessageBytes()
        {
            // Building is refused while Quantity is 0, so a register is never written with the
            // unset default value.
            if (Quantity == 0) throw new Exception("Команда записи одного регистра не может быть построена, поскольку не было добавлено ни одного значения.");

            return new List<byte>() 
            {
                StartingAddress.GetHiByte(),
                StartingAddress.GetLoByte(),
                _regValue.GetHiByte(),
                _regValue.GetLoByte(),
            };
        }

        public override string ValidateAnswer(byte[] answer)
        {
            if (answer == null) return "Ответ пуст";
            else if (answer.Length < 5) return "Ошибка: слишком короткий ответ";
            else if (answer[0] != SlaveId) return "Ошибка: не совпадает адрес подчиненного устройства";
            else if (!CheckCrc(answer.ToList())) return "Ошибка контрольной суммы в ответе";
            else
            {
                // An exception response is the function code with bit 128 set, with its code at
                // index 2.
                if (answer[1] == (FunctionCode | 128))
                {
                    byte errorCodeIndex = 2;
                    byte errorCode = answer[errorCodeIndex];

                    return ModbusErrorCodesHelper.GetInfo(errorCode);
                }
                else
                {
                    // A successful write is answered by echoing the request, so the final check
                    // compares the whole answer with GetMessageBytes.
                    if (answer.Length != BytesAmountInAnswer) return "Ошибка: число байт в ответе не совпадает с ожидаемым";
                    else if (answer[1] != FunctionCode) return "Ошибка: не совпадает код функции";
                    else if (!answer.SequenceEqual(GetMessageBytes())) return "Ошибка: ответ не соответствует запросу";
                    return String.Empty;
                }
            }
        }

        public override int BytesAmountInAnswer
        {
            get
            {
                // The echo is 8 bytes: slave id, function code, address, value and CRC.
                return 1 + 1 + 2 + 2 + 2;
            }
        }

        public override void AddValue(object val)
        {
            try
            {
                // Only values from 0 to 65535 convert. A second call replaces the first, and
                // Quantity stays 1.
                _regValue = Convert.ToUInt16(val);
                Quantity = 1;
            }
            catch (Exception)
            {
                throw new Exception("Ошибка при добавлении значения в команду записи одного регистра.");
            }
        }
    }
}
