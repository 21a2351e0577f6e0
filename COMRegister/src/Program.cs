/*
 * Copies a fixed set of SDK files from the program's base directory into the Windows SysWOW64 and
 * System32 folders, then registers COM DLLs there with regsvr32. Main starts four threads: two
 * copy threads, one per target folder, and two register threads. Each register thread waits on a
 * ManualResetEvent until its matching copy thread sets it. So registering in a folder begins only
 * after that folder's copy pass returns, while the 32-bit and 64-bit chains run side by side.
 * Files already in a target folder are left untouched.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Security.Principal;

namespace COMRegister
{
    class Program
    {
        /// <summary>
        /// Each source path is this directory plus a subfolder string plus a file name, joined by
        /// plain concatenation, which relies on this value ending with a separator.
        /// </summary>
        static string installationDirectory = AppDomain.CurrentDomain.BaseDirectory;
        static string dll32 = @"Protocol\32\sdk\";
        static string dll64 = @"Protocol\64\sdk\";
        static string dllHV32 = @"HCNetSDK\";
        /// <summary>
        /// If windir is unset, the null concatenates as an empty string and the path becomes just
        /// \SysWOW64\.
        /// </summary>
        static string sysWow = System.Environment.GetEnvironmentVariable("windir") + @"\SysWOW64\";
        static string system32 = System.Environment.GetEnvironmentVariable("windir") +@"\System32\";
        /// <summary>
        /// The same names are copied into both target folders, from the 32 or 64 subfolder
        /// respectively; the .ini file is copied but never registered.
        /// </summary>
        static string[] dllNames = {"zkemkeeper.dll","commpro.dll", "comms.dll", "plcommpro.dll", "plcomms.dll"
            , "plrscagent.dll", "plrscomm.dll", "pltcpcomm.dll", "rscagent.dll","rscomm.dll","tcpcomm.dll","usbcomm.dll"
            ,"zkemsdk.dll","FK623Attend.dll","FKAttend.dll","FKViaDev.dll","FKModelDic.ini"};
        /// <summary>
        /// These files come from the HCNetSDK subfolder and are copied only into SysWOW64.
        /// </summary>
        static string[] dllHVNames = { "HCNetSDK.dll" };

        static void Main(string[] args)
        {
            Console.Title = "COM Register";
            Console.WriteLine("Copying necessary files....");
            Console.WriteLine("File copied to respective location\nRegistering resources....");
            try
            {
                // Both events start unsignaled and each is set once, by its copy thread.
                ManualResetEvent copy32Event = new ManualResetEvent(false);
                ManualResetEvent copy64Event = new ManualResetEvent(false);

                Thread copy32Thread = new Thread(() =>
                {
                    Copy32();
                    // Copy32 catches its own exceptions, so this Set is reached even when copies
                    // fail, and registration then runs against whatever files are present.
                    copy32Event.Set();
                });

                copy32Thread.Start();

                Thread copy64Thread = new Thread(() =>
                {
                    Copy64();
                    copy64Event.Set();
                });

                copy64Thread.Start();

                Thread reg32Thread = new Thread(() =>
                {
                    copy32Event.WaitOne(); // Wait for Copy32 to finish
                    Register32();
                });
                reg32Thread.Start();

                Thread reg64Thread = new Thread(() =>
                {
                    copy64Event.WaitOne(); // Wait for Copy64 to finish
                    Register64();
                });
                reg64Thread.Start();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message.ToString());
            }
            Console.ReadKey();
        }

        private static void ExecuteCommand(string command)
        {
            int exitCode;
            // The /c switch makes cmd run the command and exit, and cmd expands the %windir% in
            // the command text.
            ProcessStartInfo processInfo = new ProcessStartInfo("cmd.exe", "/c " + command);
            processInfo.CreateNoWindow = true;
            processInfo.UseShellExecute = false;
            processInfo.RedirectStandardError = true;
            processInfo.RedirectStandardOutput = true;
            using (Process process = Process.Start(processInfo))
            {
                // Blocks until the command ends, so the calls in each Register method run one
                // after another.
                process.WaitForExit();
                string output = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                exitCode = process.ExitCode;
                process.Close();
            }

        }

        /// <summary>
        /// Runs on its own thread once copy32Event is set.
        /// </summary>
        private static void Register32()
        {
            ExecuteCommand(@"regsvr32  %windir%\System32\zkemkeeper.dll");
            ExecuteCommand(@"regsvr32  %windir%\SysWOW64\zkemkeeper.dll");
            ExecuteCommand(@"regsvr32  %windir%\SysWOW64\HCNetSDK.dll");
            Console.WriteLine("resources registered in SysWow64");
        }

        private static void Register64()
        {
            ExecuteCommand(@"regsvr32  %windir%\System32\zkemkeeper.dll");
            ExecuteCommand(@"regsvr32  %windir%\System32\HCNetSDK.dll");
            Console.WriteLine("resources registered in System32");
        }

        private static void Copy32()
        {
            try
            {
                foreach (string dll in dllNames)
                {
                    try
                    {
                        if (!System.IO.File.Exists(sysWow + dll))
                        {
                            // A failing copy is reported and the loop goes on with the next file.
                            System.IO.File.Copy(installationDirectory + dll32 + dll, sysWow + dll);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message.ToString());
                    }
                }
                // Unlike the loop above, a failed copy here has no per-file catch, so it jumps to
                // the outer catch and ends the method.
                foreach (string dll in dllHVNames)
                {
                    if (!System.IO.File.Exists(sysWow + dll))
                    {
                        System.IO.File.Copy(installationDirectory + dllHV32 + dll, sysWow + dll);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Copies only the dllNames list, from the 64 subfolder into System32, with each failing
        /// file reported and skipped.
        /// </summary>
        private static void Copy64()
        {
            foreach (string dll in dllNames)
            {
                try
                {
                    if (!System.IO.File.Exists(system32 + dll))
                    {
                        // File.Copy here does not overwrite, so the Exists check keeps an already
                        // present file from raising an exception.
                        System.IO.File.Copy(installationDirectory + dll64 + dll, system32 + dll);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message.ToString());
                }
            }
        }

    }
}
