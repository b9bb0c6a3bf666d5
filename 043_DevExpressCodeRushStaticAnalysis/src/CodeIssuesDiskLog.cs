/*
 * Holds one static disk log for code issue diagnostics; Start opens it, and Stop flushes, closes
 * and clears it so that a later Start can open a new one. SendLine writes and flushes each line
 * only while the log is open and not disposing, and only when the parser profiling service exists
 * and has LogToDisk set; otherwise messages are dropped.
 */
using System;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.StaticAnalysisTools
{
    public class CodeIssuesDiskLog
    {
        static DiskLog _DiskLog;
        public static void Start()
        {
            // Start creates the log only when none is open; while one is open it does nothing.
            if (_DiskLog != null)
                return;
        
            _DiskLog = new DiskLog("CodeIssuesDiagnosticsLog");
            _DiskLog.Enabled = true;
        }
        public static void Stop()
        {
            if (_DiskLog == null)
                return;

            _DiskLog.Flush();
            _DiskLog.Close();
            _DiskLog = null;
        }

        public static void SendLine(string msg, params object[] args)
        {
            if (_DiskLog == null || _DiskLog.IsDisposing || _DiskLog.IsDisposed)
                return;
            if (!ParserServices.HasProfilingService)
                return;
            if (!ParserServices.ProfilingService.LogToDisk)
                return;
            _DiskLog.SendLine(msg, args);
            _DiskLog.Flush();
        }

        public static void SendException(string message, System.Exception ex)
        {
            SendLine(message);
            SendException(ex);
        }

        /// <summary>
        /// Writes the message and stack trace, then recurses into InnerException, so a chain of
        /// three exceptions gives three lines, outermost first.
        /// </summary>
        public static void SendException(System.Exception ex)
        {
            if (ex == null)
                return;

            SendLine("Exception: {0} StackTrace: {1}", ex.Message, ex.StackTrace);
            if (ex.InnerException != null)
                SendException(ex.InnerException);
        }
    }
}
