/*
 * Keeps ResolvedReference entries in insertion order in a typed list built on CollectionBase,
 * where each entry pairs a Reference element with its Declaration. Lookups by IElement match on
 * the Reference side, and IsTypeReference chains that lookup with a test of the matched
 * Declaration against an array of types. Filter builds a new collection and leaves this one
 * unchanged.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser {
    public class ResolvedReferenceCollection : System.Collections.CollectionBase {
        public int Add(ResolvedReference reference) {
            return this.List.Add(reference);
        }
        public int IndexOf(ResolvedReference reference) {
            return this.List.IndexOf(reference);
        }
        public void Insert(int index, ResolvedReference reference) {
            this.List.Insert(index, reference);
        }
        public void Remove(ResolvedReference reference) {
            this.List.Remove(reference);
        }
        /// <summary>
        /// Compares each entry with the given one using == and returns the first match, or null
        /// when none matches; Contains is built on this.
        /// </summary>
        public ResolvedReference Find(ResolvedReference reference) {
            foreach(ResolvedReference element in this) {
                if(element == reference)
                    return element;
            }
            return null;
        }
        /// <summary>
        /// Matches on each entry's Reference property rather than on the entry itself, returning
        /// the index of the first match or -1.
        /// </summary>
        public int IndexOf(IElement reference) {
            int count = this.Count;
            for(int @index = 0; @index < count; @index++) {
                ResolvedReference currResolvedReference = this[@index];
                if(currResolvedReference.Reference == reference)
                    return @index;
            }
            return -1;
        }
        public bool Contains(ResolvedReference reference) {
            return this.Find(reference) != null;
        }
        /// <summary>
        /// Only the first entry whose Reference is the element is checked, and true needs its
        /// Declaration to appear in types; an element with no entry gives false.
        /// </summary>
        public bool IsTypeReference(ITypeElement[] types, IElement reference) {
            int index = this.IndexOf(reference);

            if(index < 0 || index >= this.Count)
                return false;

            IElement declaration = this[index].Declaration;

            return IElementCollection.IndexOf(types, declaration) >= 0;
        }
        public ResolvedReferenceCollection Filter(IElementFilter filter) {
            if (filter == null) throw new ArgumentNullException("filter");

            ResolvedReferenceCollection filteredCollection = new ResolvedReferenceCollection();

            // Walks in index order, so the entries that pass keep their relative order, and the
            // same entry objects are added to the result.
            for(int currResolvedReferenceIndex = 0; currResolvedReferenceIndex < this.Count; currResolvedReferenceIndex++) {
                ResolvedReference currResolvedReference = this[currResolvedReferenceIndex];
                if(filter.Apply(currResolvedReference.Reference))
                    filteredCollection.Add(currResolvedReference);
            }

            return filteredCollection;
        }
        public ResolvedReference this[int index] {
            get {
                // The underlying list stores objects, so the getter casts each one back to
                // ResolvedReference.
                return (ResolvedReference)this.List[index];
            }
            set {
                this.List[index] = value;
            }
        }
    }
}
