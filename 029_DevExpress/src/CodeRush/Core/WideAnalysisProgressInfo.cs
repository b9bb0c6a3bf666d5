/*
 * Holds an active file name and a percent value, both set once in the constructor and then exposed
 * read-only.
 */
namespace DevExpress.CodeRush.Core {
    public class WideAnalysisProgressInfo {
        private string _ActiveFile;
        private int _Percent;

        public WideAnalysisProgressInfo(string activeFile, int percent) {
            _ActiveFile = activeFile;
            _Percent = percent;
        }

        public string ActiveFile {
            get { return _ActiveFile; }
        }

        public int Percent {
            get { return _Percent; }
        }
    }
}
