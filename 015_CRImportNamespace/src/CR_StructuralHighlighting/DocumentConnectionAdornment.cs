/*
 * Document-level adornment that spans two document positions and keeps one ConnectionStyleInfo.
 * Each NewAdornment call creates a ViewConnectionAdornment for the given frame binding, and every
 * such adornment shares that same info object.
 */
#region Using Directives

using System.Windows.Forms;
using DevExpress.CodeRush.Helpers;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;

#endregion  // Using Directives

namespace CR_StructuralHighlighting
{
    class DocumentConnectionAdornment : TextDocumentAdornment
    {
        private ConnectionStyleInfo _Info;

        public DocumentConnectionAdornment(string feature, DocPoint start, DocPoint end, ConnectionStyleInfo info)
            : base(feature, start, end)
        {
            _Info = info;
        }

        protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding)
        {
            return new ViewConnectionAdornment(feature, binding, _Info);
        }
    }
}
