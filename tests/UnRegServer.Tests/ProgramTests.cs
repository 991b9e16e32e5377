/*
 * Tests the unregistering program end to end: Run builds a fresh temporary folder with the program
 * and copies of the DemoServer executable under chosen server names, starts it with an argument
 * and typed input, and returns everything it printed. The DemoServer copies print their own name
 * and arguments, then exit with the code and after the delay that each test sets through
 * environment variables. The tests then match that output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace RegServer.Tests
{
    public class ProgramTests
    {
        // Starts "./UnRegServer UnRegServer.exe argument" in a new folder holding DemoServer.exe under each name of servers.
        static string Run(string argument, string input, string exitCode, string delay, params string[] servers)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            File.Copy(Path.Combine(bin, "UnRegServer.exe"), Path.Combine(dir, "UnRegServer.exe"));
            // The executable running these tests is copied as UnRegServer and given
            // UnRegServer.exe as its first argument.
            File.Copy(Process.GetCurrentProcess().MainModule.FileName, Path.Combine(dir, "UnRegServer"));
            foreach (string server in servers)
            {
                File.Copy(Path.Combine(bin, "DemoServer.exe"), Path.Combine(dir, server));
            }

            ProcessStartInfo si = new ProcessStartInfo(Path.Combine(dir, "UnRegServer"), "UnRegServer.exe " + argument);
            si.WorkingDirectory = dir;
            si.UseShellExecute = false;
            si.RedirectStandardInput = true;
            si.RedirectStandardOutput = true;
            si.EnvironmentVariables["DEMOSERVER_EXITCODE"] = exitCode;
            si.EnvironmentVariables["DEMOSERVER_DELAY"] = delay;
            Process p = Process.Start(si);
            p.StandardInput.Write(input);
            // Closing input means any read past the typed text gets end of stream rather than
            // waiting.
            p.StandardInput.Close();
            // A 30 second cap keeps a hung run from stalling the test suite.
            if (!p.WaitForExit(30000))
            {
                p.Kill();
            }
            string output = p.StandardOutput.ReadToEnd();
            // The folder is removed after each run, so runs never see each other's files.
            Directory.Delete(dir, true);
            return output;
        }

        [Fact]
        public void OneServerIsUnregisteredWithoutAsking()
        {
            Assert.Matches("^Server .*\nUnregister the Server.\nDemoServer.exe /UnregServer\n$", Run("", "", "0", "0", "DemoServer.exe"));
        }

        [Fact]
        public void SeveralServersAskUntilAListedNumberIsTyped()
        {
            // With two servers listed, the empty line, "word" and "3" are each rejected, so four
            // prompts appear before "2" is taken.
            string output = Run("", "\nword\n3\n2\n", "0", "0", "A.exe", "B.exe");
            string chosen = Regex.Match(output, "^2  (.*)$", RegexOptions.Multiline).Groups[1].Value;
            Assert.Equal(4, Regex.Matches(output, "Enter the number of the server to unregister.").Count);
            Assert.Matches("\nUnregister the Server.\n" + chosen + " /UnregServer\n$", output);
        }

        [Fact]
        public void NameAsArgumentUnregistersOnlyThatServerWithoutPrompts()
        {
            // "b.EXE" matches B.exe without regard to case, and exit code 1 shows as 0x1.
            Assert.Matches("^Server .*\nUnregister the Server.\nB.exe /UnregServer\nServer execution .* error 0x1\n$", Run("b.EXE", "", "1", "0", "A.exe", "B.exe"));
        }

        [Fact]
        public void NoServerIsReported()
        {
            Assert.Matches("^No OPC server EXE found .*\nClick ENTER to exit\n$", Run("", "", "0", "0"));
            Assert.Matches("^No OPC server EXE found .*\n$", Run("C.exe", "", "0", "0", "A.exe"));
        }

        [Fact]
        public void NonZeroExitCodeIsReportedInHex()
        {
            // 42 in hex is 0x2A.
            Assert.Contains("failed with error 0x2A\nClick ENTER to continue\n", Run("", "", "42", "0", "A.exe"));
        }

        [Fact]
        public void ServerStillRunningAfterTenSecondsIsReported()
        {
            // The 11000 ms delay is over ten seconds but under Run's 30 second cap.
            Assert.Contains("Server still executing for server unregistration\n", Run("", "", "0", "11000", "A.exe"));
        }
    }
}
