/*
 * Collects spell-check markers grouped by file path, and sends every accepted marker to
 * BindingMarkers as well, while each removal path takes markers out of both. A second per-file
 * table records the language elements already checked, which AddChecked fills and IsChecked
 * queries; Remove(file) and Clear drop a file's entries from both tables. Enumeration walks every
 * file's list in turn, while GetItem and the indexer reach the markers of one file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;

namespace CR_SpellChecker
{
    public class ErrorMarkers : IEnumerable<ErrorMarker>
    {

        public BindingErrorMarkers BindingMarkers { get; private set; }

        private Dictionary<string, List<ErrorMarker>> _Items = new Dictionary<string, List<ErrorMarker>>();

        public ErrorMarkers()
        {
            this.BindingMarkers = new BindingErrorMarkers();
        }

        /// <summary>
        /// Per file, the language elements already spell-checked; kept apart from the markers, so
        /// recording an element needs no marker for it.
        /// </summary>
        private Dictionary<string, List<LanguageElement>> _CheckedElements = new Dictionary<string, List<LanguageElement>>();

        public void Add(ErrorMarker item)
        {
            if (item == null)
            {
                return;
            }
            List<ErrorMarker> list = null;
            if (this._Items.ContainsKey(item.File))
            {
                list = this._Items[item.File];
            }
            else
            {
                list = new List<ErrorMarker>();
                this._Items.Add(item.File, list);
            }

            // A second marker with an equal Range in the same file is dropped and never reaches
            // BindingMarkers; the first one added wins.
            foreach (var marker in list)
            {
                if (marker.Range == item.Range)
                {
                    return;
                }
            }

            list.Add(item);
            this.BindingMarkers.Add(item);
        }


        /// <summary>
        /// Merges by re-adding each marker through Add, so nulls and same-range duplicates are
        /// skipped.
        /// </summary>
        public void Add(ErrorMarkers markers)
        {
            if (markers == null)
            {
                return;
            }

            foreach (var item in markers)
            {
                this.Add(item);
            }
        }

        public void Remove(string file)
        {
            if (string.IsNullOrEmpty(file))
            {
                return;
            }
            
            if (this._Items.ContainsKey(file))
            {
                this.BindingMarkers.RemoveRange(this._Items[file]);
                this._Items.Remove(file);
            }

            if (this._CheckedElements.ContainsKey(file))
            {
                this._CheckedElements.Remove(file);
            }
            
        }

        /// <summary>
        /// Matches by instance, since ErrorMarker defines no equality of its own; the file's entry
        /// stays even when its list empties, so Files and Count still include that file.
        /// </summary>
        public void RemoveMarker(ErrorMarker marker)
        {
            if (marker == null || !this._Items.ContainsKey(marker.File))
            {
                return;
            }

            this._Items[marker.File].Remove(marker);
            this.BindingMarkers.Remove(marker);
        }

        public void AddChecked(string file, LanguageElement element)
        {
            if (string.IsNullOrEmpty(file) || element == null)
            {
                return;
            }

            List<LanguageElement> list;

            if (!this._CheckedElements.TryGetValue(file, out list))
            {
                list = new List<LanguageElement>();
                this._CheckedElements.Add(file, list);       
            }

            list.Add(element);
        }

        public bool IsChecked(string file, LanguageElement element)
        {
            if (string.IsNullOrEmpty(file) || element == null)
            {
                return false;
            }

            List<LanguageElement> list;

            if (!this._CheckedElements.TryGetValue(file, out list))
            {
                return false;
            }

            return list.Contains(element);
        }

        public void Clear()
        {
            // Files returns a copied array, so Remove can change the dictionary while this loop
            // runs without breaking the enumeration.
            foreach (var file in this.Files)
            {
                this.Remove(file);
            }
        }

        /// <summary>
        /// Lazily yields the file's markers whose ranges lie inside the given range, so the search
        /// runs only as the result is enumerated; a null file makes the dictionary lookup throw at
        /// that point.
        /// </summary>
        public IEnumerable<ErrorMarker> GetItem(string file, SourceRange range)
        {
            if (!this._Items.ContainsKey(file))
            {
                yield break;
            }

            foreach (var item in this._Items[file])
            {
                if (range.Contains(item.Range))
                {
                    yield return item;
                }
            }
        }

        public string[] Files
        {
            get 
            {
                var result = new string[this._Items.Count];
                this._Items.Keys.CopyTo(result, 0);
                return result;
            }
        }

        /// <summary>
        /// Hands out the live list, not a copy, so changes made through it bypass BindingMarkers;
        /// an unknown file gives null.
        /// </summary>
        public List<ErrorMarker> this[string file]
        {
            get
            {
                if (this._Items.ContainsKey(file))
                {
                    return this._Items[file];
                }

                return null;
            }
        }


        public IEnumerator<ErrorMarker> GetEnumerator()
        {
            if (this._Items != null)
            {
                foreach (var pair in this._Items)
                {
                    foreach (var item in pair.Value)
                    {
                        yield return item;
                    }
                }
            }
            yield break;
        }
        

        IEnumerator IEnumerable.GetEnumerator()
        {
            if (this._Items == null)
            {
                return null;
            }
            return this.GetEnumerator();
        }

        /// <summary>
        /// Counts files with an entry, not markers; enumerate the collection to count markers.
        /// </summary>
        public int Count
        {
            get
            {
                return this._Items.Count;
            }
        }
    }
}
