using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// InstallFonts run as a user runs it, from its own folder, with the FontReg stand-in beside it.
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

        // A folder holding InstallFonts, the FontReg stand-in and one font file.
        static string FolderWithAFont()
        {
            string app = NewFolder();
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            File.Copy(Path.Combine(bin, "InstallFonts.exe"), Path.Combine(app, "InstallFonts.exe"));
            File.Copy(Path.Combine(bin, "FontReg.exe"), Path.Combine(app, "FontReg.exe"));
            Process.Start("chmod", "+x \"" + Path.Combine(app, "FontReg.exe") + "\"").WaitForExit();
            File.WriteAllText(Path.Combine(app, "Sample.ttf"), "font data");
            return app;
        }

        [Fact]
        public void InstallsTheFontsOfItsFolderThroughFontReg()
        {
            string home = NewFolder();

            string output = Run(FolderWithAFont(), home);

            Assert.Contains("FontReg.exe found.", output);
            Assert.Contains("Fonts successfully installed.", output);
            // InstallFonts waits for FontReg before it reports.
            Assert.Equal("font data", File.ReadAllText(Path.Combine(home, ".fonts", "Sample.ttf")));
        }

        [Fact]
        public void ReportsAFailureWhenFontRegFails()
        {
            // A home that is a file leaves FontReg no fonts folder to copy into, so it exits with an error.
            string home = Path.GetTempFileName();

            string output = Run(FolderWithAFont(), home);

            Assert.Contains("Font installation failed.", output);
            Assert.DoesNotContain("Fonts successfully installed.", output);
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
