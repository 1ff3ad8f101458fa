/*
 * Runs a step-by-step wizard for setting up a device, in which each tab page is one step and the
 * buttons move between the pages. On load, the application settings are copied into the shared
 * CommonData instance and the device list is read from XML; the application closes if that list
 * cannot be built. The connection, SMS and session pages follow one pattern: entering a page reads
 * the device values and shows them, and moving forward first validates and then writes them. Log
 * lines from device traffic go to a debug box and an optional text file. While the recognize
 * worker runs, those lines are routed through its progress reporting. Closing asks for
 * confirmation unless an earlier error marked the exit as final, and a confirmed close stops
 * identification and closes the shared serial port.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Management;
using System.Threading;
using System.Windows.Forms;
using ConfiguratorXmlData;
using ConfiguratorLpg.FileReaders;
using SettingsValuesExchange;
using System.IO;
using SettingsValuesExchange.ExchangeEntities;

namespace ConfiguratorLpg
{
    public partial class FrmMain : Form, IMainWindowInterface
    {
        #region Properties

        /// <summary>
        /// Окно для записи полученных от устройства данных.
        /// ВРЕМЕННАЯ мера, для отладки
        /// </summary>
        private RichTextBox rtbDebugLog;

        /// <summary>
        /// Controls that InitializeComponent creates and lays out. The tpg pages of tabControlMain
        /// are the wizard steps that the navigation handlers select.
        /// </summary>
        private Panel pnlHeader;
        private StatusStrip statusStrip1;
        private PictureBox pbxLogo;
        private ToolStripStatusLabel tsslabCurrentState;
        private Label label1;
        private LinkLabel linkLpgWebsite;
        private TabControl tabControlMain;
        private TabPage tpgStart;
        private TabPage tpgPrepare2;
        private Label label2;
        private Button btnStartWorking;
        private Label label5;
        private Button btnGoToConnectionSettings;
        private TabPage tpgIdentification;
        private Label labSerialNumber;
        private TabPage tpgConnectionSettings;
        private TabPage tpgSmsSettings;
        private TabPage tpgSessionSettings;
        private TabPage tpgPrepare1;
        private TabPage tpgInstall;
        private TabPage tpgAntenna;
        private Label label27;
        private PictureBox pbxQr;
        private Label label11;
        private Label label26;
        private Button btnGoToInstallationStage;
        private Label label17;
        private Label label31;
        private Label label32;
        private Label label4;
        private Label label33;
        private Label label18;
        private Label label35;
        private Label label36;
        private Label label39;
        private PictureBox pictureBox301;
        private PictureBox pictureBox201;
        private Label label23;
        private Button btnGoToPrepare2;
        private Label label41;
        private PictureBox pictureBox101;
        private Label label40;
        private Label label24;
        private PictureBox pictureBox402;
        private PictureBox pictureBox401;
        private TabPage tpgFinishConfiguration;
        private Button btnEarlyExit;
        private Label label45;
        private Label label46;
        private PictureBox pictureBox601;
        private TabPage tpgConfirmDataTransmit;
        private LinkLabel linkLabel1;
        private Label label51;
        private Label label19;
        private Button btnBackToAntenna;
        private Button btnExit;
        private PictureBox pictureBox701;
        private Label label37;
        private Label label3;
        private Label label25;
        private Button btnGoToInstallation2;
        private TabPage tpgInstall2;
        private Button btnBackToInstallation2;
        private Button btnGoToEnd;
        private Label label29;
        private PictureBox pictureBox501;
        private Button btnBackToInstallation;
        private Button btnGoToAntenna;
        private Label label38;
        private Label label15;
        private Label label42;
        private Label label43;
        private PictureBox pictureBox104;
        private PictureBox pictureBox103;
        private PictureBox pictureBox102;
        private Label label47;
        private PictureBox pictureBox202;
        private Label label44;
        private Button btnGoToIdentification;
        private Button btnConnectionInfo;
        private Label label28;
        private Label label20;
        private TextBox tbxPassword;
        private TextBox tbxUser;
        private TextBox tbxApn;
        private ComboBox cbxTelecomOperator;
        private Label label10;
        private Label label9;
        private Label label8;
        private Label label7;
        private Button btnApplyConnectionSettings;
        private Button btnUpdateConnectionSettings;
        private Button btnGoToSmsSettings;
        private CheckBox chbShowExtraConnectionSettings;
        private TextBox tbxServer;
        private TextBox tbxPort;
        private Label labServer;
        private Label labPort;
        private Button btnSmsInfo;
        private Button btnApplySmsSettings;
        private Label label6;
        private Label label21;
        private Label label16;
        private Label label14;
        private Label labIndex2;
        private Button btnGoToSessionSettings;
        private Label labIndex1;
        private Button btnBackToConnectionSettings;
        private Label labIndex0;
        private Button btnUpdateSmsSettings;
        private BigCheckBox bchbSendAlarmSms0;
        private MaskedTextBox mtbxPhone2;
        private BigCheckBox bchbSendAlarmSms1;
        private MaskedTextBox mtbxPhone1;
        private BigCheckBox bchbSendAlarmSms2;
        private MaskedTextBox mtbxPhone0;
        private Button btnSessionsInfo;
        private Label label34;
        private Label label13;
        private Label label12;
        private Label labSessionIndex1;
        private Label labSessionIndex0;
        private DateTimePicker dtpSessionTime1;
        private DateTimePicker dtpSessionTime0;
        private Label label22;
        private Button btnApplySessionsSettings;
        private Button btnUpdateSessionsSettings;
        private Button btnBackToSmsSettings;
        private Button btnFinishConfiguration;
        private BigCheckBox bchbUseSession1;
        private BigCheckBox bchbUseSession0;
        private PictureBox pictureBox302;
        private RadioButton rbtnSessionInterval24Hours;
        private RadioButton rbtnSessionInterval12Hours;
        private RadioButton rbtnSessionInterval6Hours;
        private Label label49;
        private TextBox tbxSessionIntervalMinutes;
        private RadioButton rbtnOwnSessionInterval;
        private BigCheckBox bchbUseInterval;
        private Label labSessionInterval;
        private Panel pnlSessionsIntervalSettings;
        private Button btnGoToInstall;
        private Label label52;
        private Label label57;
        private Label label56;
        private Label label55;
        private Label label54;
        private Label label53;
        private PictureBox pictureBox502;
        private Button btnGoBackToToSessionSettings;
        private Button btnRestoreDefaults;
        private Label label30;
        private TextBox tbxSerialNumber;
        private Label label50;
        private RadioButton rbtnSessionInterval48Hours;
        private Label label48;
        private Label label58;
        private Label label59;
        private TextBox tbxSessionIntervalHours;
        private Label labConnectionWarning;
        private Label label60;

        /// <summary>
        /// Container for designer-created components; it is null until InitializeComponent assigns
        /// it.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// When false, the next operator-selection change is ignored once and the flag is reset to
        /// true, so the APN, user and password texts stay as they are.
        /// </summary>
        private bool _changeOperatorSettings = true;
        /// <summary>
        /// Set only when startup fails. FrmMain_FormClosing then skips its confirmation question,
        /// so the forced Application.Exit is not interrupted by a Yes/No prompt.
        /// </summary>
        private bool _isFinalExit = false;

        private bool _driversWereInstalling = false;
        #endregion

        #region Working

        /// <summary>
        /// Конструктор
        /// </summary>
        public FrmMain()
        {
            // Creates every control field. Load and all handlers depend on this having run first.
            InitializeComponent();                        
        }

        /// <summary>
        /// Загрузка формы
        /// </summary>
        private void FrmMain_Load(object sender, EventArgs e)
        {
            // Runs first so that the debug log's Visible state is final before any later step
            // writes a log line through AddLineIntoDebugLog.
            TuneForm();

            // The title is the product name, two spaces, "v." and the product version.
            this.Text = Application.ProductName + "  v." + Application.ProductVersion;
            
            // Selecting index 0 raises the operator change handler while _changeOperatorSettings
            // is still true. Index 0 falls into the switch's default case, so the APN fields keep
            // their designer values and stay editable.
            cbxTelecomOperator.SelectedIndex = 0;                                                                                             

            // These are static values on the exchange entity type. They are set before any device
            // exchange starts, so they apply to every entity used later.
            BaseExchangeEntity.ReadAttempts = 40;
            BaseExchangeEntity.ReadTimeout = 4;

            // Copies application settings into the shared CommonData instance, where code outside
            // this form reads them. DeviceXmlAddress must be assigned before the device list is
            // loaded just below.
            CommonData.AccessInstance.RecognizingIntervalSeconds = ConfiguratorLpg.Properties.Settings.Default.RecognizingIntervalSeconds;
            CommonData.AccessInstance.ModbusAddressSerialNumber = ConfiguratorLpg.Properties.Settings.Default.ModbusAddressSerialNumber;            
            CommonData.AccessInstance.ModbusAddressDeviceType = ConfiguratorLpg.Properties.Settings.Default.ModbusAddressDeviceType;
            CommonData.AccessInstance.ModbusAddressPowerSavingMode = ConfiguratorLpg.Properties.Settings.Default.ModbusAddressPowerSavingMode;
            CommonData.AccessInstance.ModbusAddressSleepForced = ConfiguratorLpg.Properties.Settings.Default.ModbusAddressSleepForced;
            CommonData.AccessInstance.DeviceXmlAddress = ConfiguratorLpg.Properties.Settings.Default.DeviceXmlAddress;

            // The log file name is stored here for other code. AddLineIntoDebugLog in this form
            // still writes to the fixed file "Log.txt".
            CommonData.AccessInstance.LogFileName = ConfiguratorLpg.Properties.Settings.Default.LogFileName;
                        
            try
            {
                // Both a null result and an empty list count as "no devices" and close the
                // application, as does any exception thrown while loading.
                CommonData.AccessInstance.LstLpgDevices = XmlDeviceReader.LoadLpgDevices(CommonData.AccessInstance.DeviceXmlAddress);

                if (CommonData.AccessInstance.LstLpgDevices == null || CommonData.AccessInstance.LstLpgDevices.Count == 0)
                {
                    MessageBox.Show("Не обнаружено ни одного устройства. Приложение будет закрыто.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // The flag is set before Application.Exit, which raises FormClosing on open
                    // forms, so the close goes ahead without asking the user.
                    _isFinalExit = true;
                    Application.Exit();
                }
            }
            catch (Exception ex)
            {                
                // The exception text is shown as is, followed by the closing notice.
                MessageBox.Show(ex.Message + " Приложение будет закрыто.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                _isFinalExit = true;
                Application.Exit();
            }
        }

        /// <summary>
        /// Закрытие формы
        /// </summary>
        private void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Any exception in this handler is swallowed. Because e.Cancel is then still false,
            // the form closes anyway.
            try
            {
                // The exit buttons also end up here with _isFinalExit false, so the user is asked
                // to confirm even after pressing them.
                if (!_isFinalExit)
                {
                    string closeMessage;

                    // On the three settings pages the device may be only partly configured, so the
                    // question warns that setup is unfinished.
                    if (tabControlMain.SelectedTab == tpgSmsSettings ||
                        tabControlMain.SelectedTab == tpgSessionSettings ||
                        tabControlMain.SelectedTab == tpgConnectionSettings)
                        closeMessage = "Настройка устройства не завершена. Закрыть приложение?";
                    else
                        closeMessage = "Закрыть приложение?";

                    // Answering No sets e.Cancel, and the form stays open.
                    if (MessageBox.Show(closeMessage, "", MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                        == DialogResult.Yes)
                    {
                        // Identification is stopped first, and only then is the shared serial port
                        // closed, and only if it exists and is open.
                        StopDeviceIdentification();                                                        

                        if (CommonData.AccessInstance.SerialPort != null && CommonData.AccessInstance.SerialPort.IsOpen)
                        {                            
                            CommonData.AccessInstance.SerialPort.Close();
                        }
                    }
                    else
                        e.Cancel = true;
                }
            }
            catch { }
        }

        #endregion

        #region Interface implementation

        /// <summary>
        /// Настройка внешнего вида формы во время ее инициализации.
        /// Если флаг DebugMode == true, форма будет увеличена по высоте
        ///     и будет содержать окно отладочного лога.
        /// Иначе окно отладочного лога останется невидимым
        /// </summary>
        private void TuneForm()
        {
            // Растягивам панельку в шапке             
            pnlHeader.Height = 80;                                    
            // Растягиваем контрол Tabs на ширину формы
            tabControlMain.Width = this.Width + 20;

            // Both modes start from a base height of 555 pixels. Debug mode adds the log box's
            // height plus 30 pixels.
            if (Properties.Settings.Default.DebugMode)
            {
                rtbDebugLog.Visible = true;

                // Worked example: with a log box 200 pixels high, the form becomes 785 pixels high
                // and the box is placed at y = 785 - 200 - 60 = 525.
                this.Height = 555 + rtbDebugLog.Height + 30;                
                rtbDebugLog.Location = new Point(0, this.Height - rtbDebugLog.Height - 60);
            }
            else
            {                
                // With the log hidden, AddLineIntoDebugLog writes only to the file, and only when
                // KeepTextLog is set.
                this.Height = 555;
                rtbDebugLog.Visible = false;
            }
        }

        /// <summary>
        /// Добавдяет запись с описанием последнего отправленного / принятого
        /// сообщения в лог обмена данными с устройством.
        /// Во время работы фонового потока запись передается через ReportProgress
        /// </summary>        
        public void AddMessageIntoComLog(LogEntryType type, string hexBytes, string asciiBytes,
            string info, bool isError)
        {
            try
            {
                // While the worker is busy, the call may come from the worker's thread. The text
                // is therefore handed over through ReportProgress with percentage 0 instead of
                // being appended to the RichTextBox directly. The line joins hexBytes, a space and
                // info. When isError is true, "ERROR" is appended with no separating space, so "01
                // 03" with info "ok" becomes "01 03 okERROR".
                if (_deviceRecognizeWorker != null && _deviceRecognizeWorker.IsBusy)
                    _deviceRecognizeWorker.ReportProgress(0, hexBytes + " " + info + (isError ? "ERROR" : ""));
                else
                    AddLineIntoDebugLog(hexBytes + " " + info + (isError ? "ERROR" : ""));
            }
            catch { }
        }

        /// <summary>
        /// Добавляет информационную строку в лог формы
        /// </summary>        
        public void AddMessageIntoLog(string message, LogMessageType type, bool writeIntoSystemLog = true)
        {
            try
            {
                // Only the message text reaches the debug log. Any exception during the write is
                // swallowed.
                AddLineIntoDebugLog(message);
            }
            catch { }
        }

        /// <summary>
        /// Отобразить на форме текущее значение параметра
        /// </summary>
        public void DisplaySettingCurrentValue(Setting setting, bool isSuccessfulUpdate)
        {
        }

        #endregion

        #region Methods        

        /// <summary>
        /// Вывести сообщение в инфо-бар формы
        /// </summary>
        private void SetInfoMessage(string message)
        {
            // The status label is updated, and then pending window messages are processed so the
            // new text is painted while the UI thread is busy with device work.
            tsslabCurrentState.Text = message;
            // DoEvents can run other queued handlers, such as button clicks, before this method
            // returns. Callers must allow for that re-entry.
            Application.DoEvents();
        }

        /// <summary>
        /// Очистить инфо-бар формы (вывести пустую строку)
        /// </summary>
        private void ClearInfoMessage()
        {
            tsslabCurrentState.Text = String.Empty;
            Application.DoEvents();
        }

        #region Debug Log Methods

        /// <summary>
        /// Промотать лог к последней записи.
        /// </summary>
        private void ScrollLogToEnd()
        {
            // Moves the caret to the end of the text and then scrolls to it, so the newest line is
            // visible.
            rtbDebugLog.SelectionStart = rtbDebugLog.TextLength;
            rtbDebugLog.ScrollToCaret();           
        }

        /// <summary>
        /// Добавдяет запись в окно для записи полученных от устройства данных.
        /// ВРЕМЕННАЯ мера, для отладки
        /// </summary>
        /// <param name="message"></param>
        private void AddLineIntoDebugLog(string message)
        {
            // The line is built only if it will go somewhere. It is a 24-hour time, then " >> ",
            // then the message and a newline. When the box is hidden and KeepTextLog is off, it
            // stays empty and both outputs below are skipped.
            string fullMessage = string.Empty;
            if (rtbDebugLog.Visible || Properties.Settings.Default.KeepTextLog)            
                fullMessage = DateTime.Now.ToString("HH:mm:ss >> ") + message + Environment.NewLine;            

            if (rtbDebugLog.Visible)
            {
                // Appending and then scrolling keeps the view on the latest entry even when the
                // box holds more lines than it can show.
                rtbDebugLog.AppendText(fullMessage);
                ScrollLogToEnd();
            }

            if (Properties.Settings.Default.KeepTextLog)
            {
                try
                {
                    // File.Create returns an open stream. It is disposed at once so that the file
                    // is not held open when the StreamWriter opens it.
                    if (!File.Exists("Log.txt"))
                    {
                        File.Create("Log.txt").Dispose();
                    }                    
                    
                    // The relative name resolves against the process's current directory. Opening
                    // in append mode keeps earlier lines, and any I/O error is ignored so that
                    // logging never interrupts the wizard.
                    using (StreamWriter writer = new StreamWriter("Log.txt", true))
                    {
                        writer.Write(fullMessage);
                    }
                }
                catch (Exception)
                { 
                }                
            }

            // Lets the log repaint while the UI thread is busy with the device, with the same
            // re-entry effect as in SetInfoMessage. It comes after the file write, so that lines
            // logged during it follow this one in Log.txt as they do in the box.
            if (rtbDebugLog.Visible)
                Application.DoEvents();
        }

        #endregion

        #endregion

        #region Control events handlers

        #region Picture hilighting

        /// <summary>
        /// Выключить выделение (синее обрамление) фотографии
        /// </summary>
        private void pictureBox_MouseLeave(object sender, EventArgs e)
        {
            (sender as PictureBox).BorderStyle = BorderStyle.None;
        }

        /// <summary>
        /// Подсветить фотографию при наведении мыши
        /// </summary>
        private void pictureBox_MouseEnter(object sender, EventArgs e)
        {
            (sender as PictureBox).BorderStyle = BorderStyle.FixedSingle;
        }

        /// <summary>
        /// Вызвать форму для "полноэкранного" просмотра фотографии
        /// </summary>
        private void pictureBox_MouseClick(object sender, MouseEventArgs e)
        {
            // One handler serves several picture boxes, and the clicked box is passed to the
            // viewer form.
            FrmPicture newFrmPic = new FrmPicture(sender as PictureBox);

            // Shown modally, so this form waits until the viewer is closed.
            newFrmPic.ShowDialog();
        }

        #endregion

        #region "Info" buttons

        /// <summary>
        /// Отобразить текст-подсказку для параметров связи
        /// </summary>
        private void btnConnectionInfo_Click(object sender, EventArgs e)
        {
            // The hint text is built from sentences and blank lines, and it is shown in a modal
            // FrmInfo window.
            string infoMessage = "Настройка параметров связи GPRS необходима для корректного подключения устройства к мобильной сети. ";
            infoMessage += Environment.NewLine;
            infoMessage += Environment.NewLine;
            infoMessage += "Параметры для подключения зависят от выбранного Вами оператора связи. ";
            infoMessage += "По умолчанию все устройства LPG настроены на использование SIM-карт Beeline. ";
            infoMessage += Environment.NewLine;
            infoMessage += "Если используется другой оператор, уточните параметры точки доступа к сети в Вашем регионе.";

            FrmInfo frmInfo = new FrmInfo(infoMessage);
            frmInfo.ShowDialog();
        }

        /// <summary>
        /// Отобразить текст-подсказку для настроек сеансов связи
        /// </summary>
        private void btnSessionsInfo_Click(object sender, EventArgs e)
        {
            // Explains that fixed session times and an interval can both be set, in which case
            // whichever comes first triggers a session.
            string infoMessage = "Устройство LPG по умолчанию настроено на проведение одного сеанса связи один раз в 24 часа. " +
                                 "В случае необходимости Вы можете задать устройству фиксированное время выхода на связь (один или несколько сеансов) " +
                                 "или интервал, по истечении которого устройство будет выходить на связь. Если настроены оба варианта, то устройство выйдет на связь " +
                                 "при наступлении любого из условий: либо подошло указанное время выхода на связь, либо истек интервал между сеансами." +
                                 Environment.NewLine +
                                 Environment.NewLine +
                                 "! Внимание. В случае отсутствия необходимости не подключайте устройству более одного сеанса связи. " +
                                 "Использование двух и более сеансов приводит повышенному расходу денежных средств со счета SIM-карты и преждевременному разряду батареи. ";

            FrmInfo frmInfo = new FrmInfo(infoMessage);
            frmInfo.ShowDialog();
        }

        /// <summary>
        /// Отобразить текст-подсказку для настроек SMS-сообщений
        /// </summary>
        private void btnSmsInfo_Click(object sender, EventArgs e)
        {
            // Tells the user that each SMS sent uses battery charge.
            string infoMessage = "Для получения SMS-сообщений о состоянии объекта СУГ произведите запись своего номера в соответствующую ячейку и выберите события, " +
                                 "по которым следует производить оповещения (выход на связь, авария)." + Environment.NewLine + Environment.NewLine +
                                 "Стоит помнить о том, что каждое отправленное SMS-сообщение снижает уровень заряда батареи.";

            FrmInfo frmInfo = new FrmInfo(infoMessage);
            frmInfo.ShowDialog();
        }

        #endregion       

        #region Go Back/Go Ahead Buttons

        /// <summary>
        /// Skips all settings pages and goes straight to the install page, but only if the user
        /// answers Yes.
        /// </summary>
        private void btnGoToInstallationStage_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Пропустить этап настройки и перейти сразу к монтажу?",
                "Пропуск настроек", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                tabControlMain.SelectTab(tpgInstall);
        }        

        /// <summary>
        /// The start and preparation pages are connected by plain page switches that read nothing
        /// from the device.
        /// </summary>
        private void btnStartWorking_Click(object sender, EventArgs e)
        {
            tabControlMain.SelectTab(tpgPrepare1);
        }

        private void btnGoToPrepare2_Click(object sender, EventArgs e)
        {
            tabControlMain.SelectTab(tpgPrepare2);
        }

        private void btnGoToIdentification_Click(object sender, EventArgs e)
        {
            // The driver check and the move to the identification page are both handled by
            // CheckDriverAndGoToIdentificationTab.
            CheckDriverAndGoToIdentificationTab();
        }
        
        /// <summary>
        /// Goes to the install page without validating or writing any setting.
        /// </summary>
        private void btnGoToInstall_Click(object sender, EventArgs e)
        {
            tabControlMain.SelectTab(tpgInstall);
        }

        /// <summary>
        /// Возврат к заводским настройкам
        /// </summary>        
        private void btnRestoreDefaults_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Восстановить заводские значения настроек?",
                "Восстановление значений настроек по умолчанию", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Деактивация элементов 
                btnGoToConnectionSettings.Enabled = false;
                // Both buttons are disabled while the restore runs. They are re-enabled only when
                // the write fails. On success they stay disabled, and the wizard moves back to
                // identification.
                btnRestoreDefaults.Enabled = false;

                // The cancel request does not wait for the worker to stop. The UI thread therefore
                // sleeps for 500 ms before writing the restore flag, and the form does not respond
                // during that pause.
                _deviceRecognizeWorker.CancelAsync();
                Thread.Sleep(500);

                // Only the restore flag is written here. The device applies it after the
                // power-cycle steps listed in the message that follows.
                bool isSuccess = WriteRestoreDefaultFlag();
                if (isSuccess)
                {
                    string sDefaultSettingsMessage = "Команда на восстановление заводских настроек успешно отправлена." + Environment.NewLine +
                                                     Environment.NewLine;

                    sDefaultSettingsMessage += "Для того, чтобы изменения вступили в силу: " + Environment.NewLine;
                    sDefaultSettingsMessage += "1. Отсоедините USB кабель от устройства или от компьютера." + Environment.NewLine;
                    sDefaultSettingsMessage += "2. Извлеките батарейку из держателя и затем вставьте ее обратно, соблюдая полярность." + Environment.NewLine;
                    sDefaultSettingsMessage += "3. Дождитесь появления светодиодной индикации." + Environment.NewLine;
                    sDefaultSettingsMessage += "4. Соедините устройство USB кабелем с компьютером." + Environment.NewLine;
                    sDefaultSettingsMessage += "5. Нажмите кнопку \"Ок\"" + Environment.NewLine;                    

                    MessageBox.Show(sDefaultSettingsMessage, "Восстановление значений настроек по умолчанию",
                                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // Runs after the user presses OK in the message box, so identification starts
                    // again only once the device has been reconnected.
                    GoToDeviceIdentificationTab();
                }                    
                else
                {
                    MessageBox.Show("Произошла ошибка при попытке восстановить заводские значения настроек.");
                    btnGoToConnectionSettings.Enabled = btnRestoreDefaults.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Entering the connection page always reloads the values from the device, so the fields
        /// never show values left over from earlier edits.
        /// </summary>
        private void btnGoToConnectionSettings_Click(object sender, EventArgs e)
        {
            tabControlMain.SelectTab(tpgConnectionSettings);
            ReadAndDisplayAllConnectionSettings();
        }

        private void btnUpdateConnectionSettings_Click(object sender, EventArgs e)
        {
            ReadAndDisplayAllConnectionSettings();
        }

        /// <summary>
        /// Apply validates and writes but stays on the page. Invalid input stops the write, and
        /// nothing is sent to the device.
        /// </summary>
        private void btnApplyConnectionSettings_Click(object sender, EventArgs e)
        {
            if (!CheckConnectionSettings())
                return;

            WriteAllConnectionSettings();
        }

        /// <summary>
        /// The forward button applies the same check and write as Apply and then moves on. If the
        /// check fails, the user stays on the connection page.
        /// </summary>
        private void btnGoToSmsSettings_Click(object sender, EventArgs e)
        {
            if (!CheckConnectionSettings())
                return;

            WriteAllConnectionSettings();

            tabControlMain.SelectTab(tpgSmsSettings);
            ReadAndDisplayAllSmsSettings();
        }

        private void btnUpdateSmsSettings_Click(object sender, EventArgs e)
        {
            ReadAndDisplayAllSmsSettings();
        }

        /// <summary>
        /// SMS settings follow the same validate-then-write pattern as the connection page.
        /// </summary>
        private void btnApplySmsSettings_Click(object sender, EventArgs e)
        {
            if (!CheckSmsSettings())
                return;

            WriteAllSmsSettings();
        }

        /// <summary>
        /// Back buttons reload the earlier page from the device without writing the current page.
        /// Edits that were not applied are lost.
        /// </summary>
        private void btnBackToConnectionSettings_Click(object sender, EventArgs e)
        {
            tabControlMain.SelectTab(tpgConnectionSettings);
            ReadAndDisplayAllConnectionSettings();
        }

        /// <summary>
        /// SMS settings are written before the session page is shown and read.
        /// </summary>
        private void btnGoToSessionSettings_Click(object sender, EventArgs e)
        {
            if (!CheckSmsSettings())
                return;

            WriteAllSmsSettings();

            tabControlMain.SelectTab(tpgSessionSettings);
            ReadAndDisplayAllSessionSettings();
        }

        private void btnUpdateSessionsSettings_Click(object sender, EventArgs e)
        {
            ReadAndDisplayAllSessionSettings();
        }

        /// <summary>
        /// Session settings follow the same validate-then-write pattern.
        /// </summary>
        private void btnApplySessionsSettings_Click(object sender, EventArgs e)
        {
            if (!CheckSessionSettings())
                return;

            WriteAllSessionSettings();
        }

        private void btnBackToSmsSettings_Click(object sender, EventArgs e)
        {
            tabControlMain.SelectTab(tpgSmsSettings);            
            ReadAndDisplayAllSmsSettings();
        }

        /// <summary>
        /// The session settings must pass the check and be written before the finish page is shown.
        /// </summary>
        private void btnFinishConfiguration_Click(object sender, EventArgs e)
        {
            if (!CheckSessionSettings())
                return;

            WriteAllSessionSettings();

            tabControlMain.SelectTab(tpgFinishConfiguration);            
        }        

        private void btnGoBackToToSessionSettings_Click(object sender, EventArgs e)
        {
            tabControlMain.SelectTab(tpgSessionSettings);
            ReadAndDisplayAllSessionSettings();
        }

        /// <summary>
        /// Despite its name, this handler selects the finish-configuration page, as
        /// btnBackToSensor_Click does.
        /// </summary>
        private void btnGoToInstallTab(object sender, EventArgs e)
        {
            tabControlMain.SelectTab(tpgFinishConfiguration);
        }

        private void btnGoToInstallation_Click(object sender, EventArgs e)
        {
            tabControlMain.SelectTab(tpgInstall);
        }

        private void btnBackToSensor_Click(object sender, EventArgs e)
        {
            tabControlMain.SelectTab(tpgFinishConfiguration);
        }

        /// <summary>
        /// The install pages run in a fixed order: the install page, then the second install page,
        /// then the antenna page, then the page confirming data transmission. Each back button
        /// selects the page before.
        /// </summary>
        private void btnGoToInstallation2_Click(object sender, EventArgs e)
        {
            tabControlMain.SelectTab(tpgInstall2);
        }

        private void btnBackToInstallation_Click(object sender, EventArgs e)
        {
            tabControlMain.SelectTab(tpgInstall);
        }

        private void btnGoToAntenna_Click(object sender, EventArgs e)
        {
            tabControlMain.SelectTab(tpgAntenna);
        }

        private void btnBackToInstallation2_Click(object sender, EventArgs e)
        {
            tabControlMain.SelectTab(tpgInstall2);
        }

        private void btnGoToEnd_Click(object sender, EventArgs e)
        {
            tabControlMain.SelectTab(tpgConfirmDataTransmit);
        }

        private void btnBackToAntenna_Click(object sender, EventArgs e)
        {
            tabControlMain.SelectTab(tpgAntenna);
        }

        /// <summary>
        /// Application.Exit raises FormClosing with _isFinalExit still false, so the close
        /// confirmation is shown.
        /// </summary>
        private void btnExit_Click(object sender, EventArgs e)
        {            
            Application.Exit();
        }

        /// <summary>
        /// Leaving early takes the same exit path as the final exit button, including the
        /// confirmation.
        /// </summary>
        private void btnEarlyExit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        #endregion        

        #region Additional connection settings

        private void cbxTelecomOperator_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips exactly one change and re-arms the flag. The selection itself has already
            // changed, only the field update is skipped.
            if (!_changeOperatorSettings)
            {
                _changeOperatorSettings = true;
                return;
            }

            // Indexes 1 to 3 fill in a fixed APN, user and password and lock the boxes. Index 4
            // clears them and unlocks them for manual entry. Any other index, including 0, leaves
            // both the texts and the read-only state as they were.
            switch (cbxTelecomOperator.SelectedIndex)
            {
                case 1:
                    tbxApn.Text = "internet.beeline.ru";
                    tbxUser.Text = "beeline";
                    tbxPassword.Text = "beeline";

                    tbxApn.ReadOnly = tbxUser.ReadOnly = tbxPassword.ReadOnly = true;
                    break;
                case 2:
                    tbxApn.Text = "internet.mts.ru";
                    tbxUser.Text = "mts";
                    tbxPassword.Text = "mts";

                    tbxApn.ReadOnly = tbxUser.ReadOnly = tbxPassword.ReadOnly = true;
                    break;
                case 3:
                    tbxApn.Text = "public.mc";
                    tbxUser.Text = "internet";
                    tbxPassword.Text = "internet";

                    tbxApn.ReadOnly = tbxUser.ReadOnly = tbxPassword.ReadOnly = true;
                    break;
                case 4:
                    tbxApn.Text = "";
                    tbxUser.Text = "";
                    tbxPassword.Text = "";

                    tbxApn.ReadOnly = tbxUser.ReadOnly = tbxPassword.ReadOnly = false;
                    break;
                default: break;
            }
        }

        /// <summary>
        /// One checkbox shows or hides the server and port labels and boxes together. Hiding them
        /// does not clear their values.
        /// </summary>
        private void chbShowExtraConnectionSettings_CheckedChanged(object sender, EventArgs e)
        {
            labPort.Visible =
            labServer.Visible =
            tbxPort.Visible =
            tbxServer.Visible = chbShowExtraConnectionSettings.Checked;
        }

        /// <summary>
        /// Keystrokes in the port box pass through TextBoxInputCheck.CheckInput as integer input
        /// with a limit of 10000.
        /// </summary>
        private void tbxPort_KeyPress(object sender, KeyPressEventArgs e)
        {
            TextBoxInputCheck.CheckInput(sender as TextBox, e, InputValueType.Int, 10000);
        }

        #endregion

        #region SMS settings        

        /// <summary>
        /// Each alarm checkbox enables the phone box and index label of its own slot. Unchecking
        /// disables the box but keeps the number typed into it.
        /// </summary>
        private void bchbSendAlarmSms0_CheckedChanged(object sender, EventArgs e)
        {
            labIndex0.Enabled = mtbxPhone0.Enabled = bchbSendAlarmSms0.Checked;
        }

        private void bchbSendAlarmSms1_CheckedChanged(object sender, EventArgs e)
        {
            labIndex1.Enabled = mtbxPhone1.Enabled = bchbSendAlarmSms1.Checked;
        }

        private void bchbSendAlarmSms2_CheckedChanged(object sender, EventArgs e)
        {
            labIndex2.Enabled = mtbxPhone2.Enabled = bchbSendAlarmSms2.Checked;
        }
        
        #endregion

        #region Sessions settings
       
        /// <summary>
        /// Enables or disables the time picker and label of session 0. Every handler in this region
        /// then calls ProcessSessionsWarning, so the warning follows the current combination of
        /// sessions and interval.
        /// </summary>
        private void bchbUseSession0_CheckedChanged(object sender, EventArgs e)
        {
            labSessionIndex0.Enabled = dtpSessionTime0.Enabled = bchbUseSession0.Checked;

            ProcessSessionsWarning();
        }

        /// <summary>
        /// Same as session 0, for the second session slot.
        /// </summary>
        private void bchbUseSession1_CheckedChanged(object sender, EventArgs e)
        {
            labSessionIndex1.Enabled = dtpSessionTime1.Enabled = bchbUseSession1.Checked;

            ProcessSessionsWarning();
        }

        /// <summary>
        /// Disabling the panel also disables every control inside it, so the interval choices
        /// cannot be changed while the interval is off.
        /// </summary>
        private void bchbUseInterval_CheckedChanged(object sender, EventArgs e)
        {
            labSessionInterval.Enabled = pnlSessionsIntervalSettings.Enabled = bchbUseInterval.Checked;

            ProcessSessionsWarning();
        }

        /// <summary>
        /// The custom-interval radio button enables both the hours and minutes boxes, since a
        /// custom interval can be entered in either of them.
        /// </summary>
        private void rbtnOwnSessionInterval_CheckedChanged(object sender, EventArgs e)
        {
            tbxSessionIntervalMinutes.Enabled = tbxSessionIntervalHours.Enabled = rbtnOwnSessionInterval.Checked;

            ProcessSessionsWarning();
        }

        /// <summary>
        /// Keystrokes in the minutes box pass through CheckInput as integer input with a limit of
        /// 10000.
        /// </summary>
        private void tbxSessionIntervalMinutes_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Максимум 10000 минут - около 7 суток
            CheckInput(sender as TextBox, e, InputValueType.Int, 10000);
        }

        /// <summary>
        /// Радио-кнопка "48 часов"
        /// </summary>
        private void rbtnSessionInterval48Hours_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires both when the 48-hour option is selected and when it is
            // cleared, so the warning is re-evaluated in both cases.
            ProcessSessionsWarning();
        }            

        /// <summary>
        /// Reacts to every text change, including pasted text, which KeyPress filtering does not
        /// catch.
        /// </summary>
        private void tbxSessionIntervalHours_TextChanged(object sender, EventArgs e)
        {
            ProcessSessionsWarning();
        }

        private void tbxSessionIntervalMinutes_TextChanged(object sender, EventArgs e)
        {
            // Keeps the warning in step with the minutes box in the same way as with the hours
            // box.
            ProcessSessionsWarning();
        }

        #endregion
        
        #endregion               
    }
}
