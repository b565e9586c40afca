/*
 * Looks for FontReg.exe beside the executable, runs it elevated with the /copy argument, waits for
 * it to finish and reports success or failure.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace InstallFonts
{
    class Program
    {
        static void Main(string[] args)
        {
            InstallFonts();
            // Holds the console open until a key is pressed so the result message can be read.
            Console.ReadKey();
        }

        static void InstallFonts()
        {
            string cd = AppDomain.CurrentDomain.BaseDirectory;
            Console.WriteLine("Locating FontReg.exe in current directory...");

            // Looks for the file in the executable's base directory.
            if (File.Exists(cd + "FontReg.exe"))
            {
                Console.WriteLine("FontReg.exe found.");
                // The runas verb asks the shell to start the process elevated, which requires
                // UseShellExecute to be true.
                ProcessStartInfo info = new ProcessStartInfo
                {
                    FileName = "FontReg.exe",
                    Verb = "runas",
                    Arguments = "/copy",
                    UseShellExecute = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                };
                // Any exception thrown while starting the utility, or a non-zero exit code, is
                // reported as a failed installation.
                try
                {
                    Process fontReg = Process.Start(info);
                    // Blocks until the utility ends, because ExitCode is only available after
                    // exit.
                    fontReg.WaitForExit();
                    if (fontReg.ExitCode != 0)
                        throw new Exception("FontReg.exe exited with code " + fontReg.ExitCode + ".");
                    Console.WriteLine("Fonts successfully installed. Press any key to quit...");
                }
                catch
                {
                    Console.WriteLine("An error occured. Font installation failed. Press any key to quit...");
                }
            }
            else
            {
                Console.WriteLine("FontReg.exe not found. Press any key to quit...");
            }
        }
    }
}
