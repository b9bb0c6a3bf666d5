/*
 * Command-line entry point that takes an option and an assembly path, appends .dll when it is
 * missing, checks that the file exists and then installs it into or removes it from the global
 * assembly cache through AssemblyCache. Every failure prints a message and returns -1, and success
 * returns 0.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace FenteVik
{
    static class Program
    {
        const string STR_ArgMessage = "Specify assembly and GAC option (/i to install or /u to uninstall";
        static void ShowUsage() {
            Console.WriteLine(STR_ArgMessage);
        }
        /// <summary>
        /// The suffix test ignores case, so "Lib.DLL" is kept while "Lib" becomes "Lib.dll".
        /// </summary>
        static string AddDllExtensionIfNeeded(string path) {
            string pathLowered = path.ToLower();
            if(pathLowered.EndsWith(".dll")) return path;
            return path + ".dll";
        }
        /// <summary>
        /// Runs the main thread in a single-threaded apartment for the COM calls made through
        /// AssemblyCache.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // Any arguments beyond the second are ignored.
            if (args.Length < 2) {
                ShowUsage();
                return -1;
            }
            string option = args[0];
            if (String.IsNullOrEmpty(option)) {
                ShowUsage();
                return -1;
            }
            string fileName = args[1];
            if (String.IsNullOrEmpty(fileName)) {
                ShowUsage();
                return -1;
            }
            fileName = AddDllExtensionIfNeeded(fileName);
            // The file is checked before the option, so an unknown option with a missing file
            // reports the missing file.
            if(!File.Exists(fileName)) {
                Console.WriteLine("File {0} not found!", fileName);
                return -1;
            }
            // Options are matched exactly and with case, so "/I" falls through to the usage
            // message.
            if(option == "/i") {
                if(!AssemblyCache.InstallAssembly(fileName)) {
                    Console.WriteLine("Can't install {0}!", fileName);
                    return -1;
                }
                Console.WriteLine("{0} installed!", fileName);
            }
            else if(option == "/u") {
                // Removal targets the full identity read from the file, not every version of the
                // assembly.
                if (!AssemblyCache.UnInstallAssembly(fileName)) {
                    Console.WriteLine("Can't uninstall {0}!", fileName);
                    return -1;
                }
                Console.WriteLine("{0} uninstalled!", fileName);
            }
            else {
                ShowUsage();
                return -1;
            }
            return 0;
        }

    }
}
