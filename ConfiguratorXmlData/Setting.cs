/*
 * Models device settings read over Modbus and turns their stored values into typed numbers and
 * display text. Setting keeps the current, real and default values as boxed objects, along with
 * metadata such as address, access level, group, device and update interval. The signed and
 * unsigned integer subclasses add typed views of those objects, decimal, hex and binary text, a
 * save-file string and a Copy method. SimpleSettingFactory.BuildSetting picks the concrete class
 * from a SettingValueType. The stored object is only converted when it is read, except in
 * SetDefaultValue, which converts on write according to Type.
 */
using System;
using System.Text;
using ConfiguratorXmlData.SettingTypes;

// ReSharper disable InconsistentNaming

namespace ConfiguratorXmlData
{
    /// <summary>
    /// Signed 16-bit setting. Its CurrentValue, DefaultValue and RealValue hide the object-typed
    /// members of Setting. Code that holds a Setting reference therefore sees the raw boxed object,
    /// while code that holds a Sint16Setting gets a short converted on each read.
    /// </summary>
    [Serializable]
    public class Sint16Setting : IntSetting
    {
        public Sint16Setting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel)
            : base(id, modbusAddress, name, description, accessLevel, SettingValueType.Sint16Type)
        {
            _signed = true;
        }

        public short CurrentValue
        {
            get
            {
                // GetSInt16Value calls GetType on the stored object, so reading this while no
                // current value is stored throws. Check HasCurrentValue first, as the string
                // properties below do. A boxed ushort 65535 reads as -1, and a boxed int 40000
                // makes Convert.ToInt16 throw OverflowException.
                return GetSInt16Value(_currentValue);
            }          
        }

        public short DefaultValue 
        { 
            get
            {
                return GetSInt16Value(_defaultValue);
            }
            set
            {
                // The setter stores a boxed short. The base DefaultValue setter and
                // SetDefaultValue can store other objects, which the getter converts on read.
                _defaultValue = value;
            }
        }

        public short RealValue
        {
            get
            {
                return GetSInt16Value(_realValue);
            }
            set
            {
                _realValue = value;
            }
        }

        public override string StringDefaultValue 
        { 
            get
            {
                return DefaultValue.ToString();
            }
        }

        public override string StringCurrentValueForSaveInFile
        {
            get
            {
                // "###" marks a missing value in saved output. A present value is written as plain
                // decimal whatever ValueDisplayFormat says, e.g. -5 is saved as -5.
                return HasCurrentValue ? CurrentValue.ToString() : "###";
            }
        }

        public override string StringCurrentValue
        {
            get
            {
                // The null test must come before CurrentValue is read, because the signed
                // conversion fails on null.
                if (_currentValue == null) return "Нет значения";
                if (ValueDisplayFormat == ConfiguratorXmlData.ValueDisplayFormat.Hex)
                {
                    // short.ToString("X") writes a negative value as its 16-bit two's complement,
                    // so -1 gives FFFF. Padding to four digits turns 26 (1A) into 001A, which is
                    // returned as 0x001A.
                    string hexValueString = CurrentValue.ToString("X");
                    hexValueString = hexValueString.PadLeft(4, '0');
                    return hexValueString.Insert(0, "0x");
                }
                else if (ValueDisplayFormat == ConfiguratorXmlData.ValueDisplayFormat.Bin)
                {
                    // Convert.ToString(short, 2) also uses two's complement, so -2 gives sixteen
                    // digits ending in 0. A positive 5 gives 101, which is padded to
                    // 0000000000000101 and prefixed with 0b.
                    string binValueString = Convert.ToString(CurrentValue, 2);
                    binValueString = binValueString.PadLeft(16, '0');
                    return binValueString.Insert(0, "0b");
                }
                return CurrentValue.ToString();
            }
        }

        public override string StringCurrentValueWithUnit
        {
            get
            {
                if (_currentValue == null) return "Нет значения";
                // The unit is appended only when it has at least one non-whitespace character, and
                // it follows whatever format StringCurrentValue chose. For example, 26 in hex with
                // unit V gives "0x001A V".
                if (!String.IsNullOrEmpty(SettingUnit) && !String.IsNullOrWhiteSpace(SettingUnit))
                {
                    return String.Format("{0} {1}", StringCurrentValue, SettingUnit);
                }
                return StringCurrentValue;
            }
        }

        public override Setting Copy()
        {
            // The object initializer runs after the constructor, so these assignments replace the
            // constructor's values. The raw _defaultValue is copied rather than DefaultValue, so a
            // null default stays null instead of throwing in GetSInt16Value. Current value, real
            // value, last update time, ValueState and ValueStatus are not copied here.
            var sint16Setting = new Sint16Setting(Id, ModbusAddress, Name, Description, AccessLevel)
            {
                _defaultValue = _defaultValue,
                GroupId = GroupId,
                DeviceId = DeviceId,
                UpdateInterval = UpdateInterval,
                NoDefaultValue = NoDefaultValue,
                ShowChart = ShowChart,
                MinValue = MinValue,
                MaxValue = MaxValue,
                Unit = Unit,
                ReadModbusCommand = ReadModbusCommand,
                ValueDisplayFormat = ValueDisplayFormat
            };
            return sint16Setting;
        }

        public override int BytesAmount
        {
            // Width of the stored value in bytes, matching short.
            get { return 2; }
        }

        public override string SettingUnit
        {
            // SettingUnit reads and writes Unit, the same member that Copy carries over directly.
            get { return Unit; }
            set
            {
                Unit = value;
            }
        }
    }

    /// <summary>
    /// Signed 32-bit setting, built like the 16-bit one but with int views. A boxed uint is
    /// reinterpreted rather than range-checked, so 4294967295 reads as -1.
    /// </summary>
    [Serializable]
    public class Sint32Setting : IntSetting
    {
        public Sint32Setting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel)
            : base(id, modbusAddress, name, description, accessLevel, SettingValueType.Sint32Type)
        {
            _signed = true;
        }

        public int CurrentValue
        {
            get
            {
                // Throws when no current value is stored, because GetSInt32Value calls GetType on
                // null.
                return GetSInt32Value(_currentValue);
            }
        }

        public int DefaultValue
        {
            get
            {
                return GetSInt32Value(_defaultValue);
            }
            set
            {
                _defaultValue = value;
            }
        }

        public int RealValue
        {
            get
            {
                return GetSInt32Value(_realValue);
            }
            set
            {
                _realValue = value;
            }
        }

        public override string StringDefaultValue 
        { 
            get
            {
                return DefaultValue.ToString();
            }
        }

        public override string StringCurrentValueForSaveInFile
        {
            get
            {
                return HasCurrentValue ? CurrentValue.ToString() : "###";
            }
        }

        public override string StringCurrentValue
        {
            get
            {
                if (_currentValue == null) return "Нет значения";
                if (ValueDisplayFormat == ConfiguratorXmlData.ValueDisplayFormat.Hex)
                {
                    // A negative value prints as eight hex digits, so -1 gives FFFFFFFF. A
                    // positive 255 gives FF, padded to 000000FF.
                    string hexValueString = CurrentValue.ToString("X");
                    hexValueString = hexValueString.PadLeft(8, '0');
                    return hexValueString.Insert(0, "0x");
                }
                else if (ValueDisplayFormat == ConfiguratorXmlData.ValueDisplayFormat.Bin)
                {
                    // Convert.ToString(int, 2) writes negatives as 32-bit two's complement, so
                    // padding to 32 only affects non-negative values.
                    string binValueString = Convert.ToString(CurrentValue, 2);
                    binValueString = binValueString.PadLeft(32, '0');
                    return binValueString.Insert(0, "0b");
                }
                return CurrentValue.ToString();
            }
        }

        public override string StringCurrentValueWithUnit
        {
            get
            {
                if (_currentValue == null) return "Нет значения";
                if (!String.IsNullOrEmpty(SettingUnit) && !String.IsNullOrWhiteSpace(SettingUnit))
                {
                    return String.Format("{0} {1}", StringCurrentValue, SettingUnit);
                }
                return StringCurrentValue;
            }
        }

        public override Setting Copy()
        {
            // The raw default is copied, so a null default does not reach GetSInt32Value.
            var sint32Setting = new Sint32Setting(Id, ModbusAddress, Name, Description, AccessLevel)
            {
                _defaultValue = _defaultValue,
                GroupId = GroupId,
                DeviceId = DeviceId,
                UpdateInterval = UpdateInterval,
                NoDefaultValue = NoDefaultValue,
                ShowChart = ShowChart,
                MinValue = MinValue,
                MaxValue = MaxValue,
                Unit = Unit,
                ReadModbusCommand = ReadModbusCommand,
                ValueDisplayFormat = ValueDisplayFormat
            };
            return sint32Setting;
        }

        public override int BytesAmount
        {
            // Four bytes, matching int.
            get { return 4; }
        }

        public override string SettingUnit
        {
            get { return Unit; }
            set
            {
                Unit = value;
            }
        }
    }

    /// <summary>
    /// Signed 64-bit setting with long views. A boxed ulong keeps its bits, so 18446744073709551615
    /// reads as -1.
    /// </summary>
    [Serializable]
    public class Sint64Setting : IntSetting
    {
        public Sint64Setting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel)
            : base(id, modbusAddress, name, description, accessLevel, SettingValueType.Sint64Type)
        {
            _signed = true;
        }

        public long CurrentValue
        {
            get
            {
                // Like the narrower signed types, this throws when no current value is stored.
                return GetSInt64Value(_currentValue);
            }
        }

        public long DefaultValue
        {
            get
            {
                return GetSInt64Value(_defaultValue);
            }
            set
            {
                _defaultValue = value;
            }
        }

        public long RealValue
        {
            get
            {
                return GetSInt64Value(_realValue);
            }
            set
            {
                _realValue = value;
            }
        }

        public override string StringDefaultValue
        {
            get
            {
                return DefaultValue.ToString();
            }
        }

        public override string StringCurrentValueForSaveInFile
        {
            get
            {
                return HasCurrentValue ? CurrentValue.ToString() : "###";
            }
        }

        public override string StringCurrentValue
        {
            get
            {
                if (_currentValue == null) return "Нет значения";
                if (ValueDisplayFormat == ConfiguratorXmlData.ValueDisplayFormat.Hex)
                {
                    // -1 prints as sixteen F digits. Smaller positives are left-padded with zeros
                    // to sixteen digits, e.g. 4096 gives 0x0000000000001000.
                    string hexValueString = CurrentValue.ToString("X");
                    hexValueString = hexValueString.PadLeft(16, '0');
                    return hexValueString.Insert(0, "0x");
                }
                else if (ValueDisplayFormat == ConfiguratorXmlData.ValueDisplayFormat.Bin)
                {
                    // Convert.ToString(long, 2) covers all 64 bits, including the sign bit of
                    // negatives.
                    string binValueString = Convert.ToString(CurrentValue, 2);
                    binValueString = binValueString.PadLeft(64, '0');
                    return binValueString.Insert(0, "0b");
                }
                return CurrentValue.ToString();
            }
        }

        public override string StringCurrentValueWithUnit
        {
            get
            {
                if (_currentValue == null) return "Нет значения";
                if (!String.IsNullOrEmpty(SettingUnit) && !String.IsNullOrWhiteSpace(SettingUnit))
                {
                    return String.Format("{0} {1}", StringCurrentValue, SettingUnit);
                }
                return StringCurrentValue;
            }
        }

        public override Setting Copy()
        {
            // The raw default is copied, so a null default is kept as null.
            var sint64Setting = new Sint64Setting(Id, ModbusAddress, Name, Description, AccessLevel)
            {
                _defaultValue = _defaultValue,
                GroupId = GroupId,
                DeviceId = DeviceId,
                UpdateInterval = UpdateInterval,
                NoDefaultValue = NoDefaultValue,
                ShowChart = ShowChart,
                MinValue = MinValue,
                MaxValue = MaxValue,
                Unit = Unit,
                ReadModbusCommand = ReadModbusCommand,
                ValueDisplayFormat = ValueDisplayFormat
            };
            return sint64Setting;
        }

        public override int BytesAmount
        {
            get { return 8; }
        }

        public override string SettingUnit
        {
            get { return Unit; }
            set
            {
                Unit = value;
            }
        }
    }

    /// <summary>
    /// Unsigned 8-bit setting. Convert.ToByte turns null into 0, so CurrentValue reads 0 when
    /// nothing is stored instead of throwing. The string properties still test for null first, so
    /// they report a missing value.
    /// </summary>
    [Serializable]
    public class Uint8Setting : IntSetting
    {
        public Uint8Setting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel)
            : base(id, modbusAddress, name, description, accessLevel, SettingValueType.Uint8Type)
        {
            _signed = false;
        }

        public byte CurrentValue
        {
            get
            {
                // A stored int 300 or -1 makes Convert.ToByte throw OverflowException here.
                return GetUInt8Value(_currentValue);
            }         
        }

        public byte DefaultValue 
        {
            get
            {
                return GetUInt8Value(_defaultValue);
            }
            set
            {
                _defaultValue = value;
            }
        }

        public byte RealValue
        {
            get
            {
                return GetUInt8Value(_realValue);
            }
            set
            {
                _realValue = value;
            }
        }

        public override string StringDefaultValue 
        { 
            get
            {
                return DefaultValue.ToString();
            }
        }

        public override Setting Copy()
        {
            // Unlike the signed copies, the default goes through the typed DefaultValue on both
            // sides. It is re-boxed as a byte, and a null default becomes 0 in the copy.
            var uint8Setting = new Uint8Setting(Id, ModbusAddress, Name, Description, AccessLevel)
            {
                DefaultValue = DefaultValue,
                GroupId = GroupId,
                DeviceId = DeviceId,
                UpdateInterval = UpdateInterval,
                NoDefaultValue = NoDefaultValue,
                ShowChart = ShowChart,
                MinValue = MinValue,
                MaxValue = MaxValue,
                Unit = Unit,
                ReadModbusCommand = ReadModbusCommand,
                ValueDisplayFormat = ValueDisplayFormat
            };
            return uint8Setting;
        }

        public override string StringCurrentValue
        {
            get
            {
                if (_currentValue == null) return "Нет значения";
                if (ValueDisplayFormat == ConfiguratorXmlData.ValueDisplayFormat.Hex)
                {
                    // 10 gives A, padded to 0A and returned as 0x0A.
                    string hexValueString = CurrentValue.ToString("X");
                    hexValueString = hexValueString.PadLeft(2, '0');
                    return hexValueString.Insert(0, "0x");
                }
                else if (ValueDisplayFormat == ConfiguratorXmlData.ValueDisplayFormat.Bin)
                {
                    // 5 gives 101, padded to 00000101 and returned as 0b00000101.
                    string binValueString = Convert.ToString(CurrentValue, 2);
                    binValueString = binValueString.PadLeft(8, '0');
                    return binValueString.Insert(0, "0b");
                }
                return CurrentValue.ToString();
            }
        }

        public override string StringCurrentValueForSaveInFile
        {
            get
            {
                // The missing-value marker is the same "###" used by the other integer types.
                return HasCurrentValue ? CurrentValue.ToString() : "###";
            }
        }

        public override string StringCurrentValueWithUnit
        {
            get
            {
                if (_currentValue == null) return "Нет значения";
                if (!String.IsNullOrEmpty(SettingUnit) && !String.IsNullOrWhiteSpace(SettingUnit))
                {
                    return String.Format("{0} {1}", StringCurrentValue, SettingUnit);
                }
                return StringCurrentValue;
            }
        }

        public override int BytesAmount
        {
            // One byte, matching byte.
            get { return 1; }
        }

        public override string SettingUnit
        {
            get { return Unit; }
            set
            {
                Unit = value;
            }
        }
    }

    /// <summary>
    /// Unsigned 16-bit setting. Reading CurrentValue with nothing stored gives 0. A stored int
    /// 70000 throws OverflowException on read.
    /// </summary>
    [Serializable]
    public class Uint16Setting : IntSetting
    {
        public Uint16Setting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel)
            : base(id, modbusAddress, name, description, accessLevel, SettingValueType.Uint16Type)
        {
            _signed = false;
        }

        public ushort CurrentValue
        {
            get
            {
                return GetUInt16Value(_currentValue);
            }           
        }

        public ushort DefaultValue 
        {
            get
            {
                return GetUInt16Value(_defaultValue);
            }
            set
            {
                _defaultValue = value;
            }
        }

        public ushort RealValue
        {
            get
            {
                return GetUInt16Value(_realValue);
            }
            set
            {
                _realValue = value;
            }
        }

        public override string StringDefaultValue 
        { 
            get
            {
                return DefaultValue.ToString();
            }
        }

        public override string StringCurrentValue
        {
            get
            {
                if (_currentValue == null) return "Нет значения";
                if (ValueDisplayFormat == ConfiguratorXmlData.ValueDisplayFormat.Hex)
                {
                    string hexValueString = CurrentValue.ToString("X");
                    // 4095 gives FFF, padded to 0FFF and returned as 0x0FFF.
                    hexValueString = hexValueString.PadLeft(4, '0');
                    return hexValueString.Insert(0, "0x");
                }
                else if (ValueDisplayFormat == ConfiguratorXmlData.ValueDisplayFormat.Bin)
                {
                    // Convert.ToString has no base overload for ushort, so the value widens to
                    // int. It is never negative, so at most 16 digits come back, e.g. 65535 gives
                    // sixteen 1s.
                    string binValueString = Convert.ToString(CurrentValue, 2);
                    binValueString = binValueString.PadLeft(16, '0');
                    return binValueString.Insert(0, "0b");
                }
                return CurrentValue.ToString();
            }
        }

        public override string StringCurrentValueForSaveInFile
        {
            get
            {
                return HasCurrentValue ? CurrentValue.ToString() : "###";
            }
        }

        public override string StringCurrentValueWithUnit
        {
            get
            {
                if (_currentValue == null) return "Нет значения";
                if (!String.IsNullOrEmpty(SettingUnit) && !String.IsNullOrWhiteSpace(SettingUnit))
                {
                    return String.Format("{0} {1}", StringCurrentValue, SettingUnit);
                }
                return StringCurrentValue;
            }
        }

        public override Setting Copy()
        {
            // DefaultValue is copied through the typed property, so a null default becomes 0.
            var uint16Setting = new Uint16Setting(Id, ModbusAddress, Name, Description, AccessLevel)
            {
                DefaultValue = DefaultValue,
                GroupId = GroupId,
                DeviceId = DeviceId,
                UpdateInterval = UpdateInterval,
                NoDefaultValue = NoDefaultValue,
                ShowChart = ShowChart,
                MinValue = MinValue,
                MaxValue = MaxValue,
                Unit = Unit,
                ReadModbusCommand = ReadModbusCommand,
                ValueDisplayFormat = ValueDisplayFormat
            };
            return uint16Setting;
        }

        public override int BytesAmount
        {
            get { return 2; }
        }

        public override string SettingUnit
        {
            get { return Unit; }
            set
            {
                Unit = value;
            }
        }
    }

    /// <summary>
    /// Unsigned 32-bit setting with uint views. Null reads as 0, and negative or larger stored
    /// numbers throw on read.
    /// </summary>
    [Serializable]
    public class Uint32Setting : IntSetting
    {
        public Uint32Setting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel)
            : base(id, modbusAddress, name, description, accessLevel, SettingValueType.Uint32Type)
        {
            _signed = false;
        }

        public uint CurrentValue
        {
            get
            {
                return GetUInt32Value(_currentValue);
            }
        }

        public uint DefaultValue 
        { 
            get
            {
                return GetUInt32Value(_defaultValue);
            }
            set
            {
                _defaultValue = value;
            }
        }

        public uint RealValue
        {
            get
            {
                return GetUInt32Value(_realValue);
            }
            set
            {
                _realValue = value;
            }
        }

        public override string StringDefaultValue 
        { 
            get
            {
                return DefaultValue.ToString();
            }
        }

        public override string StringCurrentValue
        {
            get
            {
                if (_currentValue == null) return "Нет значения";
                if (ValueDisplayFormat == ConfiguratorXmlData.ValueDisplayFormat.Hex)
                {
                    // 65535 gives FFFF, padded to 0000FFFF.
                    string hexValueString = CurrentValue.ToString("X");
                    hexValueString = hexValueString.PadLeft(8, '0');
                    return hexValueString.Insert(0, "0x");
                }
                else if (ValueDisplayFormat == ConfiguratorXmlData.ValueDisplayFormat.Bin)
                {
                    // uint has no implicit conversion to int, so this call widens to long.
                    // 4294967295 therefore gives 32 ones, not a negative bit pattern.
                    string binValueString = Convert.ToString(CurrentValue, 2);
                    binValueString = binValueString.PadLeft(32, '0');
                    return binValueString.Insert(0, "0b");
                }
                return CurrentValue.ToString();
            }
        }

        public override string StringCurrentValueForSaveInFile
        {
            get
            {
                return HasCurrentValue ? CurrentValue.ToString() : "###";
            }
        }

        public override string StringCurrentValueWithUnit
        {
            get
            {
                if (_currentValue == null) return "Нет значения";
                if (!String.IsNullOrEmpty(SettingUnit) && !String.IsNullOrWhiteSpace(SettingUnit))
                {
                    return String.Format("{0} {1}", StringCurrentValue, SettingUnit);
                }
                return StringCurrentValue;
            }
        }

        public override Setting Copy()
        {
            // The typed DefaultValue is copied, so a null default becomes 0 here.
            var uint32Setting = new Uint32Setting(Id, ModbusAddress, Name, Description, AccessLevel)
            {
                DefaultValue = DefaultValue,
                GroupId = GroupId,
                DeviceId = DeviceId,
                UpdateInterval = UpdateInterval,
                NoDefaultValue = NoDefaultValue,
                ShowChart = ShowChart,
                MinValue = MinValue,
                MaxValue = MaxValue,
                Unit = Unit,
                ReadModbusCommand = ReadModbusCommand,
                ValueDisplayFormat = ValueDisplayFormat
            };
            return uint32Setting;
        }

        public override int BytesAmount
        {
            get { return 4; }
        }

        public override string SettingUnit
        {
            get { return Unit; }
            set
            {
                Unit = value;
            }
        }
    }

    /// <summary>
    /// Unsigned 64-bit setting with ulong views. Null reads as 0, and a stored negative number
    /// throws on read.
    /// </summary>
    [Serializable]
    public class Uint64Setting : IntSetting
    {
        public Uint64Setting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel)
            : base(id, modbusAddress, name, description, accessLevel, SettingValueType.Uint64Type)
        {
            _signed = false;
        }

        public ulong CurrentValue
        {
            get
            {
                return GetUInt64Value(_currentValue);
            }
        }

        public ulong DefaultValue 
        { 
            get
            {
                return GetUInt64Value(_defaultValue);
            }
            set
            {
                _defaultValue = value;
            }
        }

        public ulong RealValue
        {
            get
            {
                return GetUInt64Value(_realValue);
            }
            set
            {
                _realValue = value;
            }
        }

        public override string StringDefaultValue 
        { 
            get
            {
                return DefaultValue.ToString();
            }
        }

        public override string StringCurrentValue
        {
            get
            {
                if (_currentValue == null) return "Нет значения";
                if (ValueDisplayFormat == ConfiguratorXmlData.ValueDisplayFormat.Hex)
                {
                    // 18446744073709551615 gives sixteen F digits, and smaller values are
                    // zero-padded to sixteen.
                    string hexValueString = CurrentValue.ToString("X");
                    hexValueString = hexValueString.PadLeft(16, '0');
                    return hexValueString.Insert(0, "0x");
                }
                else if (ValueDisplayFormat == ConfiguratorXmlData.ValueDisplayFormat.Bin)
                {
                    // ulong converts implicitly to none of the types Convert.ToString accepts with
                    // a base, so a separate converter produces the digits, which are then padded
                    // to 64.
                    string binValueString = UlongToBinaryStringConverter.Convert(CurrentValue);
                    binValueString = binValueString.PadLeft(64, '0');
                    return binValueString.Insert(0, "0b");
                }
                return CurrentValue.ToString();
            }
        }

        public override string StringCurrentValueForSaveInFile
        {
            get
            {
                return HasCurrentValue ? CurrentValue.ToString() : "###";
            }
        }

        public override string StringCurrentValueWithUnit
        {
            get
            {
                if (_currentValue == null) return "Нет значения";
                if (!String.IsNullOrEmpty(SettingUnit) && !String.IsNullOrWhiteSpace(SettingUnit))
                {
                    return String.Format("{0} {1}", StringCurrentValue, SettingUnit);
                }
                return StringCurrentValue;
            }
        }

        public override Setting Copy()
        {
            // The typed DefaultValue is copied, so a null default becomes 0 here.
            var uint64Setting = new Uint64Setting(Id, ModbusAddress, Name, Description, AccessLevel)
            {
                DefaultValue = DefaultValue,
                GroupId = GroupId,
                DeviceId = DeviceId,
                UpdateInterval = UpdateInterval,
                NoDefaultValue = NoDefaultValue,
                ShowChart = ShowChart,
                MinValue = MinValue,
                MaxValue = MaxValue,
                Unit = Unit,
                ReadModbusCommand = ReadModbusCommand,
                ValueDisplayFormat = ValueDisplayFormat
            };
            return uint64Setting;
        }

        public override int BytesAmount
        {
            get { return 8; }
        }

        public override string SettingUnit
        {
            get { return Unit; }
            set
            {
                Unit = value;
            }
        }
    }

    /// <summary>
    /// Abstract base for every setting kind. It keeps values as boxed objects and leaves typed
    /// views, formatting, units and copying to subclasses.
    /// </summary>
    [Serializable]
    public abstract class Setting
    {

        /// <summary>
        /// Raw value stored by SetCurrentValue with no conversion. Null means no current value.
        /// </summary>
        protected object _currentValue;
        /// <summary>
        /// A separate value slot, null until assigned. HasRealValue tests it and ClearRealValue
        /// resets it.
        /// </summary>
        protected object _realValue;
        // ReSharper disable InconsistentNaming
        protected ushort[] _ushortCurrentValues;
        protected byte[] _byteCurrentValues;
        protected char[] _charCurrentValues;
        

        /// <summary>
        /// Default value. SetDefaultValue converts it to the CLR type that matches Type, while the
        /// DefaultValue setters store it as given.
        /// </summary>
        protected object _defaultValue;
        // ReSharper restore InconsistentNaming

        protected SettingValueType ValueType;

        public abstract string StringDefaultValue { get; }
        public abstract string StringCurrentValueForSaveInFile { get; }
        public abstract string SettingUnit { get; set; }

        /// <summary>
        /// Each subclass builds a new instance of its own type and copies the fields it chooses.
        /// </summary>
        public abstract Setting Copy();

        public bool ShowChart { get; set; }

        public int Id { get; set; }
        public ushort ModbusAddress { get; set; }
        public SettingAccessLevel AccessLevel { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public int UpdateInterval { get; set; }

        public int GroupId { get; set; }

        public int DeviceId { get; set; }

        public DateTime LastTimeUpdate { get; set; }

        public bool NoDefaultValue { get; set; }

        /// <summary>
        /// 24-hour time with milliseconds. With the constructors' DateTime.MinValue it shows
        /// 00:00:00.000.
        /// </summary>
        public string LastTimeUpdateString
        {
            get
            {
                return LastTimeUpdate.ToString("HH:mm:ss.fff");
            }
        }

        public bool HasCurrentValue
        {
            get
            {
                // Array and string settings are asked through their own subclass type. Any other
                // type counts as having a value when _currentValue is non-null.
                if (Type == SettingValueType.Uint16ArrayType) return (this as Uint16ArraySetting).HasCurrentValue;
                if (Type == SettingValueType.Uint8ArrayType) return (this as Uint8ArraySetting).HasCurrentValue;
                if (Type == SettingValueType.StringType) return (this as StringSetting).HasCurrentValue;
                return _currentValue != null;
            }
        }

        public SettingValueType Type
        {
            get
            {
                // Set only by the constructors, so the type is fixed when the instance is built.
                return ValueType;
            }
        }

        /// <summary>
        /// Sets the defaults that every constructor starts from. The constructor taking an explicit
        /// value type replaces several of them afterwards.
        /// </summary>
        protected Setting(int id)
        {
            ModbusAddress = 0;
            AccessLevel = SettingAccessLevel.ReadWrite;
            Name = "NoName";
            Description = "Описание отсутствует";
            _currentValue = null;
            _defaultValue = null;
            _realValue = null;
            // A placeholder until the longer constructor stores the real value type.
            ValueType = SettingValueType.StringType;
            UpdateInterval = 1000;
            Id = id;
            LastTimeUpdate = DateTime.MinValue;
            ValueState = SettingValueState.Neutral;
            ShowChart = false;
            // SettingUnit is abstract, so this assignment runs the subclass override before the
            // subclass constructor body runs. For the integer types that override writes Unit.
            SettingUnit = String.Empty;
            // Stays -1 unless a caller or Copy assigns another command.
            ReadModbusCommand = -1;
            ValueStatus = "Нет значения";
        }

        protected Setting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel, SettingValueType valueType)
            :this(id)
        {
            ModbusAddress = modbusAddress;
            Name = name;
            Description = description;
            AccessLevel = accessLevel;
            ValueType = valueType;
            LastTimeUpdate = DateTime.MinValue;
        }

        /// <summary>
        /// Returns the stored object unconverted. The integer subclasses hide it with typed
        /// versions, so the result depends on the static type of the reference.
        /// </summary>
        public object CurrentValue
        {
            get
            {
                return _currentValue;
            }
        }

        public object RealValue
        {
            get
            {
                return _realValue;
            }
            set
            {
                // Stores any object. The typed subclass getters convert it on read and may throw
                // if it is out of range.
                _realValue = value;
            }
        }

        public object DefaultValue
        {
            get
            {
                return _defaultValue;
            }
            set
            {
                _defaultValue = value;
            }
        }

        /// <summary>
        /// Fallback for types that do not override it: the object's own ToString, or the
        /// missing-value text when null.
        /// </summary>
        public virtual string StringCurrentValue
        {
            get
            {
                if (_currentValue != null) return CurrentValue.ToString();
                return "Нет значения";
            }
        }

        public virtual string StringCurrentValueWithUnit
        {
            get
            {
                if (_currentValue == null) return "Нет значения";
                // Same unit rule as the integer types: the unit is added only when it has a
                // non-whitespace character.
                if (!String.IsNullOrEmpty(SettingUnit) && !String.IsNullOrWhiteSpace(SettingUnit))
                {
                    return String.Format("{0} {1}", StringCurrentValue, SettingUnit);
                }
                return StringCurrentValue;
            }
        }

        /// <summary>
        /// Static, so one value is shared by every setting instance. It starts as true.
        /// </summary>
        public static bool RemoveZeros { get; set; } = true;

        public int ReadModbusCommand { get; set; }

        public string ValueStatus { get; set; }

        public SettingValueState ValueState { get; set; }

        /// <summary>
        /// Convert.ToByte returns 0 for null, parses strings, rounds floating values to the nearest
        /// integer with ties to even (2.5 becomes 2), and throws OverflowException outside 0 to
        /// 255.
        /// </summary>
        protected byte GetUInt8Value(object value)
        {
            return Convert.ToByte(value);
        }

        /// <summary>
        /// Same rules as the byte helper, with range 0 to 65535.
        /// </summary>
        protected ushort GetUInt16Value(object value)
        {
            return Convert.ToUInt16(value);
        }

        /// <summary>
        /// Same rules, with range 0 to 4294967295.
        /// </summary>
        protected uint GetUInt32Value(object value)
        {
            return Convert.ToUInt32(value);
        }

        /// <summary>
        /// Same rules, for the full ulong range. A negative input throws.
        /// </summary>
        protected ulong GetUInt64Value(object value)
        {
            return Convert.ToUInt64(value);
        }

        protected sbyte GetSInt8Value(object value)
        {
            // A boxed byte is reinterpreted, so 200 becomes -56 (200 - 256). Other inputs are
            // range-checked by Convert.ToSByte. Null throws at GetType.
            if (value.GetType() == typeof (byte))
                return (sbyte) (byte) value;
            return Convert.ToSByte(value);
        }

        protected short GetSInt16Value(object value)
        {
            // A boxed ushort keeps its bits, so 0x8000 becomes -32768. Other types go through the
            // checked conversion.
            if (value.GetType() == typeof (ushort))
                return (short) (ushort) value;
            return Convert.ToInt16(value);
        }

        protected int GetSInt32Value(object value)
        {
            // A boxed uint keeps its bits, so 0x80000000 becomes -2147483648.
            if (value.GetType() == typeof (uint))
                return (int) (uint) value;
            return Convert.ToInt32(value);
        }

        protected long GetSInt64Value(object value)
        {
            // A boxed ulong keeps its bits, and every other type is range-checked.
            if (value.GetType() == typeof (ulong))
                return (long) (ulong) value;
            return Convert.ToInt64(value);
        }

        protected float GetFloatValue(object value)
        {
            // Converts through text in the current culture, so a number or a numeric string both
            // work. Non-numeric text throws FormatException.
            return float.Parse(value.ToString());
        }

        protected bool GetBoolValue(object value)
        {
            // Nonzero numbers become true. Strings must be "true" or "false" in any case, or
            // FormatException is thrown.
            return Convert.ToBoolean(value);
        }

        protected TorrelorNexusDateTime GetTorrelorNexusDateTime(object value)
        {
            // Returns null when the object is of another type, without throwing.
            return value as TorrelorNexusDateTime;
        }

        protected System.Numerics.BigInteger GetBigIntegerValue(object value)
        {
            System.Numerics.BigInteger result;
            // Converts through text. Unparsable text such as "abc" gives 0 instead of an
            // exception.
            if (System.Numerics.BigInteger.TryParse(value.ToString(), out result)) 
                return result;
            return 0;
        }

        public void SetDefaultValue(object value)
        {
            // Types with no case here, such as DateTimeType, UnixTimestamp and Uint8ArrayType,
            // leave _defaultValue unchanged.
            switch (Type)
            {
                case SettingValueType.Uint8Type:
                // Enum defaults share the byte conversion with Uint8Type.
                case SettingValueType.EnumType:
                    _defaultValue = GetUInt8Value(value);
                    break;
                case SettingValueType.Uint16Type:
                    _defaultValue = GetUInt16Value(value);
                    break;
                case SettingValueType.Uint32Type:
                    _defaultValue = GetUInt32Value(value);
                    break;
                case SettingValueType.Uint64Type:
                    _defaultValue = GetUInt64Value(value);
                    break;
                case SettingValueType.Sint8Type:
                    _defaultValue = GetSInt8Value(value);
                    break;
                case SettingValueType.Sint16Type:
                    _defaultValue = GetSInt16Value(value);
                    break;
                case SettingValueType.Sint32Type:
                    _defaultValue = GetSInt32Value(value);
                    break;
                case SettingValueType.Sint64Type:
                    _defaultValue = GetSInt64Value(value);
                    break;
                case SettingValueType.FloatType:
                    _defaultValue = GetFloatValue(value);
                    break;
                case SettingValueType.BoolType:
                    _defaultValue = GetBoolValue(value);
                    break;
                case SettingValueType.StringType:
                    _defaultValue = value.ToString();
                    break;
                case SettingValueType.Uint96Type:
                    _defaultValue = GetBigIntegerValue(value);
                    break;
                // An array setting's default is a single ushort, not an array.
                case SettingValueType.Uint16ArrayType:
                    _defaultValue = GetUInt16Value(value);
                    break;
                // IP defaults are stored as one 32-bit unsigned number.
                case SettingValueType.IpType:
                    _defaultValue = GetUInt32Value(value);
                    break;
                // The default goes through the mask subclass's own DefaultValue. The direct cast
                // throws InvalidCastException if Type says Bit8MaskType on another class.
                case SettingValueType.Bit8MaskType:
                    ((Bit8MaskSetting)this).DefaultValue = GetUInt8Value(value);
                    break;
                case SettingValueType.Bit16MaskType:
                    ((Bit16MaskSetting)this).DefaultValue = GetUInt16Value(value);
                    break;
            }
        }

        /// <summary>
        /// Stores the value without conversion. Typed getters convert later, so an int 300 stored
        /// on a Uint8Setting throws when CurrentValue or StringCurrentValue is read.
        /// </summary>
        public virtual void SetCurrentValue(object value)
        {
            _currentValue = value;
        }

        public bool HasRealValue
        {
            get
            {
                // Only a non-null _realValue counts, so a stored 0 is still a real value.
                return _realValue != null;
            }
        }

        public void ClearRealValue()
        {
            _realValue = null;
        }
    }

    /// <summary>
    /// Maps a SettingValueType to the matching concrete setting class, passing the same five
    /// constructor arguments to each.
    /// </summary>
    public static class SimpleSettingFactory
    {
        public static Setting BuildSetting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel,
            SettingValueType valueType)
        {
            switch (valueType)
            {
                case SettingValueType.Sint8Type:
                    // Each case passes the arguments through unchanged. Each concrete class
                    // supplies its own value type to the base constructor.
                    return new Sint8Setting(id, modbusAddress, name, description, accessLevel);
                case SettingValueType.Sint16Type:
                    return new Sint16Setting(id, modbusAddress, name, description, accessLevel);
                case SettingValueType.Sint32Type:
                    return new Sint32Setting(id, modbusAddress, name, description, accessLevel);
                case SettingValueType.Sint64Type:
                    return new Sint64Setting(id, modbusAddress, name, description, accessLevel);

                case SettingValueType.Uint8Type:
                    return new Uint8Setting(id, modbusAddress, name, description, accessLevel);
                case SettingValueType.Uint16Type:
                    return new Uint16Setting(id, modbusAddress, name, description, accessLevel);
                case SettingValueType.Uint32Type:
                    return new Uint32Setting(id, modbusAddress, name, description, accessLevel);
                case SettingValueType.Uint64Type:
                    return new Uint64Setting(id, modbusAddress, name, description, accessLevel);

                case SettingValueType.BoolType:
                    return new BoolSetting(id, modbusAddress, name, description, accessLevel);

                case SettingValueType.StringType:
                    return new StringSetting(id, modbusAddress, name, description, accessLevel);

                case SettingValueType.EnumType:
                    return new SettingTypes.EnumSetting(id, modbusAddress, name, description, accessLevel);

                case SettingValueType.FloatType:
                    return new FloatSetting(id, modbusAddress, name, description, accessLevel);
                case SettingValueType.DateTimeType:
                    return new DateTimeSetting(id, modbusAddress, name, description, accessLevel);
                case SettingValueType.UnixTimestamp:
                    return new UnixTimestampSetting(id, modbusAddress, name, description, accessLevel);
                case SettingValueType.Uint96Type:
                    return new Uint96Setting(id, modbusAddress, name, description, accessLevel);
                case SettingValueType.Uint16ArrayType:
                    return new Uint16ArraySetting(id, modbusAddress, name, description, accessLevel);
                case SettingValueType.Uint8ArrayType:
                    return new Uint8ArraySetting(id, modbusAddress, name, description, accessLevel);
                case SettingValueType.IpType:
                    return new SettingTypes.IpAddressSetting(id, modbusAddress, name, description, accessLevel);
                case SettingValueType.Bit8MaskType:
                    return new Bit8MaskSetting(id, modbusAddress, name, description, accessLevel);
                case SettingValueType.Bit16MaskType:
                    return new Bit16MaskSetting(id, modbusAddress, name, description, accessLevel);
                default:
                    // Any value type not listed above yields null, so callers must check the
                    // result.
                    return null;
            }
        }
    }
}
