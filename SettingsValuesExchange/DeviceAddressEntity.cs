/*
 * Reads and writes a Modbus device's own slave address, which is held in one register, over a
 * serial port provided by the base exchange entity. GetDeviceAddress and SetDeviceAddress each
 * build a fresh BackgroundWorker and run ReadingRegisterProcedure or SetRegisterProcedure on it.
 * They then block the caller, pumping window messages, until the worker ends. The worker
 * procedures hand back their outcome through the fields _deviceAddress and _addressSetResult,
 * which the public methods reset before starting and read once the worker is no longer busy. Log
 * lines reach the UI as progress reports handled by ReportProgressProcedure.
 */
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
    /// The register address and device name are fixed at construction. Every request goes to the
    /// slave id passed to the base.
    /// </summary>
    public class DeviceAddressEntity : BaseExchangeEntity
    {
        /// <summary>
        /// This is the register holding the device's address. It is read with
        /// ReadInputRegistersCommand and written with WriteSingleRegisterCommand.
        /// </summary>
        private ushort _addressOfRegister;

        private string _deviceName;

        /// <summary>
        /// Carries the address between the public methods and the worker: it is input to
        /// SetRegisterProcedure and output of ReadingRegisterProcedure, and null means no valid
        /// value.
        /// </summary>
        private byte? _deviceAddress;

        /// <summary>
        /// Set to true only when a write gets a reply that passes validation.
        /// </summary>
        private bool _addressSetResult;

        public DeviceAddressEntity(
            SerialPort com, IMainWindowInterface mainForm, ushort addressOfDeviceSlaveId,
            byte slaveId, string deviceName) : base(com, mainForm, slaveId)
        {
            _addressOfRegister = addressOfDeviceSlaveId;
            _deviceName = deviceName;
        }

        /// <summary>
        /// Runs on the worker thread. It sends one read request for a single register, then polls
        /// the port up to ReadAttempts times, sleeping ReadTimeout before each poll, and stops at
        /// the first accumulated reply that validates. The result goes into _deviceAddress, not
        /// into the DoWork result.
        /// </summary>
        private void ReadingRegisterProcedure(object sender, DoWorkEventArgs args)
        {
            // If the port is closed and cannot be opened, only a log line is reported, and
            // _deviceAddress keeps the null that GetDeviceAddress set.
            if (!_com.IsOpen && !TryOpenComPort())
            {
                _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                    new ComLogArguments(LogEntryType.Message, String.Empty, String.Empty,
                        "Не удалось прочитать значение адреса устройства", true, "COM"));
                return;
            }
            try
            {
                // Holding _locker across both request and reply stops any other exchange using the
                // same lock from writing to the port between them.
                lock (_locker)
                {
                    var command = new ReadInputRegistersCommand(_slaveId, _addressOfRegister, 1);
                    var messageBytes = command.GetMessageBytes();
                    _com.Write(messageBytes, 0, messageBytes.Length);
                    _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                        new ComLogArguments(LogEntryType.WriteIntoCom,
                            command.GetMessageString(ModbusRtuDriver.EncodingType.Hex, String.Empty),
                            command.GetMessageString(ModbusRtuDriver.EncodingType.Dec, " "),
                            "Запрос на чтение адреса устройства \"" + _deviceName + "\"", false, _com.PortName));
                    var totalBytes = new byte[] { };
                    var response = String.Empty;
                    // Bytes accumulate across attempts, so a reply split over several polls is
                    // validated whole once its last part arrives.
                    for (var i = 0; i < ReadAttempts; i++)
                    {
                        Thread.Sleep(ReadTimeout);
                        // An empty poll still uses up one attempt, so silence ends the loop after
                        // ReadAttempts sleeps.
                        if (_com.BytesToRead == 0)
                            continue;

                        var currentByteCount = totalBytes.Length;
                        // The buffer first grows by BytesToRead, then the next resize trims it to
                        // what Read actually returned. Example: with 4 bytes held and BytesToRead
                        // at 3, the length becomes 7; if Read returns 2, the length is set to 6.
                        Array.Resize(ref totalBytes, totalBytes.Length + _com.BytesToRead);
                        Array.Resize(ref totalBytes, currentByteCount + _com.Read(totalBytes, currentByteCount, totalBytes.Length - currentByteCount));
                        // ValidateAnswer returns an empty string for an accepted reply and an
                        // error text otherwise. A non-empty text makes the loop wait for more
                        // bytes on the next attempt.
                        response = command.ValidateAnswer(totalBytes);
                        if (!String.IsNullOrEmpty(response))
                            continue;

                        // Only the byte that GetLoByte takes from the register value is kept as
                        // the address.
                        var registerValue = (ushort)command.GetValue(totalBytes, 0);
                        var loByte = registerValue.GetLoByte();
                        _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                            new ComLogArguments(LogEntryType.ReadFromCom,
                                totalBytes.ConvertBytesIntoString(String.Empty, ModbusRtuDriver.EncodingType.Hex),
                                totalBytes.ConvertBytesIntoString(" ", ModbusRtuDriver.EncodingType.Dec), "Чтение адреса устройства успешно: " + loByte,
                                false, _com.PortName));

                        _deviceAddress = loByte;
                        // Clearing both buffers leaves no stray bytes to be mixed into the next
                        // exchange's reply.
                        _com.DiscardInBuffer();
                        _com.DiscardOutBuffer();
                        return;
                    }

                    // Reached only when no attempt produced a valid reply.
                    _deviceAddress = null;

                    // An empty buffer means the device was silent. Otherwise the received bytes
                    // are logged together with the last validation text.
                    if (totalBytes.Length == 0)
                    {
                        _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                            new ComLogArguments(LogEntryType.Message, String.Empty, String.Empty,
                                "Не удалось прочитать значение адреса устройства: устройство не отвечает", true, "COM"));
                    }
                    else
                    {
                        _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                            new ComLogArguments(LogEntryType.ReadFromCom,
                                totalBytes.ConvertBytesIntoString(String.Empty, ModbusRtuDriver.EncodingType.Hex),
                                totalBytes.ConvertBytesIntoString(" ", ModbusRtuDriver.EncodingType.Dec), "Не удалось прочитать значение адреса устройства: " + response,
                                true, _com.PortName));
                    }
                }
            }
            catch (Exception exception)
            {
                // The exception is reported to both the COM log and the event log. _deviceAddress
                // keeps whatever value it last held.
                _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                    new ComLogArguments(LogEntryType.Message, String.Empty, String.Empty,
                        "Ошибка получения адреса устройства: " + exception.Message, true, "COM"));
                _worker.ReportProgress((int)ExchangeType.WriteToEventLog,
                    new EventLogArguments(LogMessageType.Error, exception.Message));
            }
            finally
            {
                // Runs on every exit from the try, including the early success return, so the
                // buffers are cleared again.
                if (_com != null)
                {
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                }
            }
        }

        /// <summary>
        /// Writes the address from _deviceAddress into the register with a single-register write.
        /// It then waits for a reply with the same polling loop as the read, and success sets
        /// _addressSetResult.
        /// </summary>
        private void SetRegisterProcedure(object sender, DoWorkEventArgs args)
        {
            if (!_com.IsOpen && !TryOpenComPort())
            {
                _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                    new ComLogArguments(LogEntryType.Message, String.Empty, String.Empty,
                        "Не удалось установить адрес устройства", true, "COM"));
                return;
            }
            try
            {
                lock (_locker)
                {
                    // Because the value starts at 0, only what SetLoByte places in it comes from
                    // the address.
                    ushort valueBytes = 0;
                    // _deviceAddress.Value needs a non-null address, which SetDeviceAddress stores
                    // before starting the worker.
                    valueBytes = valueBytes.SetLoByte(_deviceAddress.Value);
                    var command = new WriteSingleRegisterCommand(_slaveId, _addressOfRegister);
                    command.AddValue(valueBytes);
                    var messageBytes = command.GetMessageBytes();
                    _com.Write(messageBytes, 0, messageBytes.Length);
                    _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                        new ComLogArguments(LogEntryType.WriteIntoCom,
                            command.GetMessageString(ModbusRtuDriver.EncodingType.Hex, String.Empty),
                            command.GetMessageString(ModbusRtuDriver.EncodingType.Dec, " "), "Установка адреса \"" + _deviceAddress + "\" для опроса устройства \"" + _deviceName + "\" по протоколу Modbus",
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

                        _addressSetResult = true;
                        _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                            new ComLogArguments(LogEntryType.ReadFromCom,
                                totalBytes.ConvertBytesIntoString(String.Empty, ModbusRtuDriver.EncodingType.Hex),
                                totalBytes.ConvertBytesIntoString(" ", ModbusRtuDriver.EncodingType.Dec), "Установка адреса успешна",
                                false, _com.PortName));
                        _com.DiscardInBuffer();
                        _com.DiscardOutBuffer();
                        return;
                    }

                    // On failure the stored address is cleared, so _deviceAddress no longer holds
                    // the requested value.
                    _deviceAddress = null;

                    if (totalBytes.Length == 0)
                    {
                        _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                            new ComLogArguments(LogEntryType.Message, String.Empty, String.Empty,
                                "Не удалось установить адрес устройства: устройство не отвечает", true, "COM"));
                    }
                    else
                    {
                        _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                            new ComLogArguments(LogEntryType.ReadFromCom,
                                totalBytes.ConvertBytesIntoString(String.Empty, ModbusRtuDriver.EncodingType.Hex),
                                totalBytes.ConvertBytesIntoString(" ", ModbusRtuDriver.EncodingType.Dec), "Не удалось установить адрес устройства: " + response,
                                true, _com.PortName));
                    }
                }
            }
            catch (Exception exception)
            {
                // An exception leaves _addressSetResult as it was, which is false unless a
                // validated reply had already set it.
                _worker.ReportProgress((int)ExchangeType.WriteToEventLog,
                    new EventLogArguments(LogMessageType.Error, "Ошибка установки адрес устройства для опроса по протоколу Modbus: " + exception.Message));
                _worker.ReportProgress((int)ExchangeType.WriteToComPortLine,
                    new ComLogArguments(LogEntryType.Message, String.Empty, String.Empty, "Ошибка установки адрес устройства для опроса по протоколу Modbus: " + exception.Message, true, "COM"));
            }
            finally
            {
                if (_com != null)
                {
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                }
            }
        }

        /// <summary>
        /// Blocks until the read ends. It returns the address, or null when the port could not be
        /// opened, no valid reply came, or an exception hit before a value was stored. The loop
        /// sleeps 1 ms and calls Application.DoEvents, so progress reports can reach
        /// ReportProgressProcedure while the caller waits.
        /// </summary>
        public byte? GetDeviceAddress()
        {
            // Resetting first ensures a value from an earlier call is never returned.
            _deviceAddress = null;
            // A new worker is created for each call. The procedures report through _worker, so it
            // must be assigned before RunWorkerAsync starts them.
            _worker = new BackgroundWorker()
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            _worker.DoWork += ReadingRegisterProcedure;
            _worker.ProgressChanged += ReportProgressProcedure;
            _worker.RunWorkerAsync();

            while (_worker.IsBusy)
            {
                Thread.Sleep(1);
                Application.DoEvents();
            }

            return _deviceAddress;
        }

        /// <summary>
        /// Returns true only if a validated reply arrived. The address to write travels to the
        /// worker through _deviceAddress.
        /// </summary>
        public bool SetDeviceAddress(byte address)
        {
            _addressSetResult = false;
            _deviceAddress = address;
            _worker = new BackgroundWorker()
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            _worker.DoWork += SetRegisterProcedure;
            _worker.ProgressChanged += ReportProgressProcedure;
            _worker.RunWorkerAsync();

            while (_worker.IsBusy)
            {
                Thread.Sleep(1);
                Application.DoEvents();
            }

            return _addressSetResult;
        }
    }
}
