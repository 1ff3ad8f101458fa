/*
 * Stores a text setting as a fixed-size char buffer whose length is MaxLength, filled from device
 * bytes decoded with code page 1251. Each character write marks the setting as read. It also
 * refreshes _currentValue with the text up to the first NUL; PlcCode, StringCurrentValue and the
 * file text all read the buffer the same way. IsPlcCode switches the display to a summary
 * placeholder and makes file output encode line breaks as a marker.
 */
using System;
using System.Linq;
using System.Text;

namespace ConfiguratorXmlData
{
    [Serializable]
    public class StringSetting : Setting
    {
        /// <summary>
        /// Turns true on the first character write, and nothing here resets it. It tells whether
        /// the buffer was ever filled, not whether it holds text.
        /// </summary>
        private bool _hasValues;

        public StringSetting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel)
            : base(id, modbusAddress, name, description, accessLevel, SettingValueType.StringType)
        {
            // По умолчанию создаём одну ячейку
            _charCurrentValues = new char[1];
            _hasValues = false;
            IsPlcCode = false;
        }

        public ushort MaxLength
        {
            get { return (ushort)_charCurrentValues.Length; }
            set
            {
                // A value of 0 is ignored, so the buffer always keeps at least one cell.
                if (value < 1) return;

                // Увеличиваем
                if (_charCurrentValues.Length < value)
                {
                    // Growing keeps the existing characters and pads the new cells with '\0',
                    // which every reader treats as the end of the text.
                    Array.Resize(ref _charCurrentValues, value);
                }
                // Уменьшаем
                else if (value < _charCurrentValues.Length)
                {
                    // Shrinking keeps the first value characters: a buffer "abc" cut to 2 becomes
                    // "ab".
                    char[] newArray = new char[value];
                    for (int i = 0; i < value; i++)
                    {
                        newArray[i] = _charCurrentValues[i];
                    }
                    _charCurrentValues = newArray;
                }
            }
        }

        public Boolean IsPlcCode { get; set; }

        public bool HasCurrentValue
        {
            get { return _hasValues; }
        }

        public char GetCurrentValue(int index)
        {
            if (index < _charCurrentValues.Length)
            {
                return _charCurrentValues[index];
            }
            else
                throw new Exception("Индекс выходит за границы масива");
        }

        public override void SetCurrentValue(object value)
        {
            // Code page 1251 maps each byte to one char. A byte array longer than MaxLength throws
            // once its index passes the buffer, after the earlier chars are already stored. Cells
            // past the input length keep their previous characters. A non-byte[] argument fails
            // the cast.
            char[] charArray = Encoding.GetEncoding(1251).GetChars((byte[])value);
            for (int i = 0; i < charArray.Length; i++)
            {
                SetCurrentValue(i, charArray[i]);
            }
        }

        public void SetCurrentValue(int index, char value)
        {
            if (index < _charCurrentValues.Length)
            {
                _charCurrentValues[index] = value;
                _hasValues = true;
                // Rebuilding PlcCode after every character keeps _currentValue, and so
                // CurrentValue, equal to the text before the first NUL.
                _currentValue = PlcCode;
            }
            else
            {
                throw new Exception("Индекс выходит за границы масива");
            }
        }

        public String DefaultValue
        {
            get { return Convert.ToString(_defaultValue); }
            set { _defaultValue = value; }
        }

        public override string StringCurrentValueForSaveInFile
        {
            get {
                if (HasCurrentValue)
                {
                    // A NUL in the first cell means an empty string was read.
                    if (_charCurrentValues[0] == 0)
                        return string.Empty;
                    else if (IsPlcCode)
                    {
                        string crLf = $"{'\r'}{'\n'}";
                        string cr = $"{'\r'}";
                        string lf = $"{'\n'}";

                        string newLine = string.Empty;

                        // CRLF is tested first so the lone CR and LF checks cannot split a CRLF
                        // pair. Only the first style found is replaced, so "a\r\nb" becomes
                        // "a!_newline_!b".
                        if (PlcCode.Contains(crLf))
                            newLine = crLf;
                        else if (PlcCode.Contains(cr))
                            newLine = cr;
                        else
                            newLine = lf;

                        return PlcCode.Replace(newLine, "!_newline_!");
                    }
                    else
                    {
                         return StringCurrentValue;
                    }
                }
                else return "###";
            }
        }

        public override string StringDefaultValue
        {
            get { return DefaultValue.ToString(); }
        }

        public override Setting Copy()
        {
            // The copy has the same buffer size but no characters, and its HasCurrentValue is
            // false.
            var copy = new StringSetting(Id, ModbusAddress, Name, Description, AccessLevel)
            {
                DefaultValue = DefaultValue,
                GroupId = GroupId,
                DeviceId = DeviceId,
                UpdateInterval = UpdateInterval,
                MaxLength = MaxLength,
                NoDefaultValue = NoDefaultValue,
                IsPlcCode = IsPlcCode,
                ReadModbusCommand = ReadModbusCommand
            };
            return copy;
        }

        public override string StringCurrentValue
        {
            get
            {
                if (_hasValues == false)
                    return "Нет значения";
                else if (_charCurrentValues[0] == 0)
                    return "[Пустая строка]";
                else if (IsPlcCode == false)
                {
                    // Characters after the first NUL are ignored, so a buffer "ab\0c" shows "ab".
                    StringBuilder builder = new StringBuilder();
                    for (int i = 0; i < _charCurrentValues.Length; i++)
                    {
                        if (_charCurrentValues[i] == 0)
                        {
                            break;
                        }
                        builder.Append(_charCurrentValues[i]);
                    }

                    return builder.ToString();
                }
                else
                {
                    // PLC code is not shown inline; PlcCode returns the actual text.
                    return "[Есть записи]";
                }
            }
        }


        /// <summary>
        /// Returns empty text both when nothing was read and when the string read was empty, unlike
        /// the separate placeholders of StringCurrentValue.
        /// </summary>
        public string PlcCode
        {
            get
            {
                if (_hasValues == false)
                    return string.Empty;
                else if (_charCurrentValues[0] == 0)
                    return string.Empty;
                else
                {
                    StringBuilder builder = new StringBuilder();
                    for (int i = 0; i < _charCurrentValues.Length; i++)
                    {
                        if (_charCurrentValues[i] == 0)
                        {
                            break;
                        }

                        builder.Append(_charCurrentValues[i]);
                    }

                    return builder.ToString();
                }
            }
        }

        public override string StringCurrentValueWithUnit
        {
            get
            {
                return StringCurrentValue;
            }
        }

        public String CurrentValue
        {
            get { return Convert.ToString(_currentValue); }
        }

        public string GetStringValue(int index)
        {
            if (index >= _charCurrentValues.Length) throw new Exception("Индекс выходит за границы масива");

            return _charCurrentValues[index].ToString();
        }

        public int BytesAmount
        {
            // Under code page 1251 each character is one byte, so the byte count equals MaxLength.
            get { return MaxLength; }
        }

        public override string SettingUnit
        {
            get
            {
                return string.Empty;
            }

            set
            { }
        }
    }
}
