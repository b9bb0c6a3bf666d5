/*
 * A range binding whose range is read from two live edit points each time rather than from the
 * history-transformed copy the base class keeps.
 */
#region Using Directives

using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

#endregion

namespace DevExpress.ZenmeRix.Gdi.Adornments
{
    class GdiEditPointBinding : GdiRangeBinding
    {
        EditPoint _Start;
        EditPoint _End;

        public GdiEditPointBinding(TextView view, EditPoint start, EditPoint end) 
            : base(view, new SourceRange(start.ToSourcePoint(), end.ToSourcePoint())) 
        { 
            _Start = start; 
            _End = end;
        }

        public override void CleanUp()
        {
            base.CleanUp();
            _Start = null;
            _End = null;
        }

        /// <summary>
        /// Rebuilt from the edit points on every read, so the range follows edits through those
        /// points. After `CleanUp` it returns Empty.
        /// </summary>
        public override SourceRange Range
        {
            get
            {
                if (_Start == null || _End == null)
                    return SourceRange.Empty;

                return new SourceRange(_Start.ToSourcePoint(), _End.ToSourcePoint());
            }
        }
    }
}
