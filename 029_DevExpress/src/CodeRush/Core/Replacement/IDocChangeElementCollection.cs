using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core.Replacement {
    // The class provides a strongly-typed collection of IDocChangeElement objects.
    public class IDocChangeElementCollection : System.Collections.CollectionBase {
        // Summary:
        //     Adds an object of type IDocChangeElement to the collection.
        //
        // Parameters:
        //   changeElement:
        //     An IDocChangeElement to add to the collection.
        //
        // Returns:
        //     An Int32 containing the position where the item was added.
        public int Add(IDocChangeElement changeElement) {
            return List.Add((object) changeElement);
        }

        // Summary:
        //     Adds all elements of the specified collection to this collection.
        //
        // Parameters:
        //   changes:
        //     The IDocChangeElementCollection whose elements are added.
        public void AddRange(IDocChangeElementCollection changes) {
            // InnerList bypasses the CollectionBase hooks (OnInsert, OnValidate and the rest), so
            // items added here skip any checks those hooks would make. A null argument throws
            // ArgumentNullException.
            InnerList.AddRange(changes);
        }

        //
        // Summary:
        //     Returns the index of a specific object of type IDocChangeElement.
        //
        // Parameters:
        //   changeElement:
        //     The IDocChangeElement to locate in the collection.
        //
        // Returns:
        //     An integer containing the zero-based index of the IDocChangeElement
        //     in the collection.
        public int IndexOf(IDocChangeElement changeElement) {
            return List.IndexOf((object) changeElement);
        }
        //
        // Summary:
        //     Inserts an IDocChangeElement object into the collection at the specified
        //     indexed location.
        //
        // Parameters:
        //   index:
        //     The zero-based index at which to insert the specified value.
        //
        //   changeElement:
        //     The IDocChangeElement to insert into the collection.
        public void Insert(int index, IDocChangeElement changeElement) {
            List.Insert(index, (object) changeElement);
        }

        //
        // Summary:
        //     Removes a specific object of type IDocChangeElement from the collection.
        //
        // Parameters:
        //   changeElement:
        //     An IDocChangeElement value to remove from the collection.
        public void Remove(IDocChangeElement changeElement) {
            List.Remove((object) changeElement);
        }

        /// <summary>
        /// Does nothing for a null or empty name. The match is an exact, case-sensitive string
        /// comparison.
        /// </summary>
        public void RemoveByFullName(string fullName) {
            if ((fullName == null) || (fullName.Length == 0))
                return;
            for (int i = 0; i < Count; i++) {
                if (this[i].DocumentFullName == fullName) {
                    // Only the first element with this document name is removed. The break matters
                    // because RemoveAt shifts the later items down, so going on with the same i
                    // would skip one.
                    RemoveAt(i);
                    break;
                }
            }
        }


        /// <summary>
        /// Matches by reference, not by Equals, so an equal but separate instance is not found. A
        /// search for null returns null even when null is stored.
        /// </summary>
        public IDocChangeElement Find(IDocChangeElement changeElement) {
            foreach (IDocChangeElement curChangeElement in this) {
                if (curChangeElement == changeElement)
                    return curChangeElement;
            }
            return null;
        }

        public bool Contains(IDocChangeElement changeElement) {
            // The result follows Find's reference match. It may differ from IndexOf, which goes
            // through List and uses Equals.
            return Find(changeElement) != null;
        }

        //
        // Summary:
        //     Returns an IDocChangeElement object stored in the collection in the specified
        //     indexed location.
        //
        // Parameters:
        //   index:
        //     The zero-based index of the IDocChangeElement object to retrieve.
        //
        // Returns:
        //     A IDocChangeElement object stored in the specified indexed location.
        public IDocChangeElement this[int index] {
            get {
                // Throws InvalidCastException if an item of another type got in through the setter
                // or AddRange.
                return (IDocChangeElement) List[index];
            }
            set {
                List[index] = value;
            }
        }


    }
}
