/*
 * Reads local-machine registry keys read-only and closes each opened key after use. Missing keys
 * and mismatched value types come back as null or false instead of exceptions.
 */
using System;
using Microsoft.Win32;

namespace DevExpress.Notifications {
    public class RegistryServiceImpl : IRegistryService {
        bool TryGetLocalMachineValue<TValue>(string registryKey, string keyName, out TValue result) {
            // The out value stays at its default whenever false is returned.
            result = default(TValue);
            RegistryKey mainKey = Registry.LocalMachine.OpenSubKey(registryKey);
            if(mainKey == null)
                return false;
            try {
                // A missing value reads as null: for string the cast succeeds and true comes back
                // with null, while for int unboxing null throws and gives false. A REG_SZ "5" read
                // as int also fails the cast and gives false.
                result = (TValue)mainKey.GetValue(keyName);
                return true;
            }
            catch(Exception) {
                return false;
            }
            finally {
                mainKey.Close();
            }
        }
        #region IRegistryService Members
        public string[] GetLocalMachineSubKeyNames(string registryKey) {
            RegistryKey mainKey = Registry.LocalMachine.OpenSubKey(registryKey);
            if(mainKey == null)
                return null;
            try {
                // A key without subkeys gives an empty array; a missing key gives null.
                return mainKey.GetSubKeyNames();
            }
            finally {
                mainKey.Close();
            }
        }
        public bool TryGetLocalMachineStringValue(string registryKey, string keyName, out string result) {
            return TryGetLocalMachineValue<string>(registryKey, keyName, out result);
        }
        public bool TryGetLocalMachineIntValue(string registryKey, string keyName, out int result) {
            return TryGetLocalMachineValue<int>(registryKey, keyName, out result);
        }
        #endregion
    }
}
