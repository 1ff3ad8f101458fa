/*
 * Repeatedly broadcasts a write-single-register command that carries a new Modbus slave address.
 * It runs on its own BackgroundWorker until StopSendingBroadcastingQuery clears the loop flag.
 * Each pass makes sure the port is open, reopening it if needed, then writes the command, logs it,
 * blinks the service window and waits for the given interval. Errors are logged, and the loop
 * keeps going.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.IO.Ports;
using ConfiguratorXmlData;
using ModbusRtuDriver;
using ModbusRtuDriver.CommandTypes;
using Extensions = ModbusRtuDriver.Extensions;

namespace SettingsValuesExchange
{
	public class DeviceAddressContiniousSetEntity : BaseExchangeEntity
	{
		private readonly byte _newAddress;
		private readonly int _interval;
		private ISetModbusAddressWindow _serviceWindow;
		private bool _doWork;
		private ushort _addressOfRegister = 61440;

		/// <summary>
		/// The base slave id is 0x00 because the command goes to the fixed address 0xFF instead of
		/// _slaveId.
		/// </summary>
		public DeviceAddressContiniousSetEntity(SerialPort com,
												IMainWindowInterface mainForm,
												ISetModbusAddressWindow serviceWindow,
												byte newAddress,
												int interval) : base(com, mainForm, 0x00)
		{
			_newAddress							= newAddress;
			_interval							= interval;
			_serviceWindow						= serviceWindow;
			
			_worker								= new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
			_worker.DoWork						+= SendingBroadcastingQueryProcedure;
			_worker.ProgressChanged				+= ReportProgressProcedure;
		}

		public void StartSendingBroadcastingQuery()
		{
			_doWork = true;
			// Calling this again while the worker is still busy makes RunWorkerAsync throw
			// InvalidOperationException.
			_worker.RunWorkerAsync();
		}

		public void StopSendingBroadcastingQuery()
		{
			// This only clears the flag. A pass already under way finishes its send and its full
			// _interval sleep before the loop ends.
			_doWork = false;
		}

		private void SendingBroadcastingQueryProcedure(object sender, DoWorkEventArgs args)
		{
			while (_doWork)
			{
				Thread.Sleep(1);
				try
				{
					// If the port stays closed, the loop waits RestoreConnectionTimeout and then
					// retries without sending.
					if (!_com.IsOpen && !TryOpenComPort())
					{
						_worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom, "", "", "COM порт не открыт", true, _com.PortName));
						Thread.Sleep(RestoreConnectionTimeout);
						continue;
					}

					// This is checked again after a possibly slow reconnect, so a stop requested
					// meanwhile sends nothing more.
					if (!_doWork)
						return;

					ushort newAddress = 0x0000;
					newAddress = Extensions.SetLoByte(newAddress, _newAddress);
					var message = new WriteSingleRegisterCommand(0xFF, _addressOfRegister);
					message.AddValue(newAddress);

					byte[] bytes = message.GetMessageBytes();
					_com.Write(bytes, 0, bytes.Length);

					_worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom,
                        message.GetMessageString(EncodingType.Hex, ""), message.GetMessageString(EncodingType.Dec, " "), "Отправка широковещательного сообщения для установки адреса опроса " + _newAddress, false, _com.PortName));
					_serviceWindow.Blink();

					// The pause between broadcasts in milliseconds; a stop is noticed only once it
					// ends.
					Thread.Sleep(_interval);
				}
				catch (Exception ex)
				{
					// After an exception the loop goes on with only its 1 ms pause, so a lasting
					// fault repeats in both logs at that rate.
					_worker.ReportProgress(1, new ComLogArguments(LogEntryType.WriteIntoCom, "", "", ex.Message, true, _com.PortName));
					_worker.ReportProgress(0, new EventLogArguments(LogMessageType.Error, ex.Message));
				}
			}
		}
	}
}
