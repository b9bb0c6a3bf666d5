/*
 * Records one fingerprinted code block: its hash, text range, indexes and owning file cache.
 * LoadNodes asks the parent cache for the block's element nodes on demand.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
    public class DuplicateCodeBlockFingerPrint {

        public int Index;
        public int HashCode;
        public TextRange Range;
        public int BlockIndex;
        public FileDuplicateCodeCache Parent;

        public DuplicateCodeBlockFingerPrint() {
        }

        public IEnumerable<IElement> LoadNodes() {
            // With no parent it returns an empty array rather than null, so callers can enumerate
            // the result without a check.
            if (Parent == null)
                return new IElement[0];
            return Parent.LoadFingerPrintNodes(this);
        }
    }
}
