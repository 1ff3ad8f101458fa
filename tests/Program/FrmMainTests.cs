/*
 * Drives the program's main wizard window on STA threads of its own. Each test builds a FrmMain
 * through OnShownForm or RunOnSta, reads its private controls through Field, and answers any
 * dialog it opens with a WinForms timer from WithModals or ModalCloser. RunOnSta first points the
 * worker-event control at the new thread, runs the body, and rethrows any error on the test
 * thread. WithSetting swaps one of the program's Settings.Default values for a single action, so
 * the window can run with a missing device file or with debug mode on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// Identification scans every listed port and Mono's worker events go through one control, so no
// two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConfiguratorLpg.Tests.Program
{
    /// <summary>
    /// The wizard window as Program.Main builds it. Its tests share the program's singletons and
    /// settings, and Application.Exit closes every window, so they run alone.
    /// </summary>
    [CollectionDefinition("FrmMain", DisableParallelization = true)]
    public class FrmMainCollection { }

    [Collection("FrmMain")]
    public class FrmMainTests
    {
        /// <summary>
        /// These flags reach the form's private instance fields and also Control.OnMouseClick,
        /// which is protected and so counts as non-public.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        [Fact]
        public void Start_OpensStartPageWithTitleAndDevices()
        {
            OnShownForm(form =>
            {
                var program = typeof(FrmMain).Assembly;
                // The expected title joins the assembly's product and informational version
                // attributes with two spaces and "v.".
                Assert.Equal(program.GetCustomAttribute<AssemblyProductAttribute>().Product + "  v." +
                    program.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion, form.Text);
                Assert.Same(Field<TabPage>(form, "tpgStart"), Field<TabControl>(form, "tabControlMain").SelectedTab);
                // The default device file must yield exactly one device, since Single throws on
                // zero or several.
                var device = CommonData.AccessInstance.LstLpgDevices.Single();
                // Session settings are expected with ids 0 and 1, and SMS settings with ids 0 to
                // 2, in that order.
                Assert.Equal(new[] { 0, 1 }, device.LstSessionsSettings.Select(s => s.Id));
                Assert.Equal(new[] { 0, 1, 2 }, device.LstSmsSettings.Select(s => s.Id));
            });
        }

        [Fact]
        public void Start_WithoutDevices_ShowsErrorAndExitsWithoutConfirmation()
        {
            // A temporary file holding only an empty LpgDevices root covers a file that parses but
            // lists no device. The other case is a path that does not exist.
            string emptyXml = Path.GetTempFileName();
            File.WriteAllText(emptyXml, "<LpgDevices />");
            try
            {
                foreach (string xml in new[] { "missing-devices.xml", emptyXml })
                {
                    WithSetting("DeviceXmlAddress", xml, () =>
                    {
                        var seen = new List<Form>();
                        // Application.Run is used instead of OnShownForm, so this returns only
                        // once the window closes by itself after the error box.
                        RunOnSta(() =>
                        {
                            // The closer must be started before Run, because Run blocks until the
                            // window closes; it answers the error box with OK.
                            var timer = ModalCloser(seen, DialogResult.OK);
                            Application.Run(new FrmMain());
                            timer.Dispose();
                        });
                        // Exactly one other window may appear and it must be the error box; a
                        // further confirmation dialog would make Single throw.
                        Assert.Equal("Ошибка", seen.Single().Text);
                    });
                }
            }
            finally
            {
                File.Delete(emptyXml);
            }
        }

        [Fact]
        public void Navigation_ButtonsReachTheirPages()
        {
            OnShownForm(form =>
            {
                var tabs = Field<TabControl>(form, "tabControlMain");
                Action<string, string> step = (button, page) =>
                {
                    Field<Button>(form, button).PerformClick();
                    Assert.Same(Field<TabPage>(form, page), tabs.SelectedTab);
                };

                // The install-stage button on the start page raises one question, which is
                // answered Yes.
                Assert.Single(WithModals(() => step("btnGoToInstallationStage", "tpgInstall"), DialogResult.Yes));
                // Setting SelectedTab directly returns the wizard to its first page without
                // pressing another button.
                tabs.SelectedTab = Field<TabPage>(form, "tpgStart");
                step("btnStartWorking", "tpgPrepare1");
                step("btnGoToPrepare2", "tpgPrepare2");
                step("btnGoToIdentification", "tpgIdentification");
                // The identification page starts the recognition worker, which scans ports, so it
                // is cancelled and awaited before the test moves on.
                StopIdentification(form);

                // Later pages are reached by setting SelectedTab, and then each forward and back
                // button is checked in pairs.
                tabs.SelectedTab = Field<TabPage>(form, "tpgFinishConfiguration");
                step("btnGoToInstall", "tpgInstall");
                step("btnGoToInstallation2", "tpgInstall2");
                step("btnBackToInstallation", "tpgInstall");
                step("btnGoToInstallation2", "tpgInstall2");
                step("btnGoToAntenna", "tpgAntenna");
                step("btnBackToInstallation2", "tpgInstall2");
                step("btnGoToAntenna", "tpgAntenna");
                step("btnGoToEnd", "tpgConfirmDataTransmit");
                step("btnBackToAntenna", "tpgAntenna");
            });
        }

        [Fact]
        public void InfoButtons_OpenFrmInfoWithTheirTexts()
        {
            OnShownForm(form =>
            {
                // Each case holds a page, the info button on it, and the text that the info
                // window's only label must start with.
                var cases = new[]
                {
                    new[] { "tpgConnectionSettings", "btnConnectionInfo", "Настройка параметров связи GPRS" },
                    new[] { "tpgSmsSettings", "btnSmsInfo", "Для получения SMS-сообщений" },
                    new[] { "tpgSessionSettings", "btnSessionsInfo", "Устройство LPG по умолчанию настроено" }
                };
                foreach (var c in cases)
                {
                    Field<TabControl>(form, "tabControlMain").SelectedTab = Field<TabPage>(form, c[0]);
                    // FrmInfo is shown modally, so PerformClick blocks until the closer's timer
                    // answers it; the one window seen must be a FrmInfo.
                    var info = Assert.IsType<FrmInfo>(WithModals(() => Field<Button>(form, c[1]).PerformClick()).Single());
                    Assert.StartsWith(c[2], info.Controls.OfType<Label>().Single().Text);
                }
            });
        }

        [Fact]
        public void PhotoClick_OpensFrmPictureWithItsImage()
        {
            OnShownForm(form =>
            {
                Field<Button>(form, "btnStartWorking").PerformClick();
                var photo = Field<PictureBox>(form, "pictureBox101");
                // OnMouseClick is protected, so it is invoked by reflection with a single left
                // click at (5,5) to raise the picture's MouseClick handler.
                var seen = WithModals(() => typeof(Control).GetMethod("OnMouseClick", Private)
                    .Invoke(photo, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) }));
                var picture = Assert.IsType<FrmPicture>(seen.Single());
                // The picture window must show the very same Image instance as the photo.
                Assert.Same(photo.Image, picture.Controls.OfType<PictureBox>().Single().Image);
            });
        }

        [Fact]
        public void DebugMode_ShowsLogBoxAndGrowsWindow()
        {
            OnShownForm(form =>
            {
                Assert.False(Field<RichTextBox>(form, "rtbDebugLog").Visible);
                // With debug mode off, the log box is hidden and the window keeps its base height
                // of 555 pixels.
                Assert.Equal(555, form.Height);
            });
            // With DebugMode on, the window grows by the log box's height plus 30; a 100-pixel
            // log, for example, gives 555 + 100 + 30 = 685.
            WithSetting("DebugMode", true, () => OnShownForm(form =>
            {
                var log = Field<RichTextBox>(form, "rtbDebugLog");
                Assert.True(log.Visible);
                Assert.Equal(555 + log.Height + 30, form.Height);
            }));
        }

        [Fact]
        public void Close_AsksForConfirmation()
        {
            OnShownForm(form =>
            {
                // Answering No to the close question cancels the close, so the window stays
                // visible and undisposed.
                Assert.Single(WithModals(form.Close, DialogResult.No));
                Assert.False(form.IsDisposed);
                Assert.True(form.Visible);

                // Answering Yes lets the close complete, and a form shown with Show is disposed
                // when it closes.
                Assert.Single(WithModals(form.Close, DialogResult.Yes));
                Assert.True(form.IsDisposed);
            });
        }

        /// <summary>
        /// Shows a new FrmMain on an STA thread, runs the body there and then closes the window
        /// without the confirmation.
        /// </summary>
        internal static void OnShownForm(Action<FrmMain> body)
        {
            RunOnSta(() =>
            {
                var form = new FrmMain();
                try
                {
                    form.Show();
                    // One DoEvents after Show lets the form's load and shown handlers run before
                    // the body touches the form.
                    Application.DoEvents();
                    body(form);
                }
                finally
                {
                    // A body that already closed the window, as the close test does, leaves
                    // nothing to clean up here.
                    if (!form.IsDisposed)
                    {
                        // _isFinalExit is set before Close so the window closes without the
                        // confirmation, which no timer would answer at this point.
                        typeof(FrmMain).GetField("_isFinalExit", Private).SetValue(form, true);
                        form.Close();
                    }
                }
            });
        }

        private static void RunOnSta(Action action)
        {
            // An exception on the window's thread is caught into this variable and rethrown on the
            // test thread, since xUnit sees only exceptions raised on its own thread.
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    UseThisThreadForWorkerEvents();
                    action();
                }
                catch (Exception e) { error = e; }
            });
            // The thread is a background thread so a hung window cannot keep the process alive,
            // and STA because WinForms needs a single-threaded apartment.
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // The join is capped at 60 seconds, so a dialog nobody answers fails the test instead
            // of hanging it.
            Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "the window's thread did not finish");
            if (error != null)
                throw new Exception("on the window's thread: " + error.Message, error);
        }

        /// <summary>
        /// Mono posts every BackgroundWorker event through one static control made on the first
        /// thread that used WinForms in the process; it is pointed at this test's thread, so the
        /// workers' events reach the thread that pumps them.
        /// </summary>
        internal static void UseThisThreadForWorkerEvents()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var field = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static);
            // When the field does not exist, setting the synchronization context is all this
            // method does.
            if (field == null)
                return;
            var control = new Control();
            // CreateControl gives the control its handle on the current thread, so calls posted
            // through it run in this thread's message loop.
            control.CreateControl();
            field.SetValue(null, control);
        }

        /// <summary>
        /// Runs the action while a timer closes each modal window it opens with the given result;
        /// returns the windows seen.
        /// </summary>
        internal static List<Form> WithModals(Action action, DialogResult answer = DialogResult.OK)
        {
            var seen = new List<Form>();
            // The timer is disposed, and so stops ticking, when the action returns or throws.
            using (ModalCloser(seen, answer))
                action();
            return seen;
        }

        private static System.Windows.Forms.Timer ModalCloser(List<Form> seen, DialogResult answer)
        {
            // The timer ticks only while this thread pumps messages, which a modal dialog's own
            // loop does; it scans every 200 ms.
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                // A snapshot is iterated because closing a dialog changes Application.OpenForms
                // during the loop.
                foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                {
                    // The main window is skipped, and a form already answered is not answered
                    // again, so each dialog appears in the list once.
                    if (!(open is FrmMain) && open.Visible && !seen.Contains(open))
                    {
                        seen.Add(open);
                        // Setting DialogResult on a modal form ends its ShowDialog call with that
                        // result.
                        open.DialogResult = answer;
                    }
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Cancels the recognition worker and waits until it has finished.
        /// </summary>
        internal static void StopIdentification(FrmMain form)
        {
            var worker = Field<BackgroundWorker>(form, "_deviceRecognizeWorker");
            worker.CancelAsync();
            var watch = Stopwatch.StartNew();
            // The worker's completion is posted to this thread, so messages must be pumped for
            // IsBusy to turn false. The loop gives up after 30 seconds and the assert then fails.
            while (worker.IsBusy && watch.Elapsed < TimeSpan.FromSeconds(30))
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.False(worker.IsBusy);
        }

        internal static T Field<T>(FrmMain form, string name)
        {
            // A wrong name makes GetField return null and GetValue throw, and a wrong T throws
            // InvalidCastException.
            return (T)typeof(FrmMain).GetField(name, Private).GetValue(form);
        }

        /// <summary>
        /// Changes one of the program's application settings for the duration of the action.
        /// </summary>
        internal static void WithSetting(string name, object value, Action action)
        {
            // Settings.Default is reached by reflection on the program's assembly. The indexer
            // changes the value in memory without saving it.
            var settings = (System.Configuration.ApplicationSettingsBase)typeof(FrmMain).Assembly
                .GetType("ConfiguratorLpg.Properties.Settings").GetProperty("Default").GetValue(null);
            object old = settings[name];
            settings[name] = value;
            // The old value is restored even if the action throws, so later tests see the original
            // setting.
            try { action(); }
            finally { settings[name] = old; }
        }
    }
}
