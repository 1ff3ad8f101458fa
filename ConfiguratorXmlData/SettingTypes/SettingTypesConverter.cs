/*
 * Converts a configuration setting into a new setting of another value type. ConvertTo compares
 * the current type with the requested one and hands off to one builder per target type. Each
 * builder constructs the target class from the source id, Modbus address, name, description and
 * access level, and copies the shared fields in an object initializer. It then converts the
 * default value and sets the Modbus read function code. The integer, array and 96-bit builders
 * also call CopyValueDisplayFormat when the source class derives directly from IntSetting. The
 * class holds no state, so each call stands alone and the methods can be called in any order.
 */
using System;
using System.Numerics;
namespace ConfiguratorXmlData.SettingTypes
{
    /// <summary>
    /// Builds a new setting of another value type from an existing one. Each converter keeps the
    /// id, address, names, access level, group and device ids, update interval and NoDefaultValue,
    /// and then adapts the default value and the read command.
    /// </summary>
    public static class SettingTypesConverter
    {
        /// <summary>
        /// Copies the display format across. Array and 96-bit targets cannot show binary, so Bin
        /// becomes Dec for them.
        /// </summary>
        public static void CopyValueDisplayFormat(this IntSetting toSetting,IntSetting fromSetting)
        {
            // The test is on the target's Type only, so the source type plays no part here. For
            // example, a Sint16 source showing Bin that becomes a Uint16 array ends up showing
            // Dec.
            if ((toSetting.Type == SettingValueType.Uint16ArrayType) ||
                (toSetting.Type == SettingValueType.Uint8ArrayType) ||
                (toSetting.Type == SettingValueType.Uint96Type))
            {
                // Bin is the only format that is remapped. Every other value of ValueDisplayFormat
                // passes through unchanged in the else branch below.
                if (fromSetting.ValueDisplayFormat == ValueDisplayFormat.Bin)
                {
                    toSetting.ValueDisplayFormat = ValueDisplayFormat.Dec;
                }
                else
                {
                    toSetting.ValueDisplayFormat = fromSetting.ValueDisplayFormat;
                }
            }
            else
            {
                // Scalar integer targets accept every format, so a Uint8 target built from a
                // source showing Bin keeps Bin.
                toSetting.ValueDisplayFormat = fromSetting.ValueDisplayFormat;
            }

        }
        /// <summary>
        /// Builds an unsigned 8-bit setting. The source may be of any type, because only members
        /// declared on Setting are read, apart from the display format, which is read only after
        /// the base-type check.
        /// </summary>
        public static Setting ConvertToUint8Setting(this Setting setting)
        {
            // The object initializer runs after the constructor, so these four copied values
            // replace whatever the constructor set for them.
            var uint8Value = new Uint8Setting(setting.Id, setting.ModbusAddress, setting.Name, setting.Description,
                                                  setting.AccessLevel)
            {
                GroupId = setting.GroupId,
                DeviceId = setting.DeviceId,
                UpdateInterval = setting.UpdateInterval,
                NoDefaultValue = setting.NoDefaultValue
            };
            // The format is copied only when the source derives directly from IntSetting. Deeper
            // subclasses and non-integer sources keep the target's own format.
            if (setting.GetType().BaseType == typeof (IntSetting))
            {
                // The base-type check just above means the as cast yields a non-null IntSetting
                // here.
                uint8Value.CopyValueDisplayFormat(setting as IntSetting);
            }
            // A default that cannot be converted, for example because it is out of range, null or
            // text, falls back to 0 instead of failing the conversion.
            try
            {
                // Convert.ToByte goes through IConvertible. A double 2.6 rounds to 3 and the
                // string "12" parses to 12, while 300 or -1 throws OverflowException and "abc"
                // throws FormatException, so those end as 0 in the catch below.
                uint8Value.DefaultValue = Convert.ToByte(setting.DefaultValue);
            }
            catch
            {
                // The bare catch swallows every exception type, so a failed conversion gives no
                // signal and looks the same as a real default of 0.
                uint8Value.DefaultValue = 0;
            }
            // Register types read with function 3 or 4. Any other source command, for example a
            // coil read, is replaced by 4.
            uint8Value.ReadModbusCommand = ((setting.ReadModbusCommand != 3) && (setting.ReadModbusCommand != 4))
                                               ? 4
                                               : setting.ReadModbusCommand;
            // The result is typed as the base Setting, so callers that need Uint8Setting members
            // must cast it.
            return uint8Value;
        }

        /// <summary>
        /// Same steps as the 8-bit builder, with an unsigned 16-bit target. Only the range accepted
        /// for the default differs.
        /// </summary>
        public static Setting ConvertToUint16Setting(this Setting setting)
        {
            var uint16Value = new Uint16Setting(setting.Id, setting.ModbusAddress, setting.Name, setting.Description,
                                                   setting.AccessLevel)
            {
                GroupId = setting.GroupId,
                DeviceId = setting.DeviceId,
                UpdateInterval = setting.UpdateInterval,
                NoDefaultValue = setting.NoDefaultValue
            };
            if (setting.GetType().BaseType == typeof(IntSetting))
            {
                uint16Value.CopyValueDisplayFormat(setting as IntSetting);
            }
            try
            {
                // Values from 0 to 65535 convert. For example, 70000 or -3 overflow and fall back
                // to 0, while 12.5 becomes 12 because Convert rounds a half to the even neighbour.
                uint16Value.DefaultValue = Convert.ToUInt16(setting.DefaultValue);
            }
            catch
            {
                uint16Value.DefaultValue = 0;
            }
            // A source read with function 3 keeps 3 and one read with 4 keeps 4. A source read
            // with 1 or 2, such as a former bool, becomes 4.
            uint16Value.ReadModbusCommand = ((setting.ReadModbusCommand != 3) && (setting.ReadModbusCommand != 4))
                                               ? 4
                                               : setting.ReadModbusCommand;
            return uint16Value;
        }

        /// <summary>
        /// Builds an unsigned 32-bit setting in the same way as the smaller unsigned builders.
        /// </summary>
        public static Setting ConvertToUint32Setting(this Setting setting)
        {
            var uint32Value = new Uint32Setting(setting.Id, setting.ModbusAddress, setting.Name, setting.Description,
                                                   setting.AccessLevel)
            {
                GroupId = setting.GroupId,
                DeviceId = setting.DeviceId,
                UpdateInterval = setting.UpdateInterval,
                NoDefaultValue = setting.NoDefaultValue
            };
            if (setting.GetType().BaseType == typeof(IntSetting))
            {
                uint32Value.CopyValueDisplayFormat(setting as IntSetting);
            }
            try
            {
                // A negative default such as -1 overflows and becomes 0, rather than wrapping to
                // the largest 32-bit value.
                uint32Value.DefaultValue = Convert.ToUInt32(setting.DefaultValue);
            }
            catch
            {
                uint32Value.DefaultValue = 0;
            }
            uint32Value.ReadModbusCommand = ((setting.ReadModbusCommand != 3) && (setting.ReadModbusCommand != 4))
                                               ? 4
                                               : setting.ReadModbusCommand;
            return uint32Value;
        }

        /// <summary>
        /// Builds an unsigned 64-bit setting in the same way.
        /// </summary>
        public static Setting ConvertToUint64Setting(this Setting setting)
        {
            var uint64Value = new Uint64Setting(setting.Id, setting.ModbusAddress, setting.Name, setting.Description,
                                                   setting.AccessLevel)
            {
                GroupId = setting.GroupId,
                DeviceId = setting.DeviceId,
                UpdateInterval = setting.UpdateInterval,
                NoDefaultValue = setting.NoDefaultValue
            };
            if (setting.GetType().BaseType == typeof(IntSetting))
            {
                uint64Value.CopyValueDisplayFormat(setting as IntSetting);
            }
            try
            {
                // Any non-negative integer default fits, and a float default is rounded, so 7.5
                // gives 8.
                uint64Value.DefaultValue = Convert.ToUInt64(setting.DefaultValue);
            }
            catch
            {
                uint64Value.DefaultValue = 0;
            }
            uint64Value.ReadModbusCommand = ((setting.ReadModbusCommand != 3) && (setting.ReadModbusCommand != 4))
                                               ? 4
                                               : setting.ReadModbusCommand;
            return uint64Value;
        }
      
        /// <summary>
        /// Builds a signed 8-bit setting. Its range is -128 to 127, so unsigned sources above 127
        /// lose their default.
        /// </summary>
        public static Setting ConvertToSint8Setting(this Setting setting)
        {
            var sint8Value = new Sint8Setting(setting.Id, setting.ModbusAddress, setting.Name, setting.Description,
                                                  setting.AccessLevel)
            {
                GroupId = setting.GroupId,
                DeviceId = setting.DeviceId,
                UpdateInterval = setting.UpdateInterval,
                NoDefaultValue = setting.NoDefaultValue
            };
            if (setting.GetType().BaseType == typeof(IntSetting))
            {
                sint8Value.CopyValueDisplayFormat(setting as IntSetting);
            }
            try
            {
                // For example, a Uint8 default of 200 overflows and becomes 0, while a default of
                // -5 from a wider signed type converts unchanged.
                sint8Value.DefaultValue = Convert.ToSByte(setting.DefaultValue);
            }
            catch
            {
                sint8Value.DefaultValue = 0;
            }
            sint8Value.ReadModbusCommand = ((setting.ReadModbusCommand != 3) && (setting.ReadModbusCommand != 4))
                                               ? 4
                                               : setting.ReadModbusCommand;
            return sint8Value;
        }

        public static Setting ConvertToSint16Setting(this Setting setting)
        {
            var sint16Value = new Sint16Setting(setting.Id, setting.ModbusAddress, setting.Name, setting.Description,
                                                   setting.AccessLevel)
            {
                GroupId = setting.GroupId,
                DeviceId = setting.DeviceId,
                UpdateInterval = setting.UpdateInterval,
                NoDefaultValue = setting.NoDefaultValue
            };
            if (setting.GetType().BaseType == typeof(IntSetting))
            {
                sint16Value.CopyValueDisplayFormat(setting as IntSetting);
            }
            try
            {
                // The range is -32768 to 32767, so a Uint16 default of 40000 falls back to 0.
                sint16Value.DefaultValue = Convert.ToInt16(setting.DefaultValue);
            }
            catch
            {
                sint16Value.DefaultValue = 0;
            }
            sint16Value.ReadModbusCommand = ((setting.ReadModbusCommand != 3) && (setting.ReadModbusCommand != 4))
                                               ? 4
                                               : setting.ReadModbusCommand;
            return sint16Value;
        }

        public static Setting ConvertToSint32Setting(this Setting setting)
        {
            var sint32Value = new Sint32Setting(setting.Id, setting.ModbusAddress, setting.Name, setting.Description,
                                                   setting.AccessLevel)
            {
                GroupId = setting.GroupId,
                DeviceId = setting.DeviceId,
                UpdateInterval = setting.UpdateInterval,
                NoDefaultValue = setting.NoDefaultValue
            };
            if (setting.GetType().BaseType == typeof(IntSetting))
            {
                sint32Value.CopyValueDisplayFormat(setting as IntSetting);
            }
            try
            {
                // A Uint32 default above 2147483647 overflows into the catch, while a float
                // default is rounded to the nearest integer.
                sint32Value.DefaultValue = Convert.ToInt32(setting.DefaultValue);
            }
            catch
            {
                sint32Value.DefaultValue = 0;
            }
            sint32Value.ReadModbusCommand = ((setting.ReadModbusCommand != 3) && (setting.ReadModbusCommand != 4))
                                               ? 4
                                               : setting.ReadModbusCommand;
            return sint32Value;
        }

        public static Setting ConvertToSint64Setting(this Setting setting)
        {
            var sint64Value = new Sint64Setting(setting.Id, setting.ModbusAddress, setting.Name, setting.Description,
                                                    setting.AccessLevel)
            {
                GroupId = setting.GroupId,
                DeviceId = setting.DeviceId,
                UpdateInterval = setting.UpdateInterval,
                NoDefaultValue = setting.NoDefaultValue
            };
            if (setting.GetType().BaseType == typeof(IntSetting))
            {
                sint64Value.CopyValueDisplayFormat(setting as IntSetting);
            }
            try
            {
                // Every integer default of up to 64 bits fits, except Uint64 values above the
                // Int64 maximum, which fall back to 0.
                sint64Value.DefaultValue = Convert.ToInt64(setting.DefaultValue);
            }
            catch
            {
                sint64Value.DefaultValue = 0;
            }
            sint64Value.ReadModbusCommand = ((setting.ReadModbusCommand != 3) && (setting.ReadModbusCommand != 4))
                                               ? 4
                                               : setting.ReadModbusCommand;
            return sint64Value;
        }

        /// <summary>
        /// Builds a float setting. Unlike the integer builders, it copies no display format.
        /// </summary>
        public static Setting ConvertToFloatSetting(this Setting setting)
        {
            var floatValue = new FloatSetting(setting.Id, setting.ModbusAddress, setting.Name, setting.Description,
                                                  setting.AccessLevel)
            {
                GroupId = setting.GroupId,
                DeviceId = setting.DeviceId,
                UpdateInterval = setting.UpdateInterval,
                NoDefaultValue = setting.NoDefaultValue
            };
            
            try
            {
                // Convert.ToSingle accepts every numeric default, including 64-bit ones with loss
                // of precision, and true or false become 1 or 0. A text default must parse as a
                // number, or the default becomes 0.
                floatValue.DefaultValue = Convert.ToSingle(setting.DefaultValue);
            }
            catch
            {
                floatValue.DefaultValue = 0;
            }
            floatValue.ReadModbusCommand = ((setting.ReadModbusCommand != 3) && (setting.ReadModbusCommand != 4))
                                               ? 4
                                               : setting.ReadModbusCommand;
            return floatValue;
        }

        /// <summary>
        /// Builds a bool setting. No display format is copied.
        /// </summary>
        public static Setting ConvertToBoolSetting(this Setting setting)
        {
            var boolValue = new BoolSetting(setting.Id, setting.ModbusAddress, setting.Name, setting.Description,
                                                setting.AccessLevel)
            {GroupId = setting.GroupId,
             DeviceId = setting.DeviceId,
             UpdateInterval = setting.UpdateInterval,
             NoDefaultValue = setting.NoDefaultValue
            };
            
            try
            {
                // A numeric default converts to true when non-zero and to false when zero, so 5
                // gives true. The string "True" parses, but "1" throws FormatException and gives
                // false.
                boolValue.DefaultValue = Convert.ToBoolean(setting.DefaultValue);
            }
            catch
            {
                boolValue.DefaultValue = false;
            }
            // Bool settings read with function 1 or 2. Any other source command is replaced by 1.
            boolValue.ReadModbusCommand = ((setting.ReadModbusCommand != 1) && (setting.ReadModbusCommand != 2))
                                               ? 1
                                               : setting.ReadModbusCommand;
            return boolValue;
        }

        /// <summary>
        /// Builds a date and time setting. Unlike the numeric builders it has no try block, because
        /// no default value is converted.
        /// </summary>
        public static Setting ConvertToDateTimeSetting(this Setting setting)
        {
            DateTimeSetting dtValue = new DateTimeSetting(setting.Id, setting.ModbusAddress, setting.Name,setting.Description, setting.AccessLevel)
                                          {
                                              GroupId = setting.GroupId,
                                              DeviceId = setting.DeviceId,
                                              UpdateInterval = setting.UpdateInterval,
                                              NoDefaultValue = setting.NoDefaultValue
                                          };
            // UseTimeOnly is carried over only between the two time types. The default value is
            // not converted.
            if (setting.Type == SettingValueType.UnixTimestamp)
            {
                // The test reads the source's Type value, so the cast relies on a setting that
                // reports UnixTimestamp being a UnixTimestampSetting.
                dtValue.UseTimeOnly = (setting as UnixTimestampSetting).UseTimeOnly;
            }
            dtValue.ReadModbusCommand = ((setting.ReadModbusCommand != 3) && (setting.ReadModbusCommand != 4))
                                            ? 4
                                            : setting.ReadModbusCommand;
            return dtValue;
        }

        /// <summary>
        /// Mirrors the date and time builder, with the source and target roles swapped.
        /// </summary>
        public static Setting ConvertToUnixTimestampSetting(this Setting setting)
        {
            UnixTimestampSetting dtValue = new UnixTimestampSetting(setting.Id, setting.ModbusAddress, setting.Name,setting.Description, setting.AccessLevel)
                                               {
                                                   GroupId = setting.GroupId,
                                                   DeviceId = setting.DeviceId,
                                                   UpdateInterval = setting.UpdateInterval,
                                                   NoDefaultValue = setting.NoDefaultValue
                                               };
            if (setting.Type == SettingValueType.DateTimeType)
            {
                // Only a DateTimeType source passes on its UseTimeOnly flag. Any other source
                // leaves the flag as the constructor set it.
                dtValue.UseTimeOnly = (setting as DateTimeSetting).UseTimeOnly;
            }
            dtValue.ReadModbusCommand = ((setting.ReadModbusCommand != 3) && (setting.ReadModbusCommand != 4))
                                            ? 4
                                            : setting.ReadModbusCommand;
            return dtValue;
        }
      
        /// <summary>
        /// Builds a string setting from a source of any type.
        /// </summary>
        public static Setting ConvertToStringSetting(this Setting setting)
        {
            StringSetting stringValue = new StringSetting(setting.Id, setting.ModbusAddress,setting.Name, setting.Description, setting.AccessLevel)
                                            {GroupId = setting.GroupId,
                                             DeviceId = setting.DeviceId,
                                             UpdateInterval = setting.UpdateInterval,
                                             NoDefaultValue = setting.NoDefaultValue
                                            };
            try
            {
                // Convert.ToString turns a number into its text, so 42 becomes "42", and a null
                // default becomes an empty string rather than throwing.
                stringValue.DefaultValue = Convert.ToString(setting.DefaultValue);
            }
            catch
            {
                stringValue.DefaultValue = "";
            }
            // The maximum length is always reset to 32 bytes, which is 16 registers.
            stringValue.MaxLength = 32;
            // String settings follow the register rule too, so a former bool read with function 1
            // becomes 4.
            stringValue.ReadModbusCommand = ((setting.ReadModbusCommand != 3) && (setting.ReadModbusCommand != 4))
                                               ? 4
                                               : setting.ReadModbusCommand;
            return stringValue;
        }
      
        /// <summary>
        /// Builds an enum setting and remaps the display format inline instead of through
        /// CopyValueDisplayFormat.
        /// </summary>
        public static Setting ConvertToEnumSetting(this Setting setting)
        {
            var enumValue = new EnumSetting(setting.Id, setting.ModbusAddress, setting.Name, setting.Description,
                                               setting.AccessLevel)
            {GroupId = setting.GroupId,
             DeviceId = setting.DeviceId,
             UpdateInterval = setting.UpdateInterval,
             NoDefaultValue = setting.NoDefaultValue
            };

            // Enums cannot show binary, so Bin becomes Dec.
            if (setting.GetType().BaseType == typeof (IntSetting))
            {
                // The as cast cannot be null, because the base type was checked just above.
                if ((setting as IntSetting).ValueDisplayFormat == ValueDisplayFormat.Bin)
                {
                    enumValue.ValueDisplayFormat = ValueDisplayFormat.Dec;
                }
                else
                {
                    enumValue.ValueDisplayFormat = (setting as IntSetting).ValueDisplayFormat;
                }
            }
            // The new enum gets a single possible value: the old default, or 0 on failure. Its
            // description is the number as text.
            try
            {
                // The value must fit a byte, so it lies between 0 and 255. For example, a default
                // of 7 adds 7 to the possible values, "7" to the descriptions, and sets the
                // default to 7.
                var defaultByte = Convert.ToByte(setting.DefaultValue);
                // Each value is added together with its description, so the two lists stay aligned
                // by index.
                enumValue.LstOfPossibleValues.Add(defaultByte);
                enumValue.LstOfValuesDescriptions.Add(defaultByte.ToString());
                enumValue.DefaultValue = defaultByte;
            }
            catch
            {
                // Convert.ToByte throws before the first Add in the try, so nothing was added
                // there. The catch then adds one entry to each list, 0 and "0".
                enumValue.LstOfPossibleValues.Add(0);
                enumValue.LstOfValuesDescriptions.Add("0");
                enumValue.DefaultValue = 0;

            }
            enumValue.ReadModbusCommand = ((setting.ReadModbusCommand != 3) && (setting.ReadModbusCommand != 4))
                                               ? 4
                                               : setting.ReadModbusCommand;
            return enumValue;
        }
        
        /// <summary>
        /// Builds a 96-bit unsigned setting whose default is held as a BigInteger.
        /// </summary>
        public static Setting ConvertToUint96(this Setting setting)
        {
            var uint96Value = new Uint96Setting(setting.Id, setting.ModbusAddress, setting.Name, setting.Description,
                                                    setting.AccessLevel)
            {
                GroupId = setting.GroupId,
                DeviceId = setting.DeviceId, UpdateInterval = setting.UpdateInterval,
                NoDefaultValue = setting.NoDefaultValue
            };
            if (setting.GetType().BaseType == typeof (IntSetting))
            {
                uint96Value.CopyValueDisplayFormat(setting as IntSetting);
            }
            try
            {
                // Parsed from text because BigInteger has no Convert overload. A null default
                // throws and falls back to zero.
                uint96Value.DefaultValue = BigInteger.Parse(setting.DefaultValue.ToString());
            }
            catch
            {
                // For example, a default of 12 becomes the BigInteger 12 through its text. A
                // default of 3.5 prints as "3.5", which BigInteger.Parse rejects, so it becomes
                // zero.
                uint96Value.DefaultValue = BigInteger.Zero;
            }

            uint96Value.ReadModbusCommand = ((setting.ReadModbusCommand != 3) && (setting.ReadModbusCommand != 4))? 4 : setting.ReadModbusCommand;
            
            return uint96Value;
        }

        /// <summary>
        /// Builds a 16-bit array setting. Its default is a single unsigned 16-bit number, converted
        /// exactly as for Uint16.
        /// </summary>
        public static Setting ConvertToUint16Array(this Setting setting)
        {
            var uint16Array = new Uint16ArraySetting(setting.Id, setting.ModbusAddress, setting.Name,
                                                         setting.Description, setting.AccessLevel)
            {GroupId = setting.GroupId,
             DeviceId = setting.DeviceId,
             UpdateInterval = setting.UpdateInterval,
                NoDefaultValue = setting.NoDefaultValue
            };
            if (setting.GetType().BaseType == typeof(IntSetting))
            {
                // Because the target is an array type, CopyValueDisplayFormat turns a source
                // showing Bin into Dec here.
                uint16Array.CopyValueDisplayFormat(setting as IntSetting);
            }
            try
            {
                uint16Array.DefaultValue = Convert.ToUInt16(setting.DefaultValue);
            }
            catch
            {
                uint16Array.DefaultValue = 0;
            }
            uint16Array.ReadModbusCommand = ((setting.ReadModbusCommand != 3) && (setting.ReadModbusCommand != 4))
                                               ? 4
                                               : setting.ReadModbusCommand;
            return uint16Array;
        }

        /// <summary>
        /// Builds an 8-bit array setting. Its default is a single byte, so 300 falls back to 0.
        /// </summary>
        public static Setting ConvertToUint8Array(this Setting setting)
        {
            var uint8Array = new Uint8ArraySetting(setting.Id, setting.ModbusAddress, setting.Name, setting.Description,
                                                       setting.AccessLevel)
            {
                GroupId = setting.GroupId,
                DeviceId = setting.DeviceId,
                UpdateInterval = setting.UpdateInterval,
                NoDefaultValue = setting.NoDefaultValue
            };
            if (setting.GetType().BaseType == typeof(IntSetting))
            {
                uint8Array.CopyValueDisplayFormat(setting as IntSetting);
            }
            try
            {
                uint8Array.DefaultValue = Convert.ToByte(setting.DefaultValue);
            }
            catch
            {
                uint8Array.DefaultValue = 0;
            }
            uint8Array.ReadModbusCommand = ((setting.ReadModbusCommand != 3) && (setting.ReadModbusCommand != 4))
                                               ? 4
                                               : setting.ReadModbusCommand;
            return uint8Array;
        }
        /// <summary>
        /// Builds an IP address setting. Only the shared fields and the read command come from the
        /// source.
        /// </summary>
        public static Setting ConvertToIp(this Setting setting)
        {
            var ipSetting = new IpAddressSetting(setting.Id, setting.ModbusAddress, setting.Name,
                                                      setting.Description, setting.AccessLevel)
            {GroupId = setting.GroupId,
             DeviceId = setting.DeviceId,
             UpdateInterval = setting.UpdateInterval,
             NoDefaultValue = setting.NoDefaultValue
            };
            try
            {
                // The source default is not used, so the IP default is always 0.
                ipSetting.DefaultValue = 0;
            }
            catch
            {
                ipSetting.DefaultValue = 0;
            }
            // A source read with function 2 becomes 4, and one read with 3 or 4 keeps its command.
            ipSetting.ReadModbusCommand = ((setting.ReadModbusCommand != 3) && (setting.ReadModbusCommand != 4)) ? 4 : setting.ReadModbusCommand;
            return ipSetting;
        }

        /// <summary>
        /// Only the common fields and the read command are set. The mask bits keep their defaults
        /// from construction.
        /// </summary>
        public static Setting ConvertToBit8Mask(this Setting setting)
        {
            // The read command is assigned inside the object initializer, together with the shared
            // fields, since no default conversion comes in between.
            var bit8Mask = new Bit8MaskSetting(setting.Id, setting.ModbusAddress, setting.Name, setting.Description,
                                               setting.AccessLevel)
                {
                    GroupId = setting.GroupId,
                    DeviceId = setting.DeviceId,
                    UpdateInterval = setting.UpdateInterval,
                    NoDefaultValue = setting.NoDefaultValue,
                    ReadModbusCommand = ((setting.ReadModbusCommand != 3) && (setting.ReadModbusCommand != 4)) ? 4 : setting.ReadModbusCommand
                };
            return bit8Mask;
        }

        /// <summary>
        /// Same as the 8-bit mask builder, but for the 16-bit class. No default value or bit is
        /// taken from the source.
        /// </summary>
        public static Setting ConvertToBit16Mask(this Setting setting)
        {
            var bit16Mask = new Bit16MaskSetting(setting.Id, setting.ModbusAddress, setting.Name, setting.Description,
                                               setting.AccessLevel)
            {
                GroupId = setting.GroupId,
                DeviceId = setting.DeviceId,
                UpdateInterval = setting.UpdateInterval,
                NoDefaultValue = setting.NoDefaultValue,
                ReadModbusCommand = ((setting.ReadModbusCommand != 3) && (setting.ReadModbusCommand != 4)) ? 4 : setting.ReadModbusCommand
            };
            return bit16Mask;
        }
        
        /// <summary>
        /// Returns the same instance when the type already matches, and for a target type not
        /// handled here. Every other case returns a new object.
        /// </summary>
        public static Setting ConvertTo(this Setting setting, SettingValueType type)
        {
            // A match returns the caller's own object, so changes made to the result also show on
            // the original. For example, converting a Uint16 setting to Uint16Type yields the same
            // instance.
            if (setting.Type == type) return setting;

            // Each case maps one SettingValueType value to its builder. A value type without a
            // case here falls through to the final return.
            switch (type)
            {
                case SettingValueType.Uint8Type:
                    return setting.ConvertToUint8Setting();
                case SettingValueType.Uint16Type:
                    return setting.ConvertToUint16Setting();
                case SettingValueType.Uint32Type:
                    return setting.ConvertToUint32Setting();
                case SettingValueType.Uint64Type:
                    return setting.ConvertToUint64Setting();
                case SettingValueType.Sint8Type:
                    return setting.ConvertToSint8Setting();
                case SettingValueType.Sint16Type:
                    return setting.ConvertToSint16Setting();
                case SettingValueType.Sint32Type:
                    return setting.ConvertToSint32Setting();
                case SettingValueType.Sint64Type:
                    return setting.ConvertToSint64Setting();
                case SettingValueType.FloatType:
                    return setting.ConvertToFloatSetting();
                case SettingValueType.BoolType:
                    return setting.ConvertToBoolSetting();
                case SettingValueType.EnumType:
                    return setting.ConvertToEnumSetting();
                case SettingValueType.StringType:
                    return setting.ConvertToStringSetting();
                case SettingValueType.DateTimeType:
                    return setting.ConvertToDateTimeSetting();
                case SettingValueType.UnixTimestamp:
                    return setting.ConvertToUnixTimestampSetting();
                case SettingValueType.Uint96Type:
                    return setting.ConvertToUint96();
                case SettingValueType.Uint16ArrayType:
                    return setting.ConvertToUint16Array();
                case SettingValueType.Uint8ArrayType:
                    return setting.ConvertToUint8Array();
                case SettingValueType.IpType:
                    return setting.ConvertToIp();
                case SettingValueType.Bit8MaskType:
                    return setting.ConvertToBit8Mask();
                case SettingValueType.Bit16MaskType:
                    return setting.ConvertToBit16Mask();
            }
            // Reached only for a target type with no case above. The source is returned unchanged,
            // so its Type still differs from the requested one.
            return setting;
        }
    }

}
