/*
 * Builds a Modbus RTU read-coils request and checks the device's answer before single coils are
 * read from it. The request body holds the start address and the coil count, each written
 * GetHiByte then GetLoByte. ValidateAnswer runs its checks in a fixed order: null, minimum length,
 * slave id, CRC, exception response, exact length, then function code. It returns an empty string
 * only when every check passes. GetValue does no checks of its own, so it relies on an answer that
 * has already passed ValidateAnswer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ModbusRtuDriver.CommandTypes
{
    public class ReadCoilsCommand : ModbusRtuReadCommand
    {
        public ReadCoilsCommand()
            : base()
        {
            _type = ModbusCommandType.ReadCoils;
        }

        public ReadCoilsCommand(byte slaveId, ushort startingAddress, ushort quantityOfCoils) : 
            base(slaveId, startingAddress, quantityOfCoils) 
        {
            _type = ModbusCommandType.ReadCoils;
        }

        public UInt16 QuantityOfCoils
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
            // Five bytes is the shortest possible frame: slave id, function code, error code and a
            // two-byte CRC. That is exactly an exception response, so reading index 2 below stays
            // in range.
            if (answer.Length < 5) return "Ошибка: слишком короткий ответ";
            if (answer[0] != SlaveId) return "Ошибка: не совпадает адрес подчиненного устройства";
            if(!CheckCrc(answer.ToList())) return "Ошибка контрольной суммы в ответе";
            else 
            {
                // An exception response carries the function code with its high bit set (128) and
                // the error code in byte 2. It is tested before the exact-length check because it
                // is shorter than a normal answer.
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
                // The frame is slave id, function code, byte count, one data byte per eight coils
                // rounded up, then two CRC bytes. For example, 10 coils give 3 + 1 + 1 + 2 = 7
                // bytes, and 16 coils give 3 + 2 + 2 = 7.
                if (QuantityOfCoils % 8 == 0 )
                {
                    return 1 + 1 + 1 + QuantityOfCoils / 8 + 2;
                }
                else
                {
                    return 1 + 1 + 1 + QuantityOfCoils / 8 + 1 + 2;
                }
            }
        }

        public override object GetValue(byte[] answer, int index)
        {
            try
            {
                // An index at or past the coil count returns null; an array that is too short
                // throws inside the try and also yields null.
                if (index < QuantityOfCoils)
                {
                    // Data bytes start at offset 3. Index 10 gives quotient 1 and remainder 2, so
                    // GetBit(2) is read from answer[4].
                    int quotient = index / 8;
                    int remainder = index - (8 * quotient);

                    byte curByte = answer[3 + quotient];
                    return curByte.GetBit(remainder);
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
