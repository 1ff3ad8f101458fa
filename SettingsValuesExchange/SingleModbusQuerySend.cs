/*
 * Sends one Modbus RTU frame over a serial port on a background worker and passes log entries and
 * a completion signal to a secondary form. Send starts the worker, then blocks its caller while
 * pumping the UI message loop until the worker ends. SendProcedure writes either a built command
 * or raw bytes, polls for a reply, and validates it only when a command was given. Progress code 1
 * carries a log entry and code 5 marks completion; ReportProgressProcedure turns these into form
 * calls. Serial access inside the procedure is serialized through the inherited _locker.
 */
namespace SettingsValuesExchange
{
    using System;
    using System.IO.Ports;
    using System.Threading;
    using System.ComponentModel;
    using System.Windows.Forms;
    using ModbusRtuDriver;

    public class SingleModbusQuerySend : BaseExchangeEntity
    {
        /// <summary>
        /// Each constructor sets only one of _command and _bytesForWrite; SendProcedure tests
        /// _command for null to choose between command mode and raw-bytes mode.
        /// </summary>
        private readonly ModbusRtuCommand _command;
        private readonly byte[] _bytesForWrite;
        private ISecondaryModbusForm _secondaryForm;

        /// <summary>
        /// ctor.
        /// </summary>
        /// <param name="com">SerialPort insance.</param>
        public SingleModbusQuerySend(SerialPort com, ISecondaryModbusForm secondaryForm, ModbusRtuCommand command) : base(com, null, 0)
        {
            _command = command;
            _secondaryForm = secondaryForm; 

        }

        /// <summary>
        /// ctor.
        /// </summary>
        /// <param name="com">SerialPort insance.</param>
        public SingleModbusQuerySend(SerialPort com, ISecondaryModbusForm secondaryForm, byte[] bytesForWrite) : base(com, null, 0)
        {
            _bytesForWrite = bytesForWrite;
            _secondaryForm = secondaryForm; 

        }

        /// <summary>
        /// Метод отправлет модбас команду.
        /// </summary>
        public void Send()
        {
            // A fresh worker is built on each call, so handlers are attached to the new instance
            // only.
            _worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            _worker.DoWork += SendProcedure;
            _worker.ProgressChanged += ReportProgressProcedure;

            _worker.RunWorkerAsync();

            // Polling IsBusy with DoEvents keeps the form responsive and lets the ProgressChanged
            // handlers run on a UI thread while the caller waits.
            while (_worker.IsBusy)
            {
                Thread.Sleep(1);
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Приватный метод с процедурой отправки модбас комманды.
        /// </summary>
        /// <param name="sender">вызывающий объект.</param>
        /// <param name="args">параметры вызова.</param>
        private void SendProcedure(object sender, DoWorkEventArgs args)
        {
            
            // This return happens before the try block, so the finally is skipped; code 5 is
            // reported here by hand so the form still leaves waiting mode.
            if (!_com.IsOpen)
            {
                 _worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Не удалось установить значение настройки: порт закрыт", true, "COM"));
                _worker.ReportProgress(5);
                return;
            }

            try
            {
                lock (_locker)
                {
                    byte[] bytes = _command == null ? _bytesForWrite : _command.GetMessageBytes();
                    _com.Write(bytes, 0, bytes.Length);

                    _worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom, "", _command == null ? _bytesForWrite.ConvertBytesIntoString(" ", EncodingType.Dec) : _command.GetMessageString(EncodingType.Dec, " "), "Команда отправлена", false, _com.PortName));
                    var answer = new byte[0];
                    var errorMessage = string.Empty;

                    // Each attempt waits ReadTimeout, then appends any bytes that have arrived, so
                    // a reply split across several reads is gathered into one array.
                    for (var i = 0; i < ReadAttempts; i++)
                    {
                        Thread.Sleep(ReadTimeout);
                        if (_com.BytesToRead == 0) continue;
                        var lastLength = answer.Length;
                        // The array grows by the pending count, then is trimmed to what Read
                        // returned: with 3 bytes held and 5 pending it becomes 8, and if Read
                        // returns 4 it is cut to 7.
                        Array.Resize(ref answer, answer.Length + _com.BytesToRead);
                        Array.Resize(ref answer, lastLength + _com.Read(answer, lastLength, answer.Length - lastLength));

                        // Raw-bytes mode never validates, so it keeps reading through every
                        // attempt and gathers all bytes received.
                        if (_command == null) continue;
                        // errorMessage keeps the last validation result, which is logged if no
                        // attempt yields a valid answer.
                        errorMessage = _command.ValidateAnswer(answer);

                        if (string.IsNullOrEmpty(errorMessage))
                        {
                            _worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, answer.ConvertBytesIntoString("", EncodingType.Hex), answer.ConvertBytesIntoString(" ", EncodingType.Dec), "Отправка команды успешна", false, _com.PortName));
                            _com.DiscardInBuffer();
                            _com.DiscardOutBuffer();
                            // Returning here still runs the finally block, which waits, clears the
                            // buffers again and reports code 5.
                            return;
                        }
                    }

                    if (answer.Length == 0)
                    {
                        _worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, "", "", "Нет ответа", true, _com.PortName));
                        
                    }
                    else
                    {
                        if (_command == null)
                        {
                            _worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, answer.ConvertBytesIntoString("", EncodingType.Hex), answer.ConvertBytesIntoString(" ", EncodingType.Dec), "Получен ответ", false, _com.PortName));
                        }
                        else
                        {
                            _worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, answer.ConvertBytesIntoString("", EncodingType.Hex), answer.ConvertBytesIntoString(" ", EncodingType.Dec), errorMessage, true, _com.PortName));
                             
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Ошибка записи отправки команды: " + e.Message, true, "COM"));
                
            }
            finally
            {
                // Runs after success, failure or exception; the extra wait lets late bytes arrive
                // before the buffers are cleared, so they do not mix into the next exchange.
                System.Threading.Thread.Sleep(ReadTimeout);

                if (_com != null)
                {
                    _com.DiscardInBuffer();
                    _com.DiscardOutBuffer();
                }

                _worker.ReportProgress(5);
            }
        }

        protected override void ReportProgressProcedure(object sender, ProgressChangedEventArgs args)
        {
            // Code 1 entries without a ComLogArguments state are ignored.
            if (args.ProgressPercentage == 1)
            {
                var state = args.UserState as ComLogArguments;
                if (state != null) _secondaryForm.AddMessageIntoComLog(state.OperationType, state.HexBytes, state.AsciiBytes, state.Info, state.IsError);
            }
            else if (args.ProgressPercentage == 5)
            {
                _secondaryForm.DeactivateWaitingMode();
            }
        }
    }
}
