/*
 * Builds a Modbus RTU read-discrete-inputs request laid out like the coil read. The body is the
 * start address and the input count, and each input is read back as one bit of the answer's data
 * bytes. ValidateAnswer returns an empty string on success, or a message for the first check that
 * fails. Callers should call it before GetValue, which checks neither length nor CRC.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ModbusRtuDriver.CommandTypes
{
    public class ReadDiscreteInputsCommand : ModbusRtuReadCommand
    {
        public ReadDiscreteInputsCommand()
            : base()
        {
            _type = ModbusCommandType.ReadDiscreteInputs;
        }

        public ReadDiscreteInputsCommand(byte slaveId, UInt16 startingAddress, UInt16 quantityOfInputs) : 
            base(slaveId, startingAddress, quantityOfInputs) 
        {
            _type = ModbusCommandType.ReadDiscreteInputs;
        }

        public UInt16 QuantityOfInputs 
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
            // The shortest valid frame is an exception response of five bytes, so answers below
            // that length are rejected before any byte is indexed.
            if (answer.Length < 5) return "Ошибка: слишком короткий ответ";
            if (answer[0] != SlaveId) return "Ошибка: не совпадает адрес подчиненного устройства";
            if(!CheckCrc(answer.ToList())) return "Ошибка контрольной суммы в ответе";
            else 
            {
                // The function code with bit 128 set marks an exception response; its error code
                // at index 2 is turned into text by ModbusErrorCodesHelper.
                if (answer[1] == (FunctionCode | 128))
                {
                    byte errorCodeIndex = 2;
                    byte errorCode = answer[errorCodeIndex];

                    return ModbusErrorCodesHelper.GetInfo(errorCode);
                }
                else
                {
                    // Only a normal answer must match the exact expected size. An answer of the
                    // right size but the wrong function code is caught on the next line.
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
                // Rounds the input count up to whole bytes: 9 inputs give 9 / 8 + 1 = 2 bytes, and
                // a frame of 3 + 2 + 2 = 7 bytes.
                int inputBytes = QuantityOfInputs % 8 == 0 ? QuantityOfInputs / 8 : QuantityOfInputs / 8 + 1;
                return 1 + 1 + 1 + inputBytes + 2;
            }
        }

        public override object GetValue(byte[] answer, int index)
        {
            try
            {
                if (index < QuantityOfInputs)
                {
                    // Input 0 is bit 0 of answer[3]. Input 9 gives quotient 1 and remainder 1, so
                    // it is bit 1 of answer[4].
                    int quotient = index / 8;
                    int remainder = index - (8 * quotient);

                    byte curByte = answer[3 + quotient];
                    return curByte.GetBit(remainder);
                }
                return null;
            }
            catch (Exception)
            {
                // Any failure, such as an index past the end of a short array, becomes null
                // instead of an exception.
                return null;
            }

        }
    }
}
