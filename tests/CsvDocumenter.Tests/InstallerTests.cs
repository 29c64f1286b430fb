/*
 * Drives both setup installer classes as an install host would, through an InstallContext whose
 * dir parameter names the folder of setup programs. Install must pass with the stub programs and
 * turn a program's nonzero exit into an InstallException. Uninstall must remove each tool's
 * settings folder under the common application data folder but keep their shared parent.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using Xunit;

namespace CsvDocumenter.Tests
{
    public class InstallerTests
    {
        /// <summary>
        /// Resolved five levels above the test output and ending in a slash, like the folder built
        /// in the failure test, whose program files are named dir + name.
        /// </summary>
        static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs")) + "/";
        static readonly string Common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        /// <summary>
        /// Builds installer T with a fresh context, so each call works on its own parameters.
        /// </summary>
        static T Hosted<T>(string dir) where T : Installer, new()
        {
            // Mono's InstallContext does not parse "/dir=...", so the parameter is set as
            // installutil on .NET Framework would set it.
            var context = new InstallContext();
            context.Parameters["dir"] = dir;
            return new T { Context = context };
        }

        [Fact]
        public void Install_runs_the_setup_programs()
        {
            Hosted<CsvDocumenterInstallerClass.ExternalSetupInstaller>(Stubs).Install(new Hashtable());
            Hosted<MenuCreaterInstallerClass.MenuCreaterSetupInstaller>(Stubs).Install(new Hashtable());
        }

        [Fact]
        public void Install_fails_with_the_exit_code_when_setup_fails()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
            Directory.CreateDirectory(dir);
            foreach (string name in new[] { "CsvDocumenterInstall.exe", "MenuCreaterInstall.exe" })
            {
                // Shell scripts under the setup program names that exit with code 3; chmod makes
                // them runnable.
                File.WriteAllText(dir + name, "#!/bin/sh\nexit 3\n");
                System.Diagnostics.Process.Start("chmod", "+x " + dir + name).WaitForExit();
            }
            var e1 = Assert.Throws<InstallException>(() => Hosted<CsvDocumenterInstallerClass.ExternalSetupInstaller>(dir).Install(new Hashtable()));
            var e2 = Assert.Throws<InstallException>(() => Hosted<MenuCreaterInstallerClass.MenuCreaterSetupInstaller>(dir).Install(new Hashtable()));
            // The message ends with the exit code as two digits, 3 giving "03".
            Assert.EndsWith("03", e1.Message);
            Assert.EndsWith("03", e2.Message);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Uninstall_removes_the_settings()
        {
            string csvDir = Path.Combine(Common, "alvodor", "CsvDocumenter");
            string menuDir = Path.Combine(Common, "alvodor", "MenuCreater", "settings");
            // Remembers whether the shared parent existed, so cleanup deletes it only if this test
            // made it.
            bool hadAlvodor = Directory.Exists(Path.Combine(Common, "alvodor"));
            Directory.CreateDirectory(Path.Combine(csvDir, "settings"));
            File.WriteAllText(Path.Combine(csvDir, "settings", "CsvDocumenterSettings.xml"), "<x/>");
            Directory.CreateDirectory(menuDir);
            File.WriteAllText(Path.Combine(menuDir, "MenuCreaterSettings.xml"), "<x/>");

            // Uninstall is called with null saved state.
            Hosted<CsvDocumenterInstallerClass.ExternalSetupInstaller>(Stubs).Uninstall(null);
            Hosted<MenuCreaterInstallerClass.MenuCreaterSetupInstaller>(Stubs).Uninstall(null);

            Assert.False(Directory.Exists(csvDir));
            // For the second tool the whole folder above settings goes, not just settings.
            Assert.False(Directory.Exists(Path.Combine(Common, "alvodor", "MenuCreater")));
            // The shared parent survives even when both tool folders are gone.
            Assert.True(Directory.Exists(Path.Combine(Common, "alvodor")));
            if (!hadAlvodor) Directory.Delete(Path.Combine(Common, "alvodor"), true);
        }
    }
}
