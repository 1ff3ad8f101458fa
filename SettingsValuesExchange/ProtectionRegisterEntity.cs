/*
 * Reads and sets a register-protection coil on a Modbus device over the serial port provided by
 * the base exchange entity. GetProtectionFlagValue and SetProtectionStateValueTrue each start a
 * fresh BackgroundWorker running ReadingProtectionFlagProcedure or SetProtectionFlagProcedure.
 * They then block while pumping window messages until the worker ends. The procedures return their
 * outcome through _tempConfigurationState and _protectionSetResult, which the public methods reset
 * before starting. A read maps the coil onto a ConfigurationState, while a write can only turn the
 * coil on.
 */
using ConfiguratorXmlData;
using ModbusRtuDriver;
using ModbusRtuDriver.CommandTypes;
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace SettingsValuesExchange
{
    /// <summary>
    /// The coil address and device name are fixed per instance, and every request goes to the slave
    /// id passed to the base.
    /// </summary>
    public class ProtectionRegisterEntity : BaseExchangeEntity
    {
        /// <summary>
        /// This coil is read with ReadCoilsCommand and written with WriteSingleCoilCommand.
        /// </summary>
        private ushort _protectionFlagAddress;

        private string _deviceName;

        /// <summary>
        /// Holds the read worker's result, which GetProtectionFlagValue reads back after the worker
        /// ends.
        /// </summary>
        private ConfigurationState _tempConfigurationState;

        /// <summary>
        /// Holds the write worker's result: true only after a reply passes validation.
        /// </summary>
        private bool _protectionSetResult;

        public ProtectionRegisterEntity(
            SerialPort com, IMainWindowInterface mainForm, ushort protectionFlagAddress,
            byte slaveId, string deviceName) : base(com, mainForm, slaveId)
        {
            _protectionFlagAddress = protectionFlagAddress;
            _deviceName = deviceName;
            // Unknown is the value held until a read succeeds.
            _tempConfigurationState = ConfigurationState.Unknown;
            _protectionSetResult = false;
        }

        /// <summary>
        /// Reads one coil and maps it as follows: set gives Running, clear gives Stopped. No
        /// answer, a bad reply or an exception gives Unknown.
        /// </summary>
        private void ReadingProtectionFlagProcedure(object sender, DoWorkEventArgs args)
        {
            // A port that is closed and cannot be opened leaves the state at Unknown, with one log
            // line reported.
            if (!_com.IsOpen && !TryOpenComPort())
            {
                _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                    new ComLogArguments(LogEntryType.Message, String.Empty, String.Empty,
                        "Не удалось прочитать значение флага защиты регистров", true, _com.PortName));
                return;
            }
            try
            {
                // Holding _locker across both request and reply stops any other exchange using the
                // same lock from using the port in between.
                lock (_locker)
                {
                    var command = new ReadCoilsCommand(_slaveId, _protectionFlagAddress, 1);
                    var messageBytes = command.GetMessageBytes();
                    _com.Write(messageBytes, 0, messageBytes.Length);
                    _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                        new ComLogArguments(LogEntryType.WriteIntoCom,
                            command.GetMessageString(ModbusRtuDriver.EncodingType.Hex, String.Empty),
                            command.GetMessageString(ModbusRtuDriver.EncodingType.Dec, " "), "Запрос на чтение состояния флага защиты регистров устройства " + _deviceName, 
                            false, _com.PortName));
                    var totalBytes = new byte[] { };
                    var response = String.Empty;
                    // Each attempt sleeps ReadTimeout, appends whatever bytes have arrived, and
                    // revalidates the whole buffer, so a reply split over polls is still accepted.
                    for (var i = 0; i < ReadAttempts; i++)
                    {
                        Thread.Sleep(ReadTimeout);
                        if (_com.BytesToRead == 0)
                            continue;

                        var currentByteCount = totalBytes.Length;
                        // The buffer grows by BytesToRead, then shrinks to what Read returned.
                        // Example: with 0 bytes held and BytesToRead at 5, the length is 5; if
                        // Read returns 5, it stays 5.
                        Array.Resize(ref totalBytes, totalBytes.Length + _com.BytesToRead);
                        Array.Resize(ref totalBytes, currentByteCount + _com.Read(totalBytes, currentByteCount, totalBytes.Length - currentByteCount));
                        // An empty string from ValidateAnswer means the reply is accepted. Any
                        // other text keeps the loop polling.
                        response = command.ValidateAnswer(totalBytes);
                        if (!String.IsNullOrEmpty(response))
                            continue;

                        // GetValue's result is cast to bool. A failed cast goes to the catch,
                        // which sets Unknown.
                        var isFlagSet = (bool)command.GetValue(totalBytes, 0);
                        _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                            new ComLogArguments(LogEntryType.ReadFromCom,
                                totalBytes.ConvertBytesIntoString(String.Empty, ModbusRtuDriver.EncodingType.Hex),
                                totalBytes.ConvertBytesIntoString(" ", ModbusRtuDriver.EncodingType.Dec), "Чтение флага защиты регистров успешно: " + isFlagSet.ToString(),
                                false, _com.PortName));

                        _tempConfigurationState = isFlagSet ? ConfigurationState.Running : ConfigurationState.Stopped;
                        // Clearing both buffers keeps leftover bytes out of the next exchange.
                        _com.DiscardInBuffer();
                        _com.DiscardOutBuffer();
                        return;
                    }

                    // Both failure branches set Unknown. They differ only in whether the received
                    // bytes are logged.
                    if (totalBytes.Length == 0)
                    {
                        _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                            new ComLogArguments(LogEntryType.Message, String.Empty, String.Empty,
                                "Не удалось прочитать значение флага защиты регистров: устройство не отвечает", true, "COM"));
                        _tempConfigurationState = ConfigurationState.Unknown;
                    }
                    else
                    {
                        _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                            new ComLogArguments(LogEntryType.ReadFromCom,
                                totalBytes.ConvertBytesIntoString(String.Empty, ModbusRtuDriver.EncodingType.Hex),
                                totalBytes.ConvertBytesIntoString(" ", ModbusRtuDriver.EncodingType.Dec), "Не удалось прочитать значение флага защиты регистров: " + response,
                                true, _com.PortName));
                        _tempConfigurationState = ConfigurationState.Unknown;
                    }

                    // Waiting one more ReadTimeout before clearing lets late bytes of a failed
                    // reply arrive and be dropped here, instead of being read by the next request.
                    Thread.Sleep(ReadTimeout);
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                }
            }
            catch (Exception exception)
            {
                _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                    new ComLogArguments(LogEntryType.Message, String.Empty, String.Empty,
                        "Не удалось прочитать значение флага защиты регистров: " + exception.Message, true, "COM"));
                _worker.ReportProgress((int)ExchangeType.WriteToEventLog,
                    new EventLogArguments(LogMessageType.Error, exception.Message));
                // Any exception during the exchange also yields Unknown.
                _tempConfigurationState = ConfigurationState.Unknown;
            }
            finally
            {
                // Clearing the buffers can itself throw, for instance once the port is closed.
                // This finally ignores that, so the procedure does not end with an exception from
                // here.
                try
                {
                    if (_com != null)
                    {
                        _com.DiscardInBuffer();
                        _com.DiscardOutBuffer();
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Sends one WriteSingleCoil request carrying true, so this class can set the flag but
        /// never clear it. It polls for the reply the same way the read does, and the first
        /// validated reply sets _protectionSetResult.
        /// </summary>
        private void SetProtectionFlagProcedure(object sender, DoWorkEventArgs args)
        {
            if (!_com.IsOpen && !TryOpenComPort())
            {
                _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                    new ComLogArguments(LogEntryType.Message, String.Empty, String.Empty,
                        "Не удалось установить значение флага защиты регистров", true, "COM"));
                return;
            }
            try
            {
                lock (_locker)
                {
                    var command = new WriteSingleCoilCommand(_slaveId, _protectionFlagAddress);
                    command.AddValue(true);
                    var messageBytes = command.GetMessageBytes();
                    _com.Write(messageBytes, 0, messageBytes.Length);
                    _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                        new ComLogArguments(LogEntryType.WriteIntoCom,
                            command.GetMessageString(ModbusRtuDriver.EncodingType.Hex, String.Empty),
                            command.GetMessageString(ModbusRtuDriver.EncodingType.Dec, " "), "Установка флага защиты регистров утройства " + _deviceName,
                            false, _com.PortName));
                    var totalBytes = new byte[] { };
                    var response = String.Empty;
                    // Any reply that validates counts as success; its content is not otherwise
                    // checked.
                    for (var i = 0; i < ReadAttempts; i++)
                    {
                        Thread.Sleep(ReadTimeout);
                        if (_com.BytesToRead == 0)
                            continue;

                        var currentByteCount = totalBytes.Length;
                        Array.Resize(ref totalBytes, totalBytes.Length + _com.BytesToRead);
                        Array.Resize(ref totalBytes, currentByteCount + _com.Read(totalBytes, currentByteCount, totalBytes.Length - currentByteCount));
                        response = command.ValidateAnswer(totalBytes);
                        if (!String.IsNullOrEmpty(response))
                            continue;

                        _protectionSetResult = true;
                        _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                            new ComLogArguments(LogEntryType.ReadFromCom,
                                totalBytes.ConvertBytesIntoString(String.Empty, ModbusRtuDriver.EncodingType.Hex),
                                totalBytes.ConvertBytesIntoString(" ", ModbusRtuDriver.EncodingType.Dec), "Установка флага успешна",
                                false, _com.PortName));

                        _com.DiscardInBuffer();
                        _com.DiscardOutBuffer();
                        return;
                    }

                    // Reached only after every attempt failed. This restates the false that the
                    // caller already set.
                    _protectionSetResult = false;

                    // Silence is logged without bytes. Otherwise the received bytes and the last
                    // validation text are logged.
                    if (totalBytes.Length == 0)
                    {
                        _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                            new ComLogArguments(LogEntryType.ReadFromCom, String.Empty, String.Empty,
                                "Установка флага неуспешна: устройство не отвечает",
                                false, _com.PortName));
                    }
                    else
                    {
                        _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                            new ComLogArguments(LogEntryType.ReadFromCom,
                                totalBytes.ConvertBytesIntoString(String.Empty, ModbusRtuDriver.EncodingType.Hex),
                                totalBytes.ConvertBytesIntoString(" ", ModbusRtuDriver.EncodingType.Dec), "Установка флага неуспешна: " + response,
                                true, _com.PortName));
                    }
                }
            }
            catch (Exception exception)
            {
                // _protectionSetResult stays as it was, which is false unless a validated reply
                // had already set it.
                _worker.ReportProgress((int)ExchangeType.WriteToEventLog,
                    new EventLogArguments(LogMessageType.Error, "Ошибка установки флага защиты регистров: " + exception.Message));
                _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                    new ComLogArguments(LogEntryType.Message, String.Empty, String.Empty, "Ошибка установки флага защиты регистров: " + exception.Message, true, "COM"));
            }
            finally
            {
                // Runs on every exit from the try, including the early success return.
                if (_com != null)
                {
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                }
            }
        }
 
        /// <summary>
        /// Blocks the caller, pumping UI messages, until the read worker ends. Returns Unknown
        /// unless a valid reply was parsed.
        /// </summary>
        public ConfigurationState GetProtectionFlagValue()
        {
            // Resetting first ensures an earlier call's state is never returned.
            _tempConfigurationState = ConfigurationState.Unknown;
            // A new worker is created for each call. The procedure reports through _worker, so it
            // must be assigned before RunWorkerAsync.
            _worker = new BackgroundWorker()
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            _worker.DoWork += ReadingProtectionFlagProcedure;
            _worker.ProgressChanged += ReportProgressProcedure;
            _worker.RunWorkerAsync();

            while (_worker.IsBusy)
            {
                Thread.Sleep(1);
                Application.DoEvents();
            }
            return _tempConfigurationState;
        }

        /// <summary>
        /// Returns true only when the device answered the coil write with a reply that passed
        /// validation. It blocks and pumps messages the same way GetProtectionFlagValue does.
        /// </summary>
        public bool SetProtectionStateValueTrue()
        {
            // Starting from false means an early return for a closed port still reports failure.
            _protectionSetResult = false;
            _worker = new BackgroundWorker()
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            _worker.DoWork += SetProtectionFlagProcedure;
            _worker.ProgressChanged += ReportProgressProcedure;
            _worker.RunWorkerAsync();

            while (_worker.IsBusy)
            {
                Thread.Sleep(1);
                Application.DoEvents();
            }
            return _protectionSetResult;
        }
    }
}
