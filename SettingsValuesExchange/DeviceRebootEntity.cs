/*
 * Sends a single write-coil command to reboot a device and reports only whether the write went
 * out, because the device sends no reply. RebootDevice builds a fresh BackgroundWorker on each
 * call and runs the send on it. It pumps UI messages until the worker ends, then returns the flag
 * that the worker set. The send holds the instance lock and is followed by a ReadTimeout wait and
 * both buffers being cleared.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.IO.Ports;
using System.Windows.Forms;
using ConfiguratorXmlData;
using ModbusRtuDriver;
using ModbusRtuDriver.CommandTypes;

namespace SettingsValuesExchange
{
	public class DeviceRebootEntity : BaseExchangeEntity
	{
		private ushort _rebootFlagAddress;
		private string _deviceName;
		/// <summary>
		/// Written by the worker thread and read by RebootDevice once the worker is no longer busy.
		/// </summary>
		private bool _rebootResult;

		public DeviceRebootEntity(SerialPort com,
									IMainWindowInterface mainForm,
									ushort rebootFlagAddress,
									byte slaveId,
									string deviceName) : base(com, mainForm, slaveId)
		{
			_rebootFlagAddress	= rebootFlagAddress;
			_deviceName			= deviceName;
			_rebootResult		= false;
		}

		//===============================================================================================================================================
		#region MethodsOnlyForBackgroundWorker
		//===============================================================================================================================================
		private void DeviceRebootProcedure(object sender, DoWorkEventArgs args)
		{
			// If the port can't be reopened, the method returns before the try block. The
			// ReadTimeout wait and buffer clearing are then skipped, and the result stays false
			// from its reset in RebootDevice.
			if (!_com.IsOpen && !TryOpenComPort())
			{
				_worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "",
					"Не удалось отправить команду на перезагрузку устройства", true, "COM"));
				return;
			}
				
			try
			{
				// The lock is per instance, so it only orders sends made through this same object.
				lock (_locker)
				{
					var message = new WriteSingleCoilCommand(_slaveId, _rebootFlagAddress);
					// The coil is set to true at the reboot flag address on _slaveId.
					message.AddValue(true);

					byte[] bytes = message.GetMessageBytes();
					_com.Write(bytes, 0, bytes.Length);

					_worker.ReportProgress(1,
						new ComLogArguments(LogEntryType.WriteIntoCom,
							message.GetMessageString(EncodingType.Hex, ""),
							message.GetMessageString(EncodingType.Dec, " "),
							"Отправка команды на перезагрузку устройства " + _deviceName,
							false,
							_com.PortName));

					// True means only that Write returned without an exception, not that the
					// device rebooted.
					_rebootResult = true;
				}
			}
			catch (Exception ex)
			{
				_worker.ReportProgress(0, new EventLogArguments(LogMessageType.Error, "Ошибка отправки команды на перезагрузку: " + ex.Message));
				_worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Ошибка отправки команды на перезагрузку: " + ex.Message, true, "COM"));
				_rebootResult = false;
			}
			finally
			{
				// Both buffers are cleared even after a failure, so stale bytes don't reach the
				// next exchange; the wait lets the command leave the port before the output buffer
				// is cleared.
				Thread.Sleep(ReadTimeout);
				if (_com != null)
				{
					_com.DiscardInBuffer();
					_com.DiscardOutBuffer();
				}
			}
		}
		#endregion
		//===============================================================================================================================================


		/// <summary>
		/// Вызывает перезагрузку устройства и возвращает результат выполнения - устройство в ответ НЕ отправляет подтверждение
		/// </summary>
		public bool RebootDevice()
		{
			// The result is reset first, so a value left over from an earlier call can't be
			// returned.
			_rebootResult = false;
			_worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
			_worker.DoWork += DeviceRebootProcedure;
			_worker.ProgressChanged += ReportProgressProcedure;

			_worker.RunWorkerAsync();
			// This blocks the caller but keeps the UI responsive with DoEvents; ProgressChanged
			// log entries are handled during this wait.
			while (_worker.IsBusy) { Thread.Sleep(1); Application.DoEvents(); }

			return _rebootResult;
		}
	}
}
