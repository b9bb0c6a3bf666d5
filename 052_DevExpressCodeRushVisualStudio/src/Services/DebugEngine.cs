/*
 * Starts an executable under the Visual Studio debugger, or attaches the debugger to a running
 * process, through IVsDebugger3.LaunchDebugTargets3. The StartDebug overloads fill in defaults and
 * funnel into the full overload. It builds a VsDebugTargetInfo3 with arguments, working folder, an
 * environment block and a startup-info structure in COM memory. AttachToProcess builds a target
 * for a running process, passing a single engine GUID in COM memory. LaunchDebugTargets frees
 * those blocks after the call and reads back the process id. Exceptions are logged through
 * SendException and reported as false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using DebuggerShell = Microsoft.VisualStudio.Shell.Interop.SVsShellDebugger;
using IDebugger = Microsoft.VisualStudio.Shell.Interop.IVsDebugger3;
using static DevExpress.CodeRush.Platform.Diagnostics.Log;

namespace DevExpress.CodeRush.VisualStudio.Services {
    [Export(typeof(IDebugEngine))]
    public class DebugEngine : IDebugEngine {
        [Import]
        public IVsServices VsServices { get; set; }
        /// <summary>
        /// Setting native selects ManagedCoreClr, which GetDebugEngineGuid maps to the
        /// managed-and-native engine. Otherwise the managed-only engine is used.
        /// </summary>
        static DebugEngineType GetDebugEngineType(bool native) {
            DebugEngineType type = DebugEngineType.Managed;
            if(native)
                type = DebugEngineType.ManagedCoreClr;
            return type;
        }
        Dictionary<string, string> GetEnvironments(IDictionary<string, string> environment, string executor) {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            // Caller entries are copied first. If copying throws, the error is logged and the
            // config file is still read.
            try {
                if(environment != null) {
                    foreach(var key in environment.Keys) {
                        dict.Add(key, environment[key]);
                    }
                }
            } catch(Exception ex) {
                SendException(ex);
            }
            // The config path is the executable path plus ".config", so app.exe reads
            // app.exe.config. If that file is absent, only the caller's entries are returned.
            string config = executor + ".config";
            if(!File.Exists(config))
                return dict;
            try {
                XmlDocument xml = new XmlDocument();
                // With a null resolver, no external DTDs or entities are fetched while loading.
                xml.XmlResolver = null;
                xml.Load(config);
                // The XPath is case-sensitive, so only environment elements under
                // configuration/appsettings, in lower case, are read. Entries with an empty name
                // or no value are skipped. A value from the file replaces a caller value with the
                // same name, and any parse error is swallowed, keeping what was gathered.
                var environments = xml.SelectNodes("configuration/appsettings/environment");
                foreach(XmlNode node in environments) {
                    XmlAttribute nameAttr = node.Attributes["name"];
                    if(nameAttr != null && !string.IsNullOrEmpty(nameAttr.Value)) {
                        XmlAttribute valueAttr = node.Attributes["value"];
                        if(valueAttr != null && valueAttr.Value != null)
                            dict[nameAttr.Value] = valueAttr.Value;
                    }
                }
            } catch { }
            return dict;
        }
        /// <summary>
        /// Builds a Windows environment block in which each KEY=VALUE ends with NUL and the whole
        /// block ends with one more NUL. For example, {A:1, B:2} gives "A=1\0B=2\0\0". An empty or
        /// null dictionary gives null.
        /// </summary>
        string GetEnvironmentString(IDictionary<string, string> environment) {
            if(environment == null || environment.Count == 0)
                return null;
            StringBuilder sb = new StringBuilder();
            foreach(KeyValuePair<string, string> kvp in environment) {
                sb.Append(kvp.Key);
                sb.Append('=');
                sb.Append(kvp.Value);
                sb.Append('\0');
            }
            sb.Append('\0');
            return sb.ToString();
        }
        IntPtr GetStartupInfo(DebugEngineType type) {
            // The creation flags are always set. The start flags and show-window value are applied
            // only for the Core engine type.
            uint flags = 0x08000000;
            uint startFlags = 1;
            ushort showWindow = 0;
            var info = new VsDebugStartupInfo {
                dwCreationFlags = flags
            };
            if(type == DebugEngineType.Core) {
                info.flags = startFlags;
                info.wShowWindow = showWindow;
            }
            // The structure is copied into COM memory that the caller must free, which
            // LaunchDebugTargets does after launching.
            IntPtr pStartupInfo = Marshal.AllocCoTaskMem(Marshal.SizeOf(info));
            Marshal.StructureToPtr(info, pStartupInfo, false);
            return pStartupInfo;
        }
        VsDebugTargetInfo3? GetLaunchDebuggerInfo(string file, string args, DebugEngineType type, string workingFolder, IDictionary<string, string> environment) {
            // An empty file or null arguments give null, while empty arguments are allowed. An
            // empty working folder falls back to the executable's directory.
            if(string.IsNullOrEmpty(file) || args == null)
                return null;
            var info = new VsDebugTargetInfo3 {
                bstrExe = file,
                bstrCurDir = !string.IsNullOrEmpty(workingFolder) ? workingFolder : Path.GetDirectoryName(file),
                bstrArg = args,
                fSendToOutputWindow = false,
                dwDebugEngineCount = 0,
                bstrEnv = GetEnvironmentString(GetEnvironments(environment, file)),
                pStartupInfo = GetStartupInfo(type),
                guidLaunchDebugEngine = GetDebugEngineGuid(type),
                LaunchFlags = 192u,
                dlo = (uint)DEBUG_LAUNCH_OPERATION.DLO_CreateProcess
            };
            return info;
        }
        VsDebugTargetInfo3? GetAttachDebuggerInfo(int processId, DebugEngineType type) {
            // The target name is a NUL followed by the process id in hex, so id 4660 becomes
            // "\01234". The engine is not set in guidLaunchDebugEngine but passed as a single
            // entry in pDebugEngines.
            var info = new VsDebugTargetInfo3 {
                bstrExe = String.Format("\0{0:X}", processId),
                dlo = (uint)DEBUG_LAUNCH_OPERATION.DLO_AlreadyRunning,
                guidLaunchDebugEngine = Guid.Empty,
                dwDebugEngineCount = 1,
            };
            var guid = GetDebugEngineGuid(type);
            // The GUID is copied into COM memory so its address can be passed, and
            // LaunchDebugTargets frees it.
            var pGuid = Marshal.AllocCoTaskMem(Marshal.SizeOf(guid));
            Marshal.StructureToPtr(guid, pGuid, false);
            info.pDebugEngines = pGuid;
            return info;
        }
        bool LaunchDebugTargets(VsDebugTargetInfo3 target, out int processId) {
            processId = -1;
            try {
                IDebugger debugger = VsServices.Query<DebuggerShell, IDebugger>();
                if(debugger == null)
                    return false;
                var targets = new[] { target };
                var result = new VsDebugTargetProcessInfo[1];
                // The finally block frees both COM blocks whether the launch succeeds or throws.
                try {
                    // ThrowOnFailure turns a failing HRESULT into an exception, which the outer
                    // catch logs and reports as false.
                    ErrorHandler.ThrowOnFailure(debugger.LaunchDebugTargets3((uint)targets.Length, targets, result));
                } finally {
                    if(target.pDebugEngines != IntPtr.Zero)
                        Marshal.FreeCoTaskMem(target.pDebugEngines);
                    if(target.pStartupInfo != IntPtr.Zero)
                        Marshal.FreeCoTaskMem(target.pStartupInfo);
                }
                // Only one target is passed, so the first result holds the new or attached process
                // id.
                processId = (int)result[0].dwProcessId;
                return true;
            } catch(Exception ex) {
                SendException(ex);
                return false;
            }
        }
        internal Guid GetDebugEngineGuid(DebugEngineType type) {
            switch(type) {
                // Any unlisted engine type falls through to the managed-only engine.
                default:
                case DebugEngineType.Managed: return VSConstants.DebugEnginesGuids.ManagedOnlyEngineV4_guid;
                case DebugEngineType.Native: return VSConstants.DebugEnginesGuids.NativeOnly_guid;
                case DebugEngineType.ManagedCoreClr: return VSConstants.DebugEnginesGuids.ManagedAndNative_guid;
                case DebugEngineType.Core: return VSConstants.DebugEnginesGuids.CoreSystemClr_guid;
            }
        }
        public bool StartDebug(string executorPath, string args, bool native, out int processId) {
            DebugEngineType debugEngineType = GetDebugEngineType(native);
            // Passing an empty working folder makes the launch use the executable's directory.
            return StartDebug(executorPath, args, debugEngineType, string.Empty, out processId);
        }
        public bool StartDebug(string executorPath, string args, bool native, IDictionary<string, string> environment, out int processId) {
            DebugEngineType debugEngineType = GetDebugEngineType(native);
            return StartDebug(executorPath, args, debugEngineType, string.Empty, environment, out processId);
        }
        public bool StartDebug(string executorPath, string args, DebugEngineType type, string workingFolder, out int processId) {
            return StartDebug(executorPath, args, type, workingFolder, null, out processId);
        }
        public bool StartDebug(string executorPath, string args, DebugEngineType type, string workingFolder, IDictionary<string, string> environment, out int processId) {
            processId = -1;
            try {
                VsDebugTargetInfo3? info = GetLaunchDebuggerInfo(executorPath, args, type, workingFolder, environment);
                if(info == null)
                    return false;
                return LaunchDebugTargets(info.Value, out processId);
            } catch(Exception ex) {
                SendException(ex);
                return false;
            }
        }
        public bool AttachToProcess(int processId, bool native) {
            DebugEngineType type = DebugEngineType.Managed;
            // This is the same native-to-ManagedCoreClr mapping as GetDebugEngineType.
            if(native)
                type = DebugEngineType.ManagedCoreClr;
            return AttachToProcess(processId, type);
        }
        public bool AttachToProcess(int processId, DebugEngineType type) {
            try {
                VsDebugTargetInfo3? info = GetAttachDebuggerInfo(processId, type);
                if(info == null)
                    return false;
                // The id reported by the debugger overwrites the parameter and is discarded, so
                // only success is returned.
                return LaunchDebugTargets(info.Value, out processId);
            } catch(Exception ex) {
                SendException(ex);
                return false;
            }
        }
    }
}
