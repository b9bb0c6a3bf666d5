/*
 * Carries the initialization string that OptionsPage.OnCustomInitialization hands to its
 * CustomInitialization handlers.
 */
using System;

namespace DevExpress.CodeRush.Core
{
    public class CustomInitializationEventArgs : EventArgs {
        private string _InitStr;
        internal CustomInitializationEventArgs(string initStr) {
            _InitStr = initStr;
        }
        public string InitStr { get { return _InitStr; } }
    }
}
