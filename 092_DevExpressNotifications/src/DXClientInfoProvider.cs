/*
 * Gets the current user's identity by reflection from a static GetInfoEx method on a utility type.
 * That type is looked up among the assemblies reachable by name, or else in the data assembly
 * loaded from the latest installation, and the returned object is wrapped in an accessor. UniqueId
 * and UserNo are kept only when a machine-wide registry value allows it; Version is always
 * reported. Being a MarshalByRefObject, the provider can be used through a proxy from another
 * AppDomain.
 */
using System;
using System.Reflection;
using Microsoft.Win32;

namespace DevExpress.Notifications {
    public class DXClientInfoProvider : MarshalByRefObject, IClientInfoProvider {
        const string StrKeyName = @"HKEY_LOCAL_MACHINE\SOFTWARE\DevExpress";
        const string StrValueName = @"TrialSendInfo";
        
        const string StrAboutUtility  = "DevExpress.Utils.About.Utility";
        const string StrGetInfoEx  = "GetInfoEx";

        object GetUserDataObject() {
            // A type name without assembly qualification is searched only in the calling assembly
            // and mscorlib, so the loader fallback is the usual path.
            Type utilityType = Type.GetType(StrAboutUtility);
            if(utilityType == null) {
                DXDataAssemblyLoader loader = new DXDataAssemblyLoader();
                Assembly assembly = loader.LoadDataAssembly();
                if(assembly == null)
                    return null;
                utilityType = assembly.GetType(StrAboutUtility);
                if(utilityType == null)
                    return null;
            }
            MethodInfo mi = utilityType.GetMethod(StrGetInfoEx);
            if(mi == null)
                return null;
            // Invoked as a static method with no arguments.
            return mi.Invoke(null, null);
        }
        UserDataAccessor GetUserDataWrapper() {
            object userData = GetUserDataObject();
            if(userData == null)
                return null;
            return new UserDataAccessor(userData);
        }
        public static bool CanUseClientInfo() {
            // A missing key or value gives null here.
            object value = Registry.GetValue(StrKeyName, StrValueName, null);
            if(value == null)
                return false;
            string strValue = value as string;
            if(string.IsNullOrEmpty(strValue))
                return false;
            // Only the string "1" allows use; a DWORD 1 fails the string cast and gives false.
            return strValue == "1";
        }
        #region IClientInfoProvider Members
        public ClientInfo GetCurrentClient() {
            UserDataAccessor userData = GetUserDataWrapper();
            if(userData == null)
                return null;
            ClientInfo client = new ClientInfo(userData.UniqueId, userData.UserNo);
            client.Version = userData.Version;
            // Keeps Version but resets UniqueId and UserNo to the constructor defaults.
            if(!CanUseClientInfo()) {
                client.UniqueId = string.Empty;
                client.UserNo = -1;
            }
            return client;
        }
        #endregion
    }
}
