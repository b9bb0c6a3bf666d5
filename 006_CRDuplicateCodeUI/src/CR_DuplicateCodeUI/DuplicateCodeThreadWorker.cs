/*
 * A background worker that shows its log messages on the supplied progress object and passes its
 * exceptions to DuplicateCodeLogHelper.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.CodeRush.UserControls;

namespace CR_DuplicateCodeUI {
    public class DuplicateCodeThreadWorker : SimpleBackgroundThreadWorker {
        ITaskProgress _Progress;

        public DuplicateCodeThreadWorker(ITaskProgress progress, ISynchronizeInvoke syncInvoke)
            : base(syncInvoke) {
            _Progress = progress;
        }

        /// <summary>
        /// Does nothing without a progress object; the message goes through string.Format, so
        /// literal braces must be doubled.
        /// </summary>
        protected override void LogInfo(string msg, params object[] args) {
            if (_Progress == null)
                return;
            _Progress.ShowMessage(string.Format(msg, args));
        }
        protected override void LogException(Exception ex) {
            DuplicateCodeLogHelper.LogException(ex);
        }
    }
}
