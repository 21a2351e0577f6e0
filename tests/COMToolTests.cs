/*
 * Runs two built console tools end to end against a fake Windows directory tree under a random
 * temp folder, then checks the files and the registered.txt record that the run leaves in that
 * tree. Each tool's file list is read from its own private static dllNames field by reflection, so
 * the tests follow the tool's list rather than a copy of it. The constructor builds the tree and
 * Dispose deletes it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Xunit;

namespace OracleDataImport.Tests
{
    // Runs the built tools as the README does, with windir at a folder of the test's own and the
    // cmd.exe stand-in of stubs/ first on PATH.
    public class COMToolTests : IDisposable
    {
        /// <summary>
        /// The tool executables are taken from this folder, next to the test assembly.
        /// </summary>
        static string testFolder = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// A fresh random folder per test, since xUnit creates a new instance for each test.
        /// </summary>
        string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        string app;
        string windir;

        public COMToolTests()
        {
            app = Path.Combine(root, "app");
            windir = Path.Combine(root, "win");
            Directory.CreateDirectory(app);
            Directory.CreateDirectory(Path.Combine(windir, "System32"));
            Directory.CreateDirectory(Path.Combine(windir, "SysWOW64"));
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        static string[] ListOf(string exe, string field)
        {
            // Looks up the type named after the file without its extension plus ".Program", e.g.
            // COMRegister.exe gives COMRegister.Program; a missing type or field makes this throw.
            Type program = Assembly.LoadFrom(Path.Combine(testFolder, exe)).GetType(Path.GetFileNameWithoutExtension(exe) + ".Program");
            return (string[])program.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        string Run(string exe)
        {
            File.Copy(Path.Combine(testFolder, exe), Path.Combine(app, exe));
            string stubs = testFolder;
            // Walks up the parent folders until one holds a stubs directory; TrimEnd drops a
            // trailing slash so GetDirectoryName returns the parent rather than the same folder.
            while (!Directory.Exists(Path.Combine(stubs, "stubs")))
                stubs = Path.GetDirectoryName(stubs.TrimEnd('/'));

            ProcessStartInfo info = new ProcessStartInfo("mono", Path.Combine(app, exe));
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["windir"] = windir;
            // The stubs directory comes first, joined with a colon, so its commands are found
            // before the system ones.
            info.EnvironmentVariables["PATH"] = Path.Combine(stubs, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH");
            using (Process process = Process.Start(info))
            {
                // Closing input at once means any read by the tool gets end of stream instead of
                // blocking the test.
                process.StandardInput.Close();
                // All output is read before WaitForExit, so a full pipe buffer cannot stall the
                // child process.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        string[] Registered()
        {
            string list = Path.Combine(windir, "registered.txt");
            return File.Exists(list) ? File.ReadAllLines(list) : new string[0];
        }

        [Fact]
        public void COMRegisterCopiesEachListedFileOnceAndRegistersZkemkeeperInBothFolders()
        {
            string[] dllNames = ListOf("COMRegister.exe", "dllNames");
            foreach (string dll in dllNames)
            {
                Write(Path.Combine(app, "Protocol", "32", "sdk", dll), "32 " + dll);
                Write(Path.Combine(app, "Protocol", "64", "sdk", dll), "64 " + dll);
            }
            Write(Path.Combine(app, "HCNetSDK", "HCNetSDK.dll"), "HCNetSDK");
            // Seeds System32 with comms.dll so the test can check that the tool leaves a file
            // already present there untouched.
            Write(Path.Combine(windir, "System32", "comms.dll"), "already there");

            string output = Run("COMRegister.exe");

            Assert.Contains("resources registered in SysWow64", output);
            Assert.Contains("resources registered in System32", output);
            foreach (string dll in dllNames)
            {
                Assert.Equal("32 " + dll, File.ReadAllText(Path.Combine(windir, "SysWOW64", dll)));
                Assert.Equal(dll == "comms.dll" ? "already there" : "64 " + dll, File.ReadAllText(Path.Combine(windir, "System32", dll)));
            }
            Assert.Equal("HCNetSDK", File.ReadAllText(Path.Combine(windir, "SysWOW64", "HCNetSDK.dll")));
            string[] registered = Registered();
            Array.Sort(registered, StringComparer.Ordinal);
            // Sorted ordinally so the order of registration does not matter; exactly three entries
            // are expected.
            Assert.Equal(new[] { Path.Combine(windir, "SysWOW64", "HCNetSDK.dll"), Path.Combine(windir, "SysWOW64", "zkemkeeper.dll"), Path.Combine(windir, "System32", "zkemkeeper.dll") }, registered);
        }

        [Fact]
        public void COMUnregisterUnregistersZkemkeeperAndDeletesEachListedFileFromBothFolders()
        {
            string[] dllNames = ListOf("COMUnregister.exe", "dllNames");
            foreach (string dll in dllNames)
            {
                Write(Path.Combine(windir, "SysWOW64", dll), dll);
                Write(Path.Combine(windir, "System32", dll), dll);
            }
            // Seeds the registration record so the test can check that the tool clears it.
            File.WriteAllLines(Path.Combine(windir, "registered.txt"), new[] { Path.Combine(windir, "System32", "zkemkeeper.dll"), Path.Combine(windir, "SysWOW64", "zkemkeeper.dll") });

            Run("COMUnregister.exe");

            Assert.Empty(Registered());
            foreach (string dll in dllNames)
            {
                Assert.False(File.Exists(Path.Combine(windir, "SysWOW64", dll)), dll);
                Assert.False(File.Exists(Path.Combine(windir, "System32", dll)), dll);
            }
        }
    }
}
