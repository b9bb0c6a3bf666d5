using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace CodeRushWelcome
{
    class Program
    {
        static Guid? GetAlgoId()
        {
            try
            {
                Guid id = Guid.NewGuid();
                const string AlgoIdRegistryPath = @"Licenses\5FCB5B35-D11E-4374-AD58-19A608D8228C";
                var regKey = Registry.ClassesRoot.OpenSubKey(AlgoIdRegistryPath);
                if (regKey == null)
                {
                    regKey = Registry.ClassesRoot.CreateSubKey(AlgoIdRegistryPath);
                    regKey.SetValue("", id.ToString());
                }
                else
                {
                    id = new Guid(regKey.GetValue("") as string);
                }
                return id;
            }                
            catch
            {
                return null;
            }
        }

        static void WriteAlgoId()
        {
            try
            {
                var id = GetAlgoId();
                if (!id.HasValue)
                {
                    Console.WriteLine("no id");
                    return;
                }
                Console.WriteLine("id: " + id.ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Debug.WriteLine(ex.Message);
            }
        }

        static void WriteTrialSendInfo()
        {
            try
            {
                var regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DevExpress", true);
                if (regKey != null)
                {
                    regKey.SetValue("TrialSendInfo", "1");
                    regKey.Close();
                }
                else
                {
                    regKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\DevExpress");
                    regKey.SetValue("TrialSendInfo", "1");
                    regKey.Close();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Debug.WriteLine(ex.Message);
            }
        }

        static void RunProcess(string path, string args, string verb, ProcessWindowStyle windowStyle, bool waitForExit = false)
        {
            try
            {
                using (Process proc = new Process())
                {
                    proc.StartInfo.FileName = path;
                    proc.StartInfo.Arguments = args;
                    proc.StartInfo.Verb = verb;
                    proc.StartInfo.WindowStyle = windowStyle;
                    proc.Start();
                    if (waitForExit) proc.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Debug.WriteLine(ex.Message);
            }
        }

        static string GetWelcomeToolPath(string toolName)
        {
            string welcomeToolPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            welcomeToolPath = Path.Combine(welcomeToolPath, "Trial", toolName);
            return welcomeToolPath;
        }

        static void RunReader(string[] args)
        {
            string workOnInstallCmdArg = args.FirstOrDefault(arg => arg.StartsWith("/v:"));
            if (workOnInstallCmdArg == null) return;
            string CRVersion = workOnInstallCmdArg.Replace("/v:", "");
            string installUtilToolPath = GetWelcomeToolPath("InstallUtil.exe");
            RunProcess(installUtilToolPath, workOnInstallCmdArg, "Open", ProcessWindowStyle.Hidden, true);
        }

        static void RunRegister(string[] args)
        {
            string registerToolPath = GetWelcomeToolPath("DevExpressCodeRushRegistration.exe");
            RunProcess(registerToolPath, "/Register", "Open", ProcessWindowStyle.Normal, true);
        }

        static void Main(string[] args)
        {
            try
            {
                Console.WriteLine("start");

                var cmdArgs = new System.Collections.Generic.HashSet<string>(args);
#if DEBUG
                if (cmdArgs.Contains("/d"))
                {
                    Console.WriteLine("debug");
                    Console.WriteLine("waiting for debugger");
                    while (true) { if (Debugger.IsAttached) break; }
                    Console.WriteLine("debugger attached");
                    Debugger.Break();
                }
#endif                
                WriteAlgoId();
                if (cmdArgs.Contains("/t"))
                {
                    Console.WriteLine("reader");
                    RunReader(args);
                    Console.WriteLine("reader done");
                }
                if (cmdArgs.Contains("/r"))
                {
                    Console.WriteLine("register");
                    RunRegister(args);
                    Console.WriteLine("register done");
                }
                if (cmdArgs.Contains("/tsi"))
                {
                    Console.WriteLine("send info");
                    WriteTrialSendInfo();
                    Console.WriteLine("send info done");
                }

                Console.WriteLine("exit");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Debug.WriteLine(ex.Message);
            }
        }
    }
}
