using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ConfiguratorXmlData;
using ModbusRtuDriver;
using ModbusRtuDriver.CommandTypes;

namespace SettingsValuesExchange
{
    //Класс отправки запроса на запись значения в единичную настройку (с одним адресом в карте Modbus)
    public class SingleSettingWriteEntity : BaseExchangeEntity
    {
        /// <summary>
        /// Настройка, для которой нужно запросить значение
        /// </summary>
        private Setting _setting;
        /// <summary>
        /// Менеджер комманд для обращения к Modbus
        /// </summary>
        private readonly WriteCommandsManager _writeCommandsManager;
        /// <summary>
        /// Значение, которое нас просят записать
        /// </summary>
        private Object _valueForWrite;
        /// <summary>
        /// Результат записи
        /// </summary>
        private bool _writeResult;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="com">COM-port</param>
        /// <param name="mainForm">Интерфейс главного окна</param>
        /// <param name="slaveId">Id устройства, с которым работаем</param>
        /// <param name="setting">Настройка, для которой нужно запросить значение</param>
        public SingleSettingWriteEntity(SerialPort com, IMainWindowInterface mainForm, byte slaveId, Setting setting)
        : base(com, mainForm, slaveId)
        {
            _setting = setting;
            _writeCommandsManager = new WriteCommandsManager();
        }

        /// <summary>
        /// Запись значения
        /// </summary>
        /// <param name="newValue">Новое значение</param>
        /// <returns>Результат записи</returns>
        public bool WriteSettingValue(Object newValue)
        {
            // A null value is rejected before any port traffic, so the setting's status is left
            // unchanged.
            if (newValue == null) return false;

            //инициализация потока, отвечающего за отправку и получение сообщений через COM-port. Поместили команду, запустили поток, и ждём, пока поток не выполнится
            _writeResult = false;//по умолчанию считаем, что записи не удалось
            _valueForWrite = newValue;
            _worker = new BackgroundWorker
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            _worker.DoWork += SetSettingValueProcedure;
            _worker.ProgressChanged += ReportProgressProcedure;
            _worker.RunWorkerAsync();
            // The caller blocks here but keeps pumping window messages, so progress and log
            // reports raised by the worker can still reach the main window while the write runs.
            while (_worker.IsBusy)
            {
                Thread.Sleep(1);
                Application.DoEvents();
            }

            // The setting is redisplayed whether the write succeeded or failed, because every path
            // updates its status.
            _mainWindow.DisplaySettingCurrentValue(_setting);
            return _writeResult;
        }

        /// <summary>
        /// Процедура записи значения настройки
        /// </summary>
        private void SetSettingValueProcedure(object sender, DoWorkEventArgs args)
        {
            // If the port cannot be opened, the attempt is only logged. _writeResult was already
            // set to false, so the caller receives a failure.
            if (!_com.IsOpen&&!TryOpenComPort())
            {
                _worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Не удалось установить значение настройки", true, "COM"));
                return;
            }

            try
            {
                //если это массив, вынесем его запись в отдельную процедуру
                if (_setting.Type == SettingValueType.Uint16ArrayType)
                {
                    var arraySetting = _setting as Uint16ArraySetting;
                    SetUint16ArraySettingValueProcedure(arraySetting);
                    return;
                }
                if (_setting.Type == SettingValueType.Uint8ArrayType)
                {
                    var arraySetting = _setting as Uint8ArraySetting;
                    SetUint8ArraySettingValueProcedure(arraySetting);
                    return;
                }
                //если это строка, вынесем её запись в отдельную процедуру
                if (_setting.Type == SettingValueType.StringType)
                {
                    var stringSetting = _setting as StringSetting;
                    SetStringSettingValueProcedure(stringSetting);
                    return;
                }

                // Scalar settings are sent as a single command built by the commands manager. The
                // array and string types return earlier because they are split into several
                // register writes.
                lock (_locker) //чтобы исключить одновременный запрос двух разных значений через Com-port. Если идет обмен, ждем
                {
                    ModbusRtuWriteCommand writeCommand = _writeCommandsManager.GetCommand(_setting, _valueForWrite, _slaveId);
                    var commandBytes = writeCommand.GetMessageBytes();
                    _com.Write(commandBytes, 0, commandBytes.Length);

                    _worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom,
                        writeCommand.GetMessageString(EncodingType.Hex, ""),
                        writeCommand.GetMessageString(EncodingType.Hex, " "),
                        string.Format("Запись в настройку {0} значения {1}",_setting.Name,GetStringValueForShowingInLog(_valueForWrite)), false, _com.PortName));

                    // Reply bytes accumulate across attempts, so a reply that arrives in pieces is
                    // validated again as a whole after each new piece.
                    var bytes = new Byte[0];
                    //делаем количество попыток оценки полученных данных, проверяя на новые поступления
                    for (int attempt = 0; attempt < ReadAttempts; attempt++)
                    {
                        Thread.Sleep(ReadTimeout);
                        if (_com.BytesToRead != 0)
                        {
                            //разрешаем COM-порту прочитать все, что прислал контроллер, в массив bytes
                            int readedBytesBefore = bytes.Length;
                            Array.Resize(ref bytes, bytes.Length + _com.BytesToRead);
                            Array.Resize(ref bytes, readedBytesBefore + _com.Read(bytes, readedBytesBefore, bytes.Length - readedBytesBefore));
                            
                            //Проверяем, нормальный ли пакет пришел, и нет ли в нем ошибки
                            string validationResult = writeCommand.ValidateAnswer(bytes);
                            // A rejected partial reply does not stop the loop. Later bytes may
                            // complete the frame, and the last validation message stays as the
                            // status.
                            if (string.IsNullOrEmpty(validationResult))
                            {
                                _setting.SetCurrentValue(_valueForWrite);
                                _setting.LastTimeUpdate = DateTime.Now;
                                _worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom,
                                    bytes.ConvertBytesIntoString("", EncodingType.Hex),
                                    bytes.ConvertBytesIntoString(" ", EncodingType.Hex),
                                    "Запись успешна", false, _com.PortName));
                                _setting.ValueStatus = "Ок";
                                _setting.ValueState = SettingValueState.Good;
                                _writeResult = true;
                                //попросим COM-порт очистить входной и выходной буфера
                                _com.DiscardInBuffer();
                                _com.DiscardOutBuffer();
                                return;
                            }
                            else
                            {
                                _setting.ValueStatus = validationResult;
                                _setting.ValueState = SettingValueState.Bad;
                            }
                        }
                    }
                    _writeResult = false;//если мы дошли до этого момента, контроллер не сказал ничего по делу, запись не прошла
                    _setting.ValueState = SettingValueState.Bad;
                    // An empty buffer after all attempts means no reply at all. This case gets its
                    // own status and is not logged as received data.
                    if (bytes.Length == 0)// если ничего не пришло за несколько попыток, скорее всего устройство не выбрано на плате где несколько устройств
                    {
                        _setting.ValueStatus = "Устройство не отвечает";
                    }
                    else
                    {
                        _worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom,
                            bytes.ConvertBytesIntoString("", EncodingType.Hex),
                            bytes.ConvertBytesIntoString(" ", EncodingType.Hex),
                            _setting.ValueStatus, true, _com.PortName));
                    }
                    // Waiting one more interval before discarding drops any reply bytes that
                    // arrive late, so they cannot mix into the next exchange.
                    Thread.Sleep(ReadTimeout);
                    //попросим COM-порт очистить входной и выходной буфера
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                }
            }
            catch (Exception ex)
            {
                _worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Ошибка записи значения настройки: " + ex.Message, true, "COM"));
                _worker.ReportProgress(0, new EventLogArguments(LogMessageType.Error, "Ошибка записи значения настройки: " + ex.Message));
                _setting.ValueStatus = "Ошибка";
                _setting.ValueState = SettingValueState.Bad;
            }
            finally
            {
                // This runs on every exit path, including success and exceptions, so the port
                // buffers are always cleared after an exchange as long as the port object exists.
                Thread.Sleep(ReadTimeout);
                if (_com != null)
                {
                    //попросим COM-порт очистить входной и выходной буфера
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                }

            }
        }

        /// <summary>
        /// Преобразовывает записываемое значение в строку. Например, двухбайтовое значение в 2 байта 0b0000101...для вывода в лог
        /// </summary>
        /// <param name="newValue"></param>
        private string GetStringValueForShowingInLog(Object newValue)
        {
            if (_setting.Type == SettingValueType.Bit8MaskType)
            {
                // Bitmask values are shown as zero-padded binary for the log. For example, 5 as a
                // byte becomes "0b00000101". The cast requires the boxed value to be exactly of
                // type byte or UInt16.
                return Convert.ToString((byte)newValue, 2).PadLeft(8, '0').Insert(0,"0b");
            }
            else if (_setting.Type == SettingValueType.Bit16MaskType)
            {
                return Convert.ToString((UInt16)newValue, 2).PadLeft(16, '0').Insert(0, "0b");
            }
            return newValue.ToString();
        }

        /// <summary>
        /// Процедура записи значения uint16-массива настройки
        /// </summary>
        private void SetUint16ArraySettingValueProcedure(Uint16ArraySetting arraySetting)
        {
            // This check repeats the caller's port check because the array procedures can run on
            // their own.
            if (!_com.IsOpen && !TryOpenComPort())
            {
                _worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Не удалось установить значение настройки", true, "COM"));
                return;
            }

            // This starts as true so that the first chunk is attempted. Each chunk's result then
            // decides whether the next one is sent.
            _writeResult = true;//запись продолжается, пока все части записываются успешно
            int fullPartsAmount = GetPartsAmount(arraySetting.Length, Array16Partition);
            int elementsAmountInLastPart = GetElementsAmountInLastPart(arraySetting.Length, Array16Partition);
            // The loop stops at the first chunk that fails. The whole-array value and the "Ок"
            // status are set only after every chunk has been confirmed.
            for (int i = 0; i < fullPartsAmount; i++)
            {
                if (!_writeResult) break;
                Thread.Sleep(ReadTimeout);
                // Only the last chunk can be short. For example, with a length of 10 and a
                // partition of 4, the chunks cover indexes 0..3, 4..7 and 8..9. The exact count
                // depends on the GetPartsAmount and GetElementsAmountInLastPart helpers.
                ushort partLength = (i == fullPartsAmount - 1) ? (ushort)elementsAmountInLastPart : (ushort)Array16Partition;
                ushort startIndex = (ushort)(i * Array16Partition);
                ushort stopIndex = (ushort)(i * Array16Partition + partLength - 1);
                _writeResult = SetPartOfArray16Setting(ref arraySetting, startIndex, stopIndex);
            }

            if (_writeResult)
            {
                arraySetting.SetCurrentValue(_valueForWrite);
                arraySetting.LastTimeUpdate = DateTime.Now;
                arraySetting.ValueState = SettingValueState.Good;
                arraySetting.ValueStatus = "Ок";
            }
        }

        /// <summary>
        /// Процедура записи значений uint16-массива настройки с startIndex по stopIndex
        /// </summary>
        /// <param name="arraySetting">Массив-настройка, для которой записываются значения</param>
        /// <param name="startIndex">Индекс первого элемента в группе</param>
        /// <param name="stopIndex">Индекс последнего элемента в группе</param>
        /// <returns>True - если все получилось, false - в случае ошибки</returns>
        private bool SetPartOfArray16Setting(ref Uint16ArraySetting arraySetting, ushort startIndex, ushort stopIndex)
        {
            if (!_com.IsOpen) return false;

            try
            {
                // The full requested array is indexed by absolute element position, so the stop
                // index must stay below its length.
                var valuesToWrite = (ushort[]) _valueForWrite;//все значения массива, который пользователь просил записать в массив

                lock (_locker) //чтобы исключить одновременный запрос двух разных значений через Com-port. Если идет обмен, ждем
                {
                    //настраиваем запись нескольких регистров без использования writeCommandsManager.GetCommand, потому что там код только для обработки подарка
                    var writeCommand = new WriteMultipleRegistersCommand(_slaveId, (ushort)(_setting.ModbusAddress + startIndex));
                    for (int i = startIndex; i <= stopIndex; i++)
                    {
                        writeCommand.AddValue(valuesToWrite[i]);
                    }
                    var commandBytes = writeCommand.GetMessageBytes();

                    _com.Write(commandBytes, 0, commandBytes.Length);

                    _worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom,
                        writeCommand.GetMessageString(EncodingType.Hex, ""),
                        writeCommand.GetMessageString(EncodingType.Hex, " "),
                        string.Format("Запись в настройку {0} значений {1}...{2}", _setting.Name, startIndex, stopIndex), false, _com.PortName));

                    var bytes = new Byte[0];
                    //делаем количество попыток оценки полученных данных, проверяя на новые поступления
                    for (int attempt = 0; attempt < ReadAttempts; attempt++)
                    {
                        Thread.Sleep(ReadTimeout);
                        if (_com.BytesToRead != 0)
                        {
                            //разрешаем COM-порту прочитать все, что прислал контроллер, в массив bytes
                            int readedBytesBefore = bytes.Length;
                            Array.Resize(ref bytes, bytes.Length + _com.BytesToRead);
                            Array.Resize(ref bytes, readedBytesBefore + _com.Read(bytes, readedBytesBefore, bytes.Length - readedBytesBefore));

                            //Проверяем, нормальный ли пакет пришел, и нет ли в нем ошибки
                            string validationResult = writeCommand.ValidateAnswer(bytes);
                            if (string.IsNullOrEmpty(validationResult))
                            {
                                // Each successful chunk already stores the full requested value
                                // and the "Ок" status, even though later chunks may still fail.
                                _setting.SetCurrentValue(_valueForWrite);
                                _setting.LastTimeUpdate = DateTime.Now;
                                _worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom,
                                    bytes.ConvertBytesIntoString("", EncodingType.Hex),
                                    bytes.ConvertBytesIntoString(" ", EncodingType.Hex),
                                    "Запись успешна", false, _com.PortName));
                                _setting.ValueStatus = "Ок";
                                _setting.ValueState = SettingValueState.Good;
                                _writeResult = true;
                                //попросим COM-порт очистить входной и выходной буфера
                                _com.DiscardInBuffer();
                                _com.DiscardOutBuffer();
                                return true;
                            }
                            else
                            {
                                _setting.ValueStatus = validationResult;
                                _setting.ValueState = SettingValueState.Bad;
                            }
                        }
                    }
                    _writeResult = false;//если мы дошли до этого момента, контроллер не сказал ничего по делу, запись не прошла
                    _setting.ValueState = SettingValueState.Bad;
                    if (bytes.Length == 0)// если ничего не пришло за несколько попыток, скорее всего устройство не выбрано на плате где несколько устройств
                    {
                        _setting.ValueStatus = "Устройство не отвечает";
                    }
                    else
                    {
                        _worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom,
                            bytes.ConvertBytesIntoString("", EncodingType.Hex),
                            bytes.ConvertBytesIntoString(" ", EncodingType.Hex),
                            _setting.ValueStatus, true, _com.PortName));
                    }
                    Thread.Sleep(ReadTimeout);
                    //попросим COM-порт очистить входной и выходной буфера
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                    return false;
                }
            }
            catch (Exception ex)
            {
                _worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Ошибка записи значения настройки: " + ex.Message, true, "COM"));
                _worker.ReportProgress(0, new EventLogArguments(LogMessageType.Error, "Ошибка записи значения настройки - части массива: " + ex.Message));
                _setting.ValueStatus = "Ошибка";
                _setting.ValueState = SettingValueState.Bad;
            }
            finally
            {
                Thread.Sleep(ReadTimeout);
                if (_com != null)
                {
                    //попросим COM-порт очистить входной и выходной буфера
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                }

            }
            // This is reached only after an exception, so a failed chunk always reports false.
            return false;
        }

        /// <summary>
        /// Процедура записи значения uint8-массива настройки
        /// </summary>
        private void SetUint8ArraySettingValueProcedure(Uint8ArraySetting arraySetting)
        {
            if (!_com.IsOpen && !TryOpenComPort())
            {
                _worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Не удалось установить значение настройки", true, "COM"));
                return;
            }

            _writeResult = true;//запись продолжается, пока все части записываются успешно
            int fullPartsAmount = GetPartsAmount(arraySetting.Length, Array8Partition);
            int elementsAmountInLastPart = GetElementsAmountInLastPart(arraySetting.Length, Array8Partition);
            // Same chunking as for uint16 arrays, with the partition counted in bytes rather than
            // registers.
            for (int i = 0; i < fullPartsAmount; i++)
            {
                if (!_writeResult) break;
                Thread.Sleep(ReadTimeout);
                ushort partLength = (i == fullPartsAmount - 1) ? (ushort)elementsAmountInLastPart : (ushort)Array8Partition;
                ushort startIndex = (ushort)(i * Array8Partition);
                ushort stopIndex = (ushort)(i * Array8Partition + partLength - 1);
                _writeResult = SetPartOfArray8Setting(ref arraySetting, startIndex, stopIndex);
            }

            if (_writeResult)
            {
                arraySetting.SetCurrentValue(_valueForWrite);
                arraySetting.LastTimeUpdate = DateTime.Now;
                arraySetting.ValueState = SettingValueState.Good;
                arraySetting.ValueStatus = "Ок";
            }
        }

        /// <summary>
        /// Процедура записи значений uint8-массива настройки с startIndex по stopIndex
        /// </summary>
        /// <param name="arraySetting">Массив-настройка, для которой записываются значения</param>
        /// <param name="startIndex">Индекс первого элемента в группе</param>
        /// <param name="stopIndex">Индекс последнего элемента в группе</param>
        /// <returns>True - если все получилось, false - в случае ошибки</returns>
        private bool SetPartOfArray8Setting(ref Uint8ArraySetting arraySetting, ushort startIndex, ushort stopIndex)
        {
            if (!_com.IsOpen) return false;

            try
            {
                var valuesToWrite = (byte[]) _valueForWrite;//все значения массива, который пользователь просил записать в массив

                lock (_locker) //чтобы исключить одновременный запрос двух разных значений через Com-port. Если идет обмен, ждем
                {
                    //настраиваем запись нескольких регистров без использования writeCommandsManager.GetCommand, потому что там код только для обработки подарка
                    var firstMBRegister = startIndex/2;
                    var lastMBRegister = stopIndex/2;
                    var registersToWrite = new ushort[lastMBRegister-firstMBRegister+1];
                    for (int i = startIndex; i <= stopIndex; i++)
                    {
                        // Registers are indexed relative to the chunk, so the index is reduced
                        // modulo the partition size before halving. For example, with a partition
                        // of 8, byte 10 maps to 10 % 8 / 2 = 1, the second register of the second
                        // chunk. This holds only while the partition is even and every chunk
                        // starts on a multiple of it.
                        var mbRegisterIndex = i%Array8Partition/2; //индекс даты в массиве modbus-регистров
                        if (i.IsEven())
                            registersToWrite[mbRegisterIndex] = registersToWrite[mbRegisterIndex].SetLoByte(valuesToWrite[i]);
                        else registersToWrite[mbRegisterIndex] = registersToWrite[mbRegisterIndex].SetHiByte(valuesToWrite[i]);
                    }
                    // The start register is the base address plus half of the byte offset, because
                    // two array bytes share one register.
                    var writeCommand = new WriteMultipleRegistersCommand(_slaveId, (ushort)(_setting.ModbusAddress + firstMBRegister));
                    for (int i = 0; i < registersToWrite.Length; i++)
                    {
                        writeCommand.AddValue(registersToWrite[i]);
                    }
                    var commandBytes = writeCommand.GetMessageBytes();

                    _com.Write(commandBytes, 0, commandBytes.Length);

                    _worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom,
                        writeCommand.GetMessageString(EncodingType.Hex, ""),
                        writeCommand.GetMessageString(EncodingType.Hex, " "),
                        string.Format("Запись в настройку {0} значений {1}...{2}", _setting.Name, startIndex, stopIndex), false, _com.PortName));

                    var bytes = new Byte[0];
                    //делаем несколько попыток оценки полученных данных, проверяя на новые поступления
                    for (int attempt = 0; attempt < ReadAttempts; attempt++)
                    {
                        Thread.Sleep(ReadTimeout);
                        if (_com.BytesToRead != 0)
                        {
                            //разрешаем COM-порту прочитать все, что прислал контроллер, в массив bytes
                            int readedBytesBefore = bytes.Length;
                            Array.Resize(ref bytes, bytes.Length + _com.BytesToRead);
                            Array.Resize(ref bytes, readedBytesBefore + _com.Read(bytes, readedBytesBefore, bytes.Length - readedBytesBefore));

                            //Проверяем, нормальный ли пакет пришел, и нет ли в нем ошибки
                            string validationResult = writeCommand.ValidateAnswer(bytes);
                            if (string.IsNullOrEmpty(validationResult))
                            {
                                _setting.SetCurrentValue(_valueForWrite);
                                _setting.LastTimeUpdate = DateTime.Now;
                                _worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom,
                                    bytes.ConvertBytesIntoString("", EncodingType.Hex),
                                    bytes.ConvertBytesIntoString(" ", EncodingType.Hex),
                                    "Запись успешна", false, _com.PortName));
                                _setting.ValueStatus = "Ок";
                                _setting.ValueState = SettingValueState.Good;
                                _writeResult = true;
                                //попросим COM-порт очистить входной и выходной буфера
                                _com.DiscardInBuffer();
                                _com.DiscardOutBuffer();
                                return true;
                            }
                            else
                            {
                                _setting.ValueStatus = validationResult;
                                _setting.ValueState = SettingValueState.Bad;
                            }
                        }
                    }
                    _writeResult = false;//если мы дошли до этого момента, контроллер не сказал ничего по делу, запись не прошла
                    _setting.ValueState = SettingValueState.Bad;
                    if (bytes.Length == 0)// если ничего не пришло за несколько попыток, скорее всего устройство не выбрано на плате где несколько устройств
                    {
                        _setting.ValueStatus = "Устройство не отвечает";
                    }
                    else
                    {
                        _worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom,
                            bytes.ConvertBytesIntoString("", EncodingType.Hex),
                            bytes.ConvertBytesIntoString(" ", EncodingType.Hex),
                            _setting.ValueStatus, true, _com.PortName));
                    }
                    Thread.Sleep(ReadTimeout);
                    //попросим COM-порт очистить входной и выходной буфера
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                    return false;
                }
            }
            catch (Exception ex)
            {
                _worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Ошибка записи значения настройки: " + ex.Message, true, "COM"));
                _worker.ReportProgress(0, new EventLogArguments(LogMessageType.Error, "Ошибка записи значения настройки - части массива: " + ex.Message));
                _setting.ValueStatus = "Ошибка";
                _setting.ValueState = SettingValueState.Bad;
            }
            finally
            {
                Thread.Sleep(ReadTimeout);
                if (_com != null)
                {
                    //попросим COM-порт очистить входной и выходной буфера
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                }

            }
            return false;
        }

        /// <summary>
        /// Процедура записи значения строковой настройки
        /// </summary>
        private void SetStringSettingValueProcedure(StringSetting stringSetting)
        {
            if (!_com.IsOpen && !TryOpenComPort())
            {
                _worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Не удалось установить значение настройки", true, "COM"));
                return;
            }

            _writeResult = true;//запись продолжается, пока все части записываются успешно

            //Добавляем к строке терминальный ноль
            byte[] bytesToWrite = Encoding.GetEncoding(1251).GetBytes(_valueForWrite.ToString());
            Array.Resize(ref bytesToWrite, bytesToWrite.Length + 1);//добавляем к строке терминальный ноль
            bytesToWrite[bytesToWrite.Length - 1] = 0;
            _valueForWrite = bytesToWrite;

            int fullPartsAmount = GetPartsAmount(bytesToWrite.Length, StringPartition);
            int elementsAmountInLastPart = GetElementsAmountInLastPart(bytesToWrite.Length, StringPartition);
            // Each chunk is written only while every earlier chunk succeeded, so a failure stops
            // the loop and leaves the device partly updated.
            for (int i = 0; i < fullPartsAmount; i++)
            {
                if (!_writeResult) break;
                Thread.Sleep(ReadTimeout);
                ushort partLength = (i == fullPartsAmount - 1) ? (ushort)elementsAmountInLastPart : (ushort)StringPartition;
                ushort startIndex = (ushort)(i * StringPartition);
                ushort stopIndex = (ushort)(i * StringPartition + partLength - 1); 
                bool hasNullSymbol;
                _writeResult = SetPartOfStringSetting(ref stringSetting, startIndex, stopIndex, out hasNullSymbol);
            }

            if (_writeResult)
            {
                stringSetting.SetCurrentValue(_valueForWrite);
                stringSetting.LastTimeUpdate = DateTime.Now;
                stringSetting.ValueState = SettingValueState.Good;
                stringSetting.ValueStatus = "Ок";
            }
        }

        /// <summary>
        /// Процедура записи значений строковой настройки с startIndex по stopIndex
        /// </summary>
        /// <param name="stringSetting">Строковая настройка, для которой записываются значения</param>
        /// <param name="startIndex">Индекс первого узнаваемого символа в группе</param>
        /// <param name="stopIndex">Индекс последнего узнаваемого символа в группе</param>
        /// <param name="hasNullSymbol">Зкончилась ли группа нулевым символом</param>
        /// <returns>True - если все получилось, false - в случае ошибки</returns>
        private bool SetPartOfStringSetting(ref StringSetting stringSetting, ushort startIndex, ushort stopIndex, out bool hasNullSymbol)
        {
            // The out flag is always left as false here and the caller does not read it.
            hasNullSymbol = false;//по умолчанию группа не заканчивается нулем
            bool writeResult = false;
            if (!_com.IsOpen) return false;

            try
            {
                var valuesToWrite = (byte[]) _valueForWrite; //все значения массива, который пользователь просил записать в строку

                lock (_locker)
                    //чтобы исключить одновременный запрос двух разных значений через Com-port. Если идет обмен, ждем
                {
                    //настраиваем запись нескольких регистров без использования writeCommandsManager.GetCommand, потому что там код только для обработки подарка
                    var firstMBRegister = startIndex/2;
                    var lastMBRegister = stopIndex/2;
                    var registersToWrite = new ushort[lastMBRegister - firstMBRegister + 1];
                    for (int i = startIndex; i <= stopIndex; i++)
                    {
                        // This uses the same chunk-relative mapping as the byte-array path. Byte i
                        // goes to register (i % StringPartition) / 2, an even index fills the low
                        // byte and an odd index fills the high byte. For example, the two bytes
                        // "AB" pack into a single register with 'A' in the low byte.
                        var mbRegisterIndex = i%StringPartition/2; //индекс даты в массиве modbus-регистров
                        if (i.IsEven())
                            registersToWrite[mbRegisterIndex] = registersToWrite[mbRegisterIndex].SetLoByte(valuesToWrite[i]);
                        else registersToWrite[mbRegisterIndex] = registersToWrite[mbRegisterIndex].SetHiByte(valuesToWrite[i]);
                    }
                    var writeCommand = new WriteMultipleRegistersCommand(_slaveId, (ushort)(_setting.ModbusAddress + firstMBRegister));
                    for (int i = 0; i < registersToWrite.Length; i++)
                    {
                        writeCommand.AddValue(registersToWrite[i]);
                    }
                    var commandBytes = writeCommand.GetMessageBytes();

                    _com.Write(commandBytes, 0, commandBytes.Length);

                    _worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom,
                        writeCommand.GetMessageString(EncodingType.Hex, ""),
                        writeCommand.GetMessageString(EncodingType.Hex, " "),
                        string.Format("Запись в настройку {0} значений {1}...{2}", _setting.Name, startIndex, stopIndex), false,
                        _com.PortName));

                    var bytes = new Byte[0];
                    //делаем несколько попыток оценки полученных данных, проверяя на новые поступления
                    for (int attempt = 0; attempt < ReadAttempts; attempt++)
                    {
                        Thread.Sleep(ReadTimeout);
                        if (_com.BytesToRead != 0)
                        {
                            //разрешаем COM-порту прочитать все, что прислал контроллер, в массив bytes
                            int readedBytesBefore = bytes.Length;
                            Array.Resize(ref bytes, bytes.Length + _com.BytesToRead);
                            Array.Resize(ref bytes, readedBytesBefore + _com.Read(bytes, readedBytesBefore, bytes.Length - readedBytesBefore));

                            //Проверяем, нормальный ли пакет пришел, и нет ли в нем ошибки
                            string validationResult = writeCommand.ValidateAnswer(bytes);
                            if (string.IsNullOrEmpty(validationResult))
                            {
                                _setting.SetCurrentValue(_valueForWrite);
                                _setting.LastTimeUpdate = DateTime.Now;
                                _worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom,
                                    bytes.ConvertBytesIntoString("", EncodingType.Hex),
                                    bytes.ConvertBytesIntoString(" ", EncodingType.Hex),
                                    "Запись успешна", false, _com.PortName));
                                _setting.ValueStatus = "Ок";
                                _setting.ValueState = SettingValueState.Good;
                                writeResult = true;
                                //попросим COM-порт очистить входной и выходной буфера
                                _com.DiscardInBuffer();
                                _com.DiscardOutBuffer();
                                return true;
                            }
                            else
                            {
                                _setting.ValueStatus = validationResult;
                                _setting.ValueState = SettingValueState.Bad;
                            }
                        }
                    }
                    // This point is reached only when no reply validated within the attempts, so
                    // the chunk reports failure.
                    writeResult = false;
                    //если мы дошли до этого момента, контроллер не сказал ничего по делу, запись не прошла
                    _setting.ValueState = SettingValueState.Bad;
                    if (bytes.Length == 0)
                        // если ничего не пришло за несколько попыток, скорее всего устройство не выбрано на плате где несколько устройств
                    {
                        _setting.ValueStatus = "Устройство не отвечает";
                    }
                    else
                    {
                        _worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom,
                            bytes.ConvertBytesIntoString("", EncodingType.Hex),
                            bytes.ConvertBytesIntoString(" ", EncodingType.Hex),
                            _setting.ValueStatus, true, _com.PortName));
                    }
                    Thread.Sleep(ReadTimeout);
                    //попросим COM-порт очистить входной и выходной буфера
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                    return writeResult;
                }
            }
            catch (Exception ex)
            {
                _worker.ReportProgress(1,
                    new ComLogArguments(LogEntryType.Message, "", "",
                        "Ошибка записи значения настройки: " + ex.Message, true, "COM"));
                _worker.ReportProgress(0,
                    new EventLogArguments(LogMessageType.Error,
                        "Ошибка записи значения настройки - части строки: " + ex.Message));
                _setting.ValueStatus = "Ошибка";
                _setting.ValueState = SettingValueState.Bad;
            }
            finally
            {
                Thread.Sleep(ReadTimeout);
                if (_com != null)
                {
                    //попросим COM-порт очистить входной и выходной буфера
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                }
            }
            // This is reached only after an exception, where writeResult is still false.
            return writeResult;
        }
    }
}
