/*
 * Finds installer assemblies under an install directory and runs each one through the framework's
 * InstallUtil.exe to install or uninstall it. The constructor works out the IDE tools directory
 * and the version, then collects the installer paths. Run copies each installer into a new temp
 * folder under a name carrying the version, builds the InstallUtil command line and runs the
 * process while pumping UI messages. It then copies InstallUtil's log into the logger and deletes
 * the temp folder. RunTool passes the exit code to RunInstaller through the shared lastExitCode
 * field, so runs must not overlap.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Reflection;

namespace DevExpress.ZenmeRix.VersionTool
{
    public class ZenmeRixVersionInfo
    {
        /// <summary>
        /// Searched for in InstallDir and all its subfolders; every match is treated as an
        /// installer assembly and handed to InstallUtil.
        /// </summary>
        const string StrInstallerPattern = "DevExpress.ZenmeRix.Installer.*.dll";
        const string StrCore = "DevExpress.CodeRush.Core.dll";
        const string StrInstallUtilexe = "InstallUtil.exe";
        const string StrLogFileArg = "LogFile";
        const string StrInstallDirArg = "InstallDir";
        const string StrVersionArg = "Version";
        const string StrRunningFormat = "Running: {0}";
        const string StrFinished = "Finished.";        
        
        const string StrNoProductInstallresFound = "No product installres found!";
        const string StrCantFindInstallUtil = "Can't find InstallUtil!";
        
        const string StrLogExt = ".log";
        const string StrDllVersionFormat = "{0}-{1}.dll";

        string[] installers;
        string installDir;
        string ideToolsDir;
        string version;
        /// <summary>
        /// Checked only by Uninstall; Install runs whatever this value is.
        /// </summary>
        bool isActive;
        /// <summary>
        /// Set by RunTool after each process exits and read by RunInstaller straight afterwards.
        /// </summary>
        int lastExitCode;
        
        public ZenmeRixVersionInfo(string installDir) : this(installDir, false)
        {
        }
        
        public ZenmeRixVersionInfo(string installDir, bool isActive) : this(installDir, isActive, string.Empty)
        {
        }
        
        /// <summary>
        /// installDir must be set first, because the tools directory, the version lookup and the
        /// installer search all read it. A null or empty version falls back to the core assembly's
        /// version, which is empty when that dll is not found.
        /// </summary>
        public ZenmeRixVersionInfo(string installDir, bool isActive, string version)
        {
            this.isActive = isActive;
            this.installDir = installDir;
            this.ideToolsDir = GetIdeToolsDir();
            if (string.IsNullOrEmpty(version))
                this.version = GetVersion();
            else
                this.version = version;
            this.installers = GetInstallers();
        }
        string GetIdeToolsDir()
        {
            // Trailing separators are trimmed so that each GetDirectoryName call removes one real
            // folder: "C:\A\B\C\D\" becomes "C:\A\B\C\D", and three steps give "C:\A". A path with
            // fewer parent levels ends up as null.
            return Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(installDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar))));
        }
        static string[] FindFiles(string path, string pattern)
        {
            // Includes subfolders; Directory.GetFiles throws if the path does not exist instead of
            // returning an empty array.
            return Directory.GetFiles(path, pattern, SearchOption.AllDirectories);
        }
        static string FindFile(string path, string pattern)
        {
            // Returns the first match in the order GetFiles gives, or null when nothing matches.
            string[] files = FindFiles(path, pattern);
            if(files == null || files.Length == 0)
                return null;
            return files[0];
        }
        string GetVersion()
        {
            string core = FindFile(InstallDir, StrCore);
            if (string.IsNullOrEmpty(core) || !File.Exists(core))
                return string.Empty;
            // Reads the version from the assembly's metadata; a file that is not a valid assembly
            // makes this throw.
            return AssemblyName.GetAssemblyName(core).Version.ToString();
        }
        string[] GetInstallers()
        {
            return FindFiles(InstallDir, StrInstallerPattern);
        }
        string GetArg(object value)
        {
            // Used for the positional installer path, which is wrapped in double quotes.
            return string.Format("\"{0}\"", value);
        }
        string GetArg(string name, object value)
        {
            // A null value gives a bare switch such as "/u"; any other value gives
            // "/Name=\"value\"".
            if(value == null)
                return string.Format("/{0}", name);
            return string.Format("/{0}=\"{1}\"", name, value);
        }
        /// <summary>
        /// Each call adds a leading space, so the finished argument string starts with a space.
        /// </summary>
        void AppendArg(ref string args, string name, object value)
        {
            args += " " + GetArg(name, value);
        }        
        void AppendArg(ref string args, object value)
        {
            args += " " + GetArg(value);
        }
        string GetLogFile(string path)
        {
            // The log sits beside the file with its extension replaced, e.g. "T\X-1.2.dll" becomes
            // "T\X-1.2.log".
            return Path.ChangeExtension(path, StrLogExt);
        }
        /// <summary>
        /// For uninstall this builds, e.g., ` /u /LogFile="T\X-1.2.log" /InstallDir="C:\A"
        /// /Version="1.2" "T\X-1.2.dll"`, with /u before the named options. It returns empty when
        /// the file is missing or no version is known, and Run then skips that installer.
        /// </summary>
        internal string GetInstallUtilArgs(string path, ZenmeRixVersionState state)
        {
            string args = string.Empty;
            if (state == ZenmeRixVersionState.Uninstalled)
                AppendArg(ref args, "u", null);
            // Returning here throws away the "/u" already added, so callers get either a full
            // command line or nothing.
            if (!File.Exists(path) || string.IsNullOrEmpty(Version))
                return string.Empty;
            AppendArg(ref args, StrLogFileArg, GetLogFile(path));
            AppendArg(ref args, StrInstallDirArg, IdeToolsDir);
            AppendArg(ref args, StrVersionArg, Version);
            AppendArg(ref args, path);
            return args;
        }
        /// <summary>
        /// Each call makes a new, randomly named folder under the system temp path, so two copies
        /// never collide. Any exception gives an empty string, which Run skips without logging.
        /// </summary>
        internal string PrepareInstaller(string path)
        {
            try
            {
                string temp = Path.GetTempPath();
                string tempDir = "DX_INST" + Path.GetRandomFileName();
                string fileName = Path.GetFileNameWithoutExtension(path);
                string newFileName = string.Format(StrDllVersionFormat, fileName, version);
                string fullTempDir = Path.Combine(temp, tempDir);
                if (!Directory.Exists(fullTempDir))
                    Directory.CreateDirectory(fullTempDir);
                string installer = Path.Combine(fullTempDir, newFileName);
                if (!File.Exists(installer))
                    File.Copy(path, installer);
                return installer;
            }
            catch 
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Deletes the copy, its log and then its whole folder recursively, so the path must be a
        /// temp copy made by PrepareInstaller and never an original installer. A null or empty path
        /// does nothing, and errors are logged rather than rethrown.
        /// </summary>
        void CleanUpInstaller(ILogger logger, string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path))
                    return;
                if (File.Exists(path))
                    File.Delete(path);
                string logFile = GetLogFile(path);
                if (File.Exists(logFile))
                    File.Delete(logFile);
                string dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
            catch (Exception e)
            {
                logger.LogException(e);
            }            
        }
        internal string GetInstallUtilPath()
        {
            // Searches the runtime folder (the one holding the assembly that defines Int32) and
            // its subfolders.
            return FindFile(Path.GetDirectoryName(typeof(Int32).Assembly.Location), StrInstallUtilexe);
        }
        /// <summary>
        /// Blocks until the process exits, checking every 40 ms and calling Application.DoEvents
        /// between checks so the UI keeps handling messages.
        /// </summary>
        internal void RunTool(string path, string args)
        {
            Log.Write(string.Format("Starting process {0} with arguments {1}", path, args));
            ProcessStartInfo startInfo = new ProcessStartInfo(path, args);
            startInfo.CreateNoWindow = true;
            startInfo.UseShellExecute = true;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            using (Process process = new Process())
            {
                process.StartInfo = startInfo;
                process.OutputDataReceived += new DataReceivedEventHandler(p_OutputDataReceived);
                process.ErrorDataReceived += new DataReceivedEventHandler(p_ErrorDataReceived);
                process.Start();
                while (!process.WaitForExit(40))
                    Application.DoEvents();
                process.OutputDataReceived -= new DataReceivedEventHandler(p_OutputDataReceived);
                process.ErrorDataReceived -= new DataReceivedEventHandler(p_ErrorDataReceived);
                // Read only after WaitForExit has returned true, when the exit code is available.
                lastExitCode = process.ExitCode;
            }
        }
        void p_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e != null)
                Log.Write(e.Data);
        }
        void p_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e != null)
                Log.Write(e.Data);
        }
        /// <summary>
        /// Returns false on a non-zero exit code or an exception; either way the finally block
        /// still copies InstallUtil's log text into the logger and writes the finished line.
        /// </summary>
        bool RunInstaller(ILogger logger, string installUtilPath, string args, string logFile)
        {
            logger.LogLine(args);
            try
            {
                RunTool(installUtilPath, args);
                if (lastExitCode != 0)
                    return false;
            }
            catch (Exception e)
            {
                logger.LogException(e);
                return false;
            }
            finally
            {
                if (File.Exists(logFile))
                {
                    string data = File.ReadAllText(logFile);
                    logger.Log(data);
                }
                logger.LogLine(StrFinished);
            }
            return true;
        }
        void DeleteLogFile(ILogger logger, string logFile)
        {
            try
            {
                if (File.Exists(logFile))
                    File.Delete(logFile);
            }
            catch (Exception e)
            {
                logger.LogException(e);
            }
        }
        public bool Install(ILogger logger, IProgress progress)
        {
            return Run(logger, progress, ZenmeRixVersionState.Installed);
        }
        public bool Uninstall(ILogger logger, IProgress progress)
        {
            // An inactive version returns false at once without touching any installer.
            if (!isActive)
                return false;
            return Run(logger, progress, ZenmeRixVersionState.Uninstalled);
        }
        /// <summary>
        /// Installers are handled one at a time; a failure sets the result to false but the loop
        /// goes on. Installers skipped because of an empty copy or empty arguments do not change
        /// the result or move the progress bar, so the bar can stop short of its maximum.
        /// </summary>
        public bool Run(ILogger logger, IProgress progress, ZenmeRixVersionState state)
        {
            string[] installers = Installers;
            if (installers == null || installers.Length == 0)
            {
                logger.LogLine(StrNoProductInstallresFound);
                return false;
            }
            string installUtilPath = GetInstallUtilPath();
            if (string.IsNullOrEmpty(installUtilPath))
            {
                logger.LogLine(StrCantFindInstallUtil);
                return false;
            }

            int installerCount = installers.Length;
            progress.SetStep(1);
            progress.SetMinimum(0);
            progress.SetMaximum(installerCount);
            bool result = true;
            for (int i = 0; i < installerCount; i++)
            {
                string installer = null;
                try
                {
                    installer = PrepareInstaller(installers[i]);
                    if (string.IsNullOrEmpty(installer))
                        continue;
                    string args = GetInstallUtilArgs(installer, state);
                    if (string.IsNullOrEmpty(args))
                        continue;
                    string logFile = GetLogFile(installer);
                    // Any old log is removed first, so the text copied into the logger afterwards
                    // comes only from this run.
                    DeleteLogFile(logger, logFile);
                    if (!RunInstaller(logger, installUtilPath, args, logFile))
                        result = false;
                    progress.Step();
                }
                catch (Exception e) 
                {
                    logger.LogException(e);
                    result = false;
                }
                finally
                {
                    // This runs even after continue, so a copy that got empty arguments is still
                    // deleted; a null installer means there is nothing to clean.
                    CleanUpInstaller(logger, installer);
                }
            }
            return result;
        }
        /// <summary>
        /// The array found at construction time; it is never refreshed.
        /// </summary>
        public string[] Installers
        {
            get { return installers; }
        }
        public string InstallDir
        {
            get { return installDir; }
        }
        public string IdeToolsDir
        {
            get { return ideToolsDir; }
        }
        public string Version
        {
            get { return version; }
        }
        public bool IsActive
        {
            get { return isActive; }
        }
    }
}
