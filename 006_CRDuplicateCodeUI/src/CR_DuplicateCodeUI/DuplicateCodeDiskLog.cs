/*
 * Implements the analysis progress interface by writing messages to one named disk log. Start and
 * UpdateProgress become log lines, while ProgressMessage and Stop do nothing. Cancel only sets a
 * flag that is read back through IsCancelled, and Close flushes the log and then closes it.
 */
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace CR_DuplicateCodeUI {
    internal class DuplicateCodeDiskLog : ITaskProgress {
        const string StrDuplicateCodeLog = "DuplicateCodeLog";
        bool isCancelled;
        public void SendMsg(string msg, params object[] args) 
        {
            DiskLogManager.SendLine(StrDuplicateCodeLog, msg , args);
            // Flushing after every line keeps the log file current even if Close is never reached.
            DiskLogManager.Flush(StrDuplicateCodeLog);
        }

        public void Close()
        {
            DiskLogManager.Flush(StrDuplicateCodeLog);
            DiskLogManager.Close(StrDuplicateCodeLog);
        }

        #region ITaskProgress
        void ITaskProgress.ShowMessage(string msg) {
            SendMsg(msg);
        }

        void ITaskProgress.Start(int count) {
            SendMsg(string.Format("Start: {0}", count));
        }

        void ITaskProgress.UpdateProgress() {
            SendMsg("UpdateProgress...");
        }

        void ITaskProgress.Cancel() {
            isCancelled = true;
        }

        void ITaskProgress.ProgressMessage(string msg) {
        }

        void ITaskProgress.Stop() {
        }

        public bool IsCancelled {
            get { return isCancelled; }
        }

        #endregion
    }

}
