/*
 * Restores a device's settings to their default values over a serial Modbus RTU link, running the
 * exchange on a background worker. PerformRestore starts a BackgroundWorker on
 * RestoreDefaultsProcedure and pumps the UI message loop until it finishes, so the caller returns
 * only when the run is over. The procedure walks the setting list and calls
 * RestoreSingleSettingDefaultValue for each setting. That method sends scalar settings as one
 * command from WriteCommandsManager, and splits WORD arrays, BYTE arrays and strings into parts
 * sent as write-multiple-registers commands. After each request the port is polled up to
 * ReadAttempts times, ReadTimeout apart, until the accumulated answer validates. Worker code
 * reports through numbered ReportProgress codes that ReportProgressProcedure routes to the main
 * window or the auxiliary form, and Cancel stops the run by clearing _doWork.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using ModbusRtuDriver.CommandTypes;
using ConfiguratorXmlData;
using ModbusRtuDriver;

namespace SettingsValuesExchange
{
    /// <summary>
    /// Оболочка процесса восстановления значений настроек устройства по умолчанию
    /// </summary>
    public class RestoreDefaultsEntity : BaseExchangeEntity
    {
        /// <summary>
        /// Список настроек, подлежащих восстановлению значений по умолчанию
        /// </summary>
        List<Setting> _lstSettings;

        /// <summary>
        /// Builds the request for scalar settings only; array and string settings bypass it and
        /// build their own register commands part by part.
        /// </summary>
        private readonly WriteCommandsManager _writeCommandsManager;

        //Непосредственно вспомогательная форма
        readonly IAuxForm _serviceForm;

        /// <summary>
        /// Set true by PerformRestore and false by Cancel, and read by the worker at loop
        /// boundaries. Clearing it stops the run at the next check, but a part write already in
        /// progress still sends its request and waits out its reply attempts.
        /// </summary>
        private bool _doWork;

        /// <summary>
        /// Counts settings, not Modbus requests: a scalar adds one on a validated reply, and an
        /// array or string adds one only after every one of its parts has succeeded. It is reset at
        /// the start of each run and exposed through SuccessfulWritesCount.
        /// </summary>
        private int _successfulWritesCounter = 0;

        /// <summary>
        /// Keeps the caller's list object itself, so settings added to it before the run starts are
        /// also restored. The port, main window and slave id are passed on to the base class, which
        /// the methods below read as _com, _mainWindow and _slaveId.
        /// </summary>
        public RestoreDefaultsEntity(
            SerialPort com,
            IMainWindowInterface mainForm,
            IAuxForm serviceForm,
            byte slaveId,
             List<Setting> lstSettings
            )
            :
            base(com, mainForm, slaveId)
        {
            this._lstSettings = lstSettings;
            this._serviceForm= serviceForm;
            _writeCommandsManager = new WriteCommandsManager();
        }

        /// <summary>
        /// Процедура собственно восстановления значений настроек по умолчанию
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void RestoreDefaultsProcedure(object sender, DoWorkEventArgs args)
        {
            // Reset so that SuccessfulWritesCount describes only this run when PerformRestore
            // returns.
            _successfulWritesCounter = 0;

            // The port is opened only if it is closed. If opening fails, one error line goes to
            // the COM log and the run ends before any setting is touched; this return is outside
            // the try, so the buffer flush in the finally block does not run.
            if (!_com.IsOpen && !TryOpenComPort())
            {
                _worker.ReportProgress(1,
                    new ComLogArguments(
                        LogEntryType.Message,
                        "",
                        "",
                        "Не удалось восстановить умолчания",
                        true,
                        "COM"
                        )
                    );

                
                return;
            }

            // An exception anywhere in the loop ends the whole run with one generic COM log
            // message, so the remaining settings are not attempted.
            // RestoreSingleSettingDefaultValue catches its own errors, so this path is for
            // failures outside it, such as in the progress or display calls.
            try
            {
                // _locker is held for the whole list. The part methods lock the same object again
                // on this same thread, which works because C# lock is reentrant for the thread
                // that owns it.
                lock (_locker)
                {
                    for (int i = 0; i < _lstSettings.Count; i++)
                    {
                        //Прерывание процесса
                        if (!_doWork)
                            return;

                        // False covers cancellation, no reply, a reply that never validated, and
                        // an exception inside the write.
                        bool restored = RestoreSingleSettingDefaultValue(_lstSettings[i]);

                        if (!restored)
                        {
                            // Code 4 sends the setting's ValueStatus text to the auxiliary form's
                            // log. If the write was skipped by cancellation before any exchange,
                            // this is whatever status the setting already held.
                            _worker.ReportProgress(4, _lstSettings[i].ValueStatus); //Обновление статуса операции
                        }


                        //Обновление индикатора выполнения процедуры
                        _worker.ReportProgress(3);

                        //Обновление значения настройки в интерфейсе
                        _mainWindow.DisplaySettingCurrentValue(_lstSettings[i]);

                        //Прерывание процесса
                        if (!_doWork)
                            break;


                        // Pause between settings. _doWork is checked before and after it, so a
                        // cancel during the pause does not start another setting.
                        Thread.Sleep(ReadTimeout);

                        //Прерывание процесса
                        if (!_doWork)
                            break;
                    }
                }

            }
            catch
            {
                // Code 1 routes the text to the main window's COM log, where true marks it as an
                // error.
                _worker.ReportProgress(1,
                    new ComLogArguments(
                        LogEntryType.Message,
                        "",
                        "",
                        "Ошибка восстановления умолчаний",
                        true,
                        "COM"
                        )
                    );
            }
            finally
            {
                // Runs after the loop ends normally, breaks, returns on cancel or throws, so no
                // leftover bytes reach the next exchange on this port.
                if (_com != null)
                {
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                }
            }
        }

        /// <summary>
        /// Восстановление значения по умолчанию одной настройки
        /// </summary>
        /// <param name="setting">Настройка для запроса </param>
        /// <returns>Был ли получен ответ на инициацию записи</returns>
        private bool RestoreSingleSettingDefaultValue(Setting setting)
        {
            //Прерывание процесса
            if (!_doWork)
                return false;

            // Stays false on every path except a validated scalar reply; the array and string
            // branches return their own results directly.
            bool success = false;

            try {

                // For date types whose default kind is neither Current nor Selected, this is null
                // and is passed on unchanged.
                object defaultValue = GetDefaultValue(setting);

                ModbusRtuWriteCommand writeCommand;
                byte[] cmd, ans;

                //Если это массив WORD'ов
                if (setting.Type == SettingValueType.Uint16ArrayType)
                {
                    // Arrays and strings leave here before any scalar command is built, and each
                    // does its own counting. Convert.ToUInt16 throws for a default outside
                    // 0..65535, which lands in the catch below and marks the setting "Ошибка".
                    var arraySetting = setting as Uint16ArraySetting;

                    // The array is filled with one value: every element gets this same default.
                    return RestoreUint16ArraySettingValueProcedure(arraySetting, Convert.ToUInt16(defaultValue));
                }

                //Если это массив BYTE'ов
                if (setting.Type == SettingValueType.Uint8ArrayType)
                {
                    var arraySetting = setting as Uint8ArraySetting;

                    // Convert.ToByte accepts only 0..255; anything else throws into the catch
                    // below.
                    return RestoreUint8ArraySettingValueProcedure(arraySetting, Convert.ToByte(defaultValue));
                }

                //Если это строка
                if (setting.Type == SettingValueType.StringType)
                {
                    var stringSetting = setting as StringSetting;

                    // The string branch encodes the text itself and writes it as registers, so the
                    // scalar command path is never used for strings.
                    return RestoreStringSettingValueProcedure(stringSetting, defaultValue.ToString());
                }

                // Scalar path: the manager picks the command for the setting's type, value and
                // slave address. The same object later validates the reply.
                writeCommand = _writeCommandsManager.GetCommand(setting, defaultValue, _slaveId);

                //Команда запроса
                cmd = writeCommand.GetMessageBytes();
                // The request is written before it is logged. The log entry carries the request as
                // both hex and space-separated decimal.
                _com.Write(cmd, 0, cmd.Length);

                _worker.ReportProgress(1,
                    new ComLogArguments(
                        LogEntryType.WriteIntoCom,
                        writeCommand.GetMessageString(EncodingType.Hex, ""),
                        writeCommand.GetMessageString(EncodingType.Dec, " "),
                        String.Format("Востановление значения по умолчанию настройки \"{0}\": {1}",
                            setting.Name, defaultValue),
                        false,
                        _com.PortName
                        )
                    );



                // ans accumulates across attempts, so a reply that arrives in pieces is validated
                // again as a whole each time more bytes come in.
                ans = new byte[0];
                //Выполнение указанного числа попыток получения ответа
                for (int i = 0; i < ReadAttempts; i++)
                {
                    //Прерывание процесса
                    if (!_doWork)
                        return false;

                    /*
                     * Фактор недетерменированности временм ожидания получения данных от устройства 
                     * не позволяет использовать обработчик события DataReceived. 
                     * Поэтому используется данный подход. Минус - разрывы в данных из-за того, что 
                     * посылка может прийти не полностью к моменту выхода из метода ожидания. Плюс - 
                     * работа на низшем, нежели через события, уровне, более детерминированная.
                     */

                    //Ожидание получения данных
                    Thread.Sleep(ReadTimeout);

                    //Если есть байты для чтения - считать их
                    if (_com.BytesToRead != 0)
                    {
                        int len = ans.Length;
                        // Read takes only the space just added; bytes that arrive after the count
                        // was taken are picked up on the next attempt.
                        Array.Resize(ref ans, ans.Length + _com.BytesToRead);
                        // Example: with 3 bytes already held and 5 reported as available, the
                        // buffer grows to 8. If Read returns 4, it is cut back to 7, so no
                        // unfilled zeros reach ValidateAnswer.
                        Array.Resize(ref ans, len + _com.Read(ans, len, ans.Length - len));

                        //Валидация
                        var outputMessage = writeCommand.ValidateAnswer(ans);
                        // A null or empty message means the reply is valid. Any other text is the
                        // reason it is not, and the loop keeps waiting and appending bytes until a
                        // later attempt validates or the attempts run out.
                        if (String.IsNullOrEmpty(outputMessage))
                        {
                            //Успех!
                            setting.SetCurrentValue(defaultValue);

                            // The local value is updated only after the device confirmed the
                            // write, so the UI shows the default only for settings that were
                            // actually written.
                            _worker.ReportProgress(1,
                            new ComLogArguments(
                                LogEntryType.ReadFromCom,
                                ans.ConvertBytesIntoString("", EncodingType.Hex),
                                ans.ConvertBytesIntoString(" ", EncodingType.Dec),
                                ("Запись значения по умолчанию успешна"),
                                false,
                                _com.PortName
                                )
                            );
                            setting.ValueStatus = "Ок";
                            setting.ValueState = SettingValueState.Good;

                            success = true;

                            // Counted here only for scalar settings; array and string procedures
                            // count their own successes.
                            _successfulWritesCounter++;

                            // The success path returns at once, skipping the pause and buffer
                            // flush that follow a failure.
                            return success;
                        }
                        else
                        {
                            // The last validation message is kept so that, if all attempts fail,
                            // it becomes the reason in the failure log and on the auxiliary form.
                            setting.ValueStatus = outputMessage;
                            setting.ValueState = SettingValueState.Bad;
                        }
                    }
                }

                // Reached after ReadAttempts waits with no valid answer.
                success = false;

                setting.ValueState = SettingValueState.Bad;
                // Silence and a bad reply are reported differently. "Устройство не отвечает" is
                // set only when not a single byte arrived. Otherwise the collected bytes are
                // logged as an error along with the last validation message.
                if (ans.Length == 0)
                {
                    setting.ValueStatus = "Устройство не отвечает";
                    
                }
                else
                {
                    _worker.ReportProgress(1,
                            new ComLogArguments(
                                LogEntryType.ReadFromCom,
                                ans.ConvertBytesIntoString("", EncodingType.Hex),
                                ans.ConvertBytesIntoString(" ", EncodingType.Dec),
                                setting.ValueStatus,
                                true,
                                _com.PortName
                                )
                            );
                }


                // Waits once more and then discards both buffers, so late bytes of this failed
                // exchange are not read as the start of the next reply.
                Thread.Sleep(ReadTimeout);
                _com.DiscardInBuffer();
                _com.DiscardOutBuffer();

                
            }
            catch (Exception)
            {
                // Covers conversion and unboxing failures, port errors, and exceptions from the
                // array and string procedures that happen outside their per-part handlers, such as
                // while opening the port or partitioning. The setting is marked "Ошибка" and the
                // run moves on to the next setting.
                _worker.ReportProgress(1,
                    new ComLogArguments(
                    LogEntryType.Message, "", "",
                    "Ошибка восстановления умолчания настройки \"" + setting.Name + "\"", true, "COM")
                );

                setting.ValueStatus = "Ошибка";
                setting.ValueState = SettingValueState.Bad;

                return false;
            }

            return success;
        }

        /// <summary>
        /// Запуск процедуры восстановления значений по умолчанию
        /// </summary>
        public void PerformRestore()
        {
            // Must be set before the worker starts, or the procedure stops at its first check. It
            // also undoes a Cancel from a previous run.
            _doWork = true;

            // A new worker is created on each call. Cancellation in this class goes through
            // _doWork, not CancelAsync.
            _worker = new BackgroundWorker()
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };

            // Every ReportProgress call made by the worker methods reaches ReportProgressProcedure
            // through this event.
            _worker.DoWork += RestoreDefaultsProcedure;
            _worker.ProgressChanged += ReportProgressProcedure;
            _worker.RunWorkerAsync();

            // Blocks the caller until the worker ends while pumping window messages, so progress
            // events are processed and a Cancel button can still be clicked. When this method
            // returns, SuccessfulWritesCount is final.
            while (_worker.IsBusy)
            {
                Thread.Sleep(1);
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Прерывание процесса восстановления
        /// </summary>
        public void Cancel()
        {
            // Takes effect only at the next _doWork check, so a request already on the line is
            // still answered or timed out first.
            _doWork = false;
        }

        /// <summary>
        /// Количесвто успешных записей
        /// </summary>
        public int SuccessfulWritesCount { get { return _successfulWritesCounter; } }

        /// <summary>
        /// Получение значения по умолчанию настройки
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        object GetDefaultValue(Setting setting )
        {
            // Date-time defaults are built from the setting's default kind: Current uses the local
            // clock at the moment this setting is reached, and Selected uses the stored default
            // date.
            if (setting.Type == SettingValueType.DateTimeType)
            {
                var dateTimeSetting = setting as DateTimeSetting;

                var dateDefaultValueType = dateTimeSetting.DefaultValueType;

                if (dateDefaultValueType == DateTimeDefaultValueType.Current)
                {
                    return new TorrelorNexusDateTime(DateTime.Now);
                }
                else if (dateDefaultValueType == DateTimeDefaultValueType.Selected)
                {
                    return new TorrelorNexusDateTime(dateTimeSetting.DefaulDateTimeValue);
                }
                else
                {
                    // Any other default kind yields null, which is then handed on to the command
                    // manager as the value.
                    return null;
                }
            }
            else if (setting.Type == SettingValueType.UnixTimestamp)
            {
                var dateTimeSetting = setting as UnixTimestampSetting;

                var dateDefaultValueType = dateTimeSetting.DefaultValueType;

                // DateTime subtraction ignores Kind, so the chosen local time is counted from
                // midnight of 1 Jan 1970 with no time-zone offset. For example, a selected default
                // of 1970-01-02 00:00 gives 86400.0 as a double.
                var unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);

                if (dateDefaultValueType == DateTimeDefaultValueType.Current)
                {
                    var date = DateTime.Now;

                    return (date - unixEpoch).TotalSeconds;
                }
                else if (dateDefaultValueType == DateTimeDefaultValueType.Selected)
                {

                    var date = dateTimeSetting.DefaulDateTimeValue;

                    return (date - unixEpoch).TotalSeconds;
                }
                else
                {
                    return null;
                }
            }
            else if (setting.Type == SettingValueType.Sint8Type)
            {
                // Signed defaults are sent as the unsigned type of the same width with the same
                // bits, for example -1 as 255 or a short -2 as 65534. The unboxing casts require
                // DefaultValue to be boxed as exactly that signed type; otherwise
                // InvalidCastException reaches the caller's catch.
                return (byte) (sbyte) setting.DefaultValue;
            }
            else if (setting.Type == SettingValueType.Sint16Type)
            {
                return (ushort) (short) setting.DefaultValue;
            }
            else if (setting.Type == SettingValueType.Sint32Type)
            {
                return (uint) (int) setting.DefaultValue;
            }
            else if (setting.Type == SettingValueType.Sint64Type)
            {
                return (ulong) (long) setting.DefaultValue;
            }
            else
            {
                // All other types return the stored default as is; array and string callers then
                // convert it themselves.
                return setting.DefaultValue;
            }
        }

        /// <summary>
        /// Progress codes: 0 goes to the main event log, 1 to the COM log, 2 shows a setting's
        /// current value, 3 steps the auxiliary progress bar and 4 adds text to the auxiliary log.
        /// Other codes, and payloads of the wrong type for codes 0 to 2, are ignored.
        /// </summary>
        protected void ReportProgressProcedure(object sender, ProgressChangedEventArgs args)
        {
            if (args.ProgressPercentage == 0)
            {
                var messageArgs = args.UserState as EventLogArguments;

                if (messageArgs != null)
                    _mainWindow.AddMessageIntoLog(messageArgs.Message, messageArgs.MessageType);
            }
            else if (args.ProgressPercentage == 1)
            {
                var comArgs = args.UserState as ComLogArguments;

                if (comArgs != null)
                    _mainWindow.AddMessageIntoComLog(
                        comArgs.OperationType,
                        comArgs.HexBytes,
                        comArgs.AsciiBytes,
                        comArgs.Info,
                        comArgs.IsError,
                        comArgs.PortName
                    );
            }
            else if (args.ProgressPercentage == 2)
            {
                var setting = args.UserState as Setting;

                if (setting != null)
                    _mainWindow.DisplaySettingCurrentValue(setting);
            }
            else if (args.ProgressPercentage == 3)
            {
                // The auxiliary form is optional: when it is null, codes 3 and 4 have no effect.
                if (_serviceForm != null)
                    _serviceForm.PerformProgressBarStep();
            }
            else if (args.ProgressPercentage == 4)
            {
                // Requires a non-null payload, since ToString is called on it directly.
                if (_serviceForm != null)
                    _serviceForm.AddMessageIntoLog(args.UserState.ToString());
            }
        }

        /// <summary>
        /// Процедура записи значения настройки массива WORD'ов
        /// </summary>
        /// <param name="value">Загружаемое значение</param>
        private bool RestoreUint16ArraySettingValueProcedure(Uint16ArraySetting arraySetting, ushort defaultValue)
        {
            // Opens the port if needed. If opening fails, the array is left unwritten and the
            // caller reports the failure with its status.
            if (!_com.IsOpen && !TryOpenComPort())
            {
                _worker.ReportProgress(1,
                    new ComLogArguments(
                        LogEntryType.Message,
                        "",
                        "",
                        "Не удалось восстановить значение настройки",
                        true,
                        "COM"
                        )
                    );
                return false;
            }

                //Попытка записи нового значения
                bool successAll = true;
                // The loop treats the first value as the number of parts and the second as the
                // size of the final part; every other part has Array16Partition elements. For
                // example, with a partition of 120 and results 3 and 60, the parts cover elements
                // 0..119, 120..239 and 240..299.
                int arraysPartsCount = GetPartsAmount(arraySetting.Length, Array16Partition);
                int elementsInLastPart = GetElementsAmountInLastPart(arraySetting.Length, Array16Partition);

                for (int i = 0; i < arraysPartsCount; i++)
                {
                    // After the first failed part the loop stops. Earlier parts stay written on
                    // the device, but the local values are not updated.
                    if (successAll)
                    {
                        Thread.Sleep(ReadTimeout); //Задержка записи для устройства - ИНОГДА возникают серьезные проблемы

                        // Only the last part may be shorter than the partition size.
                        ushort len = i == (arraysPartsCount - 1) ? (ushort)elementsInLastPart : (ushort)Array16Partition;

                        ushort startIndex = (ushort)(i * Array16Partition);
                        // stopIndex is inclusive: a part of 120 elements starting at 120 ends at
                        // 239.
                        ushort stopIndex = (ushort)(i * Array16Partition + len - 1);

                        successAll = RestorePartOfArray16Setting(ref arraySetting, startIndex, stopIndex, defaultValue); 
                    }
                    else
                    {
                        break;
                    }
                }

                //Если удалось записать все качественно
                if (successAll)
                {
                    //По окончании процедуры всем его элементам присвоить одно и то же значение
                    for (int i = 0; i < arraySetting.Length; i++)
                    {
                        // Local values change only after every part has been confirmed, and every
                        // element gets the same default.
                        arraySetting.SetCurrentValue(i, defaultValue);
                    }

                    arraySetting.LastTimeUpdate = DateTime.Now;
                    // One count for the whole array, however many requests it took.
                    _successfulWritesCounter++;
                }

                // True only if every part's reply validated.
                return successAll;
        }

        /// <summary>
        /// Запись значения настройки-части массива WORD'ов
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="startIndex"></param>
        /// <param name="stopIndex"></param>
        /// <param name="value"></param>
        private bool RestorePartOfArray16Setting(ref Uint16ArraySetting arraySetting, ushort startIndex, ushort stopIndex, ushort defaultValue)
        {
            // Does not try to open the port; the calling procedure has already opened it or given
            // up.
            if (!_com.IsOpen)
                return false; // порт закрыт

            bool success = false;
            
            try
            {
                lock (_locker)
                {
                    // One array element per register, so the part starts at the setting's base
                    // address plus startIndex. For example, part 120..239 is written from
                    // ModbusAddress+120.
                    var writeCommand
                        = new WriteMultipleRegistersCommand(
                            _slaveId,
                            (ushort) (arraySetting.ModbusAddress + startIndex)
                            );

                    // Adds stopIndex - startIndex + 1 copies of the default, such as 120 values
                    // for part 120..239.
                    for (int i = startIndex; i <= stopIndex; i++)
                    {
                        writeCommand.AddValue(defaultValue);
                    }

                    //Команда запроса
                    byte[] cmd = writeCommand.GetMessageBytes();
                    _com.Write(cmd, 0, cmd.Length);

                    _worker.ReportProgress(1,
                        new ComLogArguments(
                            LogEntryType.WriteIntoCom,
                            writeCommand.GetMessageString(EncodingType.Hex, ""),
                            writeCommand.GetMessageString(EncodingType.Dec, " "),
                            String.Format("Запись в настройку {0} значений по умолчанию для {1}...{2}",
                                arraySetting.Name, startIndex, stopIndex),
                            false,
                            _com.PortName
                            )
                        );

                    // Reply bytes are gathered across attempts and validated as a whole each time,
                    // in the same way as for scalar settings.
                    byte[] ans = new byte[0];
                    //Выполнение указанного числа попыток получения ответа
                    for (int i = 0; i < ReadAttempts; i++)
                    {
                        /*
                         * Фактор недетерменированности временм ожидания получения данных от устройства 
                         * не позволяет использовать обработчик события DataReceived. 
                         * Поэтому используется данный подход. Минус - разрывы в данных из-за того, что 
                         * посылка может прийти не полностью к моменту выхода из метода ожидания. Плюс - 
                         * работа на низшем, нежели через события, уровне, более детерминированная.
                         */

                        //Ожидание получения данных
                        Thread.Sleep(ReadTimeout);

                        //Если есть байты для чтения - считать их
                        if (_com.BytesToRead != 0)
                        {
                            int len = ans.Length;
                            Array.Resize(ref ans, ans.Length + _com.BytesToRead);
                            // Grows the buffer by the reported byte count, then trims it to the
                            // count Read actually returned, so unfilled bytes never reach
                            // validation.
                            Array.Resize(ref ans, len + _com.Read(ans, len, ans.Length - len));

                            //Валидация
                            var outputMessage = writeCommand.ValidateAnswer(ans);
                            // An empty validation message marks success. A non-empty one is stored
                            // as the status while later attempts keep appending bytes.
                            if (String.IsNullOrEmpty(outputMessage))
                            {
                                //Успех!
                                _worker.ReportProgress(1,
                                new ComLogArguments(
                                    LogEntryType.ReadFromCom,
                                    ans.ConvertBytesIntoString("", EncodingType.Hex),
                                    ans.ConvertBytesIntoString(" ", EncodingType.Dec),
                                    ("Запись значения по умолчанию успешна"),
                                    false,
                                    _com.PortName
                                    )
                                );
                                arraySetting.ValueStatus = "Ок";
                                arraySetting.ValueState = SettingValueState.Good;

                                success = true;

                                // This return is inside the try, so the finally block still pauses
                                // and flushes the buffers, even after a successful part.
                                return success;
                            }
                            else
                            {
                                arraySetting.ValueStatus = outputMessage;
                                arraySetting.ValueState = SettingValueState.Bad;
                            }
                        }
                    }

                    success = false;

                    arraySetting.ValueState = SettingValueState.Bad;
                    // "Устройство не отвечает" only when no byte at all arrived. Otherwise the
                    // received bytes are logged as an error with the last validation message.
                    if (ans.Length == 0)
                    {
                        arraySetting.ValueStatus = "Устройство не отвечает";

                    }
                    else
                    {
                        _worker.ReportProgress(1,
                                new ComLogArguments(
                                    LogEntryType.ReadFromCom,
                                    ans.ConvertBytesIntoString("", EncodingType.Hex),
                                    ans.ConvertBytesIntoString(" ", EncodingType.Dec),
                                    arraySetting.ValueStatus,
                                    true,
                                    _com.PortName
                                    )
                                );
                    }


                    // On this failure path the finally block then sleeps and flushes again, so a
                    // failed part waits two extra ReadTimeout periods.
                    Thread.Sleep(ReadTimeout);
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                    return success;
                }

                
            }
            catch(Exception err)
            {
                // An exception is reported twice: to the COM log with code 1 and to the main event
                // log with code 0, both with the exception text.
                _worker.ReportProgress(1,
                    new ComLogArguments(
                    LogEntryType.Message, "", "",
                    "Ошибка записи значения по умолчанию для настройки: " + err.Message, true, "COM")
                );

                _worker.ReportProgress(0,
                    new EventLogArguments(
                        LogMessageType.Error,
                        "Ошибка записи значения по умолчанию для настройки - части массива: " + err.Message)
                    );

                arraySetting.ValueStatus = "Ошибка";
                arraySetting.ValueState = SettingValueState.Bad;
            }
            finally
            {
                // Runs on every exit from the try, including both returns, so each part ends with
                // at least one ReadTimeout pause before the next part is sent.
                Thread.Sleep(ReadTimeout);

                if (_com != null)
                {
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                }
            }

            // Reached only after the catch, so the result is false.
            return success;
        }

        /// <summary>
        /// Процедура записи значения настройки массива BYTE'ов
        /// </summary>
        /// <param name="value">Загружаемое значение</param>
        private bool RestoreUint8ArraySettingValueProcedure(Uint8ArraySetting arraySetting, byte defaultValue)
        {
            // Same flow as the WORD array procedure, except that the parts are measured in bytes
            // rather than registers.
            if (!_com.IsOpen && !TryOpenComPort())
            {
                _worker.ReportProgress(1,
                    new ComLogArguments(
                        LogEntryType.Message,
                        "",
                        "",
                        "Не удалось установить значение настройки",
                        true,
                        "COM"
                        )
                    );
                
                return false;
            }

                bool successAll = true;
                // Parts are counted in bytes of Array8Partition each. Each part becomes one
                // register write holding two bytes per register.
                int arraysPartsCount = GetPartsAmount(arraySetting.Length, Array8Partition);
                int elementsInLastPart = GetElementsAmountInLastPart(arraySetting.Length, Array8Partition);

                for (int i = 0; i < arraysPartsCount; i++)
                {
                    if (successAll)
                    {

                        Thread.Sleep(ReadTimeout);

                        // Only the last part may be shorter; all earlier parts hold exactly
                        // Array8Partition bytes.
                        ushort len = i == (arraysPartsCount - 1) ? (ushort)elementsInLastPart : (ushort)Array8Partition;
                        ushort startIndex = (ushort)(i * Array8Partition);
                        ushort stopIndex = (ushort)(i * Array8Partition + len - 1);

                        // A false result stops the loop at the next pass, so parts after a failure
                        // are never sent.
                        successAll = RestorePartOfArray8Setting(ref arraySetting, startIndex, stopIndex, defaultValue);
                    }
                    else
                    {
                        break;
                    }
                }

                //Если удалось записать все качественно
                if (successAll)
                {
                    //По окончании процедуры всем его элементам присвоить одно и то же значение
                    for (int i = 0; i < arraySetting.Length; i++)
                    {
                        // Every byte takes the one default value, but only after all parts have
                        // been confirmed.
                        arraySetting.SetCurrentValue(i, defaultValue);
                    }

                    arraySetting.LastTimeUpdate = DateTime.Now;
                    _successfulWritesCounter++;
                }

                return successAll;
        }

        /// <summary>
        /// Запись значения настройки-части массива BYTE'ов
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="startIndex">Индекс первого байта части</param>
        /// <param name="stopIndex">Индекс последнего байта части</param>
        /// <param name="value">Значение для записи</param>
        private bool RestorePartOfArray8Setting(ref Uint8ArraySetting arraySetting, ushort startIndex, ushort stopIndex, byte defaultValue)
        {
            if (!_com.IsOpen)
                return false; // порт закрыт

            bool success = false;

            try
            {
                lock (_locker)
                {
                    // Two bytes share one register: byte i lives in register i/2. For example,
                    // bytes 64..127 map to registers 32..63.
                    int firstRegisterIndex = startIndex / 2;
                    int lastRegisterIndex = stopIndex / 2;

                    // One word per register touched by the byte range; bytes 64..127 give 32
                    // words.
                    var wordsArray = new ushort[lastRegisterIndex - firstRegisterIndex + 1];
                    for (int i = startIndex; i <= stopIndex; i++)
                    {
                        // The position within this part is (i % Array8Partition) / 2. It equals
                        // i/2 - firstRegisterIndex while each part starts at a multiple of an even
                        // partition size. For example, with a partition of 64 and i = 70, 6/2 = 3,
                        // and 35 - 32 = 3.
                        int index = i % Array8Partition / 2;

                        // Even byte indices fill the low byte and odd ones the high byte. When a
                        // part ends on an even index, its last register keeps a zero high byte;
                        // for example, 5 bytes give registers whose third word has only its low
                        // byte set to the default.
                        if (i.IsEven())
                            wordsArray[index] = wordsArray[index].SetLoByte(defaultValue);
                        else
                            wordsArray[index] = wordsArray[index].SetHiByte(defaultValue);
                    }

                    // The write starts at the setting's base address plus the register holding the
                    // part's first byte.
                    var writeCommand = new WriteMultipleRegistersCommand(
                            _slaveId,
                            (ushort) (arraySetting.ModbusAddress + firstRegisterIndex)
                            );

                    for (int i = 0; i < wordsArray.Length; i++)
                    {
                        writeCommand.AddValue(wordsArray[i]);
                    }

                    //Команда запроса
                    byte[] cmd = writeCommand.GetMessageBytes();
                    _com.Write(cmd, 0, cmd.Length);

                    _worker.ReportProgress(1,
                        new ComLogArguments(
                            LogEntryType.WriteIntoCom,
                            writeCommand.GetMessageString(EncodingType.Hex, ""),
                            writeCommand.GetMessageString(EncodingType.Dec, " "),
                            String.Format("Запись в настройку {0} значений по умолчанию для {1}...{2}",
                                arraySetting.Name, startIndex, stopIndex),
                            false,
                            _com.PortName
                            )
                        );

                    // The reply is gathered and validated in the same way as for the WORD array
                    // parts.
                    byte[] ans = new byte[0];
                    //Выполнение указанного числа попыток получения ответа
                    for (int i = 0; i < ReadAttempts; i++)
                    {
                        /*
                         * Фактор недетерменированности временм ожидания получения данных от устройства 
                         * не позволяет использовать обработчик события DataReceived. 
                         * Поэтому используется данный подход. Минус - разрывы в данных из-за того, что 
                         * посылка может прийти не полностью к моменту выхода из метода ожидания. Плюс - 
                         * работа на низшем, нежели через события, уровне, более детерминированная.
                         */

                        //Ожидание получения данных
                        Thread.Sleep(ReadTimeout);

                        //Если есть байты для чтения - считать их
                        if (_com.BytesToRead != 0)
                        {
                            int len = ans.Length;
                            Array.Resize(ref ans, ans.Length + _com.BytesToRead);
                            Array.Resize(ref ans, len + _com.Read(ans, len, ans.Length - len));

                            //Валидация
                            var outputMessage = writeCommand.ValidateAnswer(ans);
                            if (String.IsNullOrEmpty(outputMessage))
                            {
                                //Успех!
                                _worker.ReportProgress(1,
                                new ComLogArguments(
                                    LogEntryType.ReadFromCom,
                                    ans.ConvertBytesIntoString("", EncodingType.Hex),
                                    ans.ConvertBytesIntoString(" ", EncodingType.Dec),
                                    ("Запись значения по умолчанию успешна"),
                                    false,
                                    _com.PortName
                                    )
                                );
                                arraySetting.ValueStatus = "Ок";
                                arraySetting.ValueState = SettingValueState.Good;

                                success = true;

                                // As in the WORD array version, returning from inside the try
                                // still runs the finally block's pause and flush.
                                return success;
                            }
                            else
                            {
                                arraySetting.ValueStatus = outputMessage;
                                arraySetting.ValueState = SettingValueState.Bad;
                            }
                        }
                    }

                    success = false;

                    arraySetting.ValueState = SettingValueState.Bad;
                    // Silence gives "Устройство не отвечает"; a reply that never validated is
                    // logged as an error with its bytes.
                    if (ans.Length == 0)
                    {
                        arraySetting.ValueStatus = "Устройство не отвечает";

                    }
                    else
                    {
                        _worker.ReportProgress(1,
                                new ComLogArguments(
                                    LogEntryType.ReadFromCom,
                                    ans.ConvertBytesIntoString("", EncodingType.Hex),
                                    ans.ConvertBytesIntoString(" ", EncodingType.Dec),
                                    arraySetting.ValueStatus,
                                    true,
                                    _com.PortName
                                    )
                                );
                    }

                
                    // The failure path pauses and flushes here, and the finally block does it once
                    // more.
                    Thread.Sleep(ReadTimeout);
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                    return success;
                }
            }
            catch(Exception err)
            {
                _worker.ReportProgress(1,
                        new ComLogArguments(
                        LogEntryType.Message, "", "",
                        "Ошибка записи значения по умолчанию для настройки: " + err.Message, true, "COM")
                    );

                // Code 0 puts the exception text into the main event log, and the COM log line
                // above gets it too.
                _worker.ReportProgress(0,
                    new EventLogArguments(
                        LogMessageType.Error,
                        "Ошибка записи значения по умолчанию для настройки  - части массива:" + err.Message)
                    );

                arraySetting.ValueStatus = "Ошибка";
                arraySetting.ValueState = SettingValueState.Bad;
            }
            finally
            {
                // Every exit from the try ends with this pause and flush, so the next part starts
                // with empty buffers.
                Thread.Sleep(ReadTimeout);
                _com.DiscardInBuffer();
                _com.DiscardOutBuffer();
            }

            return success;
        }

        /// <summary>
        /// Процедура записи значения настройки-строки
        /// </summary>
        /// <param name="setting">Настройка для записи</param>
        /// <param name="value">Загружаемое значение</param>
        private bool RestoreStringSettingValueProcedure(StringSetting stringSetting, string defaultValue)
        {
            // Same open-or-fail check as the array procedures; on failure no bytes of the string
            // are written.
            if (!_com.IsOpen && !TryOpenComPort())
            {
                _worker.ReportProgress(1,
                    new ComLogArguments(
                        LogEntryType.Message,
                        "",
                        "",
                        "Не удалось установить значение настройки",
                        true,
                        "COM"
                        )
                    );

                return false;
            }

            //Кириллица - 1251
            bool successAll = true;
            // The text is encoded to bytes, and a zero byte is appended as a terminator. For
            // example, a three-character default becomes 4 bytes, which is two registers.
            byte[] rawValue = Encoding.GetEncoding(1251).GetBytes(defaultValue.ToString());
            Array.Resize(ref rawValue, rawValue.Length + 1);
            rawValue[rawValue.Length - 1] = 0;

            // Parts are counted over the terminated length, so the zero byte is written as part of
            // the last part.
            int arraysPartsCount = GetPartsAmount(rawValue.Length, StringPartition);
            int elementsInLastPart = GetElementsAmountInLastPart(rawValue.Length, StringPartition);

            for (int i = 0; i < arraysPartsCount; i++)
            {
                if (successAll)
                {
                    Thread.Sleep(ReadTimeout); //Задержка записи для устройства - ИНОГДА возникают серьезные проблемы

                    // Only the final part may be shorter than StringPartition.
                    ushort len = i == (arraysPartsCount - 1) ? (ushort)elementsInLastPart : (ushort)StringPartition;

                    ushort startIndex = (ushort)(i * StringPartition);
                    ushort stopIndex = (ushort)(i * StringPartition + len - 1);
                    //Попытка записи нового значения
                    successAll = RestorePartOfStringSetting(ref stringSetting, startIndex, stopIndex, rawValue);

                }
                else
                {
                    break;
                }
            }

            //Если удалось записать все качественно
            if (successAll)
            {
                // The local value is set to the same bytes that were sent, including the
                // terminator, and only when every part succeeded.
                stringSetting.SetCurrentValue(rawValue);
                stringSetting.LastTimeUpdate = DateTime.Now;
                _successfulWritesCounter++;
            }

            // False if the port could not be opened or if any part failed; earlier parts may
            // already be on the device.
            return successAll;
        }

        /// <summary>
        /// Запись значения настройки-части строки
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="startIndex">Индекс первого байта части</param>
        /// <param name="stopIndex">Индекс последнего байта части</param>
        /// <param name="value">Значение для записи</param>
        private bool RestorePartOfStringSetting(ref StringSetting stringSetting, ushort startIndex, ushort stopIndex, byte[] defaultValue)
        {
            // As in the array parts, the port is only checked here, never opened.
            if (!_com.IsOpen)
                return false; // порт закрыт

            bool success = false;

            try
            {
                lock (_locker)
                {
                    // Same byte-to-register packing as byte arrays, but each byte is taken from
                    // the encoded buffer at its absolute index i.
                    int firstRegisterIndex = startIndex / 2;
                    int lastRegisterIndex = stopIndex / 2;

                    var wordsArray = new ushort[lastRegisterIndex - firstRegisterIndex + 1];
                    for (int i = startIndex; i <= stopIndex; i++)
                    {
                        // Index within the part, valid while parts start at multiples of an even
                        // StringPartition; for example, with 32 and i = 37, 5/2 = 2, and 18 - 16 =
                        // 2.
                        int index = i % StringPartition / 2;

                        // Even bytes go into the low half of a register and odd bytes into the
                        // high half, matching the byte-array layout.
                        if (i.IsEven())
                            wordsArray[index] = wordsArray[index].SetLoByte(defaultValue[i]);
                        else
                            wordsArray[index] = wordsArray[index].SetHiByte(defaultValue[i]);
                    }

                    // The start register is the setting's address plus half of the part's first
                    // byte index.
                    var writeCommand
                        = new WriteMultipleRegistersCommand(
                            _slaveId,
                            (ushort)(stringSetting.ModbusAddress + firstRegisterIndex)
                            );

                    for (int i = 0; i < wordsArray.Length; i++)
                    {
                        writeCommand.AddValue(wordsArray[i]);
                    }

                    //Команда запроса
                    byte[] cmd = writeCommand.GetMessageBytes();
                    _com.Write(cmd, 0, cmd.Length);


                    _worker.ReportProgress(1,
                        new ComLogArguments(
                            LogEntryType.WriteIntoCom,
                            writeCommand.GetMessageString(EncodingType.Hex, ""),
                            writeCommand.GetMessageString(EncodingType.Dec, " "),
                            String.Format("Запись в настройку {0} значений {1}...{2}",
                                stringSetting.Name, startIndex, stopIndex),
                            false,
                            _com.PortName
                            )
                        );

                    // Reply handling is the same accumulate-and-validate loop as for the array
                    // parts.
                    byte[] ans = new byte[0];
                    //Выполнение указанного числа попыток получения ответа
                    for (int i = 0; i < ReadAttempts; i++)
                    {
                        /*
                         * Фактор недетерменированности временм ожидания получения данных от устройства 
                         * не позволяет использовать обработчик события DataReceived. 
                         * Поэтому используется данный подход. Минус - разрывы в данных из-за того, что 
                         * посылка может прийти не полностью к моменту выхода из метода ожидания. Плюс - 
                         * работа на низшем, нежели через события, уровне, более детерминированная.
                         */

                        //Ожидание получения данных
                        Thread.Sleep(ReadTimeout);

                        //Если есть байты для чтения - считать их
                        if (_com.BytesToRead != 0)
                        {
                            int len = ans.Length;
                            Array.Resize(ref ans, ans.Length + _com.BytesToRead);
                            Array.Resize(ref ans, len + _com.Read(ans, len, ans.Length - len));

                            //Валидация
                            var outputMessage = writeCommand.ValidateAnswer(ans);
                            if (String.IsNullOrEmpty(outputMessage))
                            {
                                //Успех!
                                _worker.ReportProgress(1,
                                new ComLogArguments(
                                    LogEntryType.ReadFromCom,
                                    ans.ConvertBytesIntoString("", EncodingType.Hex),
                                    ans.ConvertBytesIntoString(" ", EncodingType.Dec),
                                    ("Запись значения по умолчанию успешна"),
                                    false,
                                    _com.PortName
                                    )
                                );
                                stringSetting.ValueStatus = "Ок";
                                stringSetting.ValueState = SettingValueState.Good;

                                success = true;

                                // Returning from inside the try still runs the finally block,
                                // which pauses and flushes the buffers.
                                return success;
                            }
                            else
                            {
                                stringSetting.ValueStatus = outputMessage;
                                stringSetting.ValueState = SettingValueState.Bad;
                            }
                        }
                    }

                    success = false;

                    stringSetting.ValueState = SettingValueState.Bad;
                    // An empty answer gets "Устройство не отвечает"; otherwise the bytes that
                    // failed validation are logged with the last message.
                    if (ans.Length == 0)
                    {
                        stringSetting.ValueStatus = "Устройство не отвечает";

                    }
                    else
                    {
                        _worker.ReportProgress(1,
                                new ComLogArguments(
                                    LogEntryType.ReadFromCom,
                                    ans.ConvertBytesIntoString("", EncodingType.Hex),
                                    ans.ConvertBytesIntoString(" ", EncodingType.Dec),
                                    stringSetting.ValueStatus,
                                    true,
                                    _com.PortName
                                    )
                                );
                    }


                    // The failure path flushes here, and the finally block pauses and flushes once
                    // more.
                    Thread.Sleep(ReadTimeout);
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                    return success;
                }


            }
            catch(Exception  err)
            {
                // The exception text goes to the COM log and, on the next call, to the event log;
                // the string is then marked "Ошибка".
                _worker.ReportProgress(1,
                    new ComLogArguments(
                    LogEntryType.Message, "", "",
                    "Ошибка записи значения настройки: " + err.Message, true, "COM")
                );

                _worker.ReportProgress(0,
                    new EventLogArguments(
                        LogMessageType.Error,
                        "Ошибка записи значения настройки - части строки:" + err.Message)
                    );

                stringSetting.ValueStatus = "Ошибка";
                stringSetting.ValueState = SettingValueState.Bad;
            }
            finally
            {
                // Every exit from the try ends with a pause and a flush, even when the port was
                // closed partway through.
                Thread.Sleep(ReadTimeout);

                if (_com != null)
                {
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                }
            }

            // Reached only after the catch, so the result is false.
            return success;
        }
    }
}
