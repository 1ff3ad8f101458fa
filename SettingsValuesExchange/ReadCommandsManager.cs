/*
 * Builds Modbus RTU read requests for configurator settings and decodes the device replies back
 * into those settings. GetCommand picks the function and register count from a setting's value
 * type. Once the reply arrives, GetSettingValueFromDeviceAnswer switches on the same type and
 * hands the raw answer, together with the command that produced it, to a per-type decoder. Each
 * decoder pulls registers or a coil state out of the reply through command.GetValue, rebuilds the
 * value, stores it with SetCurrentValue and returns an AnswerParsingResult with a success flag and
 * a message. The public *PartFromDeviceAnswer methods fill only a slice of an array or string
 * setting, so long values can be read over several requests.
 */
using System;
using System.Linq;
using System.Text;

using ModbusRtuDriver;
using ModbusRtuDriver.CommandTypes;
using ConfiguratorXmlData;
using ConfiguratorXmlData.SettingTypes;

namespace SettingsValuesExchange
{
    /// <summary>
    /// Holds no fields and keeps no state between calls, so one instance can serve any number of
    /// settings. Each decoder takes register positions through the GetValue of the command passed
    /// to it, so that command should be the one whose reply is being decoded.
    /// </summary>
    public class ReadCommandsManager
    {
        /// <summary>
        /// The Modbus function comes from setting.ReadModbusCommand and the register count from
        /// setting.Type, starting at setting.ModbusAddress. If ReadModbusCommand matches neither
        /// function listed for the type, the request falls back to Read Input Registers, or to Read
        /// Coils for BoolType. Any type not listed, StringType among them, yields null, so callers
        /// must check the result.
        /// </summary>
        public ModbusRtuReadCommand GetCommand(Setting setting, byte slaveId)
        {
            switch (setting.Type)
            {
                // Types that fit in one 16-bit register ask for a single register. Uint8ArrayType
                // also asks for one register here, which carries two array bytes; the
                // Uint8ArrayType case in GetSettingValueFromDeviceAnswer shows how they are
                // unpacked.
                case SettingValueType.Uint8Type:
                case SettingValueType.EnumType:
                case SettingValueType.Uint16Type:
                case SettingValueType.Sint8Type:
                case SettingValueType.Sint16Type:
                case SettingValueType.Bit8MaskType:
                case SettingValueType.Bit16MaskType:
                case SettingValueType.Uint8ArrayType:
                    {
                        if (setting.ReadModbusCommand == (int)ModbusCommandType.ReadInputRegisters) return new ReadInputRegistersCommand(slaveId, setting.ModbusAddress, 1);
                        else if (setting.ReadModbusCommand == (int)ModbusCommandType.ReadHoldingRegisters) return new ReadHoldingRegistersCommand(slaveId, setting.ModbusAddress, 1);
                        return new ReadInputRegistersCommand(slaveId, setting.ModbusAddress, 1);//0
                    }
                // 32-bit numbers, floats, timestamps and IP addresses span two consecutive
                // registers, read in one request of quantity 2.
                case SettingValueType.Uint32Type:
                case SettingValueType.Sint32Type:
                case SettingValueType.FloatType:
                case SettingValueType.UnixTimestamp:
                case SettingValueType.IpType:
                    {
                        if (setting.ReadModbusCommand == (int)ModbusCommandType.ReadInputRegisters) return new ReadInputRegistersCommand(slaveId, setting.ModbusAddress, 2);
                        else if (setting.ReadModbusCommand == (int)ModbusCommandType.ReadHoldingRegisters) return new ReadHoldingRegistersCommand(slaveId, setting.ModbusAddress, 2);
                        return new ReadInputRegistersCommand(slaveId, setting.ModbusAddress, 2);//0
                    }
                // DateTimeType also takes two registers; when decoded, its four bytes go to
                // TorrelorNexusDateTime unchanged.
                case SettingValueType.DateTimeType:
                    {
                        if (setting.ReadModbusCommand == (int)ModbusCommandType.ReadInputRegisters) return new ReadInputRegistersCommand(slaveId, setting.ModbusAddress, 2);
                        else if (setting.ReadModbusCommand == (int)ModbusCommandType.ReadHoldingRegisters) return new ReadHoldingRegistersCommand(slaveId, setting.ModbusAddress, 2);
                        return new ReadInputRegistersCommand(slaveId, setting.ModbusAddress, 2);//0
                    }
                // 64-bit integers span four registers.
                case SettingValueType.Uint64Type:
                case SettingValueType.Sint64Type:
                    {
                        if (setting.ReadModbusCommand == (int)ModbusCommandType.ReadInputRegisters) return new ReadInputRegistersCommand(slaveId, setting.ModbusAddress, 4);
                        else if (setting.ReadModbusCommand == (int)ModbusCommandType.ReadHoldingRegisters) return new ReadHoldingRegistersCommand(slaveId, setting.ModbusAddress, 4);
                        return new ReadInputRegistersCommand(slaveId, setting.ModbusAddress, 4);//0
                    }
                // Uint96Type spans six registers, since 6 × 16 = 96 bits.
                case SettingValueType.Uint96Type:
                    {
                        if (setting.ReadModbusCommand == (int)ModbusCommandType.ReadInputRegisters) return new ReadInputRegistersCommand(slaveId, setting.ModbusAddress, 6);
                        else if (setting.ReadModbusCommand == (int)ModbusCommandType.ReadHoldingRegisters) return new ReadHoldingRegistersCommand(slaveId, setting.ModbusAddress, 6);
                        return new ReadInputRegistersCommand(slaveId, setting.ModbusAddress, 6);//0
                    }
                // BoolType is read as a single bit from a coil or a discrete input rather than
                // from a register.
                case SettingValueType.BoolType:
                    {
                        if (setting.ReadModbusCommand == (int)ModbusCommandType.ReadCoils) return new ReadCoilsCommand(slaveId, setting.ModbusAddress, 1);
                        else if (setting.ReadModbusCommand == (int)ModbusCommandType.ReadDiscreteInputs) return new ReadDiscreteInputsCommand(slaveId, setting.ModbusAddress, 1);
                        return new ReadCoilsCommand(slaveId, setting.ModbusAddress, 1);//0
                    }
                default: return null;
            }            
        }

        /// <summary>
        /// Writes valuesQuantity 16-bit elements into the array setting, with reply register i
        /// going to slot startIndexInArray + i. For example, start 10 and quantity 3 fill slots 10,
        /// 11 and 12 from reply registers 0, 1 and 2. The success message lists the decoded numbers
        /// separated by spaces. Slots written before an exception keep their new values even though
        /// a failed result is returned.
        /// </summary>
        public AnswerParsingResult GetSettingArray16ValuePartFromDeviceAnswer(
            ref Uint16ArraySetting setting,
            byte[] answer,
            ModbusRtuReadCommand command,
            int startIndexInArray,
            int valuesQuantity)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0, j = startIndexInArray; i < valuesQuantity; i++, j++)
                {
                    ushort curRegVal = (ushort)command.GetValue(answer, i);
                    // The byte array order is chosen from the host's endianness, so on either kind
                    // of host the element becomes HiByte × 256 + LoByte. With hi 0x12 and lo 0x34,
                    // that gives 0x1234.
                    ushort reverseValue = BitConverter.IsLittleEndian
                                            ? BitConverter.ToUInt16(new byte[] { curRegVal.GetLoByte(), curRegVal.GetHiByte() }, 0)
                                            : BitConverter.ToUInt16(new byte[] { curRegVal.GetHiByte(), curRegVal.GetLoByte() }, 0);

                    setting.SetCurrentValue(j, reverseValue);

                    sb.Append(reverseValue.ToString());
                    sb.Append(" ");
                }


                return new AnswerParsingResult("Чтение успешно: " + sb.ToString(), true);
            }
            catch
            {
                return new AnswerParsingResult("Ошибка парсинга", false);
            }
        }
        /// <summary>
        /// Fills an 8-bit array from a reply whose registers each carry two elements: the even slot
        /// is in the low byte and the odd slot in the high byte. The loop bound is inclusive, so
        /// valuesQuantity is the offset of the last element, not a count. Start 0 with
        /// valuesQuantity 7 writes slots 0 through 7, which is eight bytes from four registers.
        /// </summary>
        public AnswerParsingResult GetSettingArray8ValuePartFromDeviceAnswer(
            ref Uint8ArraySetting setting, 
            byte[] answer, 
            ModbusRtuReadCommand command,
            int startIndexInArray,
            int valuesQuantity)
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                // The reply starts at the register holding slot startIndexInArray, so register
                // indexes are taken relative to it. With start 3, minRegIndex is 1, and slots 3,
                // 4, 5, 6 and 7 map to reply registers 0, 1, 1, 2 and 2.
                int minRegIndex = startIndexInArray / 2;

                for (int i = startIndexInArray; i <= startIndexInArray + valuesQuantity; i++)
                {
                    int curAnswerRegIndex = (i / 2) - minRegIndex;

                    ushort curRegVal = (ushort)command.GetValue(answer, curAnswerRegIndex);
                    // Slot 4 reads the low byte and slot 5 the high byte of the same register.
                    byte value = i % 2 == 0
                                    ? curRegVal.GetLoByte()
                                    : curRegVal.GetHiByte();

                    // Slots are stored as the loop goes, so a failure partway through leaves the
                    // earlier slots updated.
                    setting.SetCurrentValue(i, value);

                    sb.Append(value.ToString());
                    sb.Append(" ");
                }

                return new AnswerParsingResult("Чтение успешно: " + sb, true);
            }
            catch
            {
                return new AnswerParsingResult("Ошибка парсинга", false);
            }
        }
        /// <summary>
        /// Decodes part of a string whose characters are packed two per register. It uses the same
        /// low-then-high byte layout and the same inclusive valuesQuantity bound as the 8-bit array
        /// decoder. Each byte is decoded through code page 1251 and stored at its slot. A zero byte
        /// ends the read: it is still stored, hasNullSymbol is set and the loop stops, so the
        /// caller learns that the terminator fell within this part.
        /// </summary>
        public AnswerParsingResult GetSettingStringValuePartFromDeviceAnswer(
            ref StringSetting setting, 
            byte[] answer, 
            ModbusRtuReadCommand command,
            int startIndex,
            int valuesQuantity,
            out bool hasNullSymbol)
        {
            // An out parameter must be assigned on every path, including the catch, so it is set
            // to false before anything can throw.
            hasNullSymbol = false;

            try
            {
                StringBuilder sb = new StringBuilder();

                int minRegIndex = startIndex / 2;

                for (int i = startIndex; i <= startIndex + valuesQuantity; i++)
                {
                    int curAnswerRegIndex = (i / 2) - minRegIndex;

                    ushort curRegVal = (ushort)command.GetValue(answer, curAnswerRegIndex);
                    byte value = i % 2 == 0
                                    ? curRegVal.GetLoByte()
                                    : curRegVal.GetHiByte();

                    // Code page 1251 is single-byte, so one byte yields one char, and resArr[0] is
                    // that char.
                    char[] resArr = Encoding.GetEncoding(1251).GetChars(new byte[] { value });
       
                    setting.SetCurrentValue(i, resArr[0]);

                    // The zero byte is left out of the message text, but it was already stored at
                    // slot i above.
                    if (value != 0)
                    {
                        sb.Append(resArr[0]);
                    }
                    else
                    {
                        hasNullSymbol = true;

                        break;
                    }
                }

                return new AnswerParsingResult("Чтение успешно: " + sb, true);
            }
            catch
            {
                return new AnswerParsingResult("Ошибка парсинга", false);
            }
        }

        /// <summary>
        /// Entry point after a full read. It dispatches on setting.Type to the decoder that expects
        /// the reply layout GetCommand requests for that type. An unrecognised type gives a failed
        /// result with a message instead of an exception. The outer catch covers the work done here
        /// outside the decoders, such as the Uint8ArraySetting cast and reading answer[2].
        /// </summary>
        public AnswerParsingResult GetSettingValueFromDeviceAnswer(
            ref Setting setting, 
            byte[] answer,
            ModbusRtuReadCommand command)
        {
            try
            {
                switch (setting.Type)
                {
                    case SettingValueType.FloatType: 
                        return GetSettingValueFromDeviceAnswer_FloatType(ref setting, answer, command);
                    case SettingValueType.Uint8Type:
                    case SettingValueType.EnumType:
                        return GetSettingValueFromDeviceAnswer_Uint8Type(ref setting, answer, command);
                    // Uint8Array goes through the array decoder, which fills the array from slot 0
                    // with as many bytes as the reply's registers hold (answer[2] is their count).
                    case SettingValueType.Uint8ArrayType:
                        var array8Setting = (Uint8ArraySetting)setting;
                        // Math.Min keeps the read within the array, and subtracting 1 turns the
                        // count into the inclusive last offset the decoder expects. With the
                        // single register GetCommand requests, the byte count at answer[2] is 2. A
                        // 10-byte array then gets slots 0 and 1, and a 1-byte array gets only slot
                        // 0.
                        return GetSettingArray8ValuePartFromDeviceAnswer(ref array8Setting, answer, command, 0, Math.Min(array8Setting.Length, answer[2]) - 1);
                    case SettingValueType.Uint16Type: 
                        return GetSettingValueFromDeviceAnswer_Uint16Type(ref setting, answer, command);
                    case SettingValueType.Uint32Type:
                        return GetSettingValueFromDeviceAnswer_Uint32Type(ref setting, answer, command);
                    case SettingValueType.Uint64Type:
                        return GetSettingValueFromDeviceAnswer_Uint64Type(ref setting, answer, command);
                    case SettingValueType.Sint8Type:
                        return GetSettingValueFromDeviceAnswer_Sint8Type(ref setting, answer, command);
                    case SettingValueType.Sint16Type:
                        return GetSettingValueFromDeviceAnswer_Sint16Type(ref setting, answer, command);
                    case SettingValueType.Sint32Type:
                        return GetSettingValueFromDeviceAnswer_Sint32Type(ref setting, answer, command);
                    case SettingValueType.Sint64Type:
                        return GetSettingValueFromDeviceAnswer_Sint64Type(ref setting, answer, command);
                    case SettingValueType.BoolType:
                        return GetSettingValueFromDeviceAnswer_BoolType(ref setting, answer, command);
                    case SettingValueType.DateTimeType: 
                        return GetSettingValueFromDeviceAnswer_DateTimeType(ref setting, answer, command);
                    case SettingValueType.UnixTimestamp:
                        return GetSettingValueFromDeviceAnswer_UnixTimestamp(ref setting, answer, command);
                    case SettingValueType.StringType:
                        return GetSettingValueFromDeviceAnswer_StringType(ref setting, answer, command);
                    case SettingValueType.Uint96Type:
                        return GetSettingValueFromDeviceAnswer_Uint96Type(ref setting, answer, command);
                    case SettingValueType.IpType:
                        return GetSettingValueFromDeviceAnswer_IpType(ref setting, answer, command);
                    case SettingValueType.Bit8MaskType:
                        return GetSettingValueFromDeviceAnswer_Bit8MaskType(ref setting, answer, command);
                    case SettingValueType.Bit16MaskType:
                        return GetSettingValueFromDeviceAnswer_Bit16MaskType(ref setting, answer, command); 
                    default: 
                        return new AnswerParsingResult("Тип данных не распознан", false);
                }
            }
            catch
            {
                return new AnswerParsingResult("Ошибка парсинга значения настройки", false);
            }
        }
        /// <summary>
        /// Uint8 and Enum settings take only the low byte of the first register; the high byte is
        /// ignored. The setting's string form of the stored value becomes the message text.
        /// </summary>
        private AnswerParsingResult GetSettingValueFromDeviceAnswer_Uint8Type(
            ref Setting setting, 
            byte[] answer, 
            ModbusRtuReadCommand command)
        {
            try
            {
                ushort value = (ushort)command.GetValue(answer, 0);

                setting.SetCurrentValue(value.GetLoByte());
                // The time is stamped only after SetCurrentValue succeeds, so a failed decode
                // leaves the previous update time in place.
                setting.LastTimeUpdate = DateTime.Now;

                return new AnswerParsingResult("Чтение успешно: " + setting.StringCurrentValue, true);
            }
            catch
            {
                return new AnswerParsingResult("Ошибка парсинга", false);
            }
        }
        /// <summary>
        /// Reads the same register as the Uint8 decoder, but reinterprets the low byte as signed:
        /// 0xFF becomes -1 and 0x80 becomes -128, while 0x7F stays 127.
        /// </summary>
        private AnswerParsingResult GetSettingValueFromDeviceAnswer_Sint8Type(
            ref Setting setting,
            byte[] answer,
            ModbusRtuReadCommand command)
        {
            try
            {
                ushort value = (ushort)command.GetValue(answer, 0);

                setting.SetCurrentValue((sbyte)value.GetLoByte());
                setting.LastTimeUpdate = DateTime.Now;

                return new AnswerParsingResult("Чтение успешно: " + setting.StringCurrentValue, true);
            }
            catch
            {
                return new AnswerParsingResult("Ошибка парсинга", false);
            }
        }
        /// <summary>
        /// Builds the value as HiByte × 256 + LoByte on either host. For example, hi 0x01 and lo
        /// 0x2C give 300.
        /// </summary>
        private AnswerParsingResult GetSettingValueFromDeviceAnswer_Uint16Type(
            ref Setting setting, 
            byte[] answer, 
            ModbusRtuReadCommand command)
        {
            try
            {
                ushort value = (ushort)command.GetValue(answer, 0);

                setting.SetCurrentValue(BitConverter.IsLittleEndian 
                                            ? BitConverter.ToUInt16(new byte[] { value.GetLoByte(), value.GetHiByte() }, 0)
                                            : BitConverter.ToUInt16(new byte[] { value.GetHiByte(), value.GetLoByte() }, 0));

                setting.LastTimeUpdate = DateTime.Now;

                return new AnswerParsingResult("Чтение успешно: " + setting.StringCurrentValue, true);
            }
            catch
            {
                return new AnswerParsingResult("Ошибка парсинга", false);
            }
        }
        /// <summary>
        /// Uses the same byte assembly as Uint16 but reads the result as a two's-complement short,
        /// so hi 0xFF and lo 0xFE give -2.
        /// </summary>
        private AnswerParsingResult GetSettingValueFromDeviceAnswer_Sint16Type(
            ref Setting setting,
            byte[] answer,
            ModbusRtuReadCommand command)
        {
            try
            {
                ushort value = (ushort)command.GetValue(answer, 0);

                setting.SetCurrentValue(BitConverter.IsLittleEndian
                                            ? BitConverter.ToInt16(new byte[] { value.GetLoByte(), value.GetHiByte() }, 0)
                                            : BitConverter.ToInt16(new byte[] { value.GetHiByte(), value.GetLoByte() }, 0));

                setting.LastTimeUpdate = DateTime.Now;

                return new AnswerParsingResult("Чтение успешно: " + setting.StringCurrentValue, true);
            }
            catch
            {
                return new AnswerParsingResult("Ошибка парсинга", false);
            }
        }
        /// <summary>
        /// Two registers form one 32-bit value. On a little-endian host the first register supplies
        /// the low 16 bits and the second the high 16 bits. Registers 0x0001 then 0x0002 therefore
        /// give 0x00020001, which is 131073.
        /// </summary>
        private AnswerParsingResult GetSettingValueFromDeviceAnswer_Uint32Type(
            ref Setting setting, 
            byte[] answer, 
            ModbusRtuReadCommand command)
        {
            try
            {
                ushort fValue = (ushort)command.GetValue(answer, 0);
                ushort sValue = (ushort)command.GetValue(answer, 1);

                setting.SetCurrentValue(BitConverter.IsLittleEndian
                                            ? BitConverter.ToUInt32(new byte[] { fValue.GetLoByte(), fValue.GetHiByte(), sValue.GetLoByte(), sValue.GetHiByte() }, 0)
                                            : BitConverter.ToUInt32(new byte[] { fValue.GetHiByte(), fValue.GetLoByte(), sValue.GetHiByte(), sValue.GetLoByte() }, 0));

                setting.LastTimeUpdate = DateTime.Now;

                return new AnswerParsingResult("Чтение успешно: " + setting.StringCurrentValue, true);
            }
            catch
            {
                return new AnswerParsingResult("Ошибка парсинга", false);
            }
        }
        /// <summary>
        /// Uses the same two-register layout as the Uint32 decoder, read as a signed int. Registers
        /// 0xFFFF then 0xFFFF give -1.
        /// </summary>
        private AnswerParsingResult GetSettingValueFromDeviceAnswer_Sint32Type(
            ref Setting setting,
            byte[] answer,
            ModbusRtuReadCommand command)
        {
            try
            {
                ushort fValue = (ushort)command.GetValue(answer, 0);
                ushort sValue = (ushort)command.GetValue(answer, 1);

                setting.SetCurrentValue(BitConverter.IsLittleEndian
                                            ? BitConverter.ToInt32(new byte[] { fValue.GetLoByte(), fValue.GetHiByte(), sValue.GetLoByte(), sValue.GetHiByte() }, 0)
                                            : BitConverter.ToInt32(new byte[] { fValue.GetHiByte(), fValue.GetLoByte(), sValue.GetHiByte(), sValue.GetLoByte() }, 0));

                setting.LastTimeUpdate = DateTime.Now;

                return new AnswerParsingResult("Чтение успешно: " + setting.StringCurrentValue, true);
            }
            catch
            {
                return new AnswerParsingResult("Ошибка парсинга", false);
            }
        }
        /// <summary>
        /// Four registers combine in the same word order as the 32-bit decoders. On a little-endian
        /// host the first register supplies the lowest 16 bits and the fourth the highest.
        /// </summary>
        private AnswerParsingResult GetSettingValueFromDeviceAnswer_Uint64Type(
            ref Setting setting, 
            byte[] answer, 
            ModbusRtuReadCommand command)
        {
            try
            {
                ushort fValue = (ushort)command.GetValue(answer, 0);
                ushort sValue = (ushort)command.GetValue(answer, 1);
                ushort tValue = (ushort)command.GetValue(answer, 2);
                ushort foValue = (ushort)command.GetValue(answer, 3);

                setting.SetCurrentValue(BitConverter.IsLittleEndian
                                            ? BitConverter.ToUInt64(new byte[] { 
                                                fValue.GetLoByte(), fValue.GetHiByte(),
                                                sValue.GetLoByte(), sValue.GetHiByte(),
                                                tValue.GetLoByte(), tValue.GetHiByte(),
                                                foValue.GetLoByte(), foValue.GetHiByte()
                                            }, 0)
                                            : BitConverter.ToUInt64(new byte[] {
                                                fValue.GetHiByte(), fValue.GetLoByte(),
                                                sValue.GetHiByte(), sValue.GetLoByte(),
                                                tValue.GetHiByte(), tValue.GetLoByte(),
                                                foValue.GetHiByte(), foValue.GetLoByte()
                                            }, 0));

                setting.LastTimeUpdate = DateTime.Now;

                return new AnswerParsingResult("Чтение успешно: " + setting.StringCurrentValue, true);
            }
            catch
            {
                return new AnswerParsingResult("Ошибка парсинга", false);
            }
        }
        /// <summary>
        /// Signed counterpart of the Uint64 decoder with identical register handling. On a
        /// little-endian host the top bit of the fourth register becomes the sign.
        /// </summary>
        private AnswerParsingResult GetSettingValueFromDeviceAnswer_Sint64Type(
            ref Setting setting,
            byte[] answer,
            ModbusRtuReadCommand command)
        {
            try
            {
                ushort fValue = (ushort)command.GetValue(answer, 0);
                ushort sValue = (ushort)command.GetValue(answer, 1);
                ushort tValue = (ushort)command.GetValue(answer, 2);
                ushort foValue = (ushort)command.GetValue(answer, 3);

                setting.SetCurrentValue(BitConverter.IsLittleEndian
                                            ? BitConverter.ToInt64(new byte[] {
                                                fValue.GetLoByte(), fValue.GetHiByte(),
                                                sValue.GetLoByte(), sValue.GetHiByte(),
                                                tValue.GetLoByte(), tValue.GetHiByte(),
                                                foValue.GetLoByte(), foValue.GetHiByte()
                                            }, 0)
                                            : BitConverter.ToInt64(new byte[] {
                                                fValue.GetHiByte(), fValue.GetLoByte(),
                                                sValue.GetHiByte(), sValue.GetLoByte(),
                                                tValue.GetHiByte(), tValue.GetLoByte(),
                                                foValue.GetHiByte(), foValue.GetLoByte()
                                            }, 0));

                setting.LastTimeUpdate = DateTime.Now;

                return new AnswerParsingResult("Чтение успешно: " + setting.StringCurrentValue, true);
            }
            catch
            {
                return new AnswerParsingResult("Ошибка парсинга", false);
            }
        }
        /// <summary>
        /// Two registers are assembled exactly as for Uint32, and the four bytes are reinterpreted
        /// as an IEEE 754 single. On a little-endian host, registers 0x0000 then 0x3F80 give 1.0.
        /// </summary>
        private AnswerParsingResult GetSettingValueFromDeviceAnswer_FloatType(
            ref Setting setting, 
            byte[] answer, 
            ModbusRtuReadCommand command)
        {
            try
            {
                ushort fValue = (ushort)command.GetValue(answer, 0);
                ushort sValue = (ushort)command.GetValue(answer, 1);

                setting.SetCurrentValue(BitConverter.IsLittleEndian
                                            ? BitConverter.ToSingle(new byte[] { fValue.GetLoByte(), fValue.GetHiByte(), sValue.GetLoByte(), sValue.GetHiByte() }, 0)
                                            : BitConverter.ToSingle(new byte[] { fValue.GetHiByte(), fValue.GetLoByte(), sValue.GetHiByte(), sValue.GetLoByte() }, 0));

                setting.LastTimeUpdate = DateTime.Now;

                return new AnswerParsingResult("Чтение успешно: " + setting.StringCurrentValue, true);
            }
            catch
            {
                return new AnswerParsingResult("Ошибка парсинга", false);
            }
        }
        /// <summary>
        /// The cast needs GetValue to return a bool here. If it returns anything else, the cast
        /// throws and the catch turns that into a failed result.
        /// </summary>
        private AnswerParsingResult GetSettingValueFromDeviceAnswer_BoolType(
            ref Setting setting, 
            byte[] answer, 
            ModbusRtuReadCommand command)
        {
            try
            {
                bool value = (bool)command.GetValue(answer, 0);

                setting.SetCurrentValue(value);
                setting.LastTimeUpdate = DateTime.Now;

                return new AnswerParsingResult("Чтение успешно: " + setting.StringCurrentValue, true);
            }
            catch
            {
                return new AnswerParsingResult("Ошибка парсинга", false);
            }
        }
        /// <summary>
        /// The two registers are split into four bytes, each register's high byte before its low
        /// byte. They are passed in that order to TorrelorNexusDateTime with no further conversion.
        /// </summary>
        private AnswerParsingResult GetSettingValueFromDeviceAnswer_DateTimeType(
            ref Setting setting, 
            byte[] answer, 
            ModbusRtuReadCommand command)
        {
            try
            {
                ushort firstValue = (ushort)command.GetValue(answer, 0);
                ushort secondValue = (ushort)command.GetValue(answer, 1);

                setting.SetCurrentValue(new TorrelorNexusDateTime(
                                                    firstValue.GetHiByte(),
                                                    firstValue.GetLoByte(),
                                                    secondValue.GetHiByte(),
                                                    secondValue.GetLoByte()));

                setting.LastTimeUpdate = DateTime.Now;

                return new AnswerParsingResult("Чтение успешно: " + setting.StringCurrentValue, true);
            }
            catch
            {
                return new AnswerParsingResult("Ошибка парсинга", false);
            }
        }
        /// <summary>
        /// Decoded exactly like Uint32, so the setting receives the raw unsigned 32-bit number
        /// rather than a DateTime.
        /// </summary>
        private AnswerParsingResult GetSettingValueFromDeviceAnswer_UnixTimestamp(
            ref Setting setting,
            byte[] answer,
            ModbusRtuReadCommand command)
        {
            try
            {
                ushort fValue = (ushort)command.GetValue(answer, 0);
                ushort sValue = (ushort)command.GetValue(answer, 1);

                setting.SetCurrentValue(BitConverter.IsLittleEndian
                                            ? BitConverter.ToUInt32(new byte[] { fValue.GetLoByte(), fValue.GetHiByte(), sValue.GetLoByte(), sValue.GetHiByte() }, 0)
                                            : BitConverter.ToUInt32(new byte[] { fValue.GetHiByte(), fValue.GetLoByte(), sValue.GetHiByte(), sValue.GetLoByte() }, 0));

                setting.LastTimeUpdate = DateTime.Now;

                return new AnswerParsingResult("Чтение успешно: " + setting.StringCurrentValue, true);
            }
            catch
            {
                return new AnswerParsingResult("Ошибка парсинга", false);
            }
        }
        /// <summary>
        /// Reads up to the number of registers GetRegistersQuantity reports for the string. It
        /// takes each register's low byte before its high byte and stops at the first zero byte.
        /// Bytes after that terminator, even in later registers, are not read.
        /// </summary>
        private AnswerParsingResult GetSettingValueFromDeviceAnswer_StringType(
            ref Setting setting, 
            byte[] answer, 
            ModbusRtuReadCommand command)
        {
            try
            {
                int registersQuantity = SettingExtensions.GetRegistersQuantity(setting as StringSetting);

                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < registersQuantity; i++)
                {
                    ushort curValue = (ushort)command.GetValue(answer, i);

                    byte fByteCurChar = curValue.GetLoByte();
                    byte sByteCurChar = curValue.GetHiByte();

                    // Each byte is cast straight to a char here; the setting decodes the bytes as
                    // code page 1251 below.
                    if (fByteCurChar != 0) sb.Append((char)fByteCurChar);
                    else break;
                    if (sByteCurChar != 0) sb.Append((char)sByteCurChar);
                    else break;
                }

                // Each char was made from a single byte, so casting back to byte restores the
                // original bytes exactly. The zero terminator is not included.
                setting.SetCurrentValue(sb.ToString().Select(c => (byte)c).ToArray());
                setting.LastTimeUpdate = DateTime.Now;

                return new AnswerParsingResult("Чтение успешно: " + setting.StringCurrentValue, true);
            }
            catch
            {
                return new AnswerParsingResult("Ошибка парсинга", false);
            }
        }
        /// <summary>
        /// Six registers are written out as bit strings, from the first register's high byte
        /// through the sixth register's low byte, and the result is passed to
        /// ConvertBitStringIntoBigInteger. The first register therefore comes first in the string.
        /// By contrast, the 32- and 64-bit decoders put the first register in the least significant
        /// position on a little-endian host.
        /// </summary>
        private AnswerParsingResult GetSettingValueFromDeviceAnswer_Uint96Type(
            ref Setting setting, 
            byte[] answer, 
            ModbusRtuReadCommand command)
        {
            try
            {
                ushort fValue = (ushort)command.GetValue(answer, 0);
                ushort sValue = (ushort)command.GetValue(answer, 1);
                ushort tValue = (ushort)command.GetValue(answer, 2);
                ushort foValue = (ushort)command.GetValue(answer, 3);
                ushort fiValue = (ushort)command.GetValue(answer, 4);
                ushort siValue = (ushort)command.GetValue(answer, 5);

                StringBuilder sb = new StringBuilder();
                sb.Append(fValue.GetHiByte().ConvertByteIntoBitString());
                sb.Append(fValue.GetLoByte().ConvertByteIntoBitString());
                sb.Append(sValue.GetHiByte().ConvertByteIntoBitString());
                sb.Append(sValue.GetLoByte().ConvertByteIntoBitString());
                sb.Append(tValue.GetHiByte().ConvertByteIntoBitString());
                sb.Append(tValue.GetLoByte().ConvertByteIntoBitString());
                sb.Append(foValue.GetHiByte().ConvertByteIntoBitString());
                sb.Append(foValue.GetLoByte().ConvertByteIntoBitString());
                sb.Append(fiValue.GetHiByte().ConvertByteIntoBitString());
                sb.Append(fiValue.GetLoByte().ConvertByteIntoBitString());
                sb.Append(siValue.GetHiByte().ConvertByteIntoBitString());
                sb.Append(siValue.GetLoByte().ConvertByteIntoBitString());

                setting.SetCurrentValue(sb.ToString().ConvertBitStringIntoBigInteger());
                setting.LastTimeUpdate = DateTime.Now;

                return new AnswerParsingResult("Чтение успешно: " + setting.StringCurrentValue, true);
            }
            catch
            {
                return new AnswerParsingResult("Ошибка парсинга", false);
            }
        }
        /// <summary>
        /// Fills the whole 16-bit array in one pass. Register i goes to slot i for every slot from
        /// 0 to Length - 1, each element assembled as HiByte × 256 + LoByte. A setting of another
        /// type gives null from the as cast, and the resulting exception becomes a failed result.
        /// </summary>
        private AnswerParsingResult GetSettingValueFromDeviceAnswer_Uint16Array(
            ref Setting setting, 
            byte[] answer, 
            ModbusRtuReadCommand command)
        {
            try
            {
                Uint16ArraySetting settingAsArray = setting as Uint16ArraySetting;

                for (int i = 0; i < settingAsArray.Length; i++)
                {
                    ushort curRegVal = (ushort)command.GetValue(answer, i);

                    ushort reverseValue = BitConverter.IsLittleEndian
                                            ? BitConverter.ToUInt16(new byte[] { curRegVal.GetLoByte(), curRegVal.GetHiByte() }, 0)
                                            : BitConverter.ToUInt16(new byte[] { curRegVal.GetHiByte(), curRegVal.GetLoByte() }, 0);

                    settingAsArray.SetCurrentValue(i, reverseValue);
                }

                // Stamped once after every slot is written; an exception partway through skips
                // this but keeps the slots already set.
                settingAsArray.LastTimeUpdate = DateTime.Now;

                return new AnswerParsingResult("Чтение успешно: " + setting.StringCurrentValue, true);
            }
            catch
            {
                return new AnswerParsingResult("Ошибка парсинга", false);
            }
        }
        /// <summary>
        /// Whole-array counterpart of GetSettingArray8ValuePartFromDeviceAnswer. Slot i comes from
        /// register i / 2: the low byte for even i and the high byte for odd i. A 5-byte array
        /// reads three registers, and the high byte of the third is not used.
        /// </summary>
        private AnswerParsingResult GetSettingValueFromDeviceAnswer_Uint8Array(
            ref Setting setting, 
            byte[] answer, 
            ModbusRtuReadCommand command)
        {
            try
            {
                Uint8ArraySetting settingAsArray = setting as Uint8ArraySetting;

                for (int i = 0; i < settingAsArray.Length; i++)
                {
                    int curAnswerRegIndex = (i / 2);

                    ushort curRegVal = (ushort)command.GetValue(answer, curAnswerRegIndex);

                    byte value = i % 2 == 0
                                    ? curRegVal.GetLoByte()
                                    : curRegVal.GetHiByte();

                    settingAsArray.SetCurrentValue(i, value);
                }

                settingAsArray.LastTimeUpdate = DateTime.Now;

                return new AnswerParsingResult("Чтение успешно: " + setting.StringCurrentValue, true);
            }
            catch
            {
                return new AnswerParsingResult("Ошибка парсинга", false);
            }
        }
        /// <summary>
        /// The address is stored as one unsigned 32-bit number, built exactly as in the Uint32
        /// decoder; no per-octet handling happens here.
        /// </summary>
        private AnswerParsingResult GetSettingValueFromDeviceAnswer_IpType(
            ref Setting setting,
            byte[] answer,
            ModbusRtuReadCommand command)
        {
            try
            {
                ushort fValue = (ushort)command.GetValue(answer, 0);
                ushort sValue = (ushort)command.GetValue(answer, 1);

                setting.SetCurrentValue(BitConverter.IsLittleEndian
                                            ? BitConverter.ToUInt32(new byte[] { fValue.GetLoByte(), fValue.GetHiByte(), sValue.GetLoByte(), sValue.GetHiByte() }, 0)
                                            : BitConverter.ToUInt32(new byte[] { fValue.GetHiByte(), fValue.GetLoByte(), sValue.GetHiByte(), sValue.GetLoByte() }, 0));

                setting.LastTimeUpdate = DateTime.Now;

                return new AnswerParsingResult("Чтение успешно: " + setting.StringCurrentValue, true);
            }
            catch
            {
                return new AnswerParsingResult("Ошибка парсинга", false);
            }
        }
        /// <summary>
        /// Keeps only the low byte of the register as the mask. RecalculateBitsOfCurrentValue is
        /// called only after SetCurrentValue, so it works on the newly stored value.
        /// </summary>
        private AnswerParsingResult GetSettingValueFromDeviceAnswer_Bit8MaskType(
            ref Setting setting,
            byte[] answer,
            ModbusRtuReadCommand command)
        {
            try
            {
                ushort value = (ushort)command.GetValue(answer, 0);

                setting.SetCurrentValue(value.GetLoByte());
                (setting as Bit8MaskSetting).RecalculateBitsOfCurrentValue();
                setting.LastTimeUpdate = DateTime.Now;

                // PadLeft keeps the leading zeros so all eight bits show, and the "0b" marker goes
                // in front. A mask of 5 prints as 0b00000101.
                string curBitValuesString = Convert.ToString((byte)setting.CurrentValue, 2).PadLeft(8, '0').Insert(0, "0b");

                return new AnswerParsingResult("Чтение успешно: " + curBitValuesString, true);
            }
            catch
            {
                return new AnswerParsingResult("Ошибка парсинга", false);
            }
        }
        /// <summary>
        /// Like the 8-bit mask but over the whole register, assembled as HiByte × 256 + LoByte.
        /// RecalculateBitsOfCurrentValue again runs after SetCurrentValue.
        /// </summary>
        private AnswerParsingResult GetSettingValueFromDeviceAnswer_Bit16MaskType(
            ref Setting setting,
            byte[] answer,
            ModbusRtuReadCommand command)
        {
            try
            {
                ushort value = (ushort)command.GetValue(answer, 0);

                setting.SetCurrentValue(BitConverter.IsLittleEndian
                                            ? BitConverter.ToUInt16(new byte[] { value.GetLoByte(), value.GetHiByte() }, 0)
                                            : BitConverter.ToUInt16(new byte[] { value.GetHiByte(), value.GetLoByte() }, 0));

                (setting as Bit16MaskSetting).RecalculateBitsOfCurrentValue();
                setting.LastTimeUpdate = DateTime.Now;

                // Padded to sixteen digits, so 0x0102 prints as 0b0000000100000010.
                string curBitValuesString = Convert.ToString((ushort)setting.CurrentValue, 2).PadLeft(16, '0').Insert(0, "0b");

                return new AnswerParsingResult("Чтение успешно: " + curBitValuesString, true);
            }
            catch
            {
                return new AnswerParsingResult("Ошибка парсинга", false);
            }
        }
    }
}
