/*
 * Drives the whole program through its entry point, using a UI-thread timer that finds visible
 * forms by class name and posts scripted actions to them, then checks the setup XML files beside
 * the executable. The constructor saves the text of the three setup files, and Dispose resets
 * their attributes and restores that text. Parallel runs are disabled because every test shares
 * these files and the Application state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using eAttendance.Core;
using OracleDataImport;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OracleDataImport.Tests
{
    public class OracleDataImportTests : IDisposable
    {
        /// <summary>
        /// Each file must exist beside the test executable, or the constructor throws.
        /// </summary>
        static string[] setupFiles = { "Login.xml", "DataImportSetup.xml", "DataImortOnlineSetup.xml" };
        List<string> savedFiles = new List<string>();

        public OracleDataImportTests()
        {
            foreach (string file in setupFiles)
                savedFiles.Add(File.ReadAllText(SetupPath(file)));
        }

        public void Dispose()
        {
            for (int i = 0; i < setupFiles.Length; i++)
            {
                // Attributes are reset first because a test may have made the file read-only,
                // which would make the write fail.
                File.SetAttributes(SetupPath(setupFiles[i]), FileAttributes.Normal);
                File.WriteAllText(SetupPath(setupFiles[i]), savedFiles[i]);
            }
        }

        static string SetupPath(string file)
        {
            return Path.Combine(Application.StartupPath, file);
        }

        static string Session()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(SetupPath("Login.xml"));
            return doc.DocumentElement["Session"].InnerText;
        }

        // Runs the program's Main; each step acts, on the window thread, on the open form whose
        // class it names, once the step before it has acted. Returns how many steps acted.
        static int RunProgram(params Tuple<string, Action<Form>>[] steps)
        {
            int step = 0;
            int ticks = 0;
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += (sender, e) =>
            {
                // At 200 ms per tick, 150 ticks give about 30 seconds before the message loop is
                // ended, so a stalled script cannot hang the test run.
                if (++ticks > 150)
                {
                    Application.Exit();
                    return;
                }
                // After the last step the timer ticks idly until the program exits by itself or
                // the time limit ends it.
                if (step == steps.Length)
                    return;
                foreach (Form form in Application.OpenForms)
                {
                    // Only one step is posted per tick, and step advances before the action runs,
                    // so the next tick looks for the following form.
                    if (form.Visible && form.GetType().Name == steps[step].Item1)
                    {
                        // Posted, not called: Mono fires no tick of this timer while its
                        // handler runs, and a message box waits inside the step.
                        form.BeginInvoke(steps[step++].Item2, form);
                        return;
                    }
                }
            };
            timer.Start();
            // Invoke blocks until Main returns, and the timer keeps ticking on this thread's
            // message loop meanwhile.
            typeof(frmLogin).Assembly.EntryPoint.Invoke(null, null);
            timer.Stop();
            timer.Dispose();
            // A count below steps.Length means some form never appeared, e.g. because the run
            // timed out.
            return step;
        }

        static Tuple<string, Action<Form>> Step(string formClass, Action<Form> act)
        {
            return Tuple.Create(formClass, act);
        }

        static Action<Form> SignIn(string userName, string password)
        {
            return form =>
            {
                form.Controls["txtUserName"].Text = userName;
                form.Controls["txtPassword"].Text = password;
                ((Button)form.Controls["btnLogin"]).PerformClick();
            };
        }

        static Action<Form> EnterKey(string key)
        {
            return form =>
            {
                form.Controls["txtCode"].Text = key;
                ((Button)form.Controls["btnVerifyCode"]).PerformClick();
            };
        }

        static Action<Form> ReadMessage(List<string> messages)
        {
            return form =>
            {
                // Reads the message box form's private msgbox_text field by reflection, then
                // closes the form so the waiting MessageBox.Show call returns.
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                messages.Add((string)text.GetValue(form));
                form.Close();
            };
        }

        [Fact]
        public void StartClearsOnlyTheReadOnlyFlagAndShowsTheSignInWindow()
        {
            string session = Session();
            List<FileAttributes> expected = new List<FileAttributes>();
            foreach (string file in setupFiles)
            {
                expected.Add(File.GetAttributes(SetupPath(file)));
                // Adds ReadOnly to each file's current attributes and keeps the originals, so the
                // test can see whether startup clears only that flag.
                File.SetAttributes(SetupPath(file), expected[expected.Count - 1] | FileAttributes.ReadOnly);
            }
            List<FileAttributes> seen = new List<FileAttributes>();

            int steps = RunProgram(Step("frmLogin", form =>
            {
                foreach (string file in setupFiles)
                    seen.Add(File.GetAttributes(SetupPath(file)));
                form.Close();
            }));

            Assert.Equal(1, steps);
            Assert.Equal(expected, seen);
            // An unchanged session shows that merely opening the sign-in window writes nothing.
            Assert.Equal(session, Session());
        }

        [Fact]
        public void SignInRecordsTheSessionOnlyForTheRightPairAndOpensTheKeyWindow()
        {
            // One second of slack, because the session text keeps only whole seconds.
            DateTime start = DateTime.Now.AddSeconds(-1);
            string session = Session();
            List<string> messages = new List<string>();
            string sessionAfterWrongPassword = null;

            int steps = RunProgram(
                Step("frmLogin", SignIn("admin", "wrong")),
                Step("MessageBoxForm", form =>
                {
                    // Captured while the error box is still open, right after the failed attempt.
                    sessionAfterWrongPassword = Session();
                    ReadMessage(messages)(form);
                }),
                Step("frmLogin", SignIn("admin", "admin")),
                Step("VerifyKey", form => form.Close()));

            Assert.Equal(4, steps);
            Assert.Equal(new[] { "Invalid user name or password" }, messages);
            Assert.Equal(session, sessionAfterWrongPassword);
            // The recorded session must parse back to a time during this run.
            Assert.InRange(DateTime.Parse(Session()), start, DateTime.Now);
            Assert.Equal("admin", new ReadWriteSetupOnline(SetupPath("Login.xml")).UserName);
        }

        [Fact]
        public void KeyWindowRefusesAKeyWithAFailingChecksumAndAnEmptyField()
        {
            List<string> messages = new List<string>();

            int steps = RunProgram(
                Step("frmLogin", SignIn("admin", "admin")),
                Step("VerifyKey", EnterKey("A123-B456-C789-Z000-Acme")),
                Step("MessageBoxForm", ReadMessage(messages)),
                Step("VerifyKey", EnterKey("")),
                Step("MessageBoxForm", ReadMessage(messages)),
                Step("VerifyKey", form => form.Close()));

            Assert.Equal(6, steps);
            Assert.Equal(new[] { "Not Valid key...! Contact to Vendor.", "Please enter valid key" }, messages);
            ReadWriteSetup setup = new ReadWriteSetup(SetupPath("DataImportSetup.xml"));
            // After both refusals the file must still hold False and an empty company name, so no
            // rejected key is saved.
            Assert.Equal("False", setup.dbConnector.IsCodeVerified);
            Assert.Equal("", setup.dbConnector.CompanyName);
        }
    }
}
