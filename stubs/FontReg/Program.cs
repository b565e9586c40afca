// Stand-in for FontReg.exe, a Windows tool that installs the font files of its current folder into
// the system fonts folder. The real tool can't be had here; this one does what InstallFonts asks of
// it ("/copy") with plain file copies.
using System;
using System.IO;
using System.Linq;

namespace FontReg
{
    class Program
    {
        static readonly string[] FontExtensions = { ".ttf", ".otf", ".ttc", ".fon" };

        static int Main(string[] args)
        {
            if (!args.Any(a => a.Equals("/copy", StringComparison.OrdinalIgnoreCase)))
            {
                Console.WriteLine("Usage: FontReg /copy");
                return 1;
            }

            string fonts = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
            Directory.CreateDirectory(fonts);
            foreach (string file in Directory.GetFiles(Environment.CurrentDirectory))
            {
                if (!FontExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
                    continue;
                File.Copy(file, Path.Combine(fonts, Path.GetFileName(file)), true);
                Console.WriteLine("Installed " + Path.GetFileName(file));
            }
            return 0;
        }
    }
}
