/*
 * Searches the computer's serial ports for Modbus RTU devices of one chosen kind and returns a
 * list of the addresses that answered. GetRecognizedDeviceTypes starts a BackgroundWorker running
 * RecognizingProcedure. It pumps UI messages until the worker ends. The worker opens each port
 * with the line settings picked in the constructor and calls one of the CheckPort_ scanners. Each
 * scanner probes slave addresses through CheckAddress or CheckAddressSidedDevice, and those append
 * hits to the shared result list. Progress and log records reach the UI through
 * ReportProgressProcedure, and CancelRecognize stops the search by clearing the shared _doWork
 * flag that every loop polls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO.Ports;
using System.ComponentModel;
using System.Threading;

using ModbusRtuDriver;
using ModbusRtuDriver.CommandTypes;
using ConfiguratorXmlData;


namespace SettingsValuesExchange
{
	#region Entity of recognizing

	/// <summary>
	/// Holds the serial settings, the probe command and register, and the search state for one
	/// recognition run; one instance can run a search again, since each GetRecognizedDeviceTypes
	/// call resets the result list and the device counter is reset at the start of each worker run.
	/// </summary>
	public class RecognizeDeviceEntity : BaseExchangeEntity
	{
		/// <summary>
		/// These three settings are static and writable, so a change applies to every instance and
		/// to any search started after it. With 20 attempts and a 10 ms sleep each, one address is
		/// polled for about 200 ms before it counts as silent.
		/// </summary>
		public static int RecognizeReadAttempts = 20;		//	20
		public static int RecognizeReadTimeout = 10;		//	10
		/// <summary>
		/// Used only by CheckPort_Nexus: if none of the first this-many addresses answers, the rest
		/// of the port is skipped.
		/// </summary>
		public static int AddressesQuantityForPrimaryCheck = 15; // 15
		private IAutoRecognizeForm _recognizingForm;
		/// <summary>
		/// Created anew by GetRecognizedDeviceTypes; it is null until that call, so the check
		/// methods need it to have run first.
		/// </summary>
		private List<ArgumentsOfRecognize> _lstRecognizedDevices;
		private int _baudrate,
					_dataBits;
		private Parity _parity;
		private StopBits _stopBits;
		private int _commandCode;
		private ushort _registerForCheck;
		/// <summary>
		/// Written by the UI thread in GetRecognizedDeviceTypes and CancelRecognize, and read by
		/// the worker between every blocking step, so setting it false ends the search at the next
		/// check.
		/// </summary>
		private bool _doWork = false;
		private readonly DeviceRecognizingType _recognizingType;
		/// <summary>
		/// The port being probed right now; it is kept in a field so that CancelRecognize can close
		/// it after the worker has stopped.
		/// </summary>
		private SerialPort _port;
		/// <summary>
		/// Reset at the start of each worker run and sent to the form with progress code 4 after
		/// each hit.
		/// </summary>
		private int _recognizedDevicesCounter = 0;
		private Data.ExtraSettingsForRecognize _extraSettings;

		public int Baudrate { get { return _baudrate; } }

		private string _preselectedSerialPortName = string.Empty;
		/// <summary>
		/// The base receives null and 0; the BackgroundWorker it exposes as _worker is created and
		/// wired here.
		/// </summary>
		public RecognizeDeviceEntity(IMainWindowInterface mainForm, IAutoRecognizeForm recognizingForm,
			DeviceRecognizingType recognizingType, string preselectedPortName, Data.ExtraSettingsForRecognize extraSettings)
			: base(null, mainForm, 0)
		{
			_preselectedSerialPortName = preselectedPortName;
			_recognizingForm = recognizingForm;
			_recognizingType = recognizingType;
			_extraSettings = extraSettings;


			// Each known type fixes the baud rate, framing, read function and register that the
			// probe will use. A type matched by no branch keeps the field defaults, which include
			// a baud rate of 0.
			if (recognizingType == DeviceRecognizingType.Nexus)
			{
				_baudrate = 256000;
				_dataBits = 8;
				_parity = Parity.None;
				_stopBits = StopBits.One;
				_commandCode = (int)ModbusCommandType.ReadInputRegisters;
				_registerForCheck = 0xE022;
			}
			if (recognizingType == DeviceRecognizingType.KipProfLpg)
			{
				_baudrate = 57600;
				_dataBits = 8;
				_parity = Parity.None;
				_stopBits = StopBits.One;
				_commandCode = (int)ModbusCommandType.ReadInputRegisters;            // для читання типу пристрою код - 4
				_registerForCheck = 0xE022;
			}
			if (recognizingType == DeviceRecognizingType.Igm10x20)
			{
				_baudrate = 19200;
				_dataBits = 8;
				_parity = Parity.Even;
				_stopBits = StopBits.One;
				_commandCode = (int)ModbusCommandType.ReadHoldingRegisters;
				_registerForCheck = 1;
			}
			if (recognizingType == DeviceRecognizingType.Lookout)
			{
				_baudrate = 57600;
				_dataBits = 8;
				_parity = Parity.None;
				_stopBits = StopBits.One;
				_commandCode = (int)ModbusCommandType.ReadInputRegisters;
				_registerForCheck = 257;
			}
			if (recognizingType == DeviceRecognizingType.SolarCharge)
			{
				_baudrate = 9600;
				_dataBits = 8;
				_parity = Parity.None;
				_stopBits = StopBits.One;
				_commandCode = (int)ModbusCommandType.ReadInputRegisters;
				_registerForCheck = 1;
			}
			// For OtherDevice every line and probe parameter comes from extraSettings, so that
			// argument must not be null for this type.
			if (recognizingType == DeviceRecognizingType.OtherDevice)
			{
				_baudrate = _extraSettings.Baudrate;
				_dataBits = _extraSettings.DataBits;
				_parity = _extraSettings.Parity;
				_stopBits = _extraSettings.StopBits;
				_commandCode = _extraSettings.CommandCode;
				_registerForCheck = _extraSettings.Register;
			}

			_worker = new BackgroundWorker()
			{
				WorkerReportsProgress = true,
				WorkerSupportsCancellation = true
			};
			// DoWork runs on the pool thread. ProgressChanged is raised through the
			// synchronization context that is current when RunWorkerAsync is called, so the form
			// calls in ReportProgressProcedure run on the UI thread when the search is started
			// from it.
			_worker.DoWork += new DoWorkEventHandler(RecognizingProcedure);
			_worker.ProgressChanged += new ProgressChangedEventHandler(ReportProgressProcedure);
		}

		private void RecognizingProcedure(object sender, DoWorkEventArgs args)
		{
			// Does nothing unless GetRecognizedDeviceTypes set the flag first.
			if (_doWork)
			{
				_recognizedDevicesCounter = 0;
				string[] availablePorts = SerialPort.GetPortNames();
				// With no serial ports the worker ends at once and the result list stays empty.
				if (availablePorts.Length == 0) return;
				List<string> aPorts = new List<string>(availablePorts);

				// If the preselected name is among the ports found, only that port is scanned; if
				// it is absent, every port is scanned as usual.
				if (!string.IsNullOrEmpty(_preselectedSerialPortName))
				{
					string itemForSearching = aPorts.FirstOrDefault(item => item == _preselectedSerialPortName);
					if (itemForSearching != null)
					{
						aPorts = new List<string>() { _preselectedSerialPortName };
					}
				}

				foreach (string portName in aPorts)
				{
					if (!_doWork)
					{
						return;
					}
					try
					{
						if (!_doWork)
						{
							return;
						}
						_port = new SerialPort(portName, _baudrate);
						_port.DataBits = _dataBits;
						_port.Parity = _parity;
						_port.StopBits = _stopBits;

						// Makes up to 10 open attempts with about 250 ms of waiting each. An
						// exception from Open is logged and retried in the same way as a port that
						// stays closed.
						int attempts = 0;
						while (attempts < 10)
						{
							try
							{
								if (!_doWork)
								{
									return;
								}
								_port.Open();
								Thread.Sleep(250);
								if (!_port.IsOpen)
								{
									_worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Ошибка открытия порта " + _port.PortName, true, _port.PortName));
									if (!_doWork)
									{
										return;
									}
									Thread.Sleep(250);
								}
								else
								{
									break;
								}
							}
							catch (Exception ex)
							{
								_worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Ошибка открытия порта " + _port.PortName + ": " + ex.Message, true, "COM"));
								if (!_doWork)
								{
									return;
								}
								Thread.Sleep(250);
							}
							attempts++;
						}
						// A port that never opened is skipped, and the search goes on with the
						// next name.
						if (!_port.IsOpen)
						{
							continue;
						}

						if (!_doWork)
						{
							return;
						}

						// Nexus counts every responding address, KipProfLpg and the remaining
						// types stop at the first one, and only the Nexus and KipProfLpg paths
						// read back a register value.
						switch (_recognizingType)
						{
							case DeviceRecognizingType.Nexus:
								{
									CheckPort_Nexus(_port);
									break;
								}
							case DeviceRecognizingType.KipProfLpg:
								{
									CheckPort_KipLpgProf(_port);
									break;
								}

							case DeviceRecognizingType.Igm10x20:
								{
									CheckPort_SidedDevice(_port, DeviceRecognizingType.Igm10x20.ToString());
									break;
								}

							case DeviceRecognizingType.Lookout:
								{
									CheckPort_SidedDevice(_port, DeviceRecognizingType.Lookout.ToString());
									break;
								}

							case DeviceRecognizingType.SolarCharge:
								{
									CheckPort_SidedDevice(_port, DeviceRecognizingType.SolarCharge.ToString());
									break;
								}

								case DeviceRecognizingType.OtherDevice:
								{
									CheckPort_SidedDevice(_port, DeviceRecognizingType.OtherDevice.ToString());
									break;
								}
						}
						// On a cancel the method returns with the port still open; CancelRecognize
						// closes it once the worker has ended.
						if (!_doWork)
						{
							return;
						}
						// Closing the port here frees it before the next port name is tried.
						_port.Close();
					}
					catch (Exception ex)
					{
						_worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Ошибка открытия порта " + portName + ": " + ex.Message, true, _port.PortName));
						_worker.ReportProgress(0, new EventLogArguments(LogMessageType.Error, ex.Message));
						// After a failure the port is closed if it opened, and the loop goes on to
						// the next port name.
						if (_port != null && _port.IsOpen) _port.Close();
					}
				}
			}
		}

		/// <summary>
		/// Probes every address from 1 to 247 and counts each one that answers. For example, if
		/// nothing answers at addresses 1 to 15, the method returns after address 15; if address 3
		/// answers, the scan runs on to 247.
		/// </summary>
		private void CheckPort_Nexus(SerialPort port)
		{
			bool checkIsSuccessfull = false;
			// The byte counter stops at 247, which is below 255, so it cannot wrap around and loop
			// forever.
			for (byte slaveId = 1; slaveId <= 247; slaveId++)
			{
				if (!_doWork)
				{
					return;
				}
				try
				{
					if (!_doWork)
					{
						return;
					}
					if (CheckAddress(port, slaveId))
					{
						checkIsSuccessfull = true;
						_recognizedDevicesCounter++;
						_worker.ReportProgress(4, _recognizedDevicesCounter);
					}
					if (!_doWork)
					{
						return;
					}


				}
				catch (Exception ex)
				{
					_worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Ошибка получения адреса устройства: " + ex.Message, true, "COM"));
					_worker.ReportProgress(0, new EventLogArguments(LogMessageType.Error, ex.Message));
				}
				if (slaveId == AddressesQuantityForPrimaryCheck && !checkIsSuccessfull)
					return;
			}
		}

		/// <summary>
		/// Returns after the first address that answers, so at most one device per port is
		/// recorded.
		/// </summary>
		private void CheckPort_KipLpgProf(SerialPort port)
		{
			for (byte slaveId = 1; slaveId <= 247; slaveId++)
			{
				if (!_doWork)
				{
					return;
				}
				try
				{
					if (!_doWork)
					{
						return;
					}
					if (CheckAddress(port, slaveId))
					{
						_recognizedDevicesCounter++;
						_worker.ReportProgress(4, _recognizedDevicesCounter);
						return;
					}
					if (!_doWork)
					{
						return;
					}


				}
				catch (Exception ex)
				{
					_worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Ошибка получения адреса устройства: " + ex.Message, true, "COM"));
					_worker.ReportProgress(0, new EventLogArguments(LogMessageType.Error, ex.Message));
				}
			}
		}

		/// <summary>
		/// Like CheckPort_KipLpgProf, but uses the check that stores no register value and labels
		/// the hit with the type name passed as tag.
		/// </summary>
		private void CheckPort_SidedDevice(SerialPort port, string tag)
		{
			for (byte slaveId = 1; slaveId <= 247; slaveId++)
			{
				if (!_doWork)
				{
					return;
				}
				try
				{
					if (!_doWork)
					{
						return;
					}
					if (CheckAddressSidedDevice(port, slaveId, tag))
					{
						_recognizedDevicesCounter++;
						_worker.ReportProgress(4, _recognizedDevicesCounter);
						return;
					}
					if (!_doWork)
					{
						return;
					}


				}
				catch (Exception ex)
				{
					_worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Ошибка распознавания: " + ex.Message, true, "COM"));
					_worker.ReportProgress(0, new EventLogArguments(LogMessageType.Error, ex.Message));
				}
			}
		}

		/// <summary>
		/// Общий метод для проверки выбранного адреса. 
		/// Параметры проверки - команда и регистр
		/// </summary>
		/// <param name="port"></param>
		/// <param name="slaveId"></param>
		/// <returns></returns>
		private bool CheckAddress(SerialPort port, byte slaveId)
		{
			// Sends one read of a single register to slaveId and then polls the port, gathering
			// bytes until the command accepts them as a valid answer.
			try
			{
				ModbusRtuCommand command = null;
				if (_commandCode == (int)ModbusCommandType.ReadInputRegisters)
					command = new ReadInputRegistersCommand(slaveId, _registerForCheck, 1);
				else
					command = new ReadHoldingRegistersCommand(slaveId, _registerForCheck, 1);

				byte[] bytes = command.GetMessageBytes();
				port.Write(bytes, 0, bytes.Length);
				if (!_doWork)
				{
					return false;
				}
				_worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom,
					   command.GetMessageString(EncodingType.Hex, ""),
					   command.GetMessageString(EncodingType.Dec, " "),
					   "Проверка адреса \"" + slaveId + "\", порт: " + port.PortName,
					   portName: port.PortName));
				_worker.ReportProgress(5, string.Format("{0}, адрес {1}", port.PortName, slaveId));

				// The reply may arrive in pieces, so bytes from every poll are added to one buffer
				// and checked again each time.
				byte[] answerBytes = new byte[0];
				string valError = string.Empty;
				for (int i = 0; i < RecognizeReadAttempts; i++)
				{
					if (!_doWork)
					{
						return false;
					}
					Thread.Sleep(RecognizeReadTimeout);		// RecognizeReadTimeout
					if (port.BytesToRead != 0)
					{
						int oldLength = answerBytes.Length;
						// The first resize makes room for the bytes the port reports as waiting.
						// The second trims the buffer to the count Read really returned. For
						// example, with 3 bytes held and 5 waiting but 4 read, the buffer grows to
						// 8 and is then cut to 7.
						Array.Resize(ref answerBytes, answerBytes.Length + port.BytesToRead);
						Array.Resize(ref answerBytes, oldLength + port.Read(answerBytes, oldLength, answerBytes.Length - oldLength));
						// An empty string from ValidateAnswer means the buffer is a complete and
						// valid answer; otherwise the message is kept for the log written after
						// the loop.
						valError = command.ValidateAnswer(answerBytes);
						if (string.IsNullOrEmpty(valError))
						{
							ushort value;
							if (_commandCode == (int)ModbusCommandType.ReadInputRegisters)
								value = (ushort)(command as ReadInputRegistersCommand).GetValue(answerBytes, 0);
							else
								value = (ushort)(command as ReadHoldingRegistersCommand).GetValue(answerBytes, 0);

							_worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom,
								answerBytes.ConvertBytesIntoString("", EncodingType.Hex),
								answerBytes.ConvertBytesIntoString(" ", EncodingType.Dec),
								"Тип устройства распознан: " + value.ToString("X").PadLeft(4, '0'),
								portName: _port.PortName));
							// Ids are the list position at the time of adding, so across ports and
							// addresses they run 0, 1, 2 in the order of discovery.
							int newId = _lstRecognizedDevices.Count;
							_lstRecognizedDevices.Add(new ArgumentsOfRecognize(newId, port.PortName, slaveId, value, ""));
							return true;
						}
					}
				}

				// If bytes came but never passed validation, they are logged as an error together
				// with the last validation message.
				if (answerBytes.Length != 0)
				{
					_worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom,
						answerBytes.ConvertBytesIntoString("", EncodingType.Hex),
						answerBytes.ConvertBytesIntoString(" ", EncodingType.Dec),
						valError, true, port.PortName));
				}
				// An extra pause follows a silent or failed address before the caller goes on to
				// the next one.
				Thread.Sleep(RecognizeReadTimeout);		// RecognizeReadTimeout
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Общий метод для проверки выбранного адреса. 
		/// Параметры проверки - команда и регистр
		/// </summary>
		/// <param name="port"></param>
		/// <param name="slaveId"></param>
		/// <param name="tag"></param>
		/// <returns></returns>

		private bool CheckAddressSidedDevice(SerialPort port, byte slaveId, string tag)
		{
			// Same request, polling and buffer handling as CheckAddress; the difference is that a
			// valid answer is recorded with a null value and the caller's tag.
			try
			{
				ModbusRtuCommand command = null;
				if (_commandCode == (int)ModbusCommandType.ReadInputRegisters)
					command = new ReadInputRegistersCommand(slaveId, _registerForCheck, 1);
				else
					command = new ReadHoldingRegistersCommand(slaveId, _registerForCheck, 1);

				byte[] bytes = command.GetMessageBytes();
				port.Write(bytes, 0, bytes.Length);
				if (!_doWork)
				{
					return false;
				}
				_worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom,
					   command.GetMessageString(EncodingType.Hex, ""),
					   command.GetMessageString(EncodingType.Dec, " "),
					   "Проверка адреса \"" + slaveId + "\", порт: " + port.PortName,
					   portName: port.PortName));
				_worker.ReportProgress(5, string.Format("{0}, адрес {1}", port.PortName, slaveId));

				byte[] answerBytes = new byte[0];
				string valError = string.Empty;
				for (int i = 0; i < RecognizeReadAttempts; i++)
				{
					if (!_doWork)
					{
						return false;
					}
					Thread.Sleep(RecognizeReadTimeout);		// RecognizeReadTimeout
					if (port.BytesToRead != 0)
					{
						int oldLength = answerBytes.Length;
						Array.Resize(ref answerBytes, answerBytes.Length + port.BytesToRead);
						Array.Resize(ref answerBytes, oldLength + port.Read(answerBytes, oldLength, answerBytes.Length - oldLength));
						valError = command.ValidateAnswer(answerBytes);
						if (string.IsNullOrEmpty(valError))
						{
							_worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom,
								answerBytes.ConvertBytesIntoString("", EncodingType.Hex),
								answerBytes.ConvertBytesIntoString(" ", EncodingType.Dec),
								"Обнаружено устройство с адресом " + slaveId,
								portName: port.PortName));
							int newId = _lstRecognizedDevices.Count;

							_lstRecognizedDevices.Add(new ArgumentsOfRecognize(newId, port.PortName, slaveId, null, tag));
							return true;
						}
					}
				}

				if (answerBytes.Length != 0)
				{
					_worker.ReportProgress(1, new ComLogArguments(LogEntryType.ReadFromCom,
						answerBytes.ConvertBytesIntoString("", EncodingType.Hex),
						answerBytes.ConvertBytesIntoString(" ", EncodingType.Dec),
						valError, true, port.PortName));
				}
				Thread.Sleep(RecognizeReadTimeout);		// RecognizeReadTimeout
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Производит поиск устройств и возвращает найденные
		/// </summary>
		/// <returns></returns>
		public List<ArgumentsOfRecognize> GetRecognizedDeviceTypes()
		{
			_lstRecognizedDevices = new List<ArgumentsOfRecognize>();
			_doWork = true;
			_worker.RunWorkerAsync();
			while (_worker.IsBusy)
			{
				Thread.Sleep(1);
				Application.DoEvents();
			}
			// Returns the same list object the worker filled; it is empty if no port or address
			// answered.
			return _lstRecognizedDevices;
		}

		/// <summary>
		/// Останавливает поиск
		/// </summary>
		public void CancelRecognize()
		{
			// Clearing the flag makes the worker leave at its next check. Message pumping lets the
			// worker's pending progress events run while the UI thread waits for it to end.
			_doWork = false;
			while (_worker.IsBusy)
				Application.DoEvents();
			// Closes the port that the worker may have left open when it returned early.
			if (_port != null && _port.IsOpen)
				_port.Close();
		}

		/// <summary>
		/// Sends each progress record to its target by code: 0 to the event log, 1 to the COM log,
		/// 2 to the setting display, 4 to the device count and 5 to the status text. Any other code
		/// is ignored.
		/// </summary>
		protected override void ReportProgressProcedure(object sender, ProgressChangedEventArgs args)
		{
			if (args.ProgressPercentage == 0)
			{
				EventLogArguments eventLogArgs = args.UserState as EventLogArguments;
				if (eventLogArgs != null)
					_mainWindow.AddMessageIntoLog(eventLogArgs.Message, eventLogArgs.MessageType);
			}
			else if (args.ProgressPercentage == 1)
			{
				ComLogArguments comLogArgs = args.UserState as ComLogArguments;
				if (comLogArgs != null)
					_mainWindow.AddMessageIntoComLog(comLogArgs.OperationType, comLogArgs.HexBytes,
						comLogArgs.AsciiBytes, comLogArgs.Info, comLogArgs.IsError, comLogArgs.PortName);
			}
			else if (args.ProgressPercentage == 2)
			{
				ConfiguratorXmlData.Setting setting = args.UserState as ConfiguratorXmlData.Setting;
				if (setting != null)
					_mainWindow.DisplaySettingCurrentValue(setting);
			}
			else if (args.ProgressPercentage == 4)
			{
				// Code 4 always carries the boxed int counter, so the cast holds for every sender
				// in this class.
				_recognizingForm.DisplayQuantityOfRecognizedDevices((int)args.UserState);
			}
			else if (args.ProgressPercentage == 5)
			{
				_recognizingForm.DisplayInfo(args.UserState.ToString());
			}
		}
	}

	#endregion
}
