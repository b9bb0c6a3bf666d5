/*
 * Keeps every linked-identifier list that belongs to one text document, keyed by list ID, and
 * answers queries across all of them by asking each list in turn and merging the answers. Lists
 * are created through NewList with the storage as their owner and are registered or unregistered
 * through AddLinkedIdentifierList and RemoveLinkedIdentifierList. CheckActive first finds the
 * single winning active link across all lists, then lets each list update itself against it, then
 * caches the first active list and the overall active flag. Painting and clip-region calls reach
 * only active lists, while adornment and invalidation calls reach every list.
 */
using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using System.Collections;
using System.Drawing;

namespace ElmeLix
{
    internal sealed class LinkedIdentifierStorage : DisposableObject, IEnumerable, ILinkedIdentifierStorage
    {
        public const string STORAGE_NAME = "#CR.LinkedIdentifiers#";
        /// <summary>
        /// Created on first use by the Lists property, so code inside this class reads it through
        /// Lists rather than the field.
        /// </summary>
        private HashList _Lists = null;
        private TextDocument _TextDocument = null;
        private LinkColorInfo _ColorInfo = null;
        /// <summary>
        /// Cached by CheckActive and true exactly when _ActiveList is non-null after that call.
        /// </summary>
        private bool _Active = false;
        private LinkedIdentifierList _ActiveList = null;

        /// <summary>
        /// The document is required, but colorInfo may be null and is stored as given.
        /// </summary>
        public LinkedIdentifierStorage(TextDocument textDoc, LinkColorInfo colorInfo)
        {
            if (textDoc == null)
                throw new ArgumentNullException("textDoc");
            _TextDocument = textDoc;
            _ColorInfo = colorInfo;
        }

        private string CreateUniqueID()
        {
            // The "B" format gives a braced GUID string, so each call yields a fresh ID for lists
            // created without an explicit one.
            return Guid.NewGuid().ToString("B");
        }

        /// <summary>
        /// Keeps in active the link that compares lowest among the current value and the given
        /// links: a candidate replaces active when active.Compare(candidate) is positive. A null or
        /// empty array leaves active unchanged, so the result stays null only if no list reported
        /// any link.
        /// </summary>
        private void CompareActiveLinks(LinkedIdentifier[] links, ref LinkedIdentifier active)
        {
            if (links == null || links.Length == 0) return;
            for (int i = 0; i < links.Length; i++)
            {
                if (active == null || active.Compare(links[i]) > 0)
                    active = links[i];
            }
        }

        private HashList Lists
        {
            get
            {
                if (_Lists == null)
                    _Lists = new HashList();
                return _Lists;
            }
        }

        /// <summary>
        /// Disposes the owned lists whether or not disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Clear();
        }

        /// <summary>
        /// Keyed by the list's ID.
        /// </summary>
        internal void AddLinkedIdentifierList(LinkedIdentifierList list)
        {
            Lists.Add(list.ID, list);
        }

        internal void RemoveLinkedIdentifierList(LinkedIdentifierList list)
        {
            Lists.Remove(list.ID);
        }

        public void BreakLinksInRange(SourceRange range)
        {
            BreakLinksInRange(range, LinkedIdentifierFindOptions.Default);
        }

        /// <summary>
        /// Walks the lists from the last index down, so the remaining indexes stay valid if a list
        /// drops out of the storage while it breaks links.
        /// </summary>
        public void BreakLinksInRange(SourceRange range, LinkedIdentifierFindOptions options)
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                LinkedIdentifierList list = (LinkedIdentifierList)this[i];
                if(list != null)
                    list.BreakLinksInRange(range, options);
            }
        }

        public LinkedIdentifier GetActiveLink()
        {
            LinkedIdentifier result = null;
            foreach (LinkedIdentifierList list in this)
            {
                LinkedIdentifier[] items = list.GetActiveIdentifiers();
                CompareActiveLinks(items, ref result);
            }
            return result;
        }

        public CheckActiveResult CheckActive()
        {
            // The old flag and list are captured before anything changes so the return value can
            // report a change in either one.
            CheckActiveResult result = CheckActiveResult.ActiveStateNotChanged;
            bool oldActive = _Active;
            LinkedIdentifierList oldActiveList = _ActiveList;
            // The winning link must be chosen across all lists before any list runs its own
            // CheckActive, because each list is told the same global winner.
            LinkedIdentifier activeLink = GetActiveLink();
            foreach (LinkedIdentifierList list in this)
                list.CheckActive(activeLink);
            // When several lists report Active, the first one in enumeration order becomes the
            // cached active list.
            _ActiveList = GetActiveList();
            _Active = _ActiveList != null;
            if (_Active != oldActive || _ActiveList != oldActiveList)
                result = CheckActiveResult.ActiveStateChanged;
            return result;
        }

        public void Clear()
        {
            // Disposes from the last index down so indexes not yet visited stay valid if disposing
            // a list removes it from Lists.
            for (int i = Lists.Count - 1; i >= 0; i--)
                ((LinkedIdentifierList)Lists[i]).Dispose();
        }

        public void DeleteRange(SourceRange range, bool useRecentCoordinates)
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                LinkedIdentifierList list = this[i] as LinkedIdentifierList;
                if (list != null)
                    list.DeleteRange(range, useRecentCoordinates);
            }
        }

        public LinkedIdentifierList GetActiveList()
        {
            foreach (LinkedIdentifierList list in this)
            {
                if (list.Active)
                    return list;
            }
            return null;
        }

        /// <summary>
        /// Returns the first match in list order and stops searching the remaining lists.
        /// </summary>
        public LinkedIdentifier GetEqualLink(SourceRange range, bool useRecentRange)
        {
            foreach (LinkedIdentifierList list in this)
            {
                LinkedIdentifier equalLink = list.GetEqualLink(range, useRecentRange);
                if (equalLink != null)
                    return equalLink;
            }
            return null;
        }

        /// <summary>
        /// Picks, across all lists, the candidate whose range ends latest while still ending
        /// strictly before point. SourcePoint.Empty marks that no result exists yet. With point
        /// (10,5), one list offering an end at (8,1) and another at (9,3), the second wins; on
        /// equal ends the earlier list keeps its candidate.
        /// </summary>
        public ILinkedIdentifier GetPreviousIdentifier(SourcePoint point)
        {
            ILinkedIdentifier result = null;
            SourcePoint resultPoint = SourcePoint.Empty;
            for (int i = 0; i < Count; i++)
            {
                LinkedIdentifierList list = (LinkedIdentifierList)Lists[i];
                ILinkedIdentifier item = list.GetPreviousIdentifier(point);
                if (item == null)
                    continue;
                SourcePoint itemPoint = item.Range.End;
                if (itemPoint >= point) continue;
                if (itemPoint <= resultPoint && resultPoint != SourcePoint.Empty)
                    continue;
                result = item;
                resultPoint = itemPoint;
            }
            return result;
        }

        /// <summary>
        /// Mirror of GetPreviousIdentifier: picks the candidate whose range starts earliest while
        /// starting strictly after point, and on equal starts the earlier list keeps its candidate.
        /// </summary>
        public ILinkedIdentifier GetNextIdentifier(SourcePoint point)
        {
            ILinkedIdentifier result = null;
            SourcePoint resultPoint = SourcePoint.Empty;
            for (int i = 0; i < Count; i++)
            {
                LinkedIdentifierList list = (LinkedIdentifierList)Lists[i];
                ILinkedIdentifier item = list.GetNextIdentifier(point);
                if (item == null)
                    continue;
                SourcePoint itemPoint = item.Range.Start;
                if (itemPoint <= point)
                    continue;
                if (itemPoint >= resultPoint && resultPoint != SourcePoint.Empty)
                    continue;
                result = item;
                resultPoint = itemPoint;
            }
            return result;
        }

        public void UpdateAdornments()
        {
            foreach (LinkedIdentifierList list in this)
                list.UpdateAdornments();
        }

        public void GdiInvalidate()
        {
            foreach (LinkedIdentifierList list in this)
                list.GdiInvalidate();
        }

        /// <summary>
        /// Only active lists are painted, so inactive lists draw nothing even though they still
        /// exist.
        /// </summary>
        public void GdiPaint(EditorPaintEventArgs e, Color borderColor, Color fillColor, Color navLinkColor, Color navFieldColor)
        {
            foreach (LinkedIdentifierList list in this)
            {
                if (list.Active)
                    list.GdiPaint(e, borderColor, fillColor, navLinkColor, navFieldColor);
            }
        }

        public void GdiValidateClipRegion(EditorValidateClipRegionEventArgs ea)
        {
            foreach (LinkedIdentifierList list in this)
            {
                if (list.Active)
                    list.GdiValidateClipRegion(ea);
            }
        }

        /// <summary>
        /// Concatenates the links of every list in enumeration order into one typed array, which is
        /// empty when there are no lists.
        /// </summary>
        public LinkedIdentifier[] GetLids()
        {
            ArrayList result = new ArrayList();
            foreach (LinkedIdentifierList list in Lists)
                result.AddRange(list.GetLids());
            return (LinkedIdentifier[])result.ToArray(typeof(LinkedIdentifier));
        }

        public int Count
        {
            get
            {
                return Lists.Count;
            }
        }

        public bool Active
        {
            get
            {
                return _Active;
            }
        }

        public DevExpress.CodeRush.Core.TextDocument TextDocument
        {
            get
            {
                return _TextDocument;
            }
        }

        public LinkColorInfo ColorInfo
        {
            get
            {
                return _ColorInfo;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return Lists.GetEnumerator();
        }

        /// <summary>
        /// An empty point short-circuits to an empty array without asking any list.
        /// </summary>
        public ILinkedIdentifier[] GetLinksAtPoint(SourcePoint point)
        {
            if (point.IsEmpty) return new ILinkedIdentifier[0];
            ArrayList result = new ArrayList();
            foreach (ILinkedIdentifierList list in this)
                result.AddRange(list.GetLinksAtPoint(point));
            return (ILinkedIdentifier[])result.ToArray(typeof(ILinkedIdentifier));
        }

        /// <summary>
        /// Returns the first hit, which comes from the earliest list in enumeration order that has
        /// a link at the point.
        /// </summary>
        public ILinkedIdentifier GetLinkAtPoint(SourcePoint point)
        {
            ILinkedIdentifier[] result = GetLinksAtPoint(point);
            if (result == null || result.Length == 0) return null;
            return result[0];
        }

        public ILinkedIdentifier[] Find(SourceRange range, LinkedIdentifierFindOptions options)
        {
            ArrayList result = new ArrayList();
            foreach (ILinkedIdentifierList list in this)
                result.AddRange(list.Find(range, options));
            return (ILinkedIdentifier[])result.ToArray(typeof(ILinkedIdentifier));
        }

        public ILinkedIdentifier[] Find(SourceRange range)
        {
            return Find(range, LinkedIdentifierFindOptions.Default);
        }

        /// <summary>
        /// Active state is recomputed first so that the following invalidation and adornment
        /// updates see the current active lists.
        /// </summary>
        void ILinkedIdentifierStorage.Invalidate()
        {
            CheckActive();
            GdiInvalidate();
            UpdateAdornments();
        }

        /// <summary>
        /// Each NewList overload passes this storage as the owner; the overloads without an id get
        /// a new GUID string from CreateUniqueID.
        /// </summary>
        public ILinkedIdentifierList NewList()
        {
            return new LinkedIdentifierList(this, CreateUniqueID(), LinkedIdentifierListOptions.Default);
        }

        public ILinkedIdentifierList NewList(LinkedIdentifierListOptions options)
        {
            return new LinkedIdentifierList(this, CreateUniqueID(), options);
        }

        public ILinkedIdentifierList NewList(string id)
        {
            return new LinkedIdentifierList(this, id, LinkedIdentifierListOptions.Default);
        }

        public ILinkedIdentifierList NewList(string id, LinkedIdentifierListOptions options)
        {
            return new LinkedIdentifierList(this, id, options);
        }

        /// <summary>
        /// Index order follows the underlying HashList, and the same order is used by enumeration
        /// and by the cross-list searches above.
        /// </summary>
        public ILinkedIdentifierList this[int index]
        {
            get { return (ILinkedIdentifierList)Lists[index]; }
        }

        public ILinkedIdentifierList this[string id]
        {
            get { return (ILinkedIdentifierList)Lists[id]; }
        }
    }
}
