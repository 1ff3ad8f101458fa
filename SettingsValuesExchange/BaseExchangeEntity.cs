/*
 * Base class for the COM port exchange jobs. It runs work on a BackgroundWorker that subclasses
 * create, and sends log lines and setting values back to the main window through ProgressChanged.
 * It can rebuild the serial port when the port is closed. It also holds static state shared by
 * every instance: the pause flags, read attempts, read timeout and batch sizes. The static helpers
 * split an array into batches of a given size.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.IO.Ports;
using ConfiguratorXmlData;
using ModbusRtuDriver;
using ModbusRtuDriver.CommandTypes;

namespace SettingsValuesExchange
{
	public class BaseExchangeEntity
	{
		/// <summary>
		/// Static, so one pause state covers every exchange entity at once; it is read through
		/// IsPaused.
		/// </summary>
		protected static bool _isPaused;
		protected SerialPort _com;
		protected BackgroundWorker _worker;
		protected IMainWindowInterface _mainWindow;
		protected object _locker;
		protected byte _slaveId;
		/// <summary>
		/// Static and shared: PauseMainThread clears it and UnpauseMainThread sets it again.
		/// </summary>
		protected static bool _canReadSettings	= true;

		/// <summary>
		/// Посчитать кол-во записей, сколько раз записей limit влезет в arraySize
		/// </summary>
		protected static int GetPartsAmount(int arraySize, int partitionSize)
		{
			// This is a ceiling division. With arraySize 60 and partitionSize 25 it gives 3; with
			// 50 and 25 it gives 2. A partitionSize of 0 throws DivideByZeroException.
			if (arraySize % partitionSize == 0)
				return arraySize / partitionSize;

			return arraySize / partitionSize + 1;
		}

		/// <summary>
		/// Получить кол-во элементов в последней записи
		/// </summary>
		protected static int GetElementsAmountInLastPart(int arraySize, int partitionSize)
		{
			// With arraySize 60 and partitionSize 25 there are 3 parts, so the last holds 60 -
			// 2*25 = 10 elements; with 50 and 25 the last part is full and holds 25.
			if (arraySize % partitionSize == 0)
				return partitionSize;

			var partsAmount = arraySize / partitionSize + 1;
			return arraySize - (partsAmount - 1) * partitionSize;
		}

		public static void PauseMainThread()
		{
			_canReadSettings = false;
			// Pumps the Windows message loop while it waits, so the UI keeps working. It returns
			// only once IsPaused reports true.
			while (!IsPaused)
			{
				Thread.Sleep(1);
				Application.DoEvents();
			}
		}

		public static void UnpauseMainThread()
		{
			_canReadSettings = true;
		}

		public static bool IsPaused { get { return _isPaused; } }
		/// <summary>
		/// Static, so these values apply to every entity. ReadTimeout is also the wait in
		/// milliseconds used by DeviceRebootEntity after sending.
		/// </summary>
		public static int ReadAttempts { get; set; }
		public static int ReadTimeout { get; set; }
		public int RestoreConnectionTimeout { get; set; }

		public bool IsWorking
		{
			get { return _worker != null && _worker.IsBusy; }
		}

		/// <summary>
		/// Public static batch sizes, shared by every instance, that callers pass as partitionSize
		/// to the split helpers.
		/// </summary>
		public	static int	Array16Partition = 25;
		public static int Array8Partition = 50;
		public static int StringPartition = 50;

		public BaseExchangeEntity(SerialPort com, IMainWindowInterface mainWindow, byte slaveId)
		{
			_com			= com;
			_mainWindow		= mainWindow;
			_slaveId		= slaveId;
			_locker			= new object();
			// The delay in milliseconds before retrying after a failed reconnect; it is per
			// instance, with a default of 1000.
			RestoreConnectionTimeout = 1000;
		}

		/// <summary>
		/// Стандартный обработчик события ReportProgress(int progress, object userState).
		/// </summary>
		protected virtual void ReportProgressProcedure(object sender, ProgressChangedEventArgs args)
		{
			// ProgressPercentage works as a channel code, not a percent: 0 goes to the event log,
			// 1 to the COM log and 2 to the current-value display. A UserState of the wrong type
			// is skipped without notice.
			if (args.ProgressPercentage == 0)
			{
				var logArgs = args.UserState as EventLogArguments;

				if (logArgs != null)
					_mainWindow.AddMessageIntoLog(logArgs.Message, logArgs.MessageType);
			}
			else if (args.ProgressPercentage == 1)
			{
				var comLogArgs = args.UserState as ComLogArguments;

				if (comLogArgs != null)
					_mainWindow.AddMessageIntoComLog(comLogArgs.OperationType, comLogArgs.HexBytes, comLogArgs.AsciiBytes, comLogArgs.Info, comLogArgs.IsError, comLogArgs.PortName);
			}
			else if (args.ProgressPercentage == 2)
			{
				var setting = args.UserState as Setting;
				if (setting != null)
					_mainWindow.DisplaySettingCurrentValue(setting);
			}
		}

		protected bool TryOpenComPort()
		{
            if (_com.IsOpen) return true;
            // It uses _worker, so it must only be called while a worker has been created; the
            // attempt itself is logged as an error entry.
            _worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Попытка восстановить связь...", true, _com.PortName));
            try
            {
                _com.Close();
                // A fresh SerialPort replaces the old one. Only the baud rate, data bits, parity
                // and stop bits carry over; other settings take SerialPort defaults.
                SerialPort newComPort = new SerialPort(_com.PortName);
                newComPort.BaudRate = _com.BaudRate;
                newComPort.DataBits = _com.DataBits;
                newComPort.Parity = _com.Parity;
                newComPort.StopBits = _com.StopBits;
                _com.Dispose();
                _com = newComPort;
                _com.Open();
                _worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Связь восстановлена.", false, _com.PortName));
                return true;
            }
            catch (Exception ex)
            {
                _worker.ReportProgress(1, new ComLogArguments(LogEntryType.Message, "", "", "Не удалось: " + ex.Message, true, _com.PortName));
                return false;
            }
		}
	}
}
