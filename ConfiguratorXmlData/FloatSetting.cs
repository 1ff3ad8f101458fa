/*
 * Stores a floating-point setting in the base class's untyped fields and turns the current value
 * into display text with a set number of decimals. StringCurrentValue rounds to Precision, forces
 * a '.' separator and removes non-breaking spaces. It then trims or pads trailing zeros, depending
 * on RemoveZeros. The text saved to file is the unrounded CurrentValue, or "###" when there is
 * none. Copy carries over the raw default, the precision, the limits and the unit, but not the
 * current value. SettingUnit reads and writes the same Unit property.
 */
using System;
using System.Linq;

namespace ConfiguratorXmlData
{
    /// <summary>
    /// Float setting shown rounded to Precision digits, with trailing zeros kept or trimmed by
    /// RemoveZeros.
    /// </summary>
    [Serializable]
    public class FloatSetting : Setting
    {
        /// <summary>
        /// This field is public, so assigning it directly skips the clamp to zero that the
        /// Precision setter applies.
        /// </summary>
        public int _precision;

        public int Precision
        {
            get
            {
                return _precision;
            }
            set
            {
                // Negative precision is stored as 0, because Math.Round throws on a negative digit
                // count.
                _precision = value >= 0 ? value : 0;
            }
        }

        public FloatSetting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel)
            : base(id, modbusAddress, name, description, accessLevel, SettingValueType.FloatType)
        {
            // A new float setting shows three decimals and has no min or max and no unit until
            // these are assigned.
            Precision = 3;
            MaxValue = null;
            MinValue = null;
            Unit = string.Empty;
        }

        public float DefaultValue
        {
            get { return GetFloatValue(_defaultValue); }
            set { _defaultValue = value; }
        }

        public float RealValue
        {
            get { return GetFloatValue(_realValue); }
            set { _realValue = value; }
        }

        public override string StringDefaultValue
        {
            get { return DefaultValue.ToString(); }
        }

        public override string StringCurrentValueForSaveInFile
        {
            get
            {
                if (HasCurrentValue)
                {
                    return CurrentValue.ToString();
                }
                else return "###";
            }
        }

        /// <summary>
        /// There is no setter here, so the current value is set only through the base class.
        /// </summary>
        public float CurrentValue
        {
            get { return GetFloatValue(_currentValue); }
        }

        public override string StringCurrentValue
        {
            get
            {
                if (_currentValue != null)
                {
                    // Example: 2.5 with precision 3 and RemoveZeros false gives "2.500", with
                    // RemoveZeros true gives "2.5".
                    Double rounded = Math.Round(Convert.ToDouble(_currentValue), Precision);
                    // The separator is forced to '.' whatever the culture, so the steps below can
                    // look for '.'.
                    String numberString = rounded.ToString().Replace(",", ".");
                
                    //Убрать неразрывный пробел разделитель тысяч
                    
                    numberString = numberString.Replace('\u00a0'.ToString(), "");

                    // Only numbers whose text already has a decimal part take this branch. Whole
                    // numbers such as 5 go to the else branch.
                    if (numberString.Contains("."))
                    {
                        if (RemoveZeros)
                        {
                            numberString = numberString.TrimEnd('0');
                            numberString = numberString.TrimEnd('.');
                        }
                        else
                        {
                            // Pads with zeros up to Precision digits after the point.
                            numberString = (numberString).PadRight(numberString.IndexOf(".") + 1 + Precision, '0');
                        }
                    }
                    else
                    {
                        // With RemoveZeros false, a whole number gets a point and Precision zeros,
                        // so 5 with precision 2 becomes "5.00". With RemoveZeros true it stays
                        // "5".
                        if (RemoveZeros == false)
                        {
                            // Infinity is displayed as the "∞" symbol and gets no decimal part.
                            if (!numberString.Contains("∞")) { 
                                numberString += ".";

                                for(int i=0;i<Precision;i++)
                                {
                                    numberString += "0";
                                }
                            }
                        }
                    }

                    // With precision 0 the appended '.' is removed here, so 5 shows as "5", not
                    // "5.".
                    numberString = numberString.TrimEnd(new char[] { '.' });

                    return numberString;
                }
                else
                    return "Нет значения";
            }
        }

        /// <summary>
        /// _defaultValue is assigned directly instead of through DefaultValue, so the stored object
        /// is carried over without passing through GetFloatValue. Precision is set in the
        /// initializer after the constructor runs, so the copy's precision replaces the
        /// constructor's 3.
        /// </summary>
        public override Setting Copy()
        {
            var copy = new FloatSetting(Id, ModbusAddress, Name, Description, AccessLevel)
            {
                _defaultValue = _defaultValue,
                GroupId = GroupId,
                DeviceId = DeviceId,
                UpdateInterval = UpdateInterval,
                NoDefaultValue = NoDefaultValue,
                Precision = Precision,
                ShowChart = ShowChart,
                MinValue = MinValue,
                MaxValue = MaxValue,
                Unit = Unit,
                ReadModbusCommand = ReadModbusCommand
            };
            return copy;
        }

        public Single? MaxValue { get; set; }

        public Single? MinValue { get; set; }

        public String Unit { get; set; }

        /// <summary>
        /// SettingUnit only forwards to Unit, so setting either one changes the other.
        /// </summary>
        public override string SettingUnit
        {
            get
            {
                return Unit;
            }

            set
            {
                Unit = value;
            }
        }
    }
}
