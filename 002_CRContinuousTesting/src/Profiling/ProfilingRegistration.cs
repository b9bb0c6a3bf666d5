/*
 * Checks the registry for a COM in-process server registration and registers a library with
 * regsvr32 when needed. NeedRegisterDll returns true unless the class entry, its type library and
 * the per-architecture library path all exist and that path matches the given one.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;

namespace CR_ContinuousTesting.Profiling {
    [Export(typeof(IProfilingRegistration))]
    public class ProfilingRegistration : IProfilingRegistration {
        const string STR_HKCR = @"HKEY_CLASSES_ROOT\";
        const string STR_CLSID = STR_HKCR + @"CLSID\";

        /// <summary>
        /// A missing key or value gives null, and a non-string value makes the cast throw, so both
        /// cases end as false.
        /// </summary>
        private bool ReadStringValue(string keyName, string valueName, out string value) {
            value = null;
            try {
                value = (string)Microsoft.Win32.Registry.GetValue(keyName, valueName, null);
            } catch {
                return false;
            }
            return value != null;
        }
        public bool NeedRegisterDll(string path, string guid, bool x64) {
            string location;
            if(!ReadStringValue(STR_CLSID + guid + @"\InprocServer32", null, out location))
                return true;
            string typelib;
            if(!ReadStringValue(STR_CLSID + guid + @"\TypeLib", null, out typelib))
                return true;
            string arch = x64 ? "win64" : "win32";
            string value;
            if(!ReadStringValue(STR_HKCR + @"TypeLib\" + typelib + @"\1.0\0\" + arch, null, out value))
                return true;
            // The InprocServer32 value is only checked for presence; the path is compared,
            // case-sensitively, against the type library's per-architecture entry.
            if(value != path) {
                return true;
            }
            return false;
        }


        /// <summary>
        /// A path containing a quote would break the quoted argument, so it is refused. The runas
        /// verb asks for elevation, and a refused prompt or a failed start throws Win32Exception
        /// and yields false. Exit code 0 means success.
        /// </summary>
        public bool RegisterViaRegsvr32(string path) {
            if(path != null && path.IndexOf('"') >= 0) {
                return false;
            }
            var info = new ProcessStartInfo();
            info.FileName = "regsvr32.exe";
            info.Arguments = string.Format("/s \"{0}\"", path);
            info.Verb = "runas";
            Process process;
            try {
                process = Process.Start(info);
                process.WaitForExit();
            } catch(System.ComponentModel.Win32Exception) {
                return false;
            }
            using(process) {
                return process.ExitCode == 0;
            }
        }
    }
}
