/*
 * Defines the abstract base for one document change, which subclasses carry out (with or without a
 * DocChangeContext) and bind to code. It keeps the owning DocChangeElement it was built with and
 * exposes it read-only. The other members, hidden from editors, are virtual defaults that return
 * an empty range, empty text or null, or do nothing, so a subclass overrides only the ones it
 * uses.
 */
using System;

using System.ComponentModel;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Replacement
{
    public abstract class Change
    {
        /// <summary>
        /// Assigned only in the constructor and has no setter, so the owner cannot change after
        /// construction.
        /// </summary>
        private DocChangeElement _Parent;

        public abstract void Execute();
        public abstract void Execute(DocChangeContext context);
        public abstract void BindToCode();
        public Change(DocChangeElement parent)
        {
            _Parent = parent;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual SourceRange GetChangeRange()
        {
            return SourceRange.Empty;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual string GetChangeText()
        {
            return string.Empty;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void ClearLinks()
        {

        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use NewCreateEditPoints instead.")]
        public virtual void CreateEditPoints()
        {            
            // Only forwards to BindToCode, so a subclass that overrides BindToCode also changes
            // what this obsolete call does.
            BindToCode();
        }        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual ArrayList GetEditPoints()
        {
            // The default is null rather than an empty list, so callers must check for null before
            // iterating.
            return null;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void SavePushOptions()
        {

        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void MakeTotallyPushable()
        {

        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void RestoreDefaultPushOptions()
        {

        }
        public DocChangeElement Parent
        {
            get { return _Parent; }
        }
    }
}
