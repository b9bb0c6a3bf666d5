/*
 * Event arguments that carry the FileDuplicateCodeCache that was updated, set once in the
 * constructor.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
    public class FileCacheUpdatedEventArgs : EventArgs {
        private FileDuplicateCodeCache _Item;

        public FileCacheUpdatedEventArgs(FileDuplicateCodeCache item) {
            _Item = item;
        }

        public FileDuplicateCodeCache Item { get { return _Item; } }
	
    }
}
