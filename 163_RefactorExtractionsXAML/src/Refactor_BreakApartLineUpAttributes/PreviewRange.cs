/*
 * Holds a source range and a mode flag for a refactoring preview; the range is exposed read-only,
 * and ShowArrow adds an arrow at the range's end to the preview only when the flag is false.
 */
using System;
using EnvDTE;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;

namespace Refactor_BreakApartLineUpAttributes {
    public class PreviewRange {
        #region Fields

        SourceRange _Range;
        /// <summary>
        /// When true, ShowArrow returns without adding anything.
        /// </summary>
        bool _Up;

        #endregion Fields

        #region Constructors
        public PreviewRange(SourceRange range, bool up) {
            _Range = range;
            _Up = up;
        }
        #endregion Constructors

        public void ShowArrow(PrepareContentPreviewEventArgs ea) {
            if(_Up)   //Hide for "Line up" mode
                return;
            ea.AddArrow90(_Range.End, RefactorColors.ArrowFill, RefactorColors.ArrowOutline);
        }

        #region Implementation
        public SourceRange Range { get { return _Range; } }
        #endregion
    }
}
