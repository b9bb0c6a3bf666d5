/*
 * Holds SmartPasteExtension objects in a typed collection, sorts them, and collects intelligent
 * paste suggestions from them. GetSuggestions passes one shared event args object to each
 * extension in the current list order. Sorting first therefore decides which extension contributes
 * earliest, and the args gather the result.
 */
using DevExpress.CodeRush.Extensions;
using System.Collections;
using DevExpress.CodeRush;
using DevExpress.CodeRush.Core;
using System;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;

namespace NorviDor
{
    public class SmartPasteExtensionCollection : CollectionBase
    {
        #region Public Methods

        public int Add(SmartPasteExtension aSmartPasteExtension)
        {
            return List.Add(aSmartPasteExtension);
        }
        public void AddRange(PlugInExtension[] extensions)
        {
            // A null array adds nothing, and entries of other extension types are skipped.
            if (extensions == null)
                return;
            // Adding through InnerList bypasses the CollectionBase insert hooks that List.Add
            // runs.
            for (int i = 0; i < extensions.Length; i++)
                if (extensions[i] is SmartPasteExtension)
                    InnerList.Add((SmartPasteExtension)(extensions[i]));
        }
        public int IndexOf(SmartPasteExtension aSmartPasteExtension)
        {
            // Matches by reference and returns the first matching index, or -1.
            for (int i = 0; i < List.Count; i++)
                if (this[i] == aSmartPasteExtension)
                    return i;
            return -1;
        }
        public void Insert(int index, SmartPasteExtension aSmartPasteExtension)
        {
            List.Insert(index, aSmartPasteExtension);
        }
        public void Remove(SmartPasteExtension aSmartPasteExtension)
        {
            List.Remove(aSmartPasteExtension);
        }
        public SmartPasteExtension Find(SmartPasteExtension aSmartPasteExtension)
        {
            // Returns the stored reference equal to the argument, or null; Contains relies on
            // this.
            foreach (SmartPasteExtension item in this)
            {
                if (item == aSmartPasteExtension)
                    return item;
            }
            return null;
        }
        public bool Contains(SmartPasteExtension aSmartPasteExtension)
        {
            return Find(aSmartPasteExtension) != null;
        }

        public void Sort(IComparer comparer)
        {
            InnerList.Sort(comparer);
        }
        public void SortByPriority()
        {
            Sort(new SmartPastePriorityComparer());
        }

        public SmartPasteSuggestion[] GetSuggestions(string clipboardText)
        {
            GetSmartPasteSuggestionsEventArgs ea = new GetSmartPasteSuggestionsEventArgs(clipboardText);
            for (int i = 0; i < Count; i++)
            {
                SmartPasteExtension item = this[i];
                try
                {
                    item.OnGetSmartPasteSuggestions(ea);
                }
                catch (Exception ex)
                {
                    // A failing extension is logged and skipped, so the others still contribute.
                    LogBase<Log>.SendException(ex);
                }
            }
            // The result is whatever the shared args gathered from all the extensions.
            return ea.GetSuggestions();
        }

        #endregion

        #region Indexed Property
        public SmartPasteExtension this[int index]
        {
            // Reading casts each entry, so an entry of another type added through the IList
            // interface would throw here.
            get { return (SmartPasteExtension)List[index]; }
            set { List[index] = value; }
        }
        #endregion
    }
}
