using System;
using System.Collections.Generic;
using System.Linq;

namespace ModbusRtuDriver
{
    /// <summary>
    /// Base for an RTU request frame: slave address, function code, body, then CRC.
    /// </summary>
    public abstract class ModbusRtuCommand
    {
        protected ModbusCommandType _type;

        public abstract string ValidateAnswer(byte[] answer);

        protected ModbusRtuCommand()
        {
            SlaveId = 0;
            StartingAddress = 0;
            // Stays ReadCoils unless a derived class assigns _type.
            _type = ModbusCommandType.ReadCoils;
        }

        protected ModbusRtuCommand(byte slaveId, ushort startingAddress)
            : this()
        {
            SlaveId = slaveId;
            StartingAddress = startingAddress;
        }
        
        
        /// <summary>
        /// Адрес слэйва в ModBus сети.
        /// </summary>
        public byte SlaveId { get; set; }
        
        
        /// <summary>
        /// Тип ModBus команды.
        /// </summary>
        public ModbusCommandType Type
        {
            get
            {
                return _type;
            }
        }
        
        /// <summary>
        /// Адрес первого считываемого или записываемого регистра (СИСТЕМНЫЙ АДРЕС: на 1 меньше чем его номер).
        /// </summary>
        public ushort StartingAddress { get; set; }
        
        public byte FunctionCode
        {
            // The enum value of the command type is sent as the function code byte.
            get { return (byte) _type; }
        }

        protected abstract List<byte> BuildBodyMessageBytes();


        /// <summary>
        /// Строит массив байт для отправки команды слэйву.
        /// </summary>
        /// <returns>Собранную в формате ModBus команду (массив байт) для отправки контроллеру.</returns>
        public byte[] GetMessageBytes()
        {
            var res = new List<byte> {SlaveId, FunctionCode};
            res.AddRange(BuildBodyMessageBytes());

            // The CRC covers the address, the function code and the body, so it must be computed
            // before it is appended.
            var crc = ModBusCRC.GetTableCrc(res.ToArray());
                    
            // The low byte goes first, as RTU frames expect.
            res.Add(crc.GetLoByte());
            res.Add(crc.GetHiByte());

            return res.ToArray();
        }

        public string GetMessageString(EncodingType encoding = EncodingType.Hex, string separator = "")
        {
            // Each call rebuilds the frame and recomputes its CRC.
            var bytes = GetMessageBytes();
            return bytes.ConvertBytesIntoString(separator, encoding);

        }

        protected bool CheckCrc(List<byte> answer)
        {
            // Null input, or input with nothing but a CRC, counts as a failed check.
            if (answer != null && answer.Count > 2)
            {
                return ModBusCRC.CheckResponseCrc(answer.ToArray());
            }

            return false;
        }

        public abstract int BytesAmountInAnswer { get;}
    }
}
