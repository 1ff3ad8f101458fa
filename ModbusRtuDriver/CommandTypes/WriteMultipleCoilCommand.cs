/*
 * Collects coil values one at a time and builds a Modbus RTU write-multiple-coils request from
 * them. Each AddValue appends a value and raises Quantity, so the list and the count stay in step;
 * building with no values throws. The body is start address, coil count, a byte count and the coil
 * bytes produced by GetBytesForModbusCommand. The answer is validated in the same order as the
 * read commands, but a normal answer has a fixed size.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ModbusRtuDriver.CommandTypes
{
    public class WriteMultipleCoilCommand : ModbusRtuWriteCommand
    {
        /// <summary>
        /// Coil values in the order they were added. Within this class, only AddValue changes this
        /// list or Quantity, so their counts always match.
        /// </summary>
        List<bool> _coilValues;

        public WriteMultipleCoilCommand()
            : base()
        {
            _type = ModbusCommandType.WriteMultipleCoils;
            _coilValues = new List<bool>();
        }

        public WriteMultipleCoilCommand(byte slaveId, UInt16 startingAddress) : base(slaveId, startingAddress) 
        {
            _type = ModbusCommandType.WriteMultipleCoils;
            _coilValues = new List<bool>();
        }

        public UInt16 QuantityOfCoils
        {
            get { return Quantity; }
        }
        
        protected override List<byte> BuildBodyMessageBytes()
        {
            // Quantity starts at 0 in the base class, so at least one AddValue call must come
            // before building.
            if (Quantity == 0) throw new Exception("Команда записи нескольких флагов не может быть построена, поскольку не было добавлено ни одного значения.");

            List<byte> coilBytes = _coilValues.GetBytesForModbusCommand();

            // The byte count rounds coils up to whole bytes: 10 coils give (10 + 7) / 8 = 2.
            List<byte> result = new List<byte>()
            {
                StartingAddress.GetHiByte(),
                StartingAddress.GetLoByte(),
                QuantityOfCoils.GetHiByte(),
                QuantityOfCoils.GetLoByte(),
                (byte)((QuantityOfCoils + 7) / 8),
            };
            result.AddRange(coilBytes);
            return result;
        }

        public override string ValidateAnswer(byte[] answer)
        {
            if (answer == null) return "Ответ пуст";
            else if (answer.Length < 5) return "Ошибка: слишком короткий ответ";
            else if (answer[0] != SlaveId) return "Ошибка: не совпадает адрес подчиненного устройства";
            else if (!CheckCrc(answer.ToList())) return "Ошибка контрольной суммы в ответе";
            else
            {
                // An exception response is the function code with bit 128 set, followed by the
                // error code at index 2.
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
                // The device answers with slave id, function code, start address, quantity and
                // CRC, so a normal answer is always 8 bytes whatever the coil count.
                return 1 + 1 + 2 + 2 + 2;
            }
        }

        public override void AddValue(object val)
        {
            try
            {
                // Convert.ToBoolean turns nonzero numbers into true. If the conversion fails, the
                // error is rethrown as a general exception and nothing is added.
                bool value = Convert.ToBoolean(val);
                _coilValues.Add(value);
                Quantity++;
            }
            catch(Exception)
            {
                throw new Exception("Ошибка при добавлении значения в команду записи нескольких флагов.");
            }
        }
    }
}
