/*
 * Holds one coil value and builds a Modbus RTU write-single-coil request for it. AddValue stores
 * the value and sets Quantity to 1, and calling it again replaces the value instead of adding one.
 * The body is the address, the byte from GetCoilHi and a zero byte. A normal answer must be
 * exactly the request echoed back, which is checked after the usual slave id, CRC, exception,
 * length and function code checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ModbusRtuDriver.CommandTypes
{
    public class WriteSingleCoilCommand : ModbusRtuWriteCommand
    {
        /// <summary>
        /// Holds a value only after AddValue has run, which also sets Quantity to 1.
        /// </summary>
        bool _coilValue;

        public WriteSingleCoilCommand()
            : base()
        {
            _type = ModbusCommandType.WriteSingleCoil;
        }

        public WriteSingleCoilCommand(byte slaveId, UInt16 startingAddress) : base(slaveId, startingAddress) 
        {
            _type = ModbusCommandType.WriteSingleCoil;
        }

        public UInt16 QuantityOfCoils
        {
            get { return Quantity; }
        }

        protected override List<byte> BuildBodyMessageBytes()
        {
            // Without AddValue the default false would be sent, so building is refused while
            // Quantity is still 0.
            if (Quantity == 0) throw new Exception("Команда записи одного флага не может быть построена, поскольку не было добавлено ни одного значения.");

            return new List<byte>() 
            {
                StartingAddress.GetHiByte(),
                StartingAddress.GetLoByte(),
                _coilValue.GetCoilHi(),
                0,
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
                // The function code with bit 128 set marks an exception response, and its code is
                // read from index 2.
                if (answer[1] == (FunctionCode | 128))
                {
                    byte errorCodeIndex = 2;
                    byte errorCode = answer[errorCodeIndex];

                    return ModbusErrorCodesHelper.GetInfo(errorCode);
                }
                else
                {

                    // After length and function code, the whole answer must equal, byte for byte,
                    // what GetMessageBytes returns, since a successful write is answered with an
                    // echo of the request.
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
                // Convert.ToBoolean maps nonzero numbers to true. A failed conversion leaves the
                // earlier value and Quantity unchanged.
                _coilValue = Convert.ToBoolean(val);
                Quantity = 1;
            }
            catch (Exception)
            {
                throw new Exception("Ошибка при добавлении значения в команду записи одного флага.");
            }
        }
    }
}
