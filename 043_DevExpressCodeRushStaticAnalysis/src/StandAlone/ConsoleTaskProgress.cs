/*
 * Writes ShowMessage text to the console and ignores every other progress call, while Cancel sets
 * a flag that IsCancelled reports from then on, with no way to clear it.
 */
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using System;

namespace DevExpress.CodeRush.StaticAnalysisTools.StandAlone {
    public class ConsoleTaskProgress : ITaskProgress {
        bool _IsCancelled;
        #region ITaskProgress Members
        public void Start(int count) {
        }
        public void Stop() {
        }
        public void UpdateProgress() {
        }
        public void ShowMessage(string msg) {
            Console.WriteLine(msg);
        }
        public void Cancel() {
            _IsCancelled = true;
        }
        public void ProgressMessage(string msg) {
        }
        public bool IsCancelled { get { return _IsCancelled; } }
        #endregion
    }
}
