/*
 * Unregisters COM libraries with regsvr32 -u in the System32 and SysWOW64 folders, then deletes
 * listed library files from those folders. Main starts one thread per folder and returns without
 * joining them. Each thread runs its regsvr32 calls in turn, adds the path of any library that
 * failed to the shared bag, and then starts a deletion thread. That deletion thread skips any path
 * in the bag. The threads are foreground threads, so the process keeps running until they finish.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace COMUnregister
{
    class Program
    {
        static string installationDirectory = AppDomain.CurrentDomain.BaseDirectory;
        static string dll32 = @"Protocol\32\sdk\";
        static string dll64 = @"Protocol\64\sdk\";
        static string dllHV32 = @"HCNetSDK\";

        /// <summary>
        /// The folder path is built from windir so that its strings match the paths added to the
        /// bag exactly, since Contains compares whole strings.
        /// </summary>
        static string sysWow = Environment.GetEnvironmentVariable("windir") + @"\SysWOW64\";
        static string system32 = Environment.GetEnvironmentVariable("windir") + @"\System32\";

        /// <summary>
        /// Both deletion methods use this list. Only zkemkeeper.dll is ever added to the bag, so
        /// the other names are deleted whenever they exist.
        /// </summary>
        static string[] dllNames = { "zkemkeeper.dll", "commpro.dll", "comms.dll", "plcommpro.dll", "plcomms.dll", "plrscagent.dll", "plrscomm.dll", "pltcpcomm.dll", "rscagent.dll", "rscomm.dll", "tcpcomm.dll", "usbcomm.dll","zkemsdk.dll" };
        /// <summary>
        /// These names are added only to the System32 deletion, so HCNetSDK.dll is not deleted from
        /// SysWOW64.
        /// </summary>
        static string[] dllHVNames = { "HCNetSDK.dll" };
        // Libraries whose unregistration failed; they are not deleted.
        static ConcurrentBag<string> stillRegistered = new ConcurrentBag<string>();

        static void Main(string[] args)
        {
            System.Console.Title = "COM Un-Register";
            System.Console.WriteLine("Unregistering COM Components....");
            // This block only covers creating and starting the threads; it does not catch
            // exceptions thrown inside the thread methods.
            try
            {
                ThreadStart job = new ThreadStart(UnRegister64);
                Thread thread = new Thread(job);
                thread.Start();
                ThreadStart job2 = new ThreadStart(UnRegister32);
                Thread thread2 = new Thread(job2);
                thread2.Start();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message.ToString());
            }
            // These messages may print before any unregistration has finished, because the worker
            // threads run on their own.
            System.Console.WriteLine("Deleting COM Components....");


            System.Console.WriteLine("File copied to respective location\nRegistering resources....");
        }
        static int ExecuteCommand(string command)
        {
            int ExitCode;
            ProcessStartInfo ProcessInfo;
            Process process;

            // The command runs through cmd.exe /c so the shell expands %windir%. Callers treat a
            // nonzero cmd.exe exit code as a failed unregistration.
            ProcessInfo = new ProcessStartInfo("cmd.exe", "/c " + command);
            ProcessInfo.CreateNoWindow = true;
            ProcessInfo.UseShellExecute = false;
            // *** Redirect the output ***
            ProcessInfo.RedirectStandardError = true;
            ProcessInfo.RedirectStandardOutput = true;

            process = Process.Start(ProcessInfo);
            // The process is waited on before its redirected streams are read, so a child that
            // fills an output pipe buffer can stall it; the output is read but not used.
            process.WaitForExit();

            // *** Read the streams ***
            string output = process.StandardOutput.ReadToEnd();
            string error = process.StandardError.ReadToEnd();

            // ExitCode must be read before Close, because Close releases the process information
            // that it depends on.
            ExitCode = process.ExitCode;

            process.Close();
            return ExitCode;
        }
        static void UnRegister32()
        {
            if (ExecuteCommand(@"regsvr32 -u %windir%\SysWOW64\zkemkeeper.dll") != 0)
            {
                // The key is sysWow plus the file name, the same string that Delete32 builds. For
                // example, if this call fails, Delete32 skips SysWOW64\zkemkeeper.dll and still
                // deletes the other names that exist.
                stillRegistered.Add(sysWow + "zkemkeeper.dll");
            }
            System.Console.WriteLine("Unregistered resources in SysWow64");
            // Deletion starts only after regsvr32 has returned, and skips a library it failed to
            // unregister, so no file is removed while still registered.
            ThreadStart job = new ThreadStart(Delete32);
            Thread thread = new Thread(job);
            thread.Start();
        }
        static void UnRegister64()
        {
            ExecuteCommand(@"regsvr32 -u %windir%\System32\zkemkeeper.dll");
            if (ExecuteCommand(@"regsvr32 -u %windir%\System32\zkemkeeper.dll") != 0)
            {
                stillRegistered.Add(system32 + "zkemkeeper.dll");
            }
            // HCNetSDK is unregistered only here, which matches its deletion only from System32.
            if (ExecuteCommand(@"regsvr32 -u %windir%\System32\HCNetSDK.dll") != 0)
            {
                stillRegistered.Add(system32 + "HCNetSDK.dll");
            }
            System.Console.WriteLine("Unregistered resources in System32");
            ThreadStart job = new ThreadStart(Delete64);
            Thread thread = new Thread(job);
            thread.Start();
        }

        //delete the dll
        static void Delete32()
        {
            foreach (string fileToDelete in dllNames)
            {
                try
                {
                    // The existence check skips names already absent; a file that is locked or
                    // denied is reported and the loop goes on with the next name.
                    if (System.IO.File.Exists(sysWow + fileToDelete) && !stillRegistered.Contains(sysWow + fileToDelete))
                    {
                        System.IO.File.Delete(sysWow + fileToDelete);
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message.ToString());
                }
            }
        }
        static void Delete64()
        {
            // Concat adds HCNetSDK.dll to the 13 shared names, so this loop checks 14 files in
            // System32. As in Delete32, a failure on one file is printed and the loop moves on to
            // the next.
            foreach (string fileToDelete in dllNames.Concat(dllHVNames))
            {
                try
                {
                    if (System.IO.File.Exists(system32 + fileToDelete) && !stillRegistered.Contains(system32 + fileToDelete))
                    {
                        System.IO.File.Delete(system32 + fileToDelete);
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message.ToString());
                }
            }
        }
    }
}
