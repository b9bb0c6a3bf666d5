/*
 * Reports an exception. Inside the host, where CodeRush.ApplicationObject is set, it goes to the
 * CodeRush log synchronously. Otherwise the message, type name and stack trace are written to
 * DuplicateCodeApp.log in the log folder.
 */
using System;
using System.IO;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;

namespace CR_DuplicateCodeUI {
    public class DuplicateCodeLogHelper {
        public static void LogException(Exception ex) {
            if (CodeRush.ApplicationObject != null) {
                Log.SendExceptionSync(ex);
                return;
            }
            string path = Path.Combine(ZenmeRixPaths.GetInstance().LogPath, "DuplicateCodeApp.log");
            // Deleting first means the file only ever holds the most recent exception.
            if (File.Exists(path))
                File.Delete(path);
            using (StreamWriter writer = new StreamWriter(path)) {
                writer.WriteLine("Exception:" + ex.Message);
                writer.WriteLine("Type:" + ex.GetType().FullName);
                writer.WriteLine("Stack:" + ex.StackTrace);
            }
        }
    }
}
