using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Job 1: InstallFonts run as a user runs it, from its own folder, with the FontReg stand-in beside it.
    /// </summary>
    public class InstallFontsTests
    {
        static string Run(string folder, string home)
        {
            var info = new ProcessStartInfo("mono", "InstallFonts.exe")
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            info.EnvironmentVariables["HOME"] = home;
            using (Process p = Process.Start(info))
            {
                p.StandardInput.Close();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        static string NewFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "installfonts-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        [Fact]
        public void InstallsTheFontsOfItsFolderThroughFontReg()
        {
            string app = NewFolder(), home = NewFolder();
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            File.Copy(Path.Combine(bin, "InstallFonts.exe"), Path.Combine(app, "InstallFonts.exe"));
            File.Copy(Path.Combine(bin, "FontReg.exe"), Path.Combine(app, "FontReg.exe"));
            Process.Start("chmod", "+x \"" + Path.Combine(app, "FontReg.exe") + "\"").WaitForExit();
            File.WriteAllText(Path.Combine(app, "Sample.ttf"), "font data");

            string output = Run(app, home);

            Assert.Contains("FontReg.exe found.", output);
            Assert.Contains("Fonts successfully installed.", output);
            // FontReg runs on after InstallFonts exits.
            string installed = Path.Combine(home, ".fonts", "Sample.ttf");
            for (int i = 0; i < 300 && !File.Exists(installed); i++)
                Thread.Sleep(100);
            Assert.Equal("font data", File.ReadAllText(installed));
        }

        [Fact]
        public void ReportsAMissingFontReg()
        {
            string app = NewFolder();
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InstallFonts.exe"), Path.Combine(app, "InstallFonts.exe"));

            Assert.Contains("FontReg.exe not found.", Run(app, NewFolder()));
        }
    }
}
