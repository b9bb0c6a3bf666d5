/*
 * Supplies inert defaults for a collapsible region: the actions do nothing, both state flags read
 * false, IsValid is false, Range is SourceRange.Empty, Text is empty and TextDocument is null.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    public class CollapsibleRegion : ICollapsibleRegion
    {
        public virtual void Collapse(bool undoable) { }
        public virtual void Collapse() { }
        public virtual void Expand(bool undoable) { }
        /// <summary>
        /// Forwards to Expand(bool) with true, so a subclass that overrides only Expand(bool) also
        /// changes this form; Collapse() does not forward in the same way.
        /// </summary>
        public virtual void Expand()
        {
            Expand(true);
        }
        
        public virtual bool Collapsed
        {
            get { return false; }
            set { }
        }
        public virtual bool Expanded
        {
            get { return false; }
            set { }
        }
        public virtual bool IsValid
        {
            get { return false; }
        }
        public virtual SourceRange Range
        {
            get { return SourceRange.Empty; }
        }
        public virtual string Text
        {
            get { return string.Empty; }
            set { }
        }
        public virtual TextDocument TextDocument
        {
            get { return null; }
        }
    }
}
