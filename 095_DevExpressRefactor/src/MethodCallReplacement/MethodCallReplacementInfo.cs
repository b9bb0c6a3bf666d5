/*
 * Holds the settings for one method-call rewrite: the return parameter name before the change,
 * plus the new method name, return parameter number and parameter order.
 */
namespace DevExpress.Refactor.MethodCallReplacement {
    using System.Collections;

    public class MethodCallReplacementInfo {
        private string _InitialReturnParamName;
        private string _NewMethodName;
        private int _NewReturnParamNumber;
        private ArrayList _NewParamsOrder;

        /// <summary>
        /// A new instance starts with empty strings, a return parameter number of -2 and its own
        /// empty parameter order list.
        /// </summary>
        public MethodCallReplacementInfo() {
            this.ClearFields();
        }

        private void ClearFields() {
            this._InitialReturnParamName = string.Empty;
            this._NewMethodName = string.Empty;
            this._NewReturnParamNumber = -2;
            this._NewParamsOrder = new ArrayList();
        }

        public string InitialReturnParamName {
            get {
                return this._InitialReturnParamName;
            }
            set {
                this._InitialReturnParamName = value;
            }
        }

        public string NewMethodName {
            get {
                return this._NewMethodName;
            }
            set {
                this._NewMethodName = value;
            }
        }

        public int NewReturnParamNumber {
            get {
                return this._NewReturnParamNumber;
            }
            set {
                this._NewReturnParamNumber = value;
            }
        }

        public ArrayList NewParamsOrder {
            get {
                return this._NewParamsOrder;
            }
            set {
                this._NewParamsOrder = value;
            }
        }
    }
}
