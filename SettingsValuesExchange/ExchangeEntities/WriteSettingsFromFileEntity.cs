/*
 * Writes a list of saved setting values into a device over a serial port. A BackgroundWorker does
 * the work while the caller's thread pumps messages until it ends. WriteSettingsValues starts the
 * worker. WriteSettingValuesProcedure looks up each saved id in the device tree and skips settings
 * that are not read-write. String settings go to a chunked multi-register write; every other type
 * goes to one write command built by WriteCommandsManager. Each write sends a request, polls the
 * port for a reply and records the setting's status and state. Progress codes 0 to 4 carry logs,
 * progress-bar steps and messages back to ReportProgressProcedure on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using System.Text;

using ModbusRtuDriver;
using ModbusRtuDriver.CommandTypes;

using ConfiguratorXmlData;
using ConfiguratorXmlData.SettingTypes;
using SettingsValuesExchange.Data;
using SettingsValuesExchange.FormsForValuesSet;

namespace SettingsValuesExchange.ExchangeEntities
{
	public class WriteSettingsFromFileEntity : BaseExchangeEntity
	{
		/// <summary>
		/// Supplies the write command for a setting and its parsed value in
		/// WriteSingleSettingValue.
		/// </summary>
		private readonly WriteCommandsManager _writeCommandsManager;
		private readonly Device _device;
		/// <summary>
		/// Each entry pairs a SettingId with its value as text. A null or empty list makes
		/// WriteSettingsValues return 0 without starting the worker.
		/// </summary>
		private readonly List<SavedSettingValue> _lstValues;
		/// <summary>
		/// May be null; progress codes 3 and 4 are then ignored.
		/// </summary>
		private IAuxForm _formForWrite;
		/// <summary>
		/// Reset at each WriteSettingsValues call, raised once per confirmed write, and returned
		/// after the worker ends.
		/// </summary>
		private int _successCounter = 0;
		/// <summary>
		/// Cleared by Cancel and checked before and after each setting's write, so a write already
		/// sent always runs to the end of its reply polling.
		/// </summary>
		private bool _doWork = true;

		/// <summary>
		/// device.SlaveId is read before any null check, so device must not be null here, although
		/// WriteSettingsValues tests it again.
		/// </summary>
		public WriteSettingsFromFileEntity(SerialPort com, IMainWindowInterface mainForm, Device device, List<SavedSettingValue> lstValues, IAuxForm formForWrite) : base(com, mainForm, device.SlaveId)
		{
			_writeCommandsManager = new WriteCommandsManager();
			_device = device;
			_lstValues = lstValues;
			_formForWrite = formForWrite;
		}

		/// <summary>
		/// Запись значений настроек из xml-файла в прибор
		/// </summary>
		/// <returns>Возвращает количество успешно записанных настроек</returns>
		public int WriteSettingsValues()
		{
			if (_lstValues == null || _lstValues.Count == 0 || _device == null) { return 0; }
			_successCounter = 0;
			// A fresh worker is made on every call. Stopping goes through _doWork, not through
			// CancelAsync.
			_worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
			_worker.DoWork += WriteSettingValuesProcedure;
			_worker.ProgressChanged += ReportProgressProcedure;
			_worker.RunWorkerAsync();
			// Blocks until the worker finishes. Application.DoEvents lets the ProgressChanged
			// handlers posted to this thread run meanwhile, so logs and the progress bar update
			// during the write.
			while (_worker.IsBusy)
			{
				Thread.Sleep(1);
				Application.DoEvents();
			}
			return _successCounter;
		}

		/// <summary>
		/// Only clears the flag; the worker stops at its next check, which falls between settings.
		/// </summary>
		public void Cancel()
		{
			_doWork = false;
		}

		private void WriteSettingValuesProcedure(object sender, DoWorkEventArgs args)
		{
			// If the port is closed and cannot be opened, one COM log line is written and no
			// setting is attempted, so the result stays 0.
			if (!_com.IsOpen)
			{

				if (!TryOpenComPort())
				{
					_worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Не удалось установить значение настройки", true, "COM"));
					return;
				}
			}
			try
			{
				
					// The lock is held for the whole loop. The write methods lock _locker again on
					// the same thread, which C# lock permits.
					lock (_locker)
					{
						// The loop runs 1-based, so every list access uses i - 1.
						for (int i = 1; i <= _lstValues.Count; i++)
						{
							Setting setting = FindSetting(_device, _lstValues[i - 1].SettingId);
							if (setting == null)
							{
								// An unknown id is reported on the auxiliary form and skipped
								// without a progress-bar step.
								_worker.ReportProgress(4, "Настройка с id = " + _lstValues[i - 1].SettingId + " не обнаружена.");
								continue;
							}
							// Settings that are not read-write are skipped silently, also without
							// a progress step, so the bar advances only for attempted writes.
							if (setting.AccessLevel != SettingAccessLevel.ReadWrite) { continue; }
							if (!_doWork) return;
							bool success = false;
							// The as cast expects every StringType setting to be a StringSetting.
							if (setting.Type == SettingValueType.StringType)
							{
								var stringSetting = setting as StringSetting;
								success = SetStringSettingValueProcedure(stringSetting, _lstValues[i - 1].StringValue);
							}
							else
							{
								success = WriteSingleSettingValue(setting, _lstValues[i - 1].StringValue);
							}
							// Code 3 advances the progress bar once per attempted setting, whether
							// it succeeded or not.
							_worker.ReportProgress(3);
							if (success) { _successCounter++; }
							else
							{
								_worker.ReportProgress(4, "Не удалось записать значение настройки " + setting.Name + ": " + setting.ValueStatus);
							}
							if (!_doWork) return;
							_mainWindow.DisplaySettingCurrentValue(setting);
							// Pauses between settings so consecutive requests to the device are
							// spaced apart.
							Thread.Sleep(ReadTimeout);
						}

						_com.DiscardInBuffer();
						_com.DiscardOutBuffer();
					} // lock
				
			}
			catch (Exception ex)
			{
				// An exception ends the whole loop; settings after the failing one are not
				// attempted.
				_worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Ошибка записи значения настройки: " + ex.Message, true, "COM"));
				if (_com != null) { _com.DiscardInBuffer(); _com.DiscardOutBuffer(); }
			}
			finally
			{
				if (_com != null) { _com.DiscardInBuffer(); _com.DiscardOutBuffer(); }
			}
		}

		/// <summary>
		/// Sends one write request and reads back the device's reply. It returns true only when
		/// ValidateAnswer reports no error, and updates the setting's cached value, status and
		/// state along the way.
		/// </summary>
		private bool WriteSingleSettingValue(Setting setting, string newValue)
		{
			if (!_com.IsOpen)
			{
				if (!TryOpenComPort())
				{
					_worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Не удалось установить значение настройки", true, "COM"));
					_worker.ReportProgress(4, "Не удалось установить значение настройки " + setting.Name + ": порт закрыт");
					return false;
				}
			}
			try
			{
				byte[] queryBytes;
				lock(_locker)
				{
					// A value that fails to parse comes back null; it is reported here and nothing
					// is written.
					object valueForWrite = GetNewValueFromString(setting, newValue);
					if (valueForWrite == null)
					{
						_worker.ReportProgress(4, "Не удалось распарсить значение настройки " + setting.Name);
						return false;
					}
					// The command is addressed to the slave id that the constructor passed to the
					// base class.
					ModbusRtuWriteCommand writeCommand = _writeCommandsManager.GetCommand(setting, valueForWrite, _slaveId);
					queryBytes = writeCommand.GetMessageBytes();
					_com.Write(queryBytes, 0, queryBytes.Length);
					// The log text shows bit-mask values in binary, through
					// GetStringValueForShowingInLog.
					_worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom, writeCommand.GetMessageString(EncodingType.Hex), writeCommand.GetMessageString(EncodingType.Dec, " "), string.Format("Запись в настройку {0} значения {1}", setting.Name, GetStringValueForShowingInLog(setting, valueForWrite)), false, _com.PortName));
					
					//обрабатываем ответ
					bool hasSuccess = false;
					byte[] answerBytes = new byte[0];
					// Each attempt waits ReadTimeout and then appends whatever bytes have arrived.
					// Because ValidateAnswer runs on all bytes gathered so far, a reply that
					// arrives in pieces can still pass on a later attempt.
					for (int i = 0; i < ReadAttempts; i++)	// несколько попыток вычитать ответ
					{
						Thread.Sleep(ReadTimeout);
						if (_com.BytesToRead != 0)
						{
							int offset = answerBytes.Length;
							// The buffer grows by BytesToRead and is then cut to what Read
							// actually returned, since Read may return fewer bytes than asked for.
							Array.Resize(ref answerBytes, answerBytes.Length + _com.BytesToRead);
							Array.Resize(ref answerBytes, offset + _com.Read(answerBytes, offset, answerBytes.Length - offset));
							string errorMessage = writeCommand.ValidateAnswer(answerBytes);
							if (String.IsNullOrEmpty(errorMessage))	// если нет ошибки, то заполняем значение, уведомляем об успехе и выходим
							{
								// The cached value changes only after the device confirms the
								// write.
								setting.SetCurrentValue(valueForWrite);
								setting.LastTimeUpdate = DateTime.Now;
								_worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, answerBytes.ConvertBytesIntoString(""), answerBytes.ConvertBytesIntoString(" ", EncodingType.Dec), "Запись успешна", false, _com.PortName));
								setting.ValueStatus = "Ок";
								setting.ValueState = SettingValueState.Good;
								hasSuccess = true;
								_com.DiscardInBuffer();
								_com.DiscardOutBuffer();
								return hasSuccess;
							}
							// A failed validation is recorded, but polling continues in case more
							// bytes complete the reply.
							setting.ValueStatus = errorMessage;
							setting.ValueState = SettingValueState.Bad;
						}
					}
					hasSuccess = false;
					setting.ValueState = SettingValueState.Bad;
					// No bytes at all means the status becomes "not responding"; otherwise the raw
					// reply is logged with the last validation error.
					if (answerBytes.Length == 0)
					{
						setting.ValueStatus = "Устройство не отвечает";
					}
					else
					{
						_worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, answerBytes.ConvertBytesIntoString(""), answerBytes.ConvertBytesIntoString(" ", EncodingType.Dec), setting.ValueStatus, true, _com.PortName));
					}
					// Together with the finally block, a failed write waits ReadAttempts + 2
					// timeouts in total; a successful one also passes through finally and waits
					// once more.
					Thread.Sleep(ReadTimeout);
					_com.DiscardInBuffer();
					_com.DiscardOutBuffer();
					return hasSuccess;
				}
			}
			catch (Exception ex)
			{
				// This catches failures from building the command as well as port I/O errors, and
				// marks the setting Bad with a generic status.
				_worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Ошибка записи значения настройки: " + ex.Message, true, "COM"));
				_worker.ReportProgress(0, new EventLogArguments(LogMessageType.Error, "Ошибка записи значения настройки: " + ex.Message));
				setting.ValueStatus = "Ошибка";
				setting.ValueState = SettingValueState.Bad;
				if (_com != null) { _com.DiscardInBuffer(); _com.DiscardOutBuffer(); }
				return false;
			}
			finally
			{
				// Runs even after the returns inside the lock, so every call ends with a pause and
				// cleared buffers.
				Thread.Sleep(ReadTimeout);
				if (_com != null) { _com.DiscardInBuffer(); _com.DiscardOutBuffer(); }
			}
		}

		/// <summary>
		/// Turns the text into a zero-terminated byte array and writes it in parts of
		/// StringPartition bytes through SetPartOfStringSetting. It stops at the first part that
		/// fails.
		/// </summary>
		private bool SetStringSettingValueProcedure(StringSetting stringSetting, string newValue)
		{
			if (!_com.IsOpen)
			{
				if (!TryOpenComPort())
				{
					_worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Не удалось установить значение настройки", true, "COM"));
					return false;
				}
			}
			bool success = true;
			byte[] valueBytes = null;
			
			// формируем массив из значения настройки, переданного как параметр
			// (преобразованного в байты в кодировке Windows-1251 и с \0 в конце)
			if (stringSetting.IsPlcCode)
			{
				// Lines are joined with a marker; the code swaps each marker for CR LF, so
				// "a!_newline_!b" becomes "a\r\nb".
				string[] lines = newValue.Split(new string[] { "!_newline_!" }, StringSplitOptions.None);
				string text = string.Empty;
				string separator = Convert.ToChar(13).ToString() + Convert.ToChar(10).ToString();
				for (int i = 0; i < lines.Length; i++)
				{
					text += lines[i];
					if (i != lines.Length - 1)
					{
						text += separator;
					}
				}
				// Code page 1251 maps each character to one byte, so byte indexes match character
				// positions.
				valueBytes = Encoding.GetEncoding(1251).GetBytes(text);
			}
			else
			{
				valueBytes = Encoding.GetEncoding(1251).GetBytes(newValue);
			}
			// A zero byte is appended, so even an empty value sends one byte.
			Array.Resize(ref valueBytes, valueBytes.Length + 1);
			valueBytes[valueBytes.Length - 1] = 0;

			int partsAmount = GetPartsAmount(valueBytes.Length, StringPartition);
			int elementsAmountInLastPart = GetElementsAmountInLastPart(valueBytes.Length, StringPartition);
			ushort startIndex, endIndex, length;
			
			for (int i = 0; i < partsAmount; i++)
			{
				if (success)
				{
					Thread.Sleep(ReadTimeout);
					// Every part except the last is StringPartition bytes long. For example, with
					// StringPartition 10, part i = 1 covers bytes 10 to 19.
					length = i == partsAmount - 1 ? (ushort)elementsAmountInLastPart : (ushort)StringPartition;
					startIndex = (ushort)(i * StringPartition);
					endIndex = (ushort)(i * StringPartition + length - 1);
					bool hasNullSymbol;
					success = SetPartOfStringSetting(ref stringSetting, startIndex, endIndex, valueBytes, out hasNullSymbol);
				}
				else
				{
					// Parts the device has already accepted stay written; no rollback happens.
					break;
				}
			}
			if (success)
			{
				// The full byte array is stored as the current value only when every part
				// succeeded.
				stringSetting.SetCurrentValue(valueBytes);
				stringSetting.LastTimeUpdate = DateTime.Now;
			}
			return success;
		}

		/// <summary>
		/// Packs bytes startIndex to stopIndex into 16-bit registers and sends them in one
		/// multiple-register write. Unlike the other write paths, it does not try to reopen a
		/// closed port.
		/// </summary>
		private bool SetPartOfStringSetting(ref StringSetting stringSetting, ushort startIndex, ushort stopIndex, byte[] valueForWrite, out bool hasNullSymbol)
		{
			bool success = false;
			hasNullSymbol = false;
			if (!_com.IsOpen)
				return false;
			
			try
			{
				lock(_locker)
				{
					// For example, startIndex 10 and stopIndex 14 give 7 - 5 + 1 = 3 registers for
					// 5 bytes. The high byte of the last register stays 0.
					int quantityOfValuesForWrite = stopIndex / 2 - startIndex / 2 + 1;
					ushort[] arrayForWriting = new ushort[quantityOfValuesForWrite];
					for (int i = startIndex; i <= stopIndex; i++)
					{
						// The register index comes from the byte's offset within its part, which
						// assumes startIndex is a multiple of StringPartition. For example, with
						// StringPartition 10, byte 14 goes to register 2. Even byte indexes go
						// into the low byte and odd ones into the high byte.
						int arrayIndex = i % StringPartition / 2;
						if (i.IsEven())
							arrayForWriting[arrayIndex] = arrayForWriting[arrayIndex].SetLoByte(valueForWrite[i]);
						else
							arrayForWriting[arrayIndex] = arrayForWriting[arrayIndex].SetHiByte(valueForWrite[i]);
					}
				
					// Byte offset startIndex maps to register startIndex / 2, so a part starting
					// at byte 10 begins 5 registers after ModbusAddress.
					WriteMultipleRegistersCommand command = new WriteMultipleRegistersCommand(_slaveId, (ushort)(stringSetting.ModbusAddress + startIndex / 2));
					for (int i = 0; i < arrayForWriting.Length; i++)
					{
						command.AddValue(arrayForWriting[i]);
					}

					byte[] queryMessageBytes = command.GetMessageBytes();
					_com.Write(queryMessageBytes, 0, queryMessageBytes.Length);
					_worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom, command.GetMessageString(EncodingType.Hex), command.GetMessageString(EncodingType.Dec, " "), string.Format("Запись в настройку {0} значений {1}...{2}", stringSetting.Name, startIndex, stopIndex), false, _com.PortName));
					
					//обрабатываем ответ
					byte[] answerBytes = new byte[0];
					// Same accumulate-and-validate polling as in WriteSingleSettingValue.
					for (int i = 0; i < ReadAttempts; i++)	// несколько попыток вычитать ответ
					{
						Thread.Sleep(ReadTimeout);
						if (_com.BytesToRead != 0)
						{
							int offset = answerBytes.Length;
							Array.Resize(ref answerBytes, answerBytes.Length + _com.BytesToRead);
							Array.Resize(ref answerBytes, offset + _com.Read(answerBytes, offset, answerBytes.Length - offset));
							string errorMessage = command.ValidateAnswer(answerBytes);
							if (String.IsNullOrEmpty(errorMessage))	// если нет ошибки, то заполняем значение, уведомляем об успехе и выходим
							{
								// After each confirmed part the whole array is stored, including
								// parts not yet sent.
								stringSetting.SetCurrentValue(valueForWrite);
								stringSetting.LastTimeUpdate = DateTime.Now;
								_worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, answerBytes.ConvertBytesIntoString(""), answerBytes.ConvertBytesIntoString(" ", EncodingType.Dec), "Запись успешна", false, _com.PortName));
								stringSetting.ValueStatus = "Ок"; 
								stringSetting.ValueState = SettingValueState.Good;
								success = true;
								_com.DiscardInBuffer();
								_com.DiscardOutBuffer();
								return true;
							}
							stringSetting.ValueStatus = errorMessage;
							stringSetting.ValueState = SettingValueState.Bad;
						}
					}
					// если мы тут, то значит ответ не пришел или был не успешен
					success = false;
					stringSetting.ValueState = SettingValueState.Bad;
					if (answerBytes.Length == 0)
					{
						stringSetting.ValueStatus = "Устройство не отвечает";
					}
					else
					{
						_worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom, answerBytes.ConvertBytesIntoString(""), answerBytes.ConvertBytesIntoString(" ", EncodingType.Dec), stringSetting.ValueStatus, true, _com.PortName));
					}
					Thread.Sleep(ReadTimeout);
					_com.DiscardInBuffer();
					_com.DiscardOutBuffer();
					return success;
				}
			}
			catch (Exception ex)
			{
				_worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Ошибка записи значения настройки: " + ex.Message, true, "COM"));
				_worker.ReportProgress(0, new EventLogArguments(LogMessageType.Error, "Ошибка записи значения настройки - части строки: " + ex.Message));
				stringSetting.ValueStatus = "Ошибка";
				stringSetting.ValueState = SettingValueState.Bad;
				if (_com != null) { _com.DiscardInBuffer(); _com.DiscardOutBuffer(); }
				return false;
			}
			finally
			{
				Thread.Sleep(ReadTimeout);
				if (_com != null) { _com.DiscardInBuffer(); _com.DiscardOutBuffer(); }
			}
		}

		/// <summary>
		/// Runs on the thread that started the worker. Codes: 0 general log, 1 COM traffic log, 2
		/// refresh a shown setting, 3 progress-bar step, 4 message on the auxiliary form. For codes
		/// 0 to 2, a UserState of the wrong type is ignored.
		/// </summary>
		private void ReportProgressProcedure(object sender, ProgressChangedEventArgs args)
		{
			if (args.ProgressPercentage == 0)
			{
				EventLogArguments log = args.UserState as EventLogArguments;
				if (log != null) _mainWindow.AddMessageIntoLog(log.Message, log.MessageType);
			}
			else if (args.ProgressPercentage == 1)
			{
				ComLogArguments log = args.UserState as ComLogArguments;
				if (log != null) _mainWindow.AddMessageIntoComLog(log.OperationType, log.HexBytes, log.AsciiBytes, log.Info, log.IsError, log.PortName);
			}
			else if (args.ProgressPercentage == 2)
			{
				Setting setting = args.UserState as Setting;
				if (setting != null) _mainWindow.DisplaySettingCurrentValue(setting);
			}
			else if (args.ProgressPercentage == 3)
			{
				if (_formForWrite != null) _formForWrite.PerformProgressBarStep();
			}
			else if (args.ProgressPercentage == 4)
			{
				if (_formForWrite != null)
				{
					// Code 4 is always sent with a string in this class.
					string message = args.UserState.ToString();
					_formForWrite.AddMessageIntoLog(message);
				}
			}
		}

		
		/// <summary>
		/// Searches super-groups, then groups, then settings in order and returns the first Id
		/// match. Duplicate ids resolve to the first one found, and no match gives null.
		/// </summary>
		private Setting FindSetting(Device device, int settingId)
		{
			foreach (SuperGroup superGroup in device.LstSuperGroups)
			{
				foreach (Group group in superGroup.LstGroups)
				{
					foreach (Setting setting in group.LstSettings)
					{
						if (setting.Id == settingId) return setting;
					}
				}
			}
			return null;
		}

		

		// установка значений настроек
		private object GetNewValueFromString(Setting setting, string newValue)
		{
			// Parses with Convert in the current culture and returns null on any parse failure or
			// unhandled type, StringType included. Signed types come back as the unsigned type of
			// the same width with the bits kept; for example, "-1" for Sint16 becomes 65535.
			try
			{
				switch (setting.Type)
				{
					case SettingValueType.Uint8Type:
					case SettingValueType.Bit8MaskType:
						return Convert.ToByte(newValue);
					case SettingValueType.Uint16Type:
					case SettingValueType.Bit16MaskType:
						return Convert.ToUInt16(newValue);
					case SettingValueType.Uint32Type:
						return Convert.ToUInt32(newValue);
					case SettingValueType.Uint64Type:
						return Convert.ToUInt64(newValue);
					case SettingValueType.Sint8Type:
						var sb = Convert.ToSByte(newValue);
						return (byte)sb;
					case SettingValueType.Sint16Type:
						var s = Convert.ToInt16(newValue);
						return (ushort)s;
					case SettingValueType.Sint32Type:
						var i = Convert.ToInt32(newValue);
						return (uint)i;
					case SettingValueType.Sint64Type:
						var l = Convert.ToInt64(newValue);
						return (ulong)l;
					case SettingValueType.BoolType:
						// Accepts "True" or "False" in any letter case; "1" throws and so yields
						// null.
						return Convert.ToBoolean(newValue);
					case SettingValueType.FloatType:
						return Convert.ToSingle(newValue);
					case SettingValueType.DateTimeType:
						// "Current" uses the local clock here, unlike the UTC clock used for
						// UnixTimestamp.
						if (newValue == "Current") { return new TorrelorNexusDateTime(DateTime.Now); }
						else { return new TorrelorNexusDateTime(newValue); }
					case SettingValueType.UnixTimestamp:
						// "Current" takes the UTC clock; the result is the number of seconds
						// since 1 January 1970 as a double, fractions included.
						if (newValue == "Current") { return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds; }
						else { return (DateTime.ParseExact(newValue, "dd.MM.yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds; }
					default:
						return null;
				}
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Bit masks are shown as padded binary; for example, byte 5 becomes "0b00000101". The
		/// unboxing casts expect the boxed types that GetNewValueFromString returns for these
		/// types.
		/// </summary>
		private string GetStringValueForShowingInLog(Setting setting, object newValue)
		{
			if (setting.Type == SettingValueType.Bit8MaskType)
			{
				return Convert.ToString((byte)newValue, 2).PadLeft(8, '0').Insert(0, "0b");
			}
			else if (setting.Type == SettingValueType.Bit16MaskType)
			{
				return Convert.ToString((ushort)newValue, 2).PadLeft(16, '0').Insert(0, "0b");
			}
			else
			{
				return newValue.ToString();
			}
		}
	}
}
