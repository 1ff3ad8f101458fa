using System;
using System.Linq;
using System.Text;

using ModbusRtuDriver;
using ModbusRtuDriver.CommandTypes;
using Extensions = ModbusRtuDriver.Extensions;
using ConfiguratorXmlData;

namespace SettingsValuesExchange
{
    /// <summary>
    /// Класс для генерации коммандов типа ModbusRtuWriteCommand для записи значений уставок.
    /// Ему передается значение и свойства уставки, а он получает соответствующую команду, заполненную как нужно.
    /// </summary>
    public class WriteCommandsManager
    {

        /// <summary>
        /// Пытается создать коммманду, соответствующую переданному в метод значению и свойствам уставки
        /// </summary>
        /// <param name="setting">Свойства уставки</param>
        /// <param name="newValue">Значение, которое будет записано в уставку</param>
        /// <param name="slaveId">Адрес устройства для команды</param>
        public ModbusRtuWriteCommand GetCommand(Setting setting, object newValue, Byte slaveId)
        {
            // Each setting type picks a register layout here; several types share the same writer,
            // so signed values go through the unsigned path of the same width.
            switch (setting.Type)
            {
                case SettingValueType.Uint8Type:
                case SettingValueType.Sint8Type:
                case SettingValueType.EnumType:
                case SettingValueType.Bit8MaskType:
                    return GetCommandForUint8Setting(setting, newValue, slaveId);

                case SettingValueType.Uint16Type:
                case SettingValueType.Sint16Type:
                case SettingValueType.Bit16MaskType:
                    return GetCommandForUint16Setting(setting, newValue, slaveId);

                case SettingValueType.Uint32Type:
                case SettingValueType.Sint32Type:
                case SettingValueType.IpType:
                case SettingValueType.UnixTimestamp:
                    return GetCommandForUint32Setting(setting, newValue, slaveId);

                case SettingValueType.Uint64Type:
                case SettingValueType.Sint64Type:
                    return GetCommandForUint64Setting(setting, newValue, slaveId);

                case SettingValueType.FloatType:
                    return GetCommandForFloatSetting(setting, newValue, slaveId);

                case SettingValueType.BoolType:
                    return GetCommandForBoolSetting(setting, newValue, slaveId);

                case SettingValueType.StringType:
                    return GetCommandForStringSetting(setting, newValue, slaveId);

                case SettingValueType.DateTimeType:
                    return GetCommandForDateTimeSetting(setting, newValue, slaveId);

                case SettingValueType.Uint96Type:
                    return GetCommandForUint96Setting(setting, newValue, slaveId);

                case SettingValueType.Uint16ArrayType:
                    return GetCommandForUintArraySetting(setting, newValue, slaveId);
            }
            // Any type not listed yields null rather than a command, so callers must check for
            // null before sending.
            return null;
        }

        #region Metods

        /// <summary>
        /// Создать команду для записи 8-битной беззнаковой уставки
        /// </summary>
        /// <param name="setting">Свойства уставки</param>
        /// <param name="newValue">Значение, которое будет записано в уставку</param>
        /// <param name="slaveId">Адрес устройства для команды</param>
        /// <returns></returns>
        private ModbusRtuWriteCommand GetCommandForUint8Setting(Setting setting, object newValue, Byte slaveId)
        {
            // The value fills only the low byte and the high byte stays zero. Convert.ToByte
            // throws OverflowException for values above 255 or below 0.
            UInt16 value = 0;
            value = value.SetLoByte(Convert.ToByte(newValue));
            WriteSingleRegisterCommand command = new WriteSingleRegisterCommand(slaveId, setting.ModbusAddress);
            command.AddValue(value);
            return command;
        }

        /// <summary>
        /// Создать команду для записи 16-битной беззнаковой уставки
        /// </summary>
        /// <param name="setting">Свойства уставки</param>
        /// <param name="newValue">Значение, которое будет записано в уставку</param>
        /// <param name="slaveId">Адрес устройства для команды</param>
        /// <returns></returns>
        private ModbusRtuWriteCommand GetCommandForUint16Setting(Setting setting, object newValue, Byte slaveId)
        {
            // Convert.ToUInt16 throws OverflowException for values outside 0–65535, so no command
            // is built for them.
            UInt16 value = Convert.ToUInt16(newValue);
            WriteSingleRegisterCommand command = new WriteSingleRegisterCommand(slaveId, setting.ModbusAddress);
            command.AddValue(value);
            return command;
        }

        /// <summary>
        /// Создать команду для записи 32-битной беззнаковой уставки
        /// </summary>
        /// <param name="setting">Свойства уставки</param>
        /// <param name="newValue">Значение, которое будет записано в уставку</param>
        /// <param name="slaveId">Адрес устройства для команды</param>
        /// <returns></returns>
        private ModbusRtuWriteCommand GetCommandForUint32Setting(Setting setting, object newValue, Byte slaveId)
        {
            // The low 16 bits go in the first register and the high 16 bits in the second, each
            // word high byte first. For 0x12345678 the registers are 0x5678 then 0x1234. Both
            // endianness branches give this result; only the byte indices change.
            UInt16 firstValue = 0;
            UInt16 secondValue = 0;
            Byte[] buffer = BitConverter.GetBytes(Convert.ToUInt32(newValue));
            if (BitConverter.IsLittleEndian)
            {
                firstValue = firstValue.SetHiByte(buffer[1]);
                firstValue = firstValue.SetLoByte(buffer[0]);
                secondValue = secondValue.SetHiByte(buffer[3]);
                secondValue = secondValue.SetLoByte(buffer[2]);
            }
            else //BigEndian
            {
                firstValue = firstValue.SetHiByte(buffer[0]);
                firstValue = firstValue.SetLoByte(buffer[1]);
                secondValue = secondValue.SetHiByte(buffer[2]);
                secondValue = secondValue.SetLoByte(buffer[3]);
            }
            WriteMultipleRegistersCommand command = new WriteMultipleRegistersCommand(slaveId, setting.ModbusAddress);
            command.AddValue(firstValue);
            command.AddValue(secondValue);
            return command;
        }

        /// <summary>
        /// Создать команду для записи 64-битной уставки (знаковой либо беззнаковой)
        /// </summary>
        /// <param name="setting">Свойства уставки</param>
        /// <param name="newValue">Значение, которое будет записано в уставку</param>
        /// <param name="slaveId">Адрес устройства для команды</param>
        /// <returns></returns>
        private ModbusRtuWriteCommand GetCommandForUint64Setting(Setting setting, object newValue, Byte slaveId)
        {
            // This uses the same low-word-first order as the 32-bit writer, spread over four
            // registers. For 0x1122334455667788 the registers are 0x7788, 0x5566, 0x3344, 0x1122.
            UInt16 firstValue = 0;
            UInt16 secondValue = 0;
            UInt16 thirdValue = 0;
            UInt16 fourthValue = 0;
            Byte[] buffer = BitConverter.GetBytes(Convert.ToDecimal(newValue) < 0 ? (ulong)Convert.ToInt64(newValue) : Convert.ToUInt64(newValue));
            if (BitConverter.IsLittleEndian)
            {
                firstValue = firstValue.SetHiByte(buffer[1]);
                firstValue = firstValue.SetLoByte(buffer[0]);
                secondValue = secondValue.SetHiByte(buffer[3]);
                secondValue = secondValue.SetLoByte(buffer[2]);
                thirdValue = thirdValue.SetHiByte(buffer[5]);
                thirdValue = thirdValue.SetLoByte(buffer[4]);
                fourthValue = fourthValue.SetHiByte(buffer[7]);
                fourthValue = fourthValue.SetLoByte(buffer[6]);
            }
            else //BigEndian
            {
                firstValue = firstValue.SetHiByte(buffer[0]);
                firstValue = firstValue.SetLoByte(buffer[1]);
                secondValue = secondValue.SetHiByte(buffer[2]);
                secondValue = secondValue.SetLoByte(buffer[3]);
                thirdValue = thirdValue.SetHiByte(buffer[4]);
                thirdValue = thirdValue.SetLoByte(buffer[5]);
                fourthValue = fourthValue.SetHiByte(buffer[6]);
                fourthValue = fourthValue.SetLoByte(buffer[7]);
            }
            WriteMultipleRegistersCommand command = new WriteMultipleRegistersCommand(slaveId, setting.ModbusAddress);
            command.AddValue(firstValue);
            command.AddValue(secondValue);
            command.AddValue(thirdValue);
            command.AddValue(fourthValue);
            return command;
        }

        /// <summary>
        /// Создать команду для записи плавающей уставки
        /// </summary>
        /// <param name="setting">Свойства уставки</param>
        /// <param name="newValue">Значение, которое будет записано в уставку</param>
        /// <param name="slaveId">Адрес устройства для команды</param>
        /// <returns></returns>
        private ModbusRtuWriteCommand GetCommandForFloatSetting(Setting setting, object newValue, Byte slaveId)
        {
            // The IEEE 754 single bit pattern is sent low word first, like Uint32. For 1.0f
            // (0x3F800000) the registers are 0x0000 then 0x3F80.
            UInt16 firstValue = 0;
            UInt16 secondValue = 0;
            Byte[] buffer = BitConverter.GetBytes(Convert.ToSingle(newValue));
            if (BitConverter.IsLittleEndian)
            {
                firstValue = firstValue.SetHiByte(buffer[1]);
                firstValue = firstValue.SetLoByte(buffer[0]);
                secondValue = secondValue.SetHiByte(buffer[3]);
                secondValue = secondValue.SetLoByte(buffer[2]);
            }
            else //BigEndian
            {
                firstValue = firstValue.SetHiByte(buffer[0]);
                firstValue = firstValue.SetLoByte(buffer[1]);
                secondValue = secondValue.SetHiByte(buffer[2]);
                secondValue = secondValue.SetLoByte(buffer[3]);
            }
            WriteMultipleRegistersCommand command = new WriteMultipleRegistersCommand(slaveId, setting.ModbusAddress);
            command.AddValue(firstValue);
            command.AddValue(secondValue);
            return command;
        }

        /// <summary>
        /// Создать команду для записи логической уставки
        /// </summary>
        /// <param name="setting">Свойства уставки</param>
        /// <param name="newValue">Значение, которое будет записано в уставку</param>
        /// <param name="slaveId">Адрес устройства для команды</param>
        /// <returns></returns>
        private ModbusRtuWriteCommand GetCommandForBoolSetting(Setting setting, object newValue, Byte slaveId)
        {
            // The unboxing cast requires a boxed bool; any other type, including strings such as
            // "true", throws InvalidCastException.
            bool value = (bool)newValue;
            WriteSingleCoilCommand command = new WriteSingleCoilCommand(slaveId, setting.ModbusAddress);
            command.AddValue(value);
            return command;
        }

        /// <summary>
        /// Создать команду для записи строковой уставки
        /// </summary>
        /// <param name="setting">Свойства уставки</param>
        /// <param name="newValue">Значение, которое будет записано в уставку</param>
        /// <param name="slaveId">Адрес устройства для команды</param>
        /// <returns></returns>
        private ModbusRtuWriteCommand GetCommandForStringSetting(Setting setting, object newValue, Byte slaveId)
        {
            // Characters are packed two per register, with the first character in the low byte.
            // The text always ends with at least one zero byte.
            String value = (string)newValue;
            WriteMultipleRegistersCommand command = new WriteMultipleRegistersCommand(slaveId, setting.ModbusAddress);
            // An empty string is written as a single zero register, which acts as the terminator
            // alone.
            if(value == "")
            {
                command.AddValue((UInt16)0);
            }
            else
            {
                // Encoding.ASCII replaces characters outside 0–127 with '?', so the device never
                // receives non-ASCII bytes.
                Byte[] bytes = Encoding.ASCII.GetBytes(value);
                // With an odd byte count, one zero byte fills out the last register and also
                // terminates the text. For "ABC" the registers are 0x4241 and 0x0043.
                if (bytes.Length % 2 != 0)
                {
                    Array.Resize(ref bytes, bytes.Length + 1);
                    bytes[bytes.Length - 1] = 0;
                }
                else
                {
                    // With an even byte count, a whole zero register is added as the terminator.
                    // For "AB" the registers are 0x4241 and 0x0000.
                    Array.Resize(ref bytes, bytes.Length + 2);
                    bytes[bytes.Length - 2] = 0;
                    bytes[bytes.Length - 1] = 0;
                }
                for (Int32 i = 0; i < bytes.Length; i += 2)
                {
                    UInt16 tempValue = 0;
                    tempValue = tempValue.SetLoByte(bytes[i]);
                    tempValue = tempValue.SetHiByte(bytes[i + 1]);
                    command.AddValue(tempValue);
                }
            }
            return command;
        }

        /// <summary>
        /// Создать команду для записи уставки-даты(времени)
        /// </summary>
        /// <param name="setting">Свойства уставки</param>
        /// <param name="newValue">Значение, которое будет записано в уставку</param>
        /// <param name="slaveId">Адрес устройства для команды</param>
        /// <returns></returns>
        private ModbusRtuWriteCommand GetCommandForDateTimeSetting(Setting setting, object newValue, Byte slaveId)
        {
            // newValue must be a boxed TorrelorNexusDateTime and setting must be a
            // DateTimeSetting, or these casts throw InvalidCastException.
            TorrelorNexusDateTime date = (TorrelorNexusDateTime)newValue;
            WriteMultipleRegistersCommand command = new WriteMultipleRegistersCommand(slaveId, setting.ModbusAddress);
            Boolean useTimeOnly = ((DateTimeSetting)setting).UseTimeOnly;

            String secondsString = date.SecondsBitString;
            String minutesString = date.MinutesBitString;
            String hoursString = date.HoursBitString;
            // When only the time is used, the date fields are sent as zero bits of fixed width: 5
            // for days, 4 for months and 6 for years.
            String daysString = useTimeOnly ? "00000" : date.DaysBitString;
            String monthsString = useTimeOnly ? "0000" : date.MonthsBitString;
            String yearsString = useTimeOnly ? "000000" : date.YearsBitString;

            // Fields are packed from most to least significant: years, months, days, hours,
            // minutes, seconds. The joined string must have at least 32 characters, or the
            // Substring calls below throw.
            StringBuilder builder = new StringBuilder();
            builder.Append(yearsString);
            builder.Append(monthsString);
            builder.Append(daysString);
            builder.Append(hoursString);
            builder.Append(minutesString);
            builder.Append(secondsString);

            String bits = builder.ToString();
            // The two 16-bit halves are swapped, so the lower half of the packed value goes into
            // the first register and the upper half into the second. This matches the
            // low-word-first order of the 32-bit and float writers.
            String upperHalf = bits.Substring(0, 16);
            String lowerHalf = bits.Substring(16, 16);
            bits = lowerHalf + upperHalf;

            Byte value1 = Extensions.ConvertStringOf8BitsIntoByte(bits.Substring(0, 8));
            Byte value2 = Extensions.ConvertStringOf8BitsIntoByte(bits.Substring(8, 8));
            Byte value3 = Extensions.ConvertStringOf8BitsIntoByte(bits.Substring(16, 8));
            Byte value4 = Extensions.ConvertStringOf8BitsIntoByte(bits.Substring(24, 8));

            UInt16 commandValue1 = 0;
            UInt16 commandValue2 = 0;
            commandValue1 = commandValue1.SetHiByte(value1);
            commandValue1 = commandValue1.SetLoByte(value2);
            commandValue2 = commandValue2.SetHiByte(value3);
            commandValue2 = commandValue2.SetLoByte(value4);
            
            command.AddValue(commandValue1);
            command.AddValue(commandValue2);

            return command;
        }

        /// <summary>
        /// Создать команду для записи уставки-96-битного целочисленного значения
        /// </summary>
        /// <param name="setting">Свойства уставки</param>
        /// <param name="newValue">Значение, которое будет записано в уставку</param>
        /// <param name="slaveId">Адрес устройства для команды</param>
        /// <returns></returns>
        private ModbusRtuWriteCommand GetCommandForUint96Setting(Setting setting, object newValue, Byte slaveId)
        {
            // The value goes through ToString and BigInteger.Parse, so any numeric type or numeric
            // string is accepted. Unlike the 32- and 64-bit writers, the 96 bits are sent most
            // significant word first. For 1, five zero registers are followed by 0x0001.
            System.Numerics.BigInteger value = System.Numerics.BigInteger.Parse(newValue.ToString());
            WriteMultipleRegistersCommand command = new WriteMultipleRegistersCommand(slaveId, setting.ModbusAddress);
            String bits = GetBitString(value).PadLeft(96, '0');
            Byte value1 = Extensions.ConvertStringOf8BitsIntoByte(bits.Substring(0, 8));
            Byte value2 = Extensions.ConvertStringOf8BitsIntoByte(bits.Substring(8, 8));
            Byte value3 = Extensions.ConvertStringOf8BitsIntoByte(bits.Substring(16, 8));
            Byte value4 = Extensions.ConvertStringOf8BitsIntoByte(bits.Substring(24, 8));
            Byte value5 = Extensions.ConvertStringOf8BitsIntoByte(bits.Substring(32, 8));
            Byte value6 = Extensions.ConvertStringOf8BitsIntoByte(bits.Substring(40, 8));
            Byte value7 = Extensions.ConvertStringOf8BitsIntoByte(bits.Substring(48, 8));
            Byte value8 = Extensions.ConvertStringOf8BitsIntoByte(bits.Substring(56, 8));
            Byte value9 = Extensions.ConvertStringOf8BitsIntoByte(bits.Substring(64, 8));
            Byte value10 = Extensions.ConvertStringOf8BitsIntoByte(bits.Substring(72, 8));
            Byte value11 = Extensions.ConvertStringOf8BitsIntoByte(bits.Substring(80, 8));
            Byte value12 = Extensions.ConvertStringOf8BitsIntoByte(bits.Substring(88, 8));

            UInt16 commandValue1 = 0;
            UInt16 commandValue2 = 0;
            UInt16 commandValue3 = 0;
            UInt16 commandValue4 = 0;
            UInt16 commandValue5 = 0;
            UInt16 commandValue6 = 0;

            commandValue1 = commandValue1.SetHiByte(value1);
            commandValue1 = commandValue1.SetLoByte(value2);
            commandValue2 = commandValue2.SetHiByte(value3);
            commandValue2 = commandValue2.SetLoByte(value4);
            commandValue3 = commandValue3.SetHiByte(value5);
            commandValue3 = commandValue3.SetLoByte(value6);
            commandValue4 = commandValue4.SetHiByte(value7);
            commandValue4 = commandValue4.SetLoByte(value8);
            commandValue5 = commandValue5.SetHiByte(value9);
            commandValue5 = commandValue5.SetLoByte(value10);
            commandValue6 = commandValue6.SetHiByte(value11);
            commandValue6 = commandValue6.SetLoByte(value12);

            command.AddValue(commandValue1);
            command.AddValue(commandValue2);
            command.AddValue(commandValue3);
            command.AddValue(commandValue4);
            command.AddValue(commandValue5);
            command.AddValue(commandValue6);

            return command;
        }

        /// <summary>
        /// Создать команду для записи уставки-массива беззнаковых значений
        /// </summary>
        /// <param name="setting">Свойства уставки</param>
        /// <param name="newValue">Значение, которое будет записано в уставку</param>
        /// <param name="slaveId">Адрес устройства для команды</param>
        /// <returns></returns>
        private ModbusRtuWriteCommand GetCommandForUintArraySetting(Setting setting, object newValue, Byte slaveId)
        {
            // newValue must be a UInt16[]. Its elements are written in order into consecutive
            // registers, and an empty array produces a command with no values.
            UInt16[] array = (UInt16[])newValue;
            WriteMultipleRegistersCommand command = new WriteMultipleRegistersCommand(slaveId, setting.ModbusAddress);
            for (Int32 i = 0; i < array.Length; i++)
            {
                command.AddValue(array[i]);
            }
            return command;
        }

        /// <summary>
        /// Преобразовать 96-битовое число в строку из битов
        /// </summary>
        /// <param name="val">Значение, представленное как длинное целочисленное</param>
        /// <returns></returns>
        private String GetBitString(System.Numerics.BigInteger val)
        {
            // Bits are collected least significant first and then reversed, giving a 96-character
            // string with the most significant bit on the left. A value of zero skips the loop and
            // produces all '0' characters.
            Char[] bs = new Char[96];
            Int32 i = 0;
            while (val != 0)
            {
                bs[i++] = ((val & 1) == 1) ? '1' : '0';
                val >>= 1;
            }
            for (; i < 96; i++)
            {
                bs[i] = '0';
            }
            Array.Reverse(bs, 0, bs.Length);
            return new String(bs);
        }

        #endregion

    }

}
