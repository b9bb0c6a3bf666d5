using System;
namespace DevExpress.ZenmeRix.Remote {
    [Serializable] // Must be serializable in order to cross the .Net Remoting boundary
    public class AsyncDecompileResult {
        private int _CallbackIndex;
        /// <summary>
        /// The status is a plain int rather than a ResultCode, so callers have to convert it
        /// themselves.
        /// </summary>
        private int _Success;
        private string _Disassembly;
        private string _Errors;
        public AsyncDecompileResult(int callbackIndex, int success, string disassembly, string errors) {
            _CallbackIndex = callbackIndex;
            _Success = success;
            _Disassembly = disassembly;
            _Errors = errors;
        }
        public int CallbackIndex {
            get { return _CallbackIndex; }
        }
        public string Disassembly {
            get { return _Disassembly; }
        }
        public string Errors {
            get { return _Errors; }
        }
        public int Success {
            get { return _Success; }
        }
    }
}
