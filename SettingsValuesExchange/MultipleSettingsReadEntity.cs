/*
 * Reads the current values of a list of device settings over a Modbus RTU serial link on a
 * BackgroundWorker, while the calling thread waits and keeps pumping window messages.
 * GetSettingsValue starts the worker. The worker's procedure walks the list in order, reads each
 * setting, counts successes in _successCounter and passes each setting to the main window. Scalar
 * settings are read with one command from ReadCommandsManager; uint16 arrays, uint8 arrays and
 * strings are split into parts, and each part is requested with its own ReadInputRegistersCommand.
 * Every request writes to the port, polls for a reply, validates it, and marks the setting Good or
 * Bad with a status text. Cancel clears _doWork, which the loops check between steps.
 */
using ConfiguratorXmlData;
using ModbusRtuDriver;
using ModbusRtuDriver.CommandTypes;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;

namespace SettingsValuesExchange
{
    //--------------------------------------------------------------------------------
    public class MultipleSettingsReadEntity : BaseExchangeEntity
    {
        //--------------------------------------------------------------------------------
        private readonly ReadCommandsManager _readCommandsManager;

        //--------------------------------------------------------------------------------
        private IAuxForm _readSettingsForm;

        //--------------------------------------------------------------------------------
        private List<Setting> _lstSettings;

        //--------------------------------------------------------------------------------
        private int _successCounter = 0;

        //--------------------------------------------------------------------------------
        private bool _doWork = true;

        //--------------------------------------------------------------------------------
        public MultipleSettingsReadEntity(SerialPort com, IMainWindowInterface mainForm, byte slaveId, List<Setting> lstSettings)
            : base(com, mainForm, slaveId)
        {
            // The list reference is stored, not copied, so the reads write values, state and
            // status into the caller's own Setting objects and the caller sees the results there.
            _lstSettings = lstSettings;
            // One manager serves the whole instance: it builds the request for scalar settings and
            // parses every validated answer, including partial array and string answers.
            _readCommandsManager = new ReadCommandsManager();
        }

        //--------------------------------------------------------------------------------
        public MultipleSettingsReadEntity(SerialPort com, IMainWindowInterface mainForm, byte slaveId, List<Setting> lstSettings, IAuxForm form) : this(com, mainForm, slaveId, lstSettings)
        {
            // With a form, report codes 3 and 4 drive its progress bar and error log; with the
            // shorter constructor the field stays null and ReportProgressProcedure drops those
            // codes.
            _readSettingsForm = form;
        }

        //--------------------------------------------------------------------------------
        public int GetSettingsValue()
        {
            // A null or empty list returns 0 at once, without starting a worker or touching the
            // port.
            if (_lstSettings == null || _lstSettings.Count == 0)
                return 0;

            // Reset on each call, so the result counts only the settings read successfully in this
            // run; the worker increments it and it is read after the worker has stopped.
            _successCounter = 0;

            // A new worker is created on each call and stored in the base-class field _worker,
            // through which every read method below sends its reports.
            this._worker = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            this._worker.DoWork += new DoWorkEventHandler(GetSettingValueProcedure);
            // Handlers are attached to this fresh worker only, so repeated calls do not stack
            // duplicate ProgressChanged handlers.
            this._worker.ProgressChanged += ReportProgressProcedure;
            this._worker.RunWorkerAsync();
            // The call blocks until the worker finishes, so GetSettingsValue is synchronous for
            // its caller. Application.DoEvents keeps the message loop running so that
            // ProgressChanged handlers, which BackgroundWorker posts to the thread that created
            // it, can run and update the windows during the batch rather than after it.
            while (this._worker.IsBusy)
            {
                // The 1 ms sleep between message pumps keeps this wait loop from spinning at full
                // load.
                Thread.Sleep(1);
                Application.DoEvents();
            }

            // Ranges from 0 up to the list length; a cancelled run returns the count reached
            // before the cancellation check.
            return _successCounter;
        }

        //--------------------------------------------------------------------------------
        public void Cancel()
        {
            // Only clears the flag. The worker notices it at its next check, before or after a
            // setting or between scalar poll attempts, so a sleep already started still runs out.
            // The flag is set true only by its initializer, so an instance stays cancelled
            // afterwards.
            _doWork = false;
        }

        //--------------------------------------------------------------------------------
        private void GetSettingValueProcedure(object sender, DoWorkEventArgs args)
        {
            // The port is opened on demand; if that fails, one message goes to the COM log and
            // nothing is read, so GetSettingsValue returns 0.
            if (_com.IsOpen == false)
                if (TryOpenComPort() == false)
                {
                    _worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Не удалось установить значение настройки", true, "COM"));
                    return;
                }

            try
            {
                // _locker is held for the whole batch, so other code locking the same object
                // cannot use the port between these requests and replies.
                lock (_locker)
                {
                    // Settings are read strictly in list order, one request cycle at a time.
                    for (int i = 0; i < _lstSettings.Count; ++i)
                    {
                        // Cancellation is checked before each setting; returning here skips the
                        // discards after the loop, but the finally block still clears the buffers.
                        if (!_doWork) return;

                        bool success = GetSingleSettingValue(_lstSettings[i]);

                        // Code 3 advances the aux form's progress bar once per setting, whether
                        // the read succeeded or not.
                        _worker.ReportProgress(3);

                        // A Bad setting also gets a line in the aux form's log through code 4,
                        // made of its description and status text.
                        if (_lstSettings[i].ValueState == SettingValueState.Bad)
                        {
                            _worker.ReportProgress(4, _lstSettings[i].Description + ": " + _lstSettings[i].ValueStatus);
                        }

                        // Checked again after the read, so a setting finished during cancellation
                        // is neither counted nor displayed.
                        if (!_doWork) return;
                        if (success == true)
                            _successCounter++;

                        // This call runs on the worker thread, and the setting is shown even when
                        // its read failed, with its Bad state and status text.
                        _mainWindow.DisplaySettingCurrentValue(_lstSettings[i]);

                        // Leaves a ReadTimeout gap on the line before the next setting's request.
                        Thread.Sleep(ReadTimeout);
                    }

                    // Clears leftover bytes in both directions once all settings are done.
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                }
            }
            catch (Exception ex)
            {
                
                // GetSingleSettingValue catches its own exceptions, so anything caught here comes
                // from the loop's other calls; it ends the whole batch, leaves later settings
                // unread and logs one summary message.
                _worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Ошибка чтения значений настроек: " + ex.Message, true, "COM"));
            }
            finally
            {
                // Runs on every exit from the try, cancellation returns included, so stale bytes
                // do not carry over to the next batch.
                if (_com != null)
                {
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                }
            }
        }

        //--------------------------------------------------------------------------------
        private bool GetSingleSettingValue(Setting setting)
        {
            // Dispatches on setting.Type: the three multi-part types go to their partitioned
            // readers, and every other type is read with one request.
            bool success = false;

            try
            {
                if (setting.Type == SettingValueType.Uint16ArrayType)
                {
                    // The as-cast relies on Type matching the runtime class of the setting.
                    var s = setting as Uint16ArraySetting;
                    success = GetArray16SettingValue(ref s);
                    // For both array types the update time is stamped whether or not the read
                    // succeeded.
                    s.LastTimeUpdate = DateTime.Now;

                    return success;
                }

                if (setting.Type == SettingValueType.Uint8ArrayType)
                {
                    var s = setting as Uint8ArraySetting;
                    success = GetArray8SettingValue(ref s);
                    s.LastTimeUpdate = DateTime.Now;

                    return success;
                }

                if (setting.Type == SettingValueType.StringType)
                {
                    var s = setting as StringSetting;
                    success = GetStringSettingValue(ref s);
                    // Unlike the array branches, a string's update time is stamped only on
                    // success.
                    if (success) s.LastTimeUpdate = DateTime.Now;

                    return success;
                }

                // This cancellation check covers only the single-request path; the partitioned
                // readers do not look at _doWork.
                if (!_doWork) return false;

                // The manager builds the request from the setting and the slave id; the same
                // command object later validates the reply and is passed to the parser.
                ModbusRtuReadCommand command = _readCommandsManager.GetCommand(setting, _slaveId);
                byte[] messageBytes = command.GetMessageBytes();

                _com.Write(messageBytes, 0, messageBytes.Length);
                // Code 1 sends the request to the COM log in both hex and decimal form.
                _worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom, command.GetMessageString(), command.GetMessageString(EncodingType.Dec, " "), "Запрос на чтение " + setting.Name, false, _com.PortName));

                // The buffer starts empty so that an unanswered request can be told apart after
                // the loop, and it grows across polls because a reply frame may arrive in several
                // chunks.
                byte[] receivedBytes = new byte[0];
                // Up to ReadAttempts polls, each after a ReadTimeout sleep, so the longest wait is
                // about their product; for example 5 attempts of 50 ms allow roughly 250 ms.
                for (int i = 0; i < ReadAttempts; ++i)
                {
                    // Cancellation between polls abandons this setting without marking it or
                    // clearing the port.
                    if (!_doWork) return false;

                    Thread.Sleep(ReadTimeout);

                    if (_com.BytesToRead != 0)
                    {
                        // len marks where this poll's bytes start in the growing buffer.
                        int len = receivedBytes.Length;
                        // Read takes only the space just added, and the buffer is cut to what it
                        // returned; bytes that arrive after the count was taken wait for the next poll.
                        Array.Resize(ref receivedBytes, receivedBytes.Length + _com.BytesToRead);
                        Array.Resize(ref receivedBytes, len + _com.Read(receivedBytes, len, receivedBytes.Length - len));

                        // The whole buffer so far is validated on each poll, so a partial frame
                        // fails validation, its error is kept as status, and the next poll can
                        // still complete it.
                        string errorMessage = command.ValidateAnswer(receivedBytes);
                        if (string.IsNullOrEmpty(errorMessage))
                        {
                            // setting is passed by ref, so the manager can write the parsed value
                            // into it or replace the reference.
                            AnswerParsingResult result = _readCommandsManager.GetSettingValueFromDeviceAnswer(ref setting, receivedBytes, command);

                            _worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, receivedBytes.ConvertBytesIntoString("", EncodingType.Hex), receivedBytes.ConvertBytesIntoString(" ", EncodingType.Dec), result.ResultMessage, !result.IsSuccessful, _com.PortName));

                            // A validated answer marks the setting Good with the OK status, while
                            // the method's return value follows result.IsSuccessful.
                            setting.ValueStatus = "Ок";
                            setting.ValueState = SettingValueState.Good;

                            success = result.IsSuccessful;

                            // A final wait and discard on both buffers keeps trailing bytes of
                            // this reply from being read as the start of the next one.
                            Thread.Sleep(BaseExchangeEntity.ReadTimeout);
                            _com.DiscardInBuffer();
                            _com.DiscardOutBuffer();

                            return success;
                        }
                        else
                        {
                            // bad answer
                            setting.ValueStatus = errorMessage;
                            // Status holds the latest validation error; a later poll may still
                            // replace it with a good answer.
                            setting.ValueState = SettingValueState.Bad;
                        }
                    }
                }

                // Reached only when every attempt passed without a valid answer.
                success = false;
                setting.ValueState = SettingValueState.Bad;

                // An empty buffer means nothing arrived, so the status becomes a no-response text;
                // otherwise the last validation error stays as status and the raw bytes are logged
                // as an error.
                if (receivedBytes.Length == 0)
                {
                    setting.ValueStatus = "Устройство не отвечает";
                }
                else
                {
                    _worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, receivedBytes.ConvertBytesIntoString("", EncodingType.Hex), receivedBytes.ConvertBytesIntoString(" ", EncodingType.Dec), setting.ValueStatus, true, _com.PortName));
                }

                Thread.Sleep(BaseExchangeEntity.ReadTimeout);
                _com.DiscardInBuffer();
                _com.DiscardOutBuffer();

                return success;
            }
            catch (System.Exception ex)
            {
                // Any exception from the port or the manager is logged to both the COM log (code
                // 1) and the event log (code 0) and the setting is marked Bad; the batch then goes
                // on with the next setting.
                _worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Ошибка чтения значений настройки \"" + setting.Name + "\": " + ex.Message, true, "COM"));
                _worker.ReportProgress(0, new EventLogArguments(LogMessageType.Error, "Ошибка чтения значений настройки \"" + setting.Name + "\": " + ex.Message));
                setting.ValueStatus = "Ошибка";
                setting.ValueState = SettingValueState.Bad;

                // The buffers are cleared here as well, so a failed exchange leaves nothing behind
                // for the next request.
                if (_com != null)
                {
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                }

                return false;
            }
        }

        //--------------------------------------------------------------------------------
        private void ReportProgressProcedure(object sender, ProgressChangedEventArgs args)
        {
            // The progress percentage carries a message kind and UserState carries its payload; a
            // payload of the wrong type fails the as-cast and the message is dropped.
            if (args.ProgressPercentage == 0) // event log
            {
                EventLogArguments eventArgs = args.UserState as EventLogArguments;
                if (eventArgs != null)
                    _mainWindow.AddMessageIntoLog(eventArgs.Message, eventArgs.MessageType);
            }
            else if (args.ProgressPercentage == 1) // com log
            {
                ComLogArguments comArgs = args.UserState as ComLogArguments;

                if (comArgs != null)
                    _mainWindow.AddMessageIntoComLog(comArgs.OperationType, comArgs.HexBytes, comArgs.AsciiBytes, comArgs.Info, comArgs.IsError, comArgs.PortName);
            }
            else if (args.ProgressPercentage == 2) // display setting
            {
                // Code 2 is handled here, but this class's own worker never reports it.
                Setting setting = args.UserState as Setting;
                if (setting != null)
                    _mainWindow.DisplaySettingCurrentValue(setting);
            }
            else if (args.ProgressPercentage == 3) // perform progress bar step
            {
                if (_readSettingsForm != null)
                    _readSettingsForm.PerformProgressBarStep();
            }
            else if (args.ProgressPercentage == 4) // add error into log
            {
                if (_readSettingsForm != null)
                    _readSettingsForm.AddMessageIntoLog(args.UserState.ToString());
            }
        }

        //--------------------------------------------------------------------------------
        private bool GetArray16SettingValue(ref Uint16ArraySetting arraySetting)
        {
            // Each partitioned reader checks the port again and opens it if needed, with the same
            // failure message as the batch procedure.
            if (_com.IsOpen == false)
                if (TryOpenComPort() == false)
                {
                    _worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Не удалось установить значение настройки", true, "COM"));
                    return false;
                }

            // success starts true so that the first part is requested. After a failed part the
            // loop stops, so earlier parts stay read and later ones are left untouched.
            bool success = true;
            // For example, if these give 3 parts and a last part of 2 for a length of 10 with
            // Array16Partition of 4, the parts are elements 0–3, 4–7 and 8–9.
            int partsAmount = GetPartsAmount(arraySetting.Length, Array16Partition);
            int lastPartLength = GetElementsAmountInLastPart(arraySetting.Length, Array16Partition);

            for (int i = 0; i < partsAmount; ++i)
            {
                if (success == true)
                {
                    // A ReadTimeout pause comes before every part request, the first one included.
                    Thread.Sleep(ReadTimeout);

                    // Every part but the last has the full partition length; startIndex and
                    // stopIndex are inclusive element indices within the array.
                    ushort length = (i == (partsAmount - 1) ? (ushort)lastPartLength : (ushort)Array16Partition);
                    ushort startIndex = (ushort)(i * Array16Partition);
                    ushort stopIndex = (ushort)(i * Array16Partition + length - 1);

                    success = GetPartOfArray16Setting(ref arraySetting, startIndex, stopIndex);
                }
                else
                {
                    break;
                }
            }

            return success;
        }

        //--------------------------------------------------------------------------------
        private bool GetPartOfArray16Setting(ref Uint16ArraySetting arraySetting, ushort startIndex, ushort stopIndex)
        {
            // This method does not open the port itself, because its caller already did.
            if (_com.IsOpen == false)
                return false;

            bool success = false;

            try
            {
                // Each uint16 element takes one input register, so the request starts at the
                // array's Modbus address plus startIndex and asks for stopIndex - startIndex + 1
                // registers; for example, part 4..7 at address 100 reads 4 registers from 104.
                ReadInputRegistersCommand command = new ReadInputRegistersCommand(_slaveId, (ushort)(arraySetting.ModbusAddress + startIndex), (ushort)(stopIndex - startIndex + 1));
                byte[] messageBytes = command.GetMessageBytes();

                _com.Write(messageBytes, 0, messageBytes.Length);
                _worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom, command.GetMessageString(), command.GetMessageString(EncodingType.Dec, " "), "Запрос на чтение " + arraySetting.Name + ", " + startIndex + "..." + stopIndex, false, _com.PortName));

                byte[] receivedBytes = new byte[0];
                for (int i = 0; i < ReadAttempts; ++i)
                {
                    // Unlike the scalar path, this poll loop has no cancellation check, so a part
                    // runs all its attempts even after Cancel.
                    Thread.Sleep(ReadTimeout);

                    if (_com.BytesToRead != 0)
                    {
                        int len = receivedBytes.Length;
                        Array.Resize(ref receivedBytes, receivedBytes.Length + _com.BytesToRead);
                        Array.Resize(ref receivedBytes, len + _com.Read(receivedBytes, len, receivedBytes.Length - len));

                        string errorMessage = command.ValidateAnswer(receivedBytes);
                        if (string.IsNullOrEmpty(errorMessage))
                        {
                            // The parser gets the part's first element index and its element
                            // count, so it can place the values at the right positions in the
                            // array.
                            AnswerParsingResult result = _readCommandsManager.GetSettingArray16ValuePartFromDeviceAnswer(ref arraySetting, receivedBytes, command, startIndex, stopIndex - startIndex + 1);

                            _worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, receivedBytes.ConvertBytesIntoString("", EncodingType.Hex), receivedBytes.ConvertBytesIntoString(" ", EncodingType.Dec), result.ResultMessage, !result.IsSuccessful, _com.PortName));

                            arraySetting.ValueStatus = "Ок";
                            arraySetting.ValueState = SettingValueState.Good;

                            success = result.IsSuccessful;

                            Thread.Sleep(BaseExchangeEntity.ReadTimeout);
                            _com.DiscardInBuffer();
                            _com.DiscardOutBuffer();

                            return success;
                        }
                        else
                        {
                            arraySetting.ValueStatus = errorMessage;
                            arraySetting.ValueState = SettingValueState.Bad;
                        }
                    }
                }

                // Reached after all attempts without a valid answer; the status handling matches
                // the scalar path.
                success = false;
                arraySetting.ValueState = SettingValueState.Bad;

                if (receivedBytes.Length == 0)
                {
                    arraySetting.ValueStatus = "Устройство не отвечает";
                }
                else
                {
                    _worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, receivedBytes.ConvertBytesIntoString("", EncodingType.Hex), receivedBytes.ConvertBytesIntoString(" ", EncodingType.Dec), arraySetting.ValueStatus, true, _com.PortName));
                }

                Thread.Sleep(BaseExchangeEntity.ReadTimeout);
                _com.DiscardInBuffer();
                _com.DiscardOutBuffer();

                return success;
            }
            catch (System.Exception ex)
            {
                _worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom, "", "", ex.Message, true, _com.PortName));
                // Both logs receive the exception text, and the array is marked Bad with an error
                // status, which also stops the remaining parts.
                _worker.ReportProgress(0, new EventLogArguments(LogMessageType.Error, "Ошибка получения значения настройки - части массива: " + ex.Message));

                arraySetting.ValueStatus = "Ошибка";
                arraySetting.ValueState = SettingValueState.Bad;

                if (_com != null)
                {
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                }

                return false;
            }
        }

        //--------------------------------------------------------------------------------
        private bool GetArray8SettingValue(ref Uint8ArraySetting arraySetting)
        {
            if (_com.IsOpen == false)
                if (TryOpenComPort() == false)
                {
                    _worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Не удалось установить значение настройки", true, "COM"));
                    return false;
                }

            bool success = true;
            // Same partition scheme as the uint16 reader, counted in single bytes with
            // Array8Partition.
            int partsAmount = GetPartsAmount(arraySetting.Length, Array8Partition);
            int lastPartLength = GetElementsAmountInLastPart(arraySetting.Length, Array8Partition);

            for (int i = 0; i < partsAmount; ++i)
            {
                if (success == true)
                {
                    Thread.Sleep(ReadTimeout);

                    ushort length = (i == (partsAmount - 1) ? (ushort)lastPartLength : (ushort)Array8Partition);
                    ushort startIndex = (ushort)(i * Array8Partition);
                    ushort stopIndex = (ushort)(i * Array8Partition + length - 1);

                    success = GetPartOfArray8Setting(ref arraySetting, startIndex, stopIndex);
                }
                else
                {
                    break;
                }
            }

            return success;
        }

        //--------------------------------------------------------------------------------
        private bool GetPartOfArray8Setting(ref Uint8ArraySetting arraySetting, ushort startIndex, ushort stopIndex)
        {
            if (_com.IsOpen == false)
                return false;

            bool success = false;

            try
            {
                // Two bytes share one register, so byte indices map to registers by integer
                // division; for example, bytes 5..12 lie in registers 2..6, and the request asks
                // for 5 registers, whose reply holds byte 4 and byte 13 as well.
                int firstRegisterIndex = startIndex / 2;
                int lastRegisterIndex = stopIndex / 2;

                ReadInputRegistersCommand command = new ReadInputRegistersCommand(_slaveId, (ushort)(arraySetting.ModbusAddress + firstRegisterIndex), (ushort)(lastRegisterIndex - firstRegisterIndex + 1));
                byte[] messageBytes = command.GetMessageBytes();

                _com.Write(messageBytes, 0, messageBytes.Length);
                _worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom, command.GetMessageString(), command.GetMessageString(EncodingType.Dec, " "), "Запрос на чтение " + arraySetting.Name + ", " + startIndex + "..." + stopIndex, false, _com.PortName));

                byte[] receivedBytes = new byte[0];
                for (int i = 0; i < ReadAttempts; ++i)
                {
                    Thread.Sleep(ReadTimeout);

                    if (_com.BytesToRead != 0)
                    {
                        int len = receivedBytes.Length;
                        Array.Resize(ref receivedBytes, receivedBytes.Length + _com.BytesToRead);
                        Array.Resize(ref receivedBytes, len + _com.Read(receivedBytes, len, receivedBytes.Length - len));

                        string errorMessage = command.ValidateAnswer(receivedBytes);
                        if (string.IsNullOrEmpty(errorMessage))
                        {
                            // The parser receives the part's start byte index and stopIndex -
                            // startIndex, and uses the command to find the register data in the
                            // reply.
                            AnswerParsingResult result = _readCommandsManager.GetSettingArray8ValuePartFromDeviceAnswer(ref arraySetting, receivedBytes, command, startIndex, stopIndex - startIndex);

                            _worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, receivedBytes.ConvertBytesIntoString("", EncodingType.Hex), receivedBytes.ConvertBytesIntoString(" ", EncodingType.Dec), result.ResultMessage, !result.IsSuccessful, _com.PortName));

                            arraySetting.ValueStatus = "Ок";
                            arraySetting.ValueState = SettingValueState.Good;

                            success = result.IsSuccessful;

                            Thread.Sleep(BaseExchangeEntity.ReadTimeout);
                            _com.DiscardInBuffer();
                            _com.DiscardOutBuffer();

                            return success;
                        }
                        else
                        {
                            // bad answer
                            arraySetting.ValueStatus = errorMessage;
                            arraySetting.ValueState = SettingValueState.Bad;
                        }
                    }
                }

                // Same no-answer handling as the other readers: an empty buffer gets the
                // no-response text, otherwise the last validation error stays.
                success = false;
                arraySetting.ValueState = SettingValueState.Bad;

                if (receivedBytes.Length == 0)
                {
                    arraySetting.ValueStatus = "Устройство не отвечает";
                }
                else
                {
                    _worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, receivedBytes.ConvertBytesIntoString("", EncodingType.Hex), receivedBytes.ConvertBytesIntoString(" ", EncodingType.Dec), arraySetting.ValueStatus, true, _com.PortName));
                }

                Thread.Sleep(BaseExchangeEntity.ReadTimeout);
                _com.DiscardInBuffer();
                _com.DiscardOutBuffer();

                return success;
            }
            catch (System.Exception ex)
            {
                _worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom, "", "", ex.Message, true, _com.PortName));
                // Only the exception text goes to the event log here, without the setting's name.
                _worker.ReportProgress(0, new EventLogArguments(LogMessageType.Error, ex.Message));
                arraySetting.ValueStatus = "Ошибка";
                arraySetting.ValueState = SettingValueState.Bad;

                if (_com != null)
                {
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                }

                return false;
            }
        }

        //--------------------------------------------------------------------------------
        private bool GetStringSettingValue(ref StringSetting stringSetting)
        {
            if (_com.IsOpen == false)
                if (TryOpenComPort() == false)
                {
                    _worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Не удалось установить значение настройки", true, "COM"));
                    return false;
                }

            bool success = true;
            // A string is read up to its MaxLength in StringPartition-sized parts, with the same
            // index scheme as the byte array.
            int partsAmount = GetPartsAmount(stringSetting.MaxLength, StringPartition);
            int lastPartLength = GetElementsAmountInLastPart(stringSetting.MaxLength, StringPartition);

            for (int i = 0; i < partsAmount; ++i)
            {
                if (success == true)
                {
                    Thread.Sleep(ReadTimeout);

                    ushort length = (i == (partsAmount - 1) ? (ushort)lastPartLength : (ushort)StringPartition);
                    ushort startIndex = (ushort)(i * StringPartition);
                    ushort stopIndex = (ushort)(i * StringPartition + length - 1);

                    // The parser reports whether this part holds a null symbol; reading stops
                    // there because later parts are not requested. The break also happens when
                    // that part failed, and then the part's false result is returned.
                    bool hasNullSymbol = false;
                    success = GetPartOfStringSetting(ref stringSetting, startIndex, stopIndex, out hasNullSymbol);
                    if (hasNullSymbol == true)
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }

            return success;
        }

        //--------------------------------------------------------------------------------
        private bool GetPartOfStringSetting(ref StringSetting stringSetting, ushort startIndex, ushort stopIndex, out bool hasNullSymbol)
        {
            // Assigned first so that every early return leaves the out value false.
            hasNullSymbol = false;

            if (_com.IsOpen == false)
                return false;

            bool success = false;

            try
            {
                // Same byte-to-register mapping as the uint8 reader, so a part with an odd start
                // or even stop also covers a neighbouring byte.
                int firstRegisterIndex = startIndex / 2;
                int lastRegisterIndex = stopIndex / 2;

                ReadInputRegistersCommand command = new ReadInputRegistersCommand(_slaveId, (ushort)(stringSetting.ModbusAddress + firstRegisterIndex), (ushort)(lastRegisterIndex - firstRegisterIndex + 1));
                byte[] messageBytes = command.GetMessageBytes();

                _com.Write(messageBytes, 0, messageBytes.Length);
                _worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom, command.GetMessageString(), command.GetMessageString(EncodingType.Dec, " "), "Запрос на чтение " + stringSetting.Name + ", " + startIndex + "..." + stopIndex, false, _com.PortName));

                byte[] receivedBytes = new byte[0];
                for (int i = 0; i < ReadAttempts; ++i)
                {
                    Thread.Sleep(ReadTimeout);

                    if (_com.BytesToRead != 0)
                    {
                        int len = receivedBytes.Length;
                        Array.Resize(ref receivedBytes, receivedBytes.Length + _com.BytesToRead);
                        Array.Resize(ref receivedBytes, len + _com.Read(receivedBytes, len, receivedBytes.Length - len));

                        string errorMessage = command.ValidateAnswer(receivedBytes);
                        if (string.IsNullOrEmpty(errorMessage))
                        {
                            // hasNullSymbol is set only by this parser call, so it can be true
                            // only after a validated answer was parsed.
                            AnswerParsingResult result = _readCommandsManager.GetSettingStringValuePartFromDeviceAnswer(ref stringSetting, receivedBytes, command, startIndex, stopIndex - startIndex, out hasNullSymbol);

                            _worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, receivedBytes.ConvertBytesIntoString("", EncodingType.Hex), receivedBytes.ConvertBytesIntoString(" ", EncodingType.Dec), result.ResultMessage, !result.IsSuccessful, _com.PortName));

                            stringSetting.ValueStatus = "Ок";
                            stringSetting.ValueState = SettingValueState.Good;

                            success = result.IsSuccessful;

                            Thread.Sleep(BaseExchangeEntity.ReadTimeout);
                            _com.DiscardInBuffer();
                            _com.DiscardOutBuffer();

                            return success;
                        }
                        else
                        {
                            // bad answer
                            stringSetting.ValueStatus = errorMessage;
                            stringSetting.ValueState = SettingValueState.Bad;
                        }
                    }
                }

                success = false;
                stringSetting.ValueState = SettingValueState.Bad;

                if (receivedBytes.Length == 0)
                {
                    // A no-response status replaces any earlier text only when no byte arrived in
                    // any of the polls.
                    stringSetting.ValueStatus = "Устройство не отвечает";
                }
                else
                {
                    _worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, receivedBytes.ConvertBytesIntoString("", EncodingType.Hex), receivedBytes.ConvertBytesIntoString(" ", EncodingType.Dec), stringSetting.ValueStatus, true, _com.PortName));
                }

                Thread.Sleep(BaseExchangeEntity.ReadTimeout);
                _com.DiscardInBuffer();
                _com.DiscardOutBuffer();

                return success;
            }
            catch (System.Exception ex)
            {
                _worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom, "", "", ex.Message, true, _com.PortName));
                _worker.ReportProgress(0, new EventLogArguments(LogMessageType.Error, ex.Message));

                if (_com != null)
                {
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                }

                // Here the status is set after the buffers are cleared, with the same end state as
                // the other readers: Bad with an error status.
                stringSetting.ValueStatus = "Ошибка";
                stringSetting.ValueState = SettingValueState.Bad;
                return false;
            }
        }

        //--------------------------------------------------------------------------------
    }
    //--------------------------------------------------------------------------------
}
