/*
 * Runs the built CsvDocumenter.exe under mono as a child process and checks that it exits with
 * code 9 and prints a licence message. It does this twice: once with no settings file, then with a
 * settings file whose key the program rejects. The test creates the settings folder itself and
 * removes it when done.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace CsvDocumenter.Tests
{
    /// <summary>The start as a user makes it: mono CsvDocumenter.exe definition, refused by the licence check.</summary>
    public class StartTests
    {
        static readonly string SettingsDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "rdsoftware", "CsvDocumenter", "settings");

        static (int exit, string output) Start(params string[] args)
        {
            // The exe path is quoted so a base directory with spaces stays one argument, but the
            // args are joined unquoted.
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CsvDocumenter.exe") + "\" " + string.Join(" ", args))
            {
                UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = Path.GetTempPath()
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(info))
            {
                // Output is read to the end before WaitForExit, so a full redirected pipe cannot
                // stall the child.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return (p.ExitCode, output);
            }
        }

        [Fact]
        public void Start_is_refused_without_and_with_a_malformed_licence()
        {
            string settings = Path.Combine(SettingsDir, "CsvDocumenterSettings.xml");
            // A settings file already on the machine would be overwritten and then deleted, so the
            // test stops here instead.
            Assert.False(File.Exists(settings), "a settings file is installed on this machine");
            var none = Start("definition.xml");
            Assert.Equal(9, none.exit);
            Assert.Contains("No licence was found.", none.output);

            Directory.CreateDirectory(SettingsDir);
            try
            {
                File.WriteAllText(settings, "<CsvDocumenter><CsvDocumenterSettings><Key>csd-1234</Key><logWrite>Error</logWrite><lang>en</lang></CsvDocumenterSettings></CsvDocumenter>");
                var malformed = Start("definition.xml");
                Assert.Equal(9, malformed.exit);
                Assert.Contains("The licence key is not valid.", malformed.output);
            }
            finally
            {
                // Two levels up from SettingsDir is the rdsoftware folder, which is deleted
                // recursively with everything under it.
                Directory.Delete(Path.Combine(SettingsDir, "..", ".."), true);
            }
        }
    }
}
