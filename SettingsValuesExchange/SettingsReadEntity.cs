/*
 * Polls a Modbus RTU device over a serial port on a BackgroundWorker, reading each setting from a
 * shared list of timeout entries whenever its update interval has elapsed. Start and Stop toggle
 * the _doWork flag and the worker, and ForceUpdate raises entries to priority 1 so the loop serves
 * them ahead of the normal rotation. Each read goes through GetSettingValue, which sends one
 * request for a scalar setting or splits arrays and strings into parts. Every request follows the
 * same pattern: poll for the reply, accumulate its bytes, validate, parse into the Setting, then
 * flush the port buffers. Results and log lines leave the background thread only through
 * ReportProgress, tagged 0 for event log entries, 1 for port traffic and 2 for an updated setting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using ConfiguratorXmlData;
using System.IO.Ports;
using ModbusRtuDriver;
using ModbusRtuDriver.CommandTypes;

namespace SettingsValuesExchange
{
    public class SettingsReadEntity : BaseExchangeEntity
    {
		/// <summary>
		/// Builds the read command for plain settings and parses validated device answers into
		/// Setting objects, including the partial answers for arrays and strings.
		/// </summary>
		private readonly ReadCommandsManager _readCommandsManager;

        /// <summary>
        /// Holds a reference to the caller's list, so changes made there are seen by the loop and
        /// by ForceUpdate; the list order sets the order of the normal rotation.
        /// </summary>
        private List<SettingTimeoutAction> _lstTimeOuts;

        /// <summary>
        /// A second stop signal next to the worker's CancellationPending; the loop checks both
        /// before and after each blocking step, so Stop takes effect within one sleep or one
        /// request.
        /// </summary>
        private bool _doWork;

        /// <summary>
        /// Запустить чтение значений регистров
        /// </summary>
        public void Start()
        {
            _doWork = true;
            // RunWorkerAsync throws while the worker is still busy, so Start must not be called
            // again until the previous run has returned.
            _worker.RunWorkerAsync();
        }

        /// <summary>
        /// Остановить чтение значений регистров
        /// </summary>
        public void Stop()
        {
            // This only requests an end; a request already sent, and its polling wait, still
            // complete before the loop returns.
            _doWork = false;
            _worker.CancelAsync();
        }

        /// <summary>
        /// Requests an immediate re-read of the given settings by resetting their timers and
        /// raising their priority. Settings are matched by Id; an Id with no timeout entry is
        /// skipped.
        /// </summary>
        public void ForceUpdate(List<Setting> lstSettings)
        {
            if (lstSettings == null || lstSettings.Count == 0)
                return;
            for (int i = 0; i < lstSettings.Count; i++)
            {
                // A linear search for each requested setting; when several entries share an Id,
                // only the first one found is raised.
                SettingTimeoutAction itemToUpdate = _lstTimeOuts.FirstOrDefault(item => item.SettingForUpdate.Id == lstSettings[i].Id);
                if (itemToUpdate == null)
                    continue;
                itemToUpdate.IncreasePriority();
            }
        }

        public SettingsReadEntity(SerialPort com, IMainWindowInterface mainForm, List<SettingTimeoutAction> lstTimeOuts, byte slaveId) : base(com, mainForm, slaveId)
        {
            _lstTimeOuts = lstTimeOuts;
            // The worker is created here but not started; progress reporting is enabled because
            // every result leaves the background thread through ProgressChanged.
            _worker = new BackgroundWorker()
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            // ReadingThreadProcedure runs on a pool thread, while ReportProgressProcedure receives
            // each ReportProgress call on the thread that started the worker, when that thread has
            // a synchronization context (as a UI thread does).
            _worker.DoWork += ReadingThreadProcedure;
            _worker.ProgressChanged += ReportProgressProcedure;
            _doWork = false;
            _readCommandsManager = new ReadCommandsManager();
        }

        private void ReadingThreadProcedure(object sender, DoWorkEventArgs args)
        {
			// The outer loop restarts the rotation at index 0 after each full pass and after any
			// exception that escapes the inner loop.
			while (!_worker.CancellationPending && _doWork)
			{
				// A short pause, so an empty list, or one holding only zero-interval entries, does
				// not spin at full speed.
				Thread.Sleep(1);
				try
				{
					// The index is advanced by hand, and only once the current entry has been
					// handled, so the waits below can retry the same entry.
					for (int i = 0; i < _lstTimeOuts.Count; )
					{
                        if (_worker.CancellationPending || !_doWork)
                            return;
                        // While reading is disabled the index stays put and this check repeats
                        // until _canReadSettings turns true or the loop is stopped; _isPaused
                        // exposes that state.
                        if (!_canReadSettings)
                        {
                            _isPaused = true;
                            continue;
                        }
                        _isPaused = false;
						// An UpdateInterval of zero excludes the setting from polling, and it is
						// skipped without the ReadTimeout pause.
						if (_lstTimeOuts[i].SettingForUpdate.UpdateInterval == 0)
						{
							i++;
							continue;
                        }
						// A closed port is reopened here instead of ending the pass; if reopening
						// fails, the same entry is retried after another RestoreConnectionTimeout
						// wait.
						if (!_com.IsOpen)
						{
                            // открытие порта
                            if (_worker.CancellationPending || !_doWork)
                                return;
                            _worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom, "", "", "COM порт не открыт", true, _com.PortName));
                            Thread.Sleep(RestoreConnectionTimeout);
                            if (_worker.CancellationPending || !_doWork)
                                return;
                            if (!TryOpenComPort())
                            {
                                if (_worker.CancellationPending || !_doWork)
                                    return;
                                continue;
                            }
						}

						try
						{
                            if (_worker.CancellationPending || !_doWork)
                                return;
                            // A forced entry takes this step's turn: it is read instead of entry
                            // i, and i still advances afterwards, so entry i waits for the next
                            // pass. Several forced entries are served one per step, in list order.
                            SettingTimeoutAction firstPriorityTimeout = _lstTimeOuts.FirstOrDefault(item => item.Priority == 1);
							if (firstPriorityTimeout != null)
							{
								// IncreasePriority reset this entry's timer to MinValue, so EachDo
								// runs the read at once, whatever UpdateInterval is.
								firstPriorityTimeout.EachDo(firstPriorityTimeout.SettingForUpdate.UpdateInterval, (setting) =>
								{
                                    if (!_doWork)
                                        return;
									if (_worker.CancellationPending || !_doWork)
										return;
									// _locker serializes this request and response exchange with
									// any other code locking the same object, so the port never
									// carries two requests at once.
									lock (_locker)
                                    {
										if (_worker.CancellationPending || !_doWork)
											return;
                                        // Tag 2 hands the Setting to the ProgressChanged handler
                                        // whether or not the read succeeded; its ValueState and
                                        // ValueStatus tell which.
                                        GetSettingValue(ref setting);
                                        _worker.ReportProgress(2, setting);
                                    }
									// Reached only when the read ran; EachDo clears Priority after
									// the action in any case, so a stopped read does not leave the
									// entry forced.
									firstPriorityTimeout.Priority = 0;
								});
							}
							else
							{
								// Normal rotation: EachDo reads entry i only if UpdateInterval
								// milliseconds have passed since its last read; otherwise this
								// step just pauses and moves on.
								_lstTimeOuts[i].EachDo(_lstTimeOuts[i].SettingForUpdate.UpdateInterval, (setting) =>
								{
                                    if (!_doWork)
                                        return;
									if (_worker.CancellationPending || !_doWork)
										return;
                                    lock (_locker)
                                    {
										if (_worker.CancellationPending || !_doWork)
											return;
                                        GetSettingValue(ref setting);
                                        _worker.ReportProgress(2, setting);
                                    }
								});
							}
						}
						catch (Exception e)
						{
							// A failure here is logged, and the rotation continues with the next
							// entry rather than restarting the pass.
							_worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom, "", "", "Произошла ошибка при чтении значения настройки " + _lstTimeOuts[i].SettingForUpdate.Name, true, _com.PortName));
							_worker.ReportProgress(0, new EventLogArguments(LogMessageType.Error, e.Message));
						}

                        if (_worker.CancellationPending || !_doWork)
                            return;
                        // A ReadTimeout pause follows every polled entry, so with N polled entries
                        // a full pass takes at least N such pauses.
                        Thread.Sleep(ReadTimeout);
                        if (_worker.CancellationPending || !_doWork)
                            return;
                        i++;
                    }
				}
				catch (Exception exception)
				{
					// Errors outside the per-entry try, such as those from the list or the port
					// checks, are logged, and the whole pass restarts from index 0.
					_worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom, "", "", exception.Message, true, _com.PortName));
					_worker.ReportProgress(0, new EventLogArguments(LogMessageType.Error, exception.Message));
					if (_worker.CancellationPending || !_doWork)
						return;
				}
			}
        }

		/// <summary>
		/// Получать значения настройки-массива
		/// </summary>
		/// <param name="arraySetting">Массив</param>
		private bool GetArray16SettingValue(ref Uint16ArraySetting arraySetting)
		{
			if (!_com.IsOpen)
			{
				if (!TryOpenComPort())
				{
					_worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Не удалось установить значение настройки", true, "COM"));
					return false;
				}
			}

            bool result = true;
			// For example, if the helpers yield 3 parts with 4 elements in the last one and
			// Array16Partition is 10, the loop reads elements 0..9, 10..19 and 20..23.
			int partsAmount = GetPartsAmount(arraySetting.Length, Array16Partition);
			int lastPartitionElementsAmount = GetElementsAmountInLastPart(arraySetting.Length, Array16Partition);
			for (int i = 0; i < partsAmount; i++)
			{
				// After the first failed part no further parts are requested, and false is
				// returned.
				if (result)
				{
					// A ReadTimeout gap comes before every part request, including the first one.
					Thread.Sleep(ReadTimeout);
					ushort elementsAmount = i == partsAmount - 1 ? (ushort)lastPartitionElementsAmount : (ushort)Array16Partition;
                    ushort startIndex = (ushort)(i * Array16Partition);
                    // This end index is inclusive; the ushort casts truncate, so indices past
                    // 65535 would wrap.
                    ushort endIndex = (ushort)(i * Array16Partition + elementsAmount - 1);
					result = GetPartOfArray16Setting(ref arraySetting, startIndex, endIndex);
				}
				else
				{
					break;
				}
			}

            return result;
        }

        /// <summary>
		/// Получать значения части массива настройки
		/// </summary>
		/// <param name="arraySetting">Массив</param>
        private bool GetPartOfArray16Setting(ref Uint16ArraySetting arraySetting, ushort startIndex, ushort stopIndex)
		{
			if (!_com.IsOpen)
				return false;

			bool operationResult = false;

			try
			{

				// Each element takes one 16-bit input register, so the start register is
				// ModbusAddress + startIndex and the count is stopIndex - startIndex + 1; for
				// example, elements 10..19 of an array at 100 read registers 110..119.
				ReadInputRegistersCommand command = new ReadInputRegistersCommand(_slaveId, (ushort)(arraySetting.ModbusAddress + startIndex), (ushort)(stopIndex - startIndex + 1));
				byte[] commandBytes = command.GetMessageBytes();
				_com.Write(commandBytes, 0, commandBytes.Length);
				_worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom, command.GetMessageString(EncodingType.Hex, ""), command.GetMessageString(EncodingType.Dec, " "), "Запрос на чтение " + arraySetting.Name + ", " + startIndex + "..." + stopIndex, false, _com.PortName));

				// Reply bytes accumulate across polls, because a frame may arrive in several
				// pieces.
				byte[] devResponse = new byte[] { };
				// Waits at most ReadAttempts × ReadTimeout for a valid reply, and each poll sleeps
				// before it checks the port.
				for (int i = 0; i < ReadAttempts; i++)
				{
					Thread.Sleep(ReadTimeout);
					if (_com.BytesToRead != 0)
					{
						int startByte = devResponse.Length;
						// Grows the buffer by the bytes waiting, then trims it to the count Read
						// actually returned, which can be smaller.
						Array.Resize<byte>(ref devResponse, devResponse.Length + _com.BytesToRead);
						Array.Resize<byte>(ref devResponse, startByte + _com.Read(devResponse, startByte, devResponse.Length - startByte));
						// The whole buffer received so far is validated each time; a null or empty
						// result means it holds a complete, valid answer.
						string validateResult = command.ValidateAnswer(devResponse);
						if (String.IsNullOrEmpty(validateResult))
						{
							AnswerParsingResult parsingResult = _readCommandsManager.GetSettingArray16ValuePartFromDeviceAnswer(ref arraySetting, devResponse, command, startIndex, stopIndex - startIndex + 1);
							_worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, devResponse.ConvertBytesIntoString("", EncodingType.Hex), devResponse.ConvertBytesIntoString(" ", EncodingType.Dec), parsingResult.ResultMessage, !parsingResult.IsSuccessful, _com.PortName));
							// The status becomes Good as soon as the frame validates, even if
							// parsing reports a failure; the returned bool carries the parse
							// result.
							arraySetting.ValueStatus = "Ок";
							arraySetting.ValueState = SettingValueState.Good;
							operationResult = parsingResult.IsSuccessful;
							Thread.Sleep(ReadTimeout);
							// Flushing both buffers after the pause drops late or extra bytes, so
							// they are not taken as part of the next reply.
							_com.DiscardInBuffer();
							_com.DiscardOutBuffer();

							return operationResult;
						}
						else
						{
							// An incomplete or invalid frame records the validation message and
							// polling goes on; that message stays as the status if no valid frame
							// arrives.
							arraySetting.ValueStatus = validateResult;
							arraySetting.ValueState = SettingValueState.Bad;
						}
					}
				}

				operationResult = false;
				arraySetting.ValueState = SettingValueState.Bad;
				// Receiving no bytes at all means no answer; otherwise the received bytes are
				// logged, with the last validation message as the text.
				if (devResponse.Length == 0)
				{
					arraySetting.ValueStatus = "Устройство не отвечает";
				}
				else
				{
					_worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, devResponse.ConvertBytesIntoString("", EncodingType.Hex), devResponse.ConvertBytesIntoString(" ", EncodingType.Dec), arraySetting.ValueStatus, true, _com.PortName));
				}
				Thread.Sleep(ReadTimeout);
				_com.DiscardInBuffer();
				_com.DiscardOutBuffer();

				return operationResult;
			}
			catch (Exception e)
			{
				// An exception from the port or the parser marks the setting with an error status
				// and reports failure, so the caller reads no further parts.
				_worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom, "", "", e.Message, true, _com.PortName));
				_worker.ReportProgress(0, new EventLogArguments(LogMessageType.Error, "Ошибка получения значения настройки - части массива: " + e.Message));
				arraySetting.ValueStatus = "Ошибка";
				arraySetting.ValueState = SettingValueState.Bad;
				
				return false;
			}
		}

		/// <summary>
		/// Получать значения настройки-массива
		/// </summary>
		/// <param name="arraySetting">Массив</param>
		private bool GetArray8SettingValue(ref Uint8ArraySetting arraySetting)
		{
			if (!_com.IsOpen)
			{
				if (!TryOpenComPort())
				{
					_worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Не удалось установить значение настройки", true, "COM"));
					return false;
				}
			}

			bool result = true;
			// Uses the same partitioning as the 16-bit array, with Array8Partition elements per
			// part, and stops at the first failed part.
			int partsAmount = GetPartsAmount(arraySetting.Length, Array8Partition);
			int lastPartitionElementsAmount = GetElementsAmountInLastPart(arraySetting.Length, Array8Partition);
			for (int i = 0; i < partsAmount; i++)
			{
				if (result)
				{
					Thread.Sleep(ReadTimeout);
					ushort elementsAmount = i == partsAmount - 1 ? (ushort)lastPartitionElementsAmount : (ushort)Array8Partition;
					ushort startIndex = (ushort)(i * Array8Partition);
					ushort endIndex = (ushort)(i * Array8Partition + elementsAmount - 1);
					result = GetPartOfArray8Setting(ref arraySetting, startIndex, endIndex);
				}
				else
				{
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Получать значения части массива настройки
		/// </summary>
		/// <param name="arraySetting">Массив</param>
		private bool GetPartOfArray8Setting(ref Uint8ArraySetting arraySetting, ushort startIndex, ushort stopIndex)
		{
			if (!_com.IsOpen)
				return false;

			bool operationResult = false;

			try
			{
				// Two byte elements share one 16-bit register, so byte indices are halved to
				// register indices; for example, bytes 5..12 map to registers 2..6, which is five
				// registers read from ModbusAddress + 2.
				int questionStartIndex = startIndex / 2;
				int questionStopIndex = stopIndex / 2;

				ReadInputRegistersCommand command = new ReadInputRegistersCommand(_slaveId, (ushort)(arraySetting.ModbusAddress + questionStartIndex), (ushort)(questionStopIndex - questionStartIndex + 1));
				byte[] commandBytes = command.GetMessageBytes();
				_com.Write(commandBytes, 0, commandBytes.Length);
				_worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom, command.GetMessageString(EncodingType.Hex, ""), command.GetMessageString(EncodingType.Dec, " "), "Запрос на чтение " + arraySetting.Name + ", " + startIndex + "..." + stopIndex, false, _com.PortName));

				byte[] devResponse = new byte[] { };
				for (int i = 0; i < ReadAttempts; i++)
				{
					Thread.Sleep(ReadTimeout);
					if (_com.BytesToRead != 0)
					{
						int startByte = devResponse.Length;
						Array.Resize<byte>(ref devResponse, devResponse.Length + _com.BytesToRead);
						Array.Resize<byte>(ref devResponse, startByte + _com.Read(devResponse, startByte, devResponse.Length - startByte));
						string validateResult = command.ValidateAnswer(devResponse);
						if (String.IsNullOrEmpty(validateResult))
						{
							// The parser is given the byte start index and stopIndex - startIndex,
							// not the register range.
							AnswerParsingResult parsingResult = _readCommandsManager.GetSettingArray8ValuePartFromDeviceAnswer(ref arraySetting, devResponse, command, startIndex, stopIndex - startIndex);
							_worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, devResponse.ConvertBytesIntoString("", EncodingType.Hex), devResponse.ConvertBytesIntoString(" ", EncodingType.Dec), parsingResult.ResultMessage, !parsingResult.IsSuccessful, _com.PortName));
							arraySetting.ValueStatus = "Ок";
							arraySetting.ValueState = SettingValueState.Good;
							operationResult = parsingResult.IsSuccessful;
							Thread.Sleep(ReadTimeout);
							_com.DiscardInBuffer();
							_com.DiscardOutBuffer();

							return operationResult;
						}
						else
						{
							arraySetting.ValueStatus = validateResult;
							arraySetting.ValueState = SettingValueState.Bad;
						}
					}
				}

				operationResult = false;
				arraySetting.ValueState = SettingValueState.Bad;
				if (devResponse.Length == 0)
				{
					arraySetting.ValueStatus = "Устройство не отвечает";
				}
				else
				{
					_worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, devResponse.ConvertBytesIntoString("", EncodingType.Hex), devResponse.ConvertBytesIntoString(" ", EncodingType.Dec), arraySetting.ValueStatus, true, _com.PortName));
				}
				Thread.Sleep(ReadTimeout);
				_com.DiscardInBuffer();
				_com.DiscardOutBuffer();

				return operationResult;
			}
			catch (Exception e)
			{
				_worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom, "", "", e.Message, true, _com.PortName));
				_worker.ReportProgress(0, new EventLogArguments(LogMessageType.Error, "Ошибка получения значения настройки - части массива: " + e.Message));
				arraySetting.ValueStatus = "Ошибка";
				arraySetting.ValueState = SettingValueState.Bad;

				return false;
			}
		}

		/// <summary>
		/// Получить значение строковой настройки
		/// </summary>
		/// <param name="stringSetting">Строковая настройка</param>
		private bool GetStringSettingValue(ref StringSetting stringSetting)
		{
			if (!_com.IsOpen)
			{
				if (!TryOpenComPort())
				{
					_worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Не удалось установить значение настройки", true, "COM"));
					return false;
				}
			}

			bool result = true;

			// The string is read in parts of StringPartition characters up to MaxLength, with the
			// same pacing and stop-on-failure as the arrays.
			int partsAmount = GetPartsAmount(stringSetting.MaxLength, StringPartition);
			int lastPartitionElementsAmount = GetElementsAmountInLastPart(stringSetting.MaxLength, StringPartition);
			for (int i = 0; i < partsAmount; i++)
			{
				if (result)
				{
					Thread.Sleep(ReadTimeout);
					ushort elementsAmount = i == partsAmount - 1 ? (ushort)lastPartitionElementsAmount : (ushort)StringPartition;
					ushort startIndex = (ushort)(i * StringPartition);
					ushort endIndex = (ushort)(i * StringPartition + elementsAmount - 1);
					bool hasNullSymbol = false;
					result = GetPartOfStringSetting(ref stringSetting, startIndex, endIndex, out hasNullSymbol);
					// A terminating null found in a part ends the read early, so a short string
					// costs only the parts up to its end.
					if (hasNullSymbol)
					{
						break;
					}
				}
				else
				{
					break;
				}
			}

			return result;
		}

		private bool GetPartOfStringSetting(ref StringSetting stringSetting, ushort startIndex, ushort stopIndex, out bool hasNullSymbol)
		{
			// Set first because every return path, including the closed-port one, must assign the
			// out parameter.
			hasNullSymbol = false;
			if (!_com.IsOpen)
				return false;

			bool operationResult = false;

			try
			{
				// Characters are packed two per register, as in the byte arrays, so the character
				// range is halved to a register range.
				int questionStartIndex = startIndex / 2;
				int questionStopIndex = stopIndex / 2;
				ReadInputRegistersCommand command = new ReadInputRegistersCommand(_slaveId, (ushort)(stringSetting.ModbusAddress + questionStartIndex), (ushort)(questionStopIndex - questionStartIndex + 1));
				byte[] commandBytes = command.GetMessageBytes();
				_com.Write(commandBytes, 0, commandBytes.Length);
				_worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom, command.GetMessageString(EncodingType.Hex, ""), command.GetMessageString(EncodingType.Dec, " "), "Запрос на чтение " + stringSetting.Name + ", " + startIndex + "..." + stopIndex, false, _com.PortName));

				byte[] devResponse = new byte[] { };
				for (int i = 0; i < ReadAttempts; i++)
				{
					Thread.Sleep(ReadTimeout);
					if (_com.BytesToRead != 0)
					{
						int startByte = devResponse.Length;
						Array.Resize<byte>(ref devResponse, devResponse.Length + _com.BytesToRead);
						Array.Resize<byte>(ref devResponse, startByte + _com.Read(devResponse, startByte, devResponse.Length - startByte));
						string validateResult = command.ValidateAnswer(devResponse);
						if (String.IsNullOrEmpty(validateResult))
						{
							// The parser also reports whether this part held a null character,
							// which GetStringSettingValue uses to stop reading.
							AnswerParsingResult parsingResult = _readCommandsManager.GetSettingStringValuePartFromDeviceAnswer(ref stringSetting, devResponse, command, startIndex, stopIndex - startIndex, out hasNullSymbol);
							_worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, devResponse.ConvertBytesIntoString("", EncodingType.Hex), devResponse.ConvertBytesIntoString(" ", EncodingType.Dec), parsingResult.ResultMessage, !parsingResult.IsSuccessful, _com.PortName));
							stringSetting.ValueStatus = "Ок";
							stringSetting.ValueState = SettingValueState.Good;
							operationResult = parsingResult.IsSuccessful;
							Thread.Sleep(ReadTimeout);
							_com.DiscardInBuffer();
							_com.DiscardOutBuffer();

							return operationResult;
						}
						else
						{
							stringSetting.ValueStatus = validateResult;
							stringSetting.ValueState = SettingValueState.Bad;
						}
					}
				}

				operationResult = false;
				stringSetting.ValueState = SettingValueState.Bad;
				if (devResponse.Length == 0)
				{
					stringSetting.ValueStatus = "Устройство не отвечает";
				}
				else
				{
					_worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, devResponse.ConvertBytesIntoString("", EncodingType.Hex), devResponse.ConvertBytesIntoString(" ", EncodingType.Dec), stringSetting.ValueStatus, true, _com.PortName));
				}
				Thread.Sleep(ReadTimeout);
				_com.DiscardInBuffer();
				_com.DiscardOutBuffer();

				return operationResult;
			}
			catch (Exception e)
			{
				_worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom, "", "", e.Message, true, _com.PortName));
				_worker.ReportProgress(0, new EventLogArguments(LogMessageType.Error, e.Message));
				stringSetting.ValueStatus = "Ошибка";
				stringSetting.ValueState = SettingValueState.Bad;
				
				return false;
			}
		}

        /// <summary>
        /// Получить значение настройки
        /// </summary>
        /// <param name="setting">Настройка</param>
        private bool GetSettingValue(ref Setting setting)
        {
			// A missing or closed port fails at once without changing the setting's status; the
			// polling loop is what reopens the port.
			if (_com == null)
				return false;
            if (!_com.IsOpen)
                return false;
            bool operationResult = false;

			try
			{
				// Arrays and strings are dispatched by Type and read in parts; LastTimeUpdate
				// moves only when the part reads succeed.
				if (setting.Type == SettingValueType.Uint16ArrayType)
				{
					// The as cast yields null if the object is not of the class its Type names;
					// the exception that follows is caught below.
					Uint16ArraySetting arraySetting = setting as Uint16ArraySetting;
					operationResult = GetArray16SettingValue(ref arraySetting);
					if (operationResult)
						arraySetting.LastTimeUpdate = DateTime.Now;

					return operationResult;
				}
				else if (setting.Type == SettingValueType.Uint8ArrayType)
				{
					Uint8ArraySetting arraySetting = setting as Uint8ArraySetting;
					operationResult = GetArray8SettingValue(ref arraySetting);
					if (operationResult)
						arraySetting.LastTimeUpdate = DateTime.Now;

					return operationResult;
				}
				else if (setting.Type == SettingValueType.StringType)
				{
					StringSetting stringSetting = setting as StringSetting;
					operationResult = GetStringSettingValue(ref stringSetting);
					if (operationResult)
						stringSetting.LastTimeUpdate = DateTime.Now;

					return operationResult;
				}

				// Every other type is read with one command from the commands manager and a single
				// reply, using the same polling, validation and flush steps as the part reads.
				ModbusRtuReadCommand command = _readCommandsManager.GetCommand(setting, _slaveId);

				byte[] commandBytes = command.GetMessageBytes();
				_com.Write(commandBytes, 0, commandBytes.Length);
				_worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom, command.GetMessageString(EncodingType.Hex, ""), command.GetMessageString(EncodingType.Dec, " "), "Запрос на чтение " + setting.Name, false, _com.PortName));

				byte[] devResponse = new byte[] { };
				for (int i = 0; i < ReadAttempts; i++)
				{
					Thread.Sleep(ReadTimeout);
					if (_com.BytesToRead != 0)
					{
						int startByte = devResponse.Length;
						Array.Resize<byte>(ref devResponse, devResponse.Length + _com.BytesToRead);
						Array.Resize<byte>(ref devResponse, startByte + _com.Read(devResponse, startByte, devResponse.Length - startByte));
						string validateResult = command.ValidateAnswer(devResponse);
						if (String.IsNullOrEmpty(validateResult))
						{
							AnswerParsingResult parsingResult = _readCommandsManager.GetSettingValueFromDeviceAnswer(ref setting, devResponse, command);
							_worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, devResponse.ConvertBytesIntoString("", EncodingType.Hex), devResponse.ConvertBytesIntoString(" ", EncodingType.Dec), parsingResult.ResultMessage, !parsingResult.IsSuccessful, _com.PortName));
							setting.ValueStatus = "Ок";
							setting.ValueState = SettingValueState.Good;
							operationResult = parsingResult.IsSuccessful;
							Thread.Sleep(ReadTimeout);
							_com.DiscardInBuffer();
							_com.DiscardOutBuffer();

							return operationResult;
						}
						else
						{
							setting.ValueStatus = validateResult;
							setting.ValueState = SettingValueState.Bad;
						}
					}
				}

				operationResult = false;
				setting.ValueState = SettingValueState.Bad;
				if (devResponse.Length == 0)
				{
					setting.ValueStatus = "Устройство не отвечает";
				}
				else
				{
					_worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, devResponse.ConvertBytesIntoString("", EncodingType.Hex), devResponse.ConvertBytesIntoString(" ", EncodingType.Dec), setting.ValueStatus, true, _com.PortName));
				}
				Thread.Sleep(ReadTimeout);
				_com.DiscardInBuffer();
				_com.DiscardOutBuffer();

				return operationResult;
			}
			catch (Exception e)
			{
				_worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom, "", "", e.Message, true, _com.PortName));
				_worker.ReportProgress(0, new EventLogArguments(LogMessageType.Error, "Ошибка получения значения настройки: " + e.Message));
				setting.ValueStatus = "Ошибка";
				setting.ValueState = SettingValueState.Bad;
				// After an exception the call blocks for a full polling cycle, ReadAttempts ×
				// ReadTimeout, before it returns false.
				Thread.Sleep(ReadTimeout * ReadAttempts);

				return false;
			}
        }
	}
}
