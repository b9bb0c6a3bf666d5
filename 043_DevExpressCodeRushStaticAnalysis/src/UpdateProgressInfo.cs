/*
 * Holds a changeable snapshot of analysis progress: item and change counts, a completion
 * percentage and the current file path. The parameterless constructor leaves the numbers at zero
 * and File null. No setter checks its value, so Percent is not limited to the range 0 to 100.
 */
namespace DevExpress.CodeRush.StaticAnalysisTools {
    public class UpdateProgressInfo {
        int _ItemCount;
        int _ChangeCount;
        string _File;
        int _Percent;
        public UpdateProgressInfo() { }
        /// <summary>
        /// Note the argument order: percent comes before file, which differs from the order of the
        /// fields.
        /// </summary>
        public UpdateProgressInfo(int itemCount, int changeCount, int percent, string file) {
            _ItemCount = itemCount;
            _ChangeCount = changeCount;
            _Percent = percent;
            _File = file;
        }
        public int ItemCount {
            get { return _ItemCount; }
            set { _ItemCount = value; }
        }
        public int ChangeCount {
            get { return _ChangeCount; }
            set { _ChangeCount = value; }
        }
        public int Percent {
            get { return _Percent; }
            set { _Percent = value; }
        }
        public string File {
            get { return _File; }
            set { _File = value; }
        }
    }
}
