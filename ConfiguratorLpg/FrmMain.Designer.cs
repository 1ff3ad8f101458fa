namespace ConfiguratorLpg
{
    partial class FrmMain
    {
        /// <summary>
        /// Создание и размещение элементов формы. Фотографии и логотип, которых нет в репозитории,
        /// заменены одним пустым изображением.
        /// </summary>
        private void InitializeComponent()
        {
            System.Drawing.Bitmap placeholder = new System.Drawing.Bitmap(160, 120);
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(placeholder))
                graphics.Clear(System.Drawing.Color.Gainsboro);
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.pbxLogo = new System.Windows.Forms.PictureBox();
            this.linkLpgWebsite = new System.Windows.Forms.LinkLabel();
            this.tabControlMain = new System.Windows.Forms.TabControl();
            this.tpgStart = new System.Windows.Forms.TabPage();
            this.tpgPrepare1 = new System.Windows.Forms.TabPage();
            this.tpgPrepare2 = new System.Windows.Forms.TabPage();
            this.tpgIdentification = new System.Windows.Forms.TabPage();
            this.tpgConnectionSettings = new System.Windows.Forms.TabPage();
            this.tpgSmsSettings = new System.Windows.Forms.TabPage();
            this.tpgSessionSettings = new System.Windows.Forms.TabPage();
            this.tpgFinishConfiguration = new System.Windows.Forms.TabPage();
            this.tpgInstall = new System.Windows.Forms.TabPage();
            this.tpgInstall2 = new System.Windows.Forms.TabPage();
            this.tpgAntenna = new System.Windows.Forms.TabPage();
            this.tpgConfirmDataTransmit = new System.Windows.Forms.TabPage();
            this.btnStartWorking = new System.Windows.Forms.Button();
            this.btnGoToInstallationStage = new System.Windows.Forms.Button();
            this.pictureBox101 = new System.Windows.Forms.PictureBox();
            this.pictureBox102 = new System.Windows.Forms.PictureBox();
            this.pictureBox103 = new System.Windows.Forms.PictureBox();
            this.pictureBox104 = new System.Windows.Forms.PictureBox();
            this.btnGoToPrepare2 = new System.Windows.Forms.Button();
            this.pictureBox201 = new System.Windows.Forms.PictureBox();
            this.pictureBox202 = new System.Windows.Forms.PictureBox();
            this.btnGoToIdentification = new System.Windows.Forms.Button();
            this.labSerialNumber = new System.Windows.Forms.Label();
            this.label30 = new System.Windows.Forms.Label();
            this.tbxSerialNumber = new System.Windows.Forms.TextBox();
            this.btnRestoreDefaults = new System.Windows.Forms.Button();
            this.btnGoToConnectionSettings = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.cbxTelecomOperator = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.tbxApn = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.tbxUser = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.tbxPassword = new System.Windows.Forms.TextBox();
            this.chbShowExtraConnectionSettings = new System.Windows.Forms.CheckBox();
            this.labServer = new System.Windows.Forms.Label();
            this.tbxServer = new System.Windows.Forms.TextBox();
            this.labPort = new System.Windows.Forms.Label();
            this.tbxPort = new System.Windows.Forms.TextBox();
            this.btnConnectionInfo = new System.Windows.Forms.Button();
            this.btnUpdateConnectionSettings = new System.Windows.Forms.Button();
            this.btnApplyConnectionSettings = new System.Windows.Forms.Button();
            this.btnGoToSmsSettings = new System.Windows.Forms.Button();
            this.bchbSendAlarmSms0 = new ConfiguratorLpg.BigCheckBox();
            this.labIndex0 = new System.Windows.Forms.Label();
            this.mtbxPhone0 = new System.Windows.Forms.MaskedTextBox();
            this.bchbSendAlarmSms1 = new ConfiguratorLpg.BigCheckBox();
            this.labIndex1 = new System.Windows.Forms.Label();
            this.mtbxPhone1 = new System.Windows.Forms.MaskedTextBox();
            this.bchbSendAlarmSms2 = new ConfiguratorLpg.BigCheckBox();
            this.labIndex2 = new System.Windows.Forms.Label();
            this.mtbxPhone2 = new System.Windows.Forms.MaskedTextBox();
            this.btnSmsInfo = new System.Windows.Forms.Button();
            this.btnBackToConnectionSettings = new System.Windows.Forms.Button();
            this.btnUpdateSmsSettings = new System.Windows.Forms.Button();
            this.btnApplySmsSettings = new System.Windows.Forms.Button();
            this.btnGoToSessionSettings = new System.Windows.Forms.Button();
            this.bchbUseSession0 = new ConfiguratorLpg.BigCheckBox();
            this.labSessionIndex0 = new System.Windows.Forms.Label();
            this.dtpSessionTime0 = new System.Windows.Forms.DateTimePicker();
            this.bchbUseSession1 = new ConfiguratorLpg.BigCheckBox();
            this.labSessionIndex1 = new System.Windows.Forms.Label();
            this.dtpSessionTime1 = new System.Windows.Forms.DateTimePicker();
            this.bchbUseInterval = new ConfiguratorLpg.BigCheckBox();
            this.labSessionInterval = new System.Windows.Forms.Label();
            this.pnlSessionsIntervalSettings = new System.Windows.Forms.Panel();
            this.rbtnSessionInterval6Hours = new System.Windows.Forms.RadioButton();
            this.rbtnSessionInterval12Hours = new System.Windows.Forms.RadioButton();
            this.rbtnSessionInterval24Hours = new System.Windows.Forms.RadioButton();
            this.rbtnSessionInterval48Hours = new System.Windows.Forms.RadioButton();
            this.rbtnOwnSessionInterval = new System.Windows.Forms.RadioButton();
            this.tbxSessionIntervalHours = new System.Windows.Forms.TextBox();
            this.label58 = new System.Windows.Forms.Label();
            this.tbxSessionIntervalMinutes = new System.Windows.Forms.TextBox();
            this.label59 = new System.Windows.Forms.Label();
            this.labConnectionWarning = new System.Windows.Forms.Label();
            this.btnSessionsInfo = new System.Windows.Forms.Button();
            this.btnBackToSmsSettings = new System.Windows.Forms.Button();
            this.btnUpdateSessionsSettings = new System.Windows.Forms.Button();
            this.btnApplySessionsSettings = new System.Windows.Forms.Button();
            this.btnFinishConfiguration = new System.Windows.Forms.Button();
            this.pictureBox601 = new System.Windows.Forms.PictureBox();
            this.btnGoBackToToSessionSettings = new System.Windows.Forms.Button();
            this.btnEarlyExit = new System.Windows.Forms.Button();
            this.btnGoToInstall = new System.Windows.Forms.Button();
            this.pictureBox301 = new System.Windows.Forms.PictureBox();
            this.pictureBox302 = new System.Windows.Forms.PictureBox();
            this.btnGoToInstallation2 = new System.Windows.Forms.Button();
            this.pictureBox401 = new System.Windows.Forms.PictureBox();
            this.pictureBox402 = new System.Windows.Forms.PictureBox();
            this.btnBackToInstallation = new System.Windows.Forms.Button();
            this.btnGoToAntenna = new System.Windows.Forms.Button();
            this.pictureBox501 = new System.Windows.Forms.PictureBox();
            this.pictureBox502 = new System.Windows.Forms.PictureBox();
            this.btnBackToInstallation2 = new System.Windows.Forms.Button();
            this.btnGoToEnd = new System.Windows.Forms.Button();
            this.pictureBox701 = new System.Windows.Forms.PictureBox();
            this.btnBackToAntenna = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tsslabCurrentState = new System.Windows.Forms.ToolStripStatusLabel();
            this.rtbDebugLog = new System.Windows.Forms.RichTextBox();
            this.pnlHeader.SuspendLayout();
            this.tabControlMain.SuspendLayout();
            this.tpgStart.SuspendLayout();
            this.tpgPrepare1.SuspendLayout();
            this.tpgPrepare2.SuspendLayout();
            this.tpgIdentification.SuspendLayout();
            this.tpgConnectionSettings.SuspendLayout();
            this.tpgSmsSettings.SuspendLayout();
            this.tpgSessionSettings.SuspendLayout();
            this.tpgFinishConfiguration.SuspendLayout();
            this.tpgInstall.SuspendLayout();
            this.tpgInstall2.SuspendLayout();
            this.tpgAntenna.SuspendLayout();
            this.tpgConfirmDataTransmit.SuspendLayout();
            this.pnlSessionsIntervalSettings.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlHeader
            // 
            this.pnlHeader.Controls.Add(this.pbxLogo);
            this.pnlHeader.Controls.Add(this.linkLpgWebsite);
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(800, 80);
            this.pnlHeader.BackColor = System.Drawing.Color.White;
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            // 
            // pbxLogo
            // 
            this.pbxLogo.Location = new System.Drawing.Point(12, 10);
            this.pbxLogo.Name = "pbxLogo";
            this.pbxLogo.Size = new System.Drawing.Size(200, 60);
            this.pbxLogo.Image = placeholder;
            this.pbxLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbxLogo.TabStop = false;
            // 
            // linkLpgWebsite
            // 
            this.linkLpgWebsite.Location = new System.Drawing.Point(560, 32);
            this.linkLpgWebsite.Name = "linkLpgWebsite";
            this.linkLpgWebsite.Text = "www.device-vendor.example";
            this.linkLpgWebsite.AutoSize = true;
            this.linkLpgWebsite.TabStop = true;
            this.linkLpgWebsite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLpgWebsite_LinkClicked);
            // 
            // tabControlMain
            // 
            this.tabControlMain.Controls.Add(this.tpgStart);
            this.tabControlMain.Controls.Add(this.tpgPrepare1);
            this.tabControlMain.Controls.Add(this.tpgPrepare2);
            this.tabControlMain.Controls.Add(this.tpgIdentification);
            this.tabControlMain.Controls.Add(this.tpgConnectionSettings);
            this.tabControlMain.Controls.Add(this.tpgSmsSettings);
            this.tabControlMain.Controls.Add(this.tpgSessionSettings);
            this.tabControlMain.Controls.Add(this.tpgFinishConfiguration);
            this.tabControlMain.Controls.Add(this.tpgInstall);
            this.tabControlMain.Controls.Add(this.tpgInstall2);
            this.tabControlMain.Controls.Add(this.tpgAntenna);
            this.tabControlMain.Controls.Add(this.tpgConfirmDataTransmit);
            this.tabControlMain.Location = new System.Drawing.Point(0, 80);
            this.tabControlMain.Name = "tabControlMain";
            this.tabControlMain.Size = new System.Drawing.Size(820, 400);
            this.tabControlMain.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
            this.tabControlMain.ItemSize = new System.Drawing.Size(0, 1);
            this.tabControlMain.SelectedIndex = 0;
            this.tabControlMain.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.tabControlMain.TabIndex = 0;
            // 
            // tpgStart
            // 
            this.tpgStart.Controls.Add(this.btnStartWorking);
            this.tpgStart.Controls.Add(this.btnGoToInstallationStage);
            this.tpgStart.Location = new System.Drawing.Point(4, 22);
            this.tpgStart.Name = "tpgStart";
            this.tpgStart.Size = new System.Drawing.Size(812, 374);
            this.tpgStart.Text = "Начало";
            this.tpgStart.Padding = new System.Windows.Forms.Padding(3);
            this.tpgStart.TabIndex = 0;
            this.tpgStart.UseVisualStyleBackColor = true;
            // 
            // tpgPrepare1
            // 
            this.tpgPrepare1.Controls.Add(this.pictureBox101);
            this.tpgPrepare1.Controls.Add(this.pictureBox102);
            this.tpgPrepare1.Controls.Add(this.pictureBox103);
            this.tpgPrepare1.Controls.Add(this.pictureBox104);
            this.tpgPrepare1.Controls.Add(this.btnGoToPrepare2);
            this.tpgPrepare1.Location = new System.Drawing.Point(4, 22);
            this.tpgPrepare1.Name = "tpgPrepare1";
            this.tpgPrepare1.Size = new System.Drawing.Size(812, 374);
            this.tpgPrepare1.Text = "Подготовка 1";
            this.tpgPrepare1.Padding = new System.Windows.Forms.Padding(3);
            this.tpgPrepare1.TabIndex = 1;
            this.tpgPrepare1.UseVisualStyleBackColor = true;
            // 
            // tpgPrepare2
            // 
            this.tpgPrepare2.Controls.Add(this.pictureBox201);
            this.tpgPrepare2.Controls.Add(this.pictureBox202);
            this.tpgPrepare2.Controls.Add(this.btnGoToIdentification);
            this.tpgPrepare2.Location = new System.Drawing.Point(4, 22);
            this.tpgPrepare2.Name = "tpgPrepare2";
            this.tpgPrepare2.Size = new System.Drawing.Size(812, 374);
            this.tpgPrepare2.Text = "Подготовка 2";
            this.tpgPrepare2.Padding = new System.Windows.Forms.Padding(3);
            this.tpgPrepare2.TabIndex = 2;
            this.tpgPrepare2.UseVisualStyleBackColor = true;
            // 
            // tpgIdentification
            // 
            this.tpgIdentification.Controls.Add(this.labSerialNumber);
            this.tpgIdentification.Controls.Add(this.label30);
            this.tpgIdentification.Controls.Add(this.tbxSerialNumber);
            this.tpgIdentification.Controls.Add(this.btnRestoreDefaults);
            this.tpgIdentification.Controls.Add(this.btnGoToConnectionSettings);
            this.tpgIdentification.Location = new System.Drawing.Point(4, 22);
            this.tpgIdentification.Name = "tpgIdentification";
            this.tpgIdentification.Size = new System.Drawing.Size(812, 374);
            this.tpgIdentification.Text = "Распознавание";
            this.tpgIdentification.Padding = new System.Windows.Forms.Padding(3);
            this.tpgIdentification.TabIndex = 3;
            this.tpgIdentification.UseVisualStyleBackColor = true;
            // 
            // tpgConnectionSettings
            // 
            this.tpgConnectionSettings.Controls.Add(this.label7);
            this.tpgConnectionSettings.Controls.Add(this.cbxTelecomOperator);
            this.tpgConnectionSettings.Controls.Add(this.label8);
            this.tpgConnectionSettings.Controls.Add(this.tbxApn);
            this.tpgConnectionSettings.Controls.Add(this.label9);
            this.tpgConnectionSettings.Controls.Add(this.tbxUser);
            this.tpgConnectionSettings.Controls.Add(this.label10);
            this.tpgConnectionSettings.Controls.Add(this.tbxPassword);
            this.tpgConnectionSettings.Controls.Add(this.chbShowExtraConnectionSettings);
            this.tpgConnectionSettings.Controls.Add(this.labServer);
            this.tpgConnectionSettings.Controls.Add(this.tbxServer);
            this.tpgConnectionSettings.Controls.Add(this.labPort);
            this.tpgConnectionSettings.Controls.Add(this.tbxPort);
            this.tpgConnectionSettings.Controls.Add(this.btnConnectionInfo);
            this.tpgConnectionSettings.Controls.Add(this.btnUpdateConnectionSettings);
            this.tpgConnectionSettings.Controls.Add(this.btnApplyConnectionSettings);
            this.tpgConnectionSettings.Controls.Add(this.btnGoToSmsSettings);
            this.tpgConnectionSettings.Location = new System.Drawing.Point(4, 22);
            this.tpgConnectionSettings.Name = "tpgConnectionSettings";
            this.tpgConnectionSettings.Size = new System.Drawing.Size(812, 374);
            this.tpgConnectionSettings.Text = "Связь";
            this.tpgConnectionSettings.Padding = new System.Windows.Forms.Padding(3);
            this.tpgConnectionSettings.TabIndex = 4;
            this.tpgConnectionSettings.UseVisualStyleBackColor = true;
            // 
            // tpgSmsSettings
            // 
            this.tpgSmsSettings.Controls.Add(this.bchbSendAlarmSms0);
            this.tpgSmsSettings.Controls.Add(this.labIndex0);
            this.tpgSmsSettings.Controls.Add(this.mtbxPhone0);
            this.tpgSmsSettings.Controls.Add(this.bchbSendAlarmSms1);
            this.tpgSmsSettings.Controls.Add(this.labIndex1);
            this.tpgSmsSettings.Controls.Add(this.mtbxPhone1);
            this.tpgSmsSettings.Controls.Add(this.bchbSendAlarmSms2);
            this.tpgSmsSettings.Controls.Add(this.labIndex2);
            this.tpgSmsSettings.Controls.Add(this.mtbxPhone2);
            this.tpgSmsSettings.Controls.Add(this.btnSmsInfo);
            this.tpgSmsSettings.Controls.Add(this.btnBackToConnectionSettings);
            this.tpgSmsSettings.Controls.Add(this.btnUpdateSmsSettings);
            this.tpgSmsSettings.Controls.Add(this.btnApplySmsSettings);
            this.tpgSmsSettings.Controls.Add(this.btnGoToSessionSettings);
            this.tpgSmsSettings.Location = new System.Drawing.Point(4, 22);
            this.tpgSmsSettings.Name = "tpgSmsSettings";
            this.tpgSmsSettings.Size = new System.Drawing.Size(812, 374);
            this.tpgSmsSettings.Text = "SMS";
            this.tpgSmsSettings.Padding = new System.Windows.Forms.Padding(3);
            this.tpgSmsSettings.TabIndex = 5;
            this.tpgSmsSettings.UseVisualStyleBackColor = true;
            // 
            // tpgSessionSettings
            // 
            this.tpgSessionSettings.Controls.Add(this.bchbUseSession0);
            this.tpgSessionSettings.Controls.Add(this.labSessionIndex0);
            this.tpgSessionSettings.Controls.Add(this.dtpSessionTime0);
            this.tpgSessionSettings.Controls.Add(this.bchbUseSession1);
            this.tpgSessionSettings.Controls.Add(this.labSessionIndex1);
            this.tpgSessionSettings.Controls.Add(this.dtpSessionTime1);
            this.tpgSessionSettings.Controls.Add(this.bchbUseInterval);
            this.tpgSessionSettings.Controls.Add(this.labSessionInterval);
            this.tpgSessionSettings.Controls.Add(this.pnlSessionsIntervalSettings);
            this.tpgSessionSettings.Controls.Add(this.labConnectionWarning);
            this.tpgSessionSettings.Controls.Add(this.btnSessionsInfo);
            this.tpgSessionSettings.Controls.Add(this.btnBackToSmsSettings);
            this.tpgSessionSettings.Controls.Add(this.btnUpdateSessionsSettings);
            this.tpgSessionSettings.Controls.Add(this.btnApplySessionsSettings);
            this.tpgSessionSettings.Controls.Add(this.btnFinishConfiguration);
            this.tpgSessionSettings.Location = new System.Drawing.Point(4, 22);
            this.tpgSessionSettings.Name = "tpgSessionSettings";
            this.tpgSessionSettings.Size = new System.Drawing.Size(812, 374);
            this.tpgSessionSettings.Text = "Сеансы связи";
            this.tpgSessionSettings.Padding = new System.Windows.Forms.Padding(3);
            this.tpgSessionSettings.TabIndex = 6;
            this.tpgSessionSettings.UseVisualStyleBackColor = true;
            // 
            // tpgFinishConfiguration
            // 
            this.tpgFinishConfiguration.Controls.Add(this.pictureBox601);
            this.tpgFinishConfiguration.Controls.Add(this.btnGoBackToToSessionSettings);
            this.tpgFinishConfiguration.Controls.Add(this.btnEarlyExit);
            this.tpgFinishConfiguration.Controls.Add(this.btnGoToInstall);
            this.tpgFinishConfiguration.Location = new System.Drawing.Point(4, 22);
            this.tpgFinishConfiguration.Name = "tpgFinishConfiguration";
            this.tpgFinishConfiguration.Size = new System.Drawing.Size(812, 374);
            this.tpgFinishConfiguration.Text = "Настройка завершена";
            this.tpgFinishConfiguration.Padding = new System.Windows.Forms.Padding(3);
            this.tpgFinishConfiguration.TabIndex = 7;
            this.tpgFinishConfiguration.UseVisualStyleBackColor = true;
            // 
            // tpgInstall
            // 
            this.tpgInstall.Controls.Add(this.pictureBox301);
            this.tpgInstall.Controls.Add(this.pictureBox302);
            this.tpgInstall.Controls.Add(this.btnGoToInstallation2);
            this.tpgInstall.Location = new System.Drawing.Point(4, 22);
            this.tpgInstall.Name = "tpgInstall";
            this.tpgInstall.Size = new System.Drawing.Size(812, 374);
            this.tpgInstall.Text = "Монтаж 1";
            this.tpgInstall.Padding = new System.Windows.Forms.Padding(3);
            this.tpgInstall.TabIndex = 8;
            this.tpgInstall.UseVisualStyleBackColor = true;
            // 
            // tpgInstall2
            // 
            this.tpgInstall2.Controls.Add(this.pictureBox401);
            this.tpgInstall2.Controls.Add(this.pictureBox402);
            this.tpgInstall2.Controls.Add(this.btnBackToInstallation);
            this.tpgInstall2.Controls.Add(this.btnGoToAntenna);
            this.tpgInstall2.Location = new System.Drawing.Point(4, 22);
            this.tpgInstall2.Name = "tpgInstall2";
            this.tpgInstall2.Size = new System.Drawing.Size(812, 374);
            this.tpgInstall2.Text = "Монтаж 2";
            this.tpgInstall2.Padding = new System.Windows.Forms.Padding(3);
            this.tpgInstall2.TabIndex = 9;
            this.tpgInstall2.UseVisualStyleBackColor = true;
            // 
            // tpgAntenna
            // 
            this.tpgAntenna.Controls.Add(this.pictureBox501);
            this.tpgAntenna.Controls.Add(this.pictureBox502);
            this.tpgAntenna.Controls.Add(this.btnBackToInstallation2);
            this.tpgAntenna.Controls.Add(this.btnGoToEnd);
            this.tpgAntenna.Location = new System.Drawing.Point(4, 22);
            this.tpgAntenna.Name = "tpgAntenna";
            this.tpgAntenna.Size = new System.Drawing.Size(812, 374);
            this.tpgAntenna.Text = "Антенна";
            this.tpgAntenna.Padding = new System.Windows.Forms.Padding(3);
            this.tpgAntenna.TabIndex = 10;
            this.tpgAntenna.UseVisualStyleBackColor = true;
            // 
            // tpgConfirmDataTransmit
            // 
            this.tpgConfirmDataTransmit.Controls.Add(this.pictureBox701);
            this.tpgConfirmDataTransmit.Controls.Add(this.btnBackToAntenna);
            this.tpgConfirmDataTransmit.Controls.Add(this.btnExit);
            this.tpgConfirmDataTransmit.Location = new System.Drawing.Point(4, 22);
            this.tpgConfirmDataTransmit.Name = "tpgConfirmDataTransmit";
            this.tpgConfirmDataTransmit.Size = new System.Drawing.Size(812, 374);
            this.tpgConfirmDataTransmit.Text = "Проверка связи";
            this.tpgConfirmDataTransmit.Padding = new System.Windows.Forms.Padding(3);
            this.tpgConfirmDataTransmit.TabIndex = 11;
            this.tpgConfirmDataTransmit.UseVisualStyleBackColor = true;
            // 
            // btnStartWorking
            // 
            this.btnStartWorking.Location = new System.Drawing.Point(660, 340);
            this.btnStartWorking.Name = "btnStartWorking";
            this.btnStartWorking.Size = new System.Drawing.Size(110, 30);
            this.btnStartWorking.TabIndex = 0;
            this.btnStartWorking.Text = "Начать";
            this.btnStartWorking.UseVisualStyleBackColor = true;
            this.btnStartWorking.Click += new System.EventHandler(this.btnStartWorking_Click);
            // 
            // btnGoToInstallationStage
            // 
            this.btnGoToInstallationStage.Location = new System.Drawing.Point(20, 340);
            this.btnGoToInstallationStage.Name = "btnGoToInstallationStage";
            this.btnGoToInstallationStage.Size = new System.Drawing.Size(160, 30);
            this.btnGoToInstallationStage.TabIndex = 1;
            this.btnGoToInstallationStage.Text = "Пропустить настройку";
            this.btnGoToInstallationStage.UseVisualStyleBackColor = true;
            this.btnGoToInstallationStage.Click += new System.EventHandler(this.btnGoToInstallationStage_Click);
            // 
            // pictureBox101
            // 
            this.pictureBox101.Location = new System.Drawing.Point(20, 20);
            this.pictureBox101.Name = "pictureBox101";
            this.pictureBox101.Size = new System.Drawing.Size(160, 120);
            this.pictureBox101.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox101.Image = placeholder;
            this.pictureBox101.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox101.TabStop = false;
            this.pictureBox101.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseClick);
            this.pictureBox101.MouseEnter += new System.EventHandler(this.pictureBox_MouseEnter);
            this.pictureBox101.MouseLeave += new System.EventHandler(this.pictureBox_MouseLeave);
            // 
            // pictureBox102
            // 
            this.pictureBox102.Location = new System.Drawing.Point(205, 20);
            this.pictureBox102.Name = "pictureBox102";
            this.pictureBox102.Size = new System.Drawing.Size(160, 120);
            this.pictureBox102.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox102.Image = placeholder;
            this.pictureBox102.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox102.TabStop = false;
            this.pictureBox102.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseClick);
            this.pictureBox102.MouseEnter += new System.EventHandler(this.pictureBox_MouseEnter);
            this.pictureBox102.MouseLeave += new System.EventHandler(this.pictureBox_MouseLeave);
            // 
            // pictureBox103
            // 
            this.pictureBox103.Location = new System.Drawing.Point(390, 20);
            this.pictureBox103.Name = "pictureBox103";
            this.pictureBox103.Size = new System.Drawing.Size(160, 120);
            this.pictureBox103.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox103.Image = placeholder;
            this.pictureBox103.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox103.TabStop = false;
            this.pictureBox103.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseClick);
            this.pictureBox103.MouseEnter += new System.EventHandler(this.pictureBox_MouseEnter);
            this.pictureBox103.MouseLeave += new System.EventHandler(this.pictureBox_MouseLeave);
            // 
            // pictureBox104
            // 
            this.pictureBox104.Location = new System.Drawing.Point(575, 20);
            this.pictureBox104.Name = "pictureBox104";
            this.pictureBox104.Size = new System.Drawing.Size(160, 120);
            this.pictureBox104.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox104.Image = placeholder;
            this.pictureBox104.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox104.TabStop = false;
            this.pictureBox104.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseClick);
            this.pictureBox104.MouseEnter += new System.EventHandler(this.pictureBox_MouseEnter);
            this.pictureBox104.MouseLeave += new System.EventHandler(this.pictureBox_MouseLeave);
            // 
            // btnGoToPrepare2
            // 
            this.btnGoToPrepare2.Location = new System.Drawing.Point(660, 340);
            this.btnGoToPrepare2.Name = "btnGoToPrepare2";
            this.btnGoToPrepare2.Size = new System.Drawing.Size(110, 30);
            this.btnGoToPrepare2.TabIndex = 0;
            this.btnGoToPrepare2.Text = "Далее";
            this.btnGoToPrepare2.UseVisualStyleBackColor = true;
            this.btnGoToPrepare2.Click += new System.EventHandler(this.btnGoToPrepare2_Click);
            // 
            // pictureBox201
            // 
            this.pictureBox201.Location = new System.Drawing.Point(20, 20);
            this.pictureBox201.Name = "pictureBox201";
            this.pictureBox201.Size = new System.Drawing.Size(160, 120);
            this.pictureBox201.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox201.Image = placeholder;
            this.pictureBox201.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox201.TabStop = false;
            this.pictureBox201.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseClick);
            this.pictureBox201.MouseEnter += new System.EventHandler(this.pictureBox_MouseEnter);
            this.pictureBox201.MouseLeave += new System.EventHandler(this.pictureBox_MouseLeave);
            // 
            // pictureBox202
            // 
            this.pictureBox202.Location = new System.Drawing.Point(205, 20);
            this.pictureBox202.Name = "pictureBox202";
            this.pictureBox202.Size = new System.Drawing.Size(160, 120);
            this.pictureBox202.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox202.Image = placeholder;
            this.pictureBox202.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox202.TabStop = false;
            this.pictureBox202.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseClick);
            this.pictureBox202.MouseEnter += new System.EventHandler(this.pictureBox_MouseEnter);
            this.pictureBox202.MouseLeave += new System.EventHandler(this.pictureBox_MouseLeave);
            // 
            // btnGoToIdentification
            // 
            this.btnGoToIdentification.Location = new System.Drawing.Point(660, 340);
            this.btnGoToIdentification.Name = "btnGoToIdentification";
            this.btnGoToIdentification.Size = new System.Drawing.Size(110, 30);
            this.btnGoToIdentification.TabIndex = 0;
            this.btnGoToIdentification.Text = "Далее";
            this.btnGoToIdentification.UseVisualStyleBackColor = true;
            this.btnGoToIdentification.Click += new System.EventHandler(this.btnGoToIdentification_Click);
            // 
            // labSerialNumber
            // 
            this.labSerialNumber.Location = new System.Drawing.Point(20, 20);
            this.labSerialNumber.Name = "labSerialNumber";
            this.labSerialNumber.Text = "Распознавание устройства...";
            this.labSerialNumber.AutoSize = true;
            // 
            // label30
            // 
            this.label30.Location = new System.Drawing.Point(20, 63);
            this.label30.Name = "label30";
            this.label30.Text = "Серийный номер:";
            this.label30.AutoSize = true;
            // 
            // tbxSerialNumber
            // 
            this.tbxSerialNumber.Location = new System.Drawing.Point(150, 60);
            this.tbxSerialNumber.Name = "tbxSerialNumber";
            this.tbxSerialNumber.Size = new System.Drawing.Size(200, 20);
            this.tbxSerialNumber.TabIndex = 0;
            this.tbxSerialNumber.ReadOnly = true;
            // 
            // btnRestoreDefaults
            // 
            this.btnRestoreDefaults.Location = new System.Drawing.Point(20, 340);
            this.btnRestoreDefaults.Name = "btnRestoreDefaults";
            this.btnRestoreDefaults.Size = new System.Drawing.Size(230, 30);
            this.btnRestoreDefaults.TabIndex = 1;
            this.btnRestoreDefaults.Text = "Восстановить заводские настройки";
            this.btnRestoreDefaults.Enabled = false;
            this.btnRestoreDefaults.UseVisualStyleBackColor = true;
            this.btnRestoreDefaults.Click += new System.EventHandler(this.btnRestoreDefaults_Click);
            // 
            // btnGoToConnectionSettings
            // 
            this.btnGoToConnectionSettings.Location = new System.Drawing.Point(660, 340);
            this.btnGoToConnectionSettings.Name = "btnGoToConnectionSettings";
            this.btnGoToConnectionSettings.Size = new System.Drawing.Size(110, 30);
            this.btnGoToConnectionSettings.TabIndex = 2;
            this.btnGoToConnectionSettings.Text = "Далее";
            this.btnGoToConnectionSettings.Enabled = false;
            this.btnGoToConnectionSettings.UseVisualStyleBackColor = true;
            this.btnGoToConnectionSettings.Click += new System.EventHandler(this.btnGoToConnectionSettings_Click);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(20, 23);
            this.label7.Name = "label7";
            this.label7.Text = "Оператор связи:";
            this.label7.AutoSize = true;
            // 
            // cbxTelecomOperator
            // 
            this.cbxTelecomOperator.Items.AddRange(new object[] {
            "Не определен",
            "Билайн",
            "МТС",
            "МегаФон",
            "Другой"});
            this.cbxTelecomOperator.Location = new System.Drawing.Point(190, 20);
            this.cbxTelecomOperator.Name = "cbxTelecomOperator";
            this.cbxTelecomOperator.Size = new System.Drawing.Size(250, 21);
            this.cbxTelecomOperator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxTelecomOperator.FormattingEnabled = true;
            this.cbxTelecomOperator.TabIndex = 0;
            this.cbxTelecomOperator.SelectedIndexChanged += new System.EventHandler(this.cbxTelecomOperator_SelectedIndexChanged);
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(20, 63);
            this.label8.Name = "label8";
            this.label8.Text = "Точка доступа к сети (APN):";
            this.label8.AutoSize = true;
            // 
            // tbxApn
            // 
            this.tbxApn.Location = new System.Drawing.Point(190, 60);
            this.tbxApn.Name = "tbxApn";
            this.tbxApn.Size = new System.Drawing.Size(250, 20);
            this.tbxApn.TabIndex = 1;
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(20, 98);
            this.label9.Name = "label9";
            this.label9.Text = "Пользователь:";
            this.label9.AutoSize = true;
            // 
            // tbxUser
            // 
            this.tbxUser.Location = new System.Drawing.Point(190, 95);
            this.tbxUser.Name = "tbxUser";
            this.tbxUser.Size = new System.Drawing.Size(250, 20);
            this.tbxUser.TabIndex = 2;
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(20, 133);
            this.label10.Name = "label10";
            this.label10.Text = "Пароль:";
            this.label10.AutoSize = true;
            // 
            // tbxPassword
            // 
            this.tbxPassword.Location = new System.Drawing.Point(190, 130);
            this.tbxPassword.Name = "tbxPassword";
            this.tbxPassword.Size = new System.Drawing.Size(250, 20);
            this.tbxPassword.TabIndex = 3;
            // 
            // chbShowExtraConnectionSettings
            // 
            this.chbShowExtraConnectionSettings.Location = new System.Drawing.Point(20, 165);
            this.chbShowExtraConnectionSettings.Name = "chbShowExtraConnectionSettings";
            this.chbShowExtraConnectionSettings.Size = new System.Drawing.Size(250, 24);
            this.chbShowExtraConnectionSettings.Text = "Дополнительные настройки";
            this.chbShowExtraConnectionSettings.TabIndex = 4;
            this.chbShowExtraConnectionSettings.UseVisualStyleBackColor = true;
            this.chbShowExtraConnectionSettings.CheckedChanged += new System.EventHandler(this.chbShowExtraConnectionSettings_CheckedChanged);
            // 
            // labServer
            // 
            this.labServer.Location = new System.Drawing.Point(20, 203);
            this.labServer.Name = "labServer";
            this.labServer.Text = "Сервер:";
            this.labServer.AutoSize = true;
            this.labServer.Visible = false;
            // 
            // tbxServer
            // 
            this.tbxServer.Location = new System.Drawing.Point(190, 200);
            this.tbxServer.Name = "tbxServer";
            this.tbxServer.Size = new System.Drawing.Size(250, 20);
            this.tbxServer.TabIndex = 5;
            this.tbxServer.Visible = false;
            // 
            // labPort
            // 
            this.labPort.Location = new System.Drawing.Point(20, 238);
            this.labPort.Name = "labPort";
            this.labPort.Text = "Порт:";
            this.labPort.AutoSize = true;
            this.labPort.Visible = false;
            // 
            // tbxPort
            // 
            this.tbxPort.Location = new System.Drawing.Point(190, 235);
            this.tbxPort.Name = "tbxPort";
            this.tbxPort.Size = new System.Drawing.Size(100, 20);
            this.tbxPort.TabIndex = 6;
            this.tbxPort.Visible = false;
            this.tbxPort.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbxPort_KeyPress);
            // 
            // btnConnectionInfo
            // 
            this.btnConnectionInfo.Location = new System.Drawing.Point(660, 15);
            this.btnConnectionInfo.Name = "btnConnectionInfo";
            this.btnConnectionInfo.Size = new System.Drawing.Size(110, 30);
            this.btnConnectionInfo.TabIndex = 7;
            this.btnConnectionInfo.Text = "Справка";
            this.btnConnectionInfo.UseVisualStyleBackColor = true;
            this.btnConnectionInfo.Click += new System.EventHandler(this.btnConnectionInfo_Click);
            // 
            // btnUpdateConnectionSettings
            // 
            this.btnUpdateConnectionSettings.Location = new System.Drawing.Point(250, 340);
            this.btnUpdateConnectionSettings.Name = "btnUpdateConnectionSettings";
            this.btnUpdateConnectionSettings.Size = new System.Drawing.Size(110, 30);
            this.btnUpdateConnectionSettings.TabIndex = 8;
            this.btnUpdateConnectionSettings.Text = "Считать";
            this.btnUpdateConnectionSettings.UseVisualStyleBackColor = true;
            this.btnUpdateConnectionSettings.Click += new System.EventHandler(this.btnUpdateConnectionSettings_Click);
            // 
            // btnApplyConnectionSettings
            // 
            this.btnApplyConnectionSettings.Location = new System.Drawing.Point(370, 340);
            this.btnApplyConnectionSettings.Name = "btnApplyConnectionSettings";
            this.btnApplyConnectionSettings.Size = new System.Drawing.Size(110, 30);
            this.btnApplyConnectionSettings.TabIndex = 9;
            this.btnApplyConnectionSettings.Text = "Записать";
            this.btnApplyConnectionSettings.UseVisualStyleBackColor = true;
            this.btnApplyConnectionSettings.Click += new System.EventHandler(this.btnApplyConnectionSettings_Click);
            // 
            // btnGoToSmsSettings
            // 
            this.btnGoToSmsSettings.Location = new System.Drawing.Point(660, 340);
            this.btnGoToSmsSettings.Name = "btnGoToSmsSettings";
            this.btnGoToSmsSettings.Size = new System.Drawing.Size(110, 30);
            this.btnGoToSmsSettings.TabIndex = 10;
            this.btnGoToSmsSettings.Text = "Далее";
            this.btnGoToSmsSettings.UseVisualStyleBackColor = true;
            this.btnGoToSmsSettings.Click += new System.EventHandler(this.btnGoToSmsSettings_Click);
            // 
            // bchbSendAlarmSms0
            // 
            this.bchbSendAlarmSms0.Location = new System.Drawing.Point(20, 20);
            this.bchbSendAlarmSms0.Name = "bchbSendAlarmSms0";
            this.bchbSendAlarmSms0.Size = new System.Drawing.Size(150, 24);
            this.bchbSendAlarmSms0.Text = "Аварийные SMS";
            this.bchbSendAlarmSms0.UseVisualStyleBackColor = true;
            this.bchbSendAlarmSms0.CheckedChanged += new System.EventHandler(this.bchbSendAlarmSms0_CheckedChanged);
            // 
            // labIndex0
            // 
            this.labIndex0.Location = new System.Drawing.Point(190, 25);
            this.labIndex0.Name = "labIndex0";
            this.labIndex0.Text = "Телефон 1:";
            this.labIndex0.AutoSize = true;
            this.labIndex0.Enabled = false;
            // 
            // mtbxPhone0
            // 
            this.mtbxPhone0.Location = new System.Drawing.Point(280, 22);
            this.mtbxPhone0.Name = "mtbxPhone0";
            this.mtbxPhone0.Size = new System.Drawing.Size(150, 20);
            this.mtbxPhone0.Enabled = false;
            this.mtbxPhone0.Mask = "+7 (000) 000-00-00";
            this.mtbxPhone0.TabIndex = 0;
            // 
            // bchbSendAlarmSms1
            // 
            this.bchbSendAlarmSms1.Location = new System.Drawing.Point(20, 60);
            this.bchbSendAlarmSms1.Name = "bchbSendAlarmSms1";
            this.bchbSendAlarmSms1.Size = new System.Drawing.Size(150, 24);
            this.bchbSendAlarmSms1.Text = "Аварийные SMS";
            this.bchbSendAlarmSms1.UseVisualStyleBackColor = true;
            this.bchbSendAlarmSms1.CheckedChanged += new System.EventHandler(this.bchbSendAlarmSms1_CheckedChanged);
            // 
            // labIndex1
            // 
            this.labIndex1.Location = new System.Drawing.Point(190, 65);
            this.labIndex1.Name = "labIndex1";
            this.labIndex1.Text = "Телефон 2:";
            this.labIndex1.AutoSize = true;
            this.labIndex1.Enabled = false;
            // 
            // mtbxPhone1
            // 
            this.mtbxPhone1.Location = new System.Drawing.Point(280, 62);
            this.mtbxPhone1.Name = "mtbxPhone1";
            this.mtbxPhone1.Size = new System.Drawing.Size(150, 20);
            this.mtbxPhone1.Enabled = false;
            this.mtbxPhone1.Mask = "+7 (000) 000-00-00";
            this.mtbxPhone1.TabIndex = 1;
            // 
            // bchbSendAlarmSms2
            // 
            this.bchbSendAlarmSms2.Location = new System.Drawing.Point(20, 100);
            this.bchbSendAlarmSms2.Name = "bchbSendAlarmSms2";
            this.bchbSendAlarmSms2.Size = new System.Drawing.Size(150, 24);
            this.bchbSendAlarmSms2.Text = "Аварийные SMS";
            this.bchbSendAlarmSms2.UseVisualStyleBackColor = true;
            this.bchbSendAlarmSms2.CheckedChanged += new System.EventHandler(this.bchbSendAlarmSms2_CheckedChanged);
            // 
            // labIndex2
            // 
            this.labIndex2.Location = new System.Drawing.Point(190, 105);
            this.labIndex2.Name = "labIndex2";
            this.labIndex2.Text = "Телефон 3:";
            this.labIndex2.AutoSize = true;
            this.labIndex2.Enabled = false;
            // 
            // mtbxPhone2
            // 
            this.mtbxPhone2.Location = new System.Drawing.Point(280, 102);
            this.mtbxPhone2.Name = "mtbxPhone2";
            this.mtbxPhone2.Size = new System.Drawing.Size(150, 20);
            this.mtbxPhone2.Enabled = false;
            this.mtbxPhone2.Mask = "+7 (000) 000-00-00";
            this.mtbxPhone2.TabIndex = 2;
            // 
            // btnSmsInfo
            // 
            this.btnSmsInfo.Location = new System.Drawing.Point(660, 15);
            this.btnSmsInfo.Name = "btnSmsInfo";
            this.btnSmsInfo.Size = new System.Drawing.Size(110, 30);
            this.btnSmsInfo.TabIndex = 3;
            this.btnSmsInfo.Text = "Справка";
            this.btnSmsInfo.UseVisualStyleBackColor = true;
            this.btnSmsInfo.Click += new System.EventHandler(this.btnSmsInfo_Click);
            // 
            // btnBackToConnectionSettings
            // 
            this.btnBackToConnectionSettings.Location = new System.Drawing.Point(20, 340);
            this.btnBackToConnectionSettings.Name = "btnBackToConnectionSettings";
            this.btnBackToConnectionSettings.Size = new System.Drawing.Size(110, 30);
            this.btnBackToConnectionSettings.TabIndex = 4;
            this.btnBackToConnectionSettings.Text = "Назад";
            this.btnBackToConnectionSettings.UseVisualStyleBackColor = true;
            this.btnBackToConnectionSettings.Click += new System.EventHandler(this.btnBackToConnectionSettings_Click);
            // 
            // btnUpdateSmsSettings
            // 
            this.btnUpdateSmsSettings.Location = new System.Drawing.Point(250, 340);
            this.btnUpdateSmsSettings.Name = "btnUpdateSmsSettings";
            this.btnUpdateSmsSettings.Size = new System.Drawing.Size(110, 30);
            this.btnUpdateSmsSettings.TabIndex = 5;
            this.btnUpdateSmsSettings.Text = "Считать";
            this.btnUpdateSmsSettings.UseVisualStyleBackColor = true;
            this.btnUpdateSmsSettings.Click += new System.EventHandler(this.btnUpdateSmsSettings_Click);
            // 
            // btnApplySmsSettings
            // 
            this.btnApplySmsSettings.Location = new System.Drawing.Point(370, 340);
            this.btnApplySmsSettings.Name = "btnApplySmsSettings";
            this.btnApplySmsSettings.Size = new System.Drawing.Size(110, 30);
            this.btnApplySmsSettings.TabIndex = 6;
            this.btnApplySmsSettings.Text = "Записать";
            this.btnApplySmsSettings.UseVisualStyleBackColor = true;
            this.btnApplySmsSettings.Click += new System.EventHandler(this.btnApplySmsSettings_Click);
            // 
            // btnGoToSessionSettings
            // 
            this.btnGoToSessionSettings.Location = new System.Drawing.Point(660, 340);
            this.btnGoToSessionSettings.Name = "btnGoToSessionSettings";
            this.btnGoToSessionSettings.Size = new System.Drawing.Size(110, 30);
            this.btnGoToSessionSettings.TabIndex = 7;
            this.btnGoToSessionSettings.Text = "Далее";
            this.btnGoToSessionSettings.UseVisualStyleBackColor = true;
            this.btnGoToSessionSettings.Click += new System.EventHandler(this.btnGoToSessionSettings_Click);
            // 
            // bchbUseSession0
            // 
            this.bchbUseSession0.Location = new System.Drawing.Point(20, 20);
            this.bchbUseSession0.Name = "bchbUseSession0";
            this.bchbUseSession0.Size = new System.Drawing.Size(150, 24);
            this.bchbUseSession0.Text = "Сеанс связи 1";
            this.bchbUseSession0.UseVisualStyleBackColor = true;
            this.bchbUseSession0.CheckedChanged += new System.EventHandler(this.bchbUseSession0_CheckedChanged);
            // 
            // labSessionIndex0
            // 
            this.labSessionIndex0.Location = new System.Drawing.Point(190, 25);
            this.labSessionIndex0.Name = "labSessionIndex0";
            this.labSessionIndex0.Text = "Время выхода на связь:";
            this.labSessionIndex0.AutoSize = true;
            this.labSessionIndex0.Enabled = false;
            // 
            // dtpSessionTime0
            // 
            this.dtpSessionTime0.Location = new System.Drawing.Point(350, 22);
            this.dtpSessionTime0.Name = "dtpSessionTime0";
            this.dtpSessionTime0.Size = new System.Drawing.Size(100, 20);
            this.dtpSessionTime0.Enabled = false;
            this.dtpSessionTime0.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dtpSessionTime0.ShowUpDown = true;
            this.dtpSessionTime0.TabIndex = 0;
            // 
            // bchbUseSession1
            // 
            this.bchbUseSession1.Location = new System.Drawing.Point(20, 60);
            this.bchbUseSession1.Name = "bchbUseSession1";
            this.bchbUseSession1.Size = new System.Drawing.Size(150, 24);
            this.bchbUseSession1.Text = "Сеанс связи 2";
            this.bchbUseSession1.UseVisualStyleBackColor = true;
            this.bchbUseSession1.CheckedChanged += new System.EventHandler(this.bchbUseSession1_CheckedChanged);
            // 
            // labSessionIndex1
            // 
            this.labSessionIndex1.Location = new System.Drawing.Point(190, 65);
            this.labSessionIndex1.Name = "labSessionIndex1";
            this.labSessionIndex1.Text = "Время выхода на связь:";
            this.labSessionIndex1.AutoSize = true;
            this.labSessionIndex1.Enabled = false;
            // 
            // dtpSessionTime1
            // 
            this.dtpSessionTime1.Location = new System.Drawing.Point(350, 62);
            this.dtpSessionTime1.Name = "dtpSessionTime1";
            this.dtpSessionTime1.Size = new System.Drawing.Size(100, 20);
            this.dtpSessionTime1.Enabled = false;
            this.dtpSessionTime1.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dtpSessionTime1.ShowUpDown = true;
            this.dtpSessionTime1.TabIndex = 1;
            // 
            // bchbUseInterval
            // 
            this.bchbUseInterval.Location = new System.Drawing.Point(20, 100);
            this.bchbUseInterval.Name = "bchbUseInterval";
            this.bchbUseInterval.Size = new System.Drawing.Size(150, 24);
            this.bchbUseInterval.Text = "Интервал";
            this.bchbUseInterval.UseVisualStyleBackColor = true;
            this.bchbUseInterval.CheckedChanged += new System.EventHandler(this.bchbUseInterval_CheckedChanged);
            // 
            // labSessionInterval
            // 
            this.labSessionInterval.Location = new System.Drawing.Point(190, 105);
            this.labSessionInterval.Name = "labSessionInterval";
            this.labSessionInterval.Text = "Интервал выхода на связь:";
            this.labSessionInterval.AutoSize = true;
            this.labSessionInterval.Enabled = false;
            // 
            // pnlSessionsIntervalSettings
            // 
            this.pnlSessionsIntervalSettings.Controls.Add(this.rbtnSessionInterval6Hours);
            this.pnlSessionsIntervalSettings.Controls.Add(this.rbtnSessionInterval12Hours);
            this.pnlSessionsIntervalSettings.Controls.Add(this.rbtnSessionInterval24Hours);
            this.pnlSessionsIntervalSettings.Controls.Add(this.rbtnSessionInterval48Hours);
            this.pnlSessionsIntervalSettings.Controls.Add(this.rbtnOwnSessionInterval);
            this.pnlSessionsIntervalSettings.Controls.Add(this.tbxSessionIntervalHours);
            this.pnlSessionsIntervalSettings.Controls.Add(this.label58);
            this.pnlSessionsIntervalSettings.Controls.Add(this.tbxSessionIntervalMinutes);
            this.pnlSessionsIntervalSettings.Controls.Add(this.label59);
            this.pnlSessionsIntervalSettings.Location = new System.Drawing.Point(190, 130);
            this.pnlSessionsIntervalSettings.Name = "pnlSessionsIntervalSettings";
            this.pnlSessionsIntervalSettings.Size = new System.Drawing.Size(450, 70);
            this.pnlSessionsIntervalSettings.Enabled = false;
            this.pnlSessionsIntervalSettings.TabIndex = 2;
            // 
            // rbtnSessionInterval6Hours
            // 
            this.rbtnSessionInterval6Hours.Location = new System.Drawing.Point(0, 0);
            this.rbtnSessionInterval6Hours.Name = "rbtnSessionInterval6Hours";
            this.rbtnSessionInterval6Hours.Size = new System.Drawing.Size(85, 24);
            this.rbtnSessionInterval6Hours.Text = "6 часов";
            this.rbtnSessionInterval6Hours.UseVisualStyleBackColor = true;
            // 
            // rbtnSessionInterval12Hours
            // 
            this.rbtnSessionInterval12Hours.Location = new System.Drawing.Point(90, 0);
            this.rbtnSessionInterval12Hours.Name = "rbtnSessionInterval12Hours";
            this.rbtnSessionInterval12Hours.Size = new System.Drawing.Size(85, 24);
            this.rbtnSessionInterval12Hours.Text = "12 часов";
            this.rbtnSessionInterval12Hours.UseVisualStyleBackColor = true;
            // 
            // rbtnSessionInterval24Hours
            // 
            this.rbtnSessionInterval24Hours.Location = new System.Drawing.Point(180, 0);
            this.rbtnSessionInterval24Hours.Name = "rbtnSessionInterval24Hours";
            this.rbtnSessionInterval24Hours.Size = new System.Drawing.Size(85, 24);
            this.rbtnSessionInterval24Hours.Text = "24 часа";
            this.rbtnSessionInterval24Hours.Checked = true;
            this.rbtnSessionInterval24Hours.TabStop = true;
            this.rbtnSessionInterval24Hours.UseVisualStyleBackColor = true;
            this.rbtnSessionInterval24Hours.CheckedChanged += new System.EventHandler(this.rbtnSessionInterval48Hours_CheckedChanged);
            // 
            // rbtnSessionInterval48Hours
            // 
            this.rbtnSessionInterval48Hours.Location = new System.Drawing.Point(270, 0);
            this.rbtnSessionInterval48Hours.Name = "rbtnSessionInterval48Hours";
            this.rbtnSessionInterval48Hours.Size = new System.Drawing.Size(85, 24);
            this.rbtnSessionInterval48Hours.Text = "48 часов";
            this.rbtnSessionInterval48Hours.UseVisualStyleBackColor = true;
            this.rbtnSessionInterval48Hours.CheckedChanged += new System.EventHandler(this.rbtnSessionInterval48Hours_CheckedChanged);
            // 
            // rbtnOwnSessionInterval
            // 
            this.rbtnOwnSessionInterval.Location = new System.Drawing.Point(0, 35);
            this.rbtnOwnSessionInterval.Name = "rbtnOwnSessionInterval";
            this.rbtnOwnSessionInterval.Size = new System.Drawing.Size(85, 24);
            this.rbtnOwnSessionInterval.Text = "Другой:";
            this.rbtnOwnSessionInterval.UseVisualStyleBackColor = true;
            this.rbtnOwnSessionInterval.CheckedChanged += new System.EventHandler(this.rbtnOwnSessionInterval_CheckedChanged);
            // 
            // tbxSessionIntervalHours
            // 
            this.tbxSessionIntervalHours.Location = new System.Drawing.Point(90, 37);
            this.tbxSessionIntervalHours.Name = "tbxSessionIntervalHours";
            this.tbxSessionIntervalHours.Size = new System.Drawing.Size(50, 20);
            this.tbxSessionIntervalHours.TabIndex = 5;
            this.tbxSessionIntervalHours.Enabled = false;
            this.tbxSessionIntervalHours.TextChanged += new System.EventHandler(this.tbxSessionIntervalHours_TextChanged);
            // 
            // label58
            // 
            this.label58.Location = new System.Drawing.Point(145, 40);
            this.label58.Name = "label58";
            this.label58.Text = "ч";
            this.label58.AutoSize = true;
            // 
            // tbxSessionIntervalMinutes
            // 
            this.tbxSessionIntervalMinutes.Location = new System.Drawing.Point(180, 37);
            this.tbxSessionIntervalMinutes.Name = "tbxSessionIntervalMinutes";
            this.tbxSessionIntervalMinutes.Size = new System.Drawing.Size(50, 20);
            this.tbxSessionIntervalMinutes.TabIndex = 6;
            this.tbxSessionIntervalMinutes.Enabled = false;
            this.tbxSessionIntervalMinutes.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbxSessionIntervalMinutes_KeyPress);
            this.tbxSessionIntervalMinutes.TextChanged += new System.EventHandler(this.tbxSessionIntervalMinutes_TextChanged);
            // 
            // label59
            // 
            this.label59.Location = new System.Drawing.Point(235, 40);
            this.label59.Name = "label59";
            this.label59.Text = "мин";
            this.label59.AutoSize = true;
            // 
            // labConnectionWarning
            // 
            this.labConnectionWarning.Location = new System.Drawing.Point(20, 220);
            this.labConnectionWarning.Name = "labConnectionWarning";
            this.labConnectionWarning.Size = new System.Drawing.Size(760, 40);
            this.labConnectionWarning.Text = "Внимание! Частые выходы на связь приводят к повышенному расходу денежных средств со счета SIM-карты и преждевременному разряду батареи.";
            this.labConnectionWarning.ForeColor = System.Drawing.Color.Red;
            this.labConnectionWarning.Visible = false;
            // 
            // btnSessionsInfo
            // 
            this.btnSessionsInfo.Location = new System.Drawing.Point(660, 15);
            this.btnSessionsInfo.Name = "btnSessionsInfo";
            this.btnSessionsInfo.Size = new System.Drawing.Size(110, 30);
            this.btnSessionsInfo.TabIndex = 3;
            this.btnSessionsInfo.Text = "Справка";
            this.btnSessionsInfo.UseVisualStyleBackColor = true;
            this.btnSessionsInfo.Click += new System.EventHandler(this.btnSessionsInfo_Click);
            // 
            // btnBackToSmsSettings
            // 
            this.btnBackToSmsSettings.Location = new System.Drawing.Point(20, 340);
            this.btnBackToSmsSettings.Name = "btnBackToSmsSettings";
            this.btnBackToSmsSettings.Size = new System.Drawing.Size(110, 30);
            this.btnBackToSmsSettings.TabIndex = 4;
            this.btnBackToSmsSettings.Text = "Назад";
            this.btnBackToSmsSettings.UseVisualStyleBackColor = true;
            this.btnBackToSmsSettings.Click += new System.EventHandler(this.btnBackToSmsSettings_Click);
            // 
            // btnUpdateSessionsSettings
            // 
            this.btnUpdateSessionsSettings.Location = new System.Drawing.Point(250, 340);
            this.btnUpdateSessionsSettings.Name = "btnUpdateSessionsSettings";
            this.btnUpdateSessionsSettings.Size = new System.Drawing.Size(110, 30);
            this.btnUpdateSessionsSettings.TabIndex = 5;
            this.btnUpdateSessionsSettings.Text = "Считать";
            this.btnUpdateSessionsSettings.UseVisualStyleBackColor = true;
            this.btnUpdateSessionsSettings.Click += new System.EventHandler(this.btnUpdateSessionsSettings_Click);
            // 
            // btnApplySessionsSettings
            // 
            this.btnApplySessionsSettings.Location = new System.Drawing.Point(370, 340);
            this.btnApplySessionsSettings.Name = "btnApplySessionsSettings";
            this.btnApplySessionsSettings.Size = new System.Drawing.Size(110, 30);
            this.btnApplySessionsSettings.TabIndex = 6;
            this.btnApplySessionsSettings.Text = "Записать";
            this.btnApplySessionsSettings.UseVisualStyleBackColor = true;
            this.btnApplySessionsSettings.Click += new System.EventHandler(this.btnApplySessionsSettings_Click);
            // 
            // btnFinishConfiguration
            // 
            this.btnFinishConfiguration.Location = new System.Drawing.Point(660, 340);
            this.btnFinishConfiguration.Name = "btnFinishConfiguration";
            this.btnFinishConfiguration.Size = new System.Drawing.Size(110, 30);
            this.btnFinishConfiguration.TabIndex = 7;
            this.btnFinishConfiguration.Text = "Далее";
            this.btnFinishConfiguration.UseVisualStyleBackColor = true;
            this.btnFinishConfiguration.Click += new System.EventHandler(this.btnFinishConfiguration_Click);
            // 
            // pictureBox601
            // 
            this.pictureBox601.Location = new System.Drawing.Point(20, 20);
            this.pictureBox601.Name = "pictureBox601";
            this.pictureBox601.Size = new System.Drawing.Size(160, 120);
            this.pictureBox601.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox601.Image = placeholder;
            this.pictureBox601.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox601.TabStop = false;
            this.pictureBox601.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseClick);
            this.pictureBox601.MouseEnter += new System.EventHandler(this.pictureBox_MouseEnter);
            this.pictureBox601.MouseLeave += new System.EventHandler(this.pictureBox_MouseLeave);
            // 
            // btnGoBackToToSessionSettings
            // 
            this.btnGoBackToToSessionSettings.Location = new System.Drawing.Point(20, 340);
            this.btnGoBackToToSessionSettings.Name = "btnGoBackToToSessionSettings";
            this.btnGoBackToToSessionSettings.Size = new System.Drawing.Size(110, 30);
            this.btnGoBackToToSessionSettings.TabIndex = 0;
            this.btnGoBackToToSessionSettings.Text = "Назад";
            this.btnGoBackToToSessionSettings.UseVisualStyleBackColor = true;
            this.btnGoBackToToSessionSettings.Click += new System.EventHandler(this.btnGoBackToToSessionSettings_Click);
            // 
            // btnEarlyExit
            // 
            this.btnEarlyExit.Location = new System.Drawing.Point(530, 340);
            this.btnEarlyExit.Name = "btnEarlyExit";
            this.btnEarlyExit.Size = new System.Drawing.Size(110, 30);
            this.btnEarlyExit.TabIndex = 1;
            this.btnEarlyExit.Text = "Выход";
            this.btnEarlyExit.UseVisualStyleBackColor = true;
            this.btnEarlyExit.Click += new System.EventHandler(this.btnEarlyExit_Click);
            // 
            // btnGoToInstall
            // 
            this.btnGoToInstall.Location = new System.Drawing.Point(660, 340);
            this.btnGoToInstall.Name = "btnGoToInstall";
            this.btnGoToInstall.Size = new System.Drawing.Size(110, 30);
            this.btnGoToInstall.TabIndex = 2;
            this.btnGoToInstall.Text = "К монтажу";
            this.btnGoToInstall.UseVisualStyleBackColor = true;
            this.btnGoToInstall.Click += new System.EventHandler(this.btnGoToInstall_Click);
            // 
            // pictureBox301
            // 
            this.pictureBox301.Location = new System.Drawing.Point(20, 20);
            this.pictureBox301.Name = "pictureBox301";
            this.pictureBox301.Size = new System.Drawing.Size(160, 120);
            this.pictureBox301.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox301.Image = placeholder;
            this.pictureBox301.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox301.TabStop = false;
            this.pictureBox301.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseClick);
            this.pictureBox301.MouseEnter += new System.EventHandler(this.pictureBox_MouseEnter);
            this.pictureBox301.MouseLeave += new System.EventHandler(this.pictureBox_MouseLeave);
            // 
            // pictureBox302
            // 
            this.pictureBox302.Location = new System.Drawing.Point(205, 20);
            this.pictureBox302.Name = "pictureBox302";
            this.pictureBox302.Size = new System.Drawing.Size(160, 120);
            this.pictureBox302.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox302.Image = placeholder;
            this.pictureBox302.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox302.TabStop = false;
            this.pictureBox302.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseClick);
            this.pictureBox302.MouseEnter += new System.EventHandler(this.pictureBox_MouseEnter);
            this.pictureBox302.MouseLeave += new System.EventHandler(this.pictureBox_MouseLeave);
            // 
            // btnGoToInstallation2
            // 
            this.btnGoToInstallation2.Location = new System.Drawing.Point(660, 340);
            this.btnGoToInstallation2.Name = "btnGoToInstallation2";
            this.btnGoToInstallation2.Size = new System.Drawing.Size(110, 30);
            this.btnGoToInstallation2.TabIndex = 0;
            this.btnGoToInstallation2.Text = "Далее";
            this.btnGoToInstallation2.UseVisualStyleBackColor = true;
            this.btnGoToInstallation2.Click += new System.EventHandler(this.btnGoToInstallation2_Click);
            // 
            // pictureBox401
            // 
            this.pictureBox401.Location = new System.Drawing.Point(20, 20);
            this.pictureBox401.Name = "pictureBox401";
            this.pictureBox401.Size = new System.Drawing.Size(160, 120);
            this.pictureBox401.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox401.Image = placeholder;
            this.pictureBox401.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox401.TabStop = false;
            this.pictureBox401.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseClick);
            this.pictureBox401.MouseEnter += new System.EventHandler(this.pictureBox_MouseEnter);
            this.pictureBox401.MouseLeave += new System.EventHandler(this.pictureBox_MouseLeave);
            // 
            // pictureBox402
            // 
            this.pictureBox402.Location = new System.Drawing.Point(205, 20);
            this.pictureBox402.Name = "pictureBox402";
            this.pictureBox402.Size = new System.Drawing.Size(160, 120);
            this.pictureBox402.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox402.Image = placeholder;
            this.pictureBox402.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox402.TabStop = false;
            this.pictureBox402.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseClick);
            this.pictureBox402.MouseEnter += new System.EventHandler(this.pictureBox_MouseEnter);
            this.pictureBox402.MouseLeave += new System.EventHandler(this.pictureBox_MouseLeave);
            // 
            // btnBackToInstallation
            // 
            this.btnBackToInstallation.Location = new System.Drawing.Point(20, 340);
            this.btnBackToInstallation.Name = "btnBackToInstallation";
            this.btnBackToInstallation.Size = new System.Drawing.Size(110, 30);
            this.btnBackToInstallation.TabIndex = 0;
            this.btnBackToInstallation.Text = "Назад";
            this.btnBackToInstallation.UseVisualStyleBackColor = true;
            this.btnBackToInstallation.Click += new System.EventHandler(this.btnBackToInstallation_Click);
            // 
            // btnGoToAntenna
            // 
            this.btnGoToAntenna.Location = new System.Drawing.Point(660, 340);
            this.btnGoToAntenna.Name = "btnGoToAntenna";
            this.btnGoToAntenna.Size = new System.Drawing.Size(110, 30);
            this.btnGoToAntenna.TabIndex = 1;
            this.btnGoToAntenna.Text = "Далее";
            this.btnGoToAntenna.UseVisualStyleBackColor = true;
            this.btnGoToAntenna.Click += new System.EventHandler(this.btnGoToAntenna_Click);
            // 
            // pictureBox501
            // 
            this.pictureBox501.Location = new System.Drawing.Point(20, 20);
            this.pictureBox501.Name = "pictureBox501";
            this.pictureBox501.Size = new System.Drawing.Size(160, 120);
            this.pictureBox501.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox501.Image = placeholder;
            this.pictureBox501.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox501.TabStop = false;
            this.pictureBox501.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseClick);
            this.pictureBox501.MouseEnter += new System.EventHandler(this.pictureBox_MouseEnter);
            this.pictureBox501.MouseLeave += new System.EventHandler(this.pictureBox_MouseLeave);
            // 
            // pictureBox502
            // 
            this.pictureBox502.Location = new System.Drawing.Point(205, 20);
            this.pictureBox502.Name = "pictureBox502";
            this.pictureBox502.Size = new System.Drawing.Size(160, 120);
            this.pictureBox502.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox502.Image = placeholder;
            this.pictureBox502.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox502.TabStop = false;
            this.pictureBox502.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseClick);
            this.pictureBox502.MouseEnter += new System.EventHandler(this.pictureBox_MouseEnter);
            this.pictureBox502.MouseLeave += new System.EventHandler(this.pictureBox_MouseLeave);
            // 
            // btnBackToInstallation2
            // 
            this.btnBackToInstallation2.Location = new System.Drawing.Point(20, 340);
            this.btnBackToInstallation2.Name = "btnBackToInstallation2";
            this.btnBackToInstallation2.Size = new System.Drawing.Size(110, 30);
            this.btnBackToInstallation2.TabIndex = 0;
            this.btnBackToInstallation2.Text = "Назад";
            this.btnBackToInstallation2.UseVisualStyleBackColor = true;
            this.btnBackToInstallation2.Click += new System.EventHandler(this.btnBackToInstallation2_Click);
            // 
            // btnGoToEnd
            // 
            this.btnGoToEnd.Location = new System.Drawing.Point(660, 340);
            this.btnGoToEnd.Name = "btnGoToEnd";
            this.btnGoToEnd.Size = new System.Drawing.Size(110, 30);
            this.btnGoToEnd.TabIndex = 1;
            this.btnGoToEnd.Text = "Далее";
            this.btnGoToEnd.UseVisualStyleBackColor = true;
            this.btnGoToEnd.Click += new System.EventHandler(this.btnGoToEnd_Click);
            // 
            // pictureBox701
            // 
            this.pictureBox701.Location = new System.Drawing.Point(20, 20);
            this.pictureBox701.Name = "pictureBox701";
            this.pictureBox701.Size = new System.Drawing.Size(160, 120);
            this.pictureBox701.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox701.Image = placeholder;
            this.pictureBox701.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox701.TabStop = false;
            this.pictureBox701.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseClick);
            this.pictureBox701.MouseEnter += new System.EventHandler(this.pictureBox_MouseEnter);
            this.pictureBox701.MouseLeave += new System.EventHandler(this.pictureBox_MouseLeave);
            // 
            // btnBackToAntenna
            // 
            this.btnBackToAntenna.Location = new System.Drawing.Point(20, 340);
            this.btnBackToAntenna.Name = "btnBackToAntenna";
            this.btnBackToAntenna.Size = new System.Drawing.Size(110, 30);
            this.btnBackToAntenna.TabIndex = 0;
            this.btnBackToAntenna.Text = "Назад";
            this.btnBackToAntenna.UseVisualStyleBackColor = true;
            this.btnBackToAntenna.Click += new System.EventHandler(this.btnBackToAntenna_Click);
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(660, 340);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(110, 30);
            this.btnExit.TabIndex = 1;
            this.btnExit.Text = "Завершить";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.Add(this.tsslabCurrentState);
            this.statusStrip1.Location = new System.Drawing.Point(0, 494);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(800, 22);
            // 
            // tsslabCurrentState
            // 
            this.tsslabCurrentState.Name = "tsslabCurrentState";
            this.tsslabCurrentState.Size = new System.Drawing.Size(0, 17);
            // 
            // rtbDebugLog
            // 
            this.rtbDebugLog.Location = new System.Drawing.Point(0, 525);
            this.rtbDebugLog.Name = "rtbDebugLog";
            this.rtbDebugLog.Size = new System.Drawing.Size(794, 200);
            this.rtbDebugLog.Text = "";
            this.rtbDebugLog.ReadOnly = true;
            this.rtbDebugLog.TabStop = false;
            this.rtbDebugLog.Visible = false;
            // 
            // FrmMain
            // 
            this.ClientSize = new System.Drawing.Size(794, 516);
            this.Controls.Add(this.rtbDebugLog);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.tabControlMain);
            this.Controls.Add(this.pnlHeader);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FrmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ConfiguratorLpg";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmMain_FormClosing);
            this.Load += new System.EventHandler(this.FrmMain_Load);
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            this.tabControlMain.ResumeLayout(false);
            this.tpgStart.ResumeLayout(false);
            this.tpgStart.PerformLayout();
            this.tpgPrepare1.ResumeLayout(false);
            this.tpgPrepare1.PerformLayout();
            this.tpgPrepare2.ResumeLayout(false);
            this.tpgPrepare2.PerformLayout();
            this.tpgIdentification.ResumeLayout(false);
            this.tpgIdentification.PerformLayout();
            this.tpgConnectionSettings.ResumeLayout(false);
            this.tpgConnectionSettings.PerformLayout();
            this.tpgSmsSettings.ResumeLayout(false);
            this.tpgSmsSettings.PerformLayout();
            this.tpgSessionSettings.ResumeLayout(false);
            this.tpgSessionSettings.PerformLayout();
            this.tpgFinishConfiguration.ResumeLayout(false);
            this.tpgFinishConfiguration.PerformLayout();
            this.tpgInstall.ResumeLayout(false);
            this.tpgInstall.PerformLayout();
            this.tpgInstall2.ResumeLayout(false);
            this.tpgInstall2.PerformLayout();
            this.tpgAntenna.ResumeLayout(false);
            this.tpgAntenna.PerformLayout();
            this.tpgConfirmDataTransmit.ResumeLayout(false);
            this.tpgConfirmDataTransmit.PerformLayout();
            this.pnlSessionsIntervalSettings.ResumeLayout(false);
            this.pnlSessionsIntervalSettings.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
