/*
 * Starts the import tool by loading the setup and login XML files beside the executable and
 * clearing the read-only attribute on three config files. It then shows a login form. After a
 * successful login it saves the session and opens either the main form or a key-verification form,
 * depending on a flag in the setup.
 */
using System;
using System.IO;
using System.Windows.Forms;
using eAttendance.Core;

namespace OracleDataImport
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // These readers are created outside the try block, so a failure while loading either
            // file is not caught by the message box handler below.
            ReadWriteSetup rwSetup = new ReadWriteSetup(Application.StartupPath + "\\DataImportSetup.xml");
            ReadWriteSetupOnline rwSetupLogIn = new ReadWriteSetupOnline(Application.StartupPath + "\\Login.xml");
            
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            //For Set File attribute
            string LogIn = Application.StartupPath + "\\Login.xml";
            string setupFile = Application.StartupPath + "\\DataImportSetup.xml";
            string setupOnline = Application.StartupPath + "\\DataImortOnlineSetup.xml";

            // File.GetAttributes throws if the file is missing, and this check runs outside the
            // try, so all three files must exist at startup.
            bool ReadOnlyLogin = (File.GetAttributes(LogIn) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
            if (ReadOnlyLogin)
            {
                File.SetAttributes(LogIn, File.GetAttributes(LogIn) & ~FileAttributes.ReadOnly);
            }
            bool ReadOnlysetupFile = (File.GetAttributes(setupFile) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
            if (ReadOnlysetupFile)
            {
                File.SetAttributes(setupFile, File.GetAttributes(setupFile) & ~FileAttributes.ReadOnly);

            }
            bool ReadOnlysetupOnline = (File.GetAttributes(setupOnline) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
            if (ReadOnlysetupOnline)
            {
                File.SetAttributes(setupOnline, File.GetAttributes(setupOnline) & ~FileAttributes.ReadOnly);
            }
            
            try
            {
                    frmLogin frm = new frmLogin();
                    // Application.Run blocks until the login form closes, and only then is its
                    // isLoggined value read.
                    Application.Run(frm);
                    if (frm.isLoggined == true)
                    {
                        rwSetupLogIn.WriteSetupToXML_Session(Application.StartupPath + "\\Login.xml");
                        // The flag is compared as the exact string "True", so any other value,
                        // including null, opens VerifyKey instead.
                        if (rwSetup.dbConnector.IsCodeVerified == "True")
                            Application.Run(new frmMain());
                        else
                            Application.Run(new VerifyKey());
                    }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
