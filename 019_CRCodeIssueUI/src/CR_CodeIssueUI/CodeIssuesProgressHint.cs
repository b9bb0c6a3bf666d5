/*
 * A ShortcutsHint subclass that keeps progress figures as display strings. ehUpdate turns the item
 * count, change count and file path of an UpdateProgressInfo into text and then calls RefreshForm
 * to redraw the hint. The icon and row sizing and drawing overrides do nothing beyond calling the
 * base class.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

namespace CR_CodeIssueUI
{
    class CodeIssuesProgressHint : ShortcutsHint
    {
        /// <summary>
        /// Text forms of the latest progress values, assigned only by ehUpdate and null before it
        /// first runs.
        /// </summary>
        private String _ItemCount;
        private String _ChangeCount;
        private String _ActiveFile;
        public CodeIssuesProgressHint()
            : base()
        {
        }

        /// <summary>
        /// Has the same signature as ehUpdate.
        /// </summary>
        private delegate void UpdateEventHandler(DevExpress.CodeRush.StaticAnalysisTools.UpdateProgressInfo info);

        void ehUpdate(DevExpress.CodeRush.StaticAnalysisTools.UpdateProgressInfo info)
        {
            _ItemCount = info.ItemCount.ToString();
            _ChangeCount = info.ChangeCount.ToString();
            // A null file becomes an empty string before GetFileName, so _ActiveFile is then
            // empty; for C:\src\a.cs it holds a.cs.
            String f = (info.File == null) ? "" : info.File;
            _ActiveFile = System.IO.Path.GetFileName(f);
            RefreshForm();
        }

        public override void OnCalcIconSize(CalcIconSizeEventArgs ea)
        {
            base.OnCalcIconSize(ea);
        }

        public override void OnCalcRowSize(CalcRowSizeEventArgs ea)
        {
            base.OnCalcRowSize(ea);
        }

        public override void OnDrawIcon(DrawIconEventArgs ea)
        {
            base.OnDrawIcon(ea);
        }

        public override void OnDrawRow(DrawRowEventArgs ea)
        {
            base.OnDrawRow(ea);
        }

        public void Update(DevExpress.CodeRush.StaticAnalysisTools.UpdateProgressInfo info)
        { 
        }
    }
}
