/*
 * Carries one HighlightingInfo as event data; the constructor stores it unchecked, so a null
 * argument stays null, and the Highlighting property only reads it back.
 */
using System;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.ZenmeRix.Platform;

namespace CR_DuplicateCodeUI
{
    public class ActiveHighlightingChangedEventArgs : EventArgs
    {
        private HighlightingInfo _Highlighting;

        public ActiveHighlightingChangedEventArgs(HighlightingInfo highlighting)
        {
            _Highlighting = highlighting;
        }

        public HighlightingInfo Highlighting
        {
            get
            {
                return _Highlighting;
            }
        }
    }
}
