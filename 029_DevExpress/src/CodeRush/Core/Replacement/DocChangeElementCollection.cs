/*
 * Holds DocChangeElement items in a typed list over CollectionBase and can copy them into an
 * IDocChangeElementCollection. Single-item edits go through List, so CollectionBase's change hooks
 * run, while AddRange writes InnerList directly.
 */
using System;
using System.Collections;

namespace DevExpress.CodeRush.Core.Replacement {
    public class DocChangeElementCollection : CollectionBase {
        public int Add(DocChangeElement docChange) {
            return this.List.Add(docChange);
        }
        public void AddRange(DocChangeElementCollection changes) {
            // Copies the other collection's elements in order without running the List hooks.
            this.InnerList.AddRange(changes);
        }
        public int IndexOf(DocChangeElement docChange) {
            return this.List.IndexOf(docChange);
        }
        public void Insert(int index, DocChangeElement docChange) {
            this.List.Insert(index, docChange);
        }
        public void Remove(DocChangeElement docChange) {
            this.List.Remove(docChange);
        }
        public DocChangeElement Find(DocChangeElement docChange) {
            foreach (DocChangeElement each in this) {
                // The casts to object force reference identity, so an equal but distinct element
                // is not found, and Contains inherits this.
                if ((object)each == (object)docChange)
                    return each;
            }
            return null;
        }
        public bool Contains(DocChangeElement docChange) {
            return (this.Find(docChange) != null);
        }
        public static implicit operator IDocChangeElementCollection(DocChangeElementCollection changes) {
            // A null collection converts to null rather than to an empty one.
            if (changes == null)
                return null;
            IDocChangeElementCollection result = new IDocChangeElementCollection();
            for (int i = 0; i < changes.Count; i++) {
                result.Add(changes[i]);
            }
            return result;
        }
        public DocChangeElement this[int index] {
            get { return (DocChangeElement)this.List[index]; }
            set { this.List[index] = value; }
        }
    }
}
