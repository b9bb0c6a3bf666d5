using System.Collections;
using System.Collections.Generic;

namespace CR_CodeIssueUI
{
    public class FileMetricCollection : CollectionBase
    {
        /// <summary>
        /// Adds the specified object to the end of the CollectionBase object.
        /// </summary>
        /// <param name="fileMetric">The <see cref="FileMetric" /> to add to the collection.</param> 
        /// <returns>The position into which the new element was inserted.</returns>
        public int Add(FileMetric fileMetric)
        {
            // Returns the old Count, e.g. 3 when adding to a list of three; a null argument throws
            // ArgumentNullException.
            return this.List.Add(fileMetric);
        }

        /// <summary>
        /// Determines the index of a specific item in the <see cref="FileMetricCollection" />.
        /// </summary>
        /// <param name="fileMetric">The <see cref="FileMetric" /> to locate in the collection.</param> 
        /// <returns>The index of fileMetric if found in the list; otherwise, -1.</returns>
        public int IndexOf(FileMetric fileMetric)
        {
            for (int index = 0; index < this.List.Count; index++)
            {
                // Compares with the FileMetric == operator; the first match wins, so duplicates
                // report the lowest index.
                if (this[index] == fileMetric)
                {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Inserts an element into the <see cref="FileMetricCollection" /> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which value should be inserted.</param> 
        /// <param name="fileMetric">The <see cref="FileMetric" /> to insert.</param>
        public void Insert(int index, FileMetric fileMetric)
        {
            // index may range from 0 to Count inclusive; anything else throws
            // ArgumentOutOfRangeException.
            this.List.Insert(index, fileMetric);
        }

        /// <summary>
        /// Removes the first occurrence of a specific <see cref="FileMetric" /> from the <see cref="FileMetricCollection" />.
        /// </summary>
        /// <param name="fileMetric">The <see cref="FileMetric" /> to remove from the <see cref="FileMetricCollection" />.</param> 
        public void Remove(FileMetric fileMetric)
        {
            // List.Remove matches with Equals, not the == used by IndexOf and Find, and
            // CollectionBase throws ArgumentException when the item is absent.
            this.List.Remove(fileMetric);
        }

        /// <summary>
        /// Finds the first occurrence of a specific <see cref="FileMetric" /> from the <see cref="FileMetricCollection" />.
        /// </summary>
        /// <param name="fileMetric">The <see cref="FileMetric" /> to find in the <see cref="FileMetricCollection" />.</param> 
        /// <returns><see cref="FileMetric" /> if found, otherwise null.</returns>
        public FileMetric Find(FileMetric fileMetric)
        {
            foreach (FileMetric searchFileMetric in this)
                if (searchFileMetric == fileMetric)
                    return searchFileMetric;
            return null;
        }

        /// <summary>
        /// Determines whether a <see cref="FileMetric" /> is in the <see cref="FileMetricCollection" />.
        /// </summary>
        /// <param name="fileMetric">The <see cref="FileMetric" /> to locate in the <see cref="FileMetricCollection" />.</param> 
        /// <returns>true if fileMetric is found in the <see cref="FileMetricCollection" />; otherwise, false.</returns>
        public bool Contains(FileMetric fileMetric)
        {
            // CollectionBase rejects null values through OnValidate, so a null from Find only ever
            // means not found.
            return Find(fileMetric) != null;
        }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to get or set.</param>
        /// <value>The element at the specified index.</value>
        public FileMetric this[int index]
        {
            get
            {
                // The cast throws InvalidCastException for a non-FileMetric added through the
                // untyped IList interface.
                return (FileMetric)this.List[index];
            }

            set
            {
                this.List[index] = value;
            }
        }
    }
}
