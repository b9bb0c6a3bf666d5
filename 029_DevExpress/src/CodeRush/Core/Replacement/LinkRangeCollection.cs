using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Replacement {
    // The class provides a strongly-typed collection of LinkRange objects.
    public class LinkRangeCollection : System.Collections.CollectionBase {
        // Summary:
        //     Adds an object of type LinkRange to the collection.
        //
        // Parameters:
        //   aLinkRange:
        //     A LinkRange to add to the collection.
        //
        // Returns:
        //     An Int32 containing the position where the item was added.
        public int Add( LinkRange aLinkRange ) {
            return List.Add( aLinkRange );
        }

        // Summary:
        //     Returns the index of a specific object of type LinkRange.
        //
        // Parameters:
        //   aLinkRange:
        //     The LinkRange to locate in the collection.
        //
        // Returns:
        //     An integer containing the zero-based index of the LinkRange
        //     in the collection, or -1 if it is not found.
        public int IndexOf( LinkRange aLinkRange ) {
            // The comparison uses the == operator of LinkRange, not the Equals that List.IndexOf
            // would use.
            for( int i = 0; i < List.Count; i++ )
                if( this[i] == aLinkRange )
                    return i;
            return -1;
        }
        //
        // Summary:
        //     Inserts a LinkRange object into the collection at the specified
        //     indexed location.
        //
        // Parameters:
        //   index:
        //     The zero-based index at which to insert the specified value.
        //
        //   aLinkRange:
        //     The LinkRange to insert into the collection.
        public void Insert( int index, LinkRange aLinkRange ) {
            List.Insert( index, aLinkRange );
        }

        //
        // Summary:
        //     Removes a specific object of type LinkRange from the collection.
        //
        // Parameters:
        //   aLinkRange:
        //     A LinkRange value to remove from the collection.
        public void Remove( LinkRange aLinkRange ) {
            List.Remove( aLinkRange );
        }

        /// <summary>
        /// Returns the stored element or null. A null argument gives null, so Contains(null) is
        /// always false.
        /// </summary>
        public LinkRange Find( LinkRange aLinkRange ) {
            foreach( LinkRange curLinkRange in this ) {
                if( curLinkRange == aLinkRange )
                    return curLinkRange;
            }
            return null;
        }

        public bool Contains( LinkRange aLinkRange ) {
            return Find( aLinkRange ) != null;
        }

        /// <summary>
        /// Does nothing if the restore point is empty. Ranges with no owning list, or with an empty
        /// range, are skipped.
        /// </summary>
        public void RestoreToDocument( SourcePoint restorePoint ) {
            if( restorePoint.IsEmpty )
                return;
            for( int i = 0; i < Count; i++ ) {
                if( this[i].List == null )
                    continue;
                if( this[i].Range == SourceRange.Empty )
                    continue;
                // The restored range goes only into the owning list. this[i].Range is not
                // reassigned here, and nothing checks whether the owning list already holds it, so
                // repeated calls add again.
                SourceRange restorePointRange = this[i].Range.RestoreToDocument( restorePoint );
                this[i].List.Add( restorePointRange );
            }
        }

        //
        // Summary:
        //     Returns a LinkRange object stored in the collection in the specified
        //     indexed location.
        //
        // Parameters:
        //   index:
        //     The zero-based index of the LinkRange object to retrieve.
        //
        // Returns:
        //     A LinkRange object stored in the specified indexed location.
        public LinkRange this[int index] {
            get {
                return (LinkRange) List[index];
            }
            set {
                List[index] = value;
            }
        }
    }
}
