/*
 * Keeps an ordered list of PathLine objects together with a Hashtable that indexes each line by
 * its start position. The list keeps insertion order or sort order, and the index gives fast
 * lookup by line and column. Add and Remove update both stores, and the index setter re-keys the
 * replaced entry. So at most one line per start position can be held at a time. Lines are compared
 * by where they start, not by object identity.
 */
using System;
using System.Collections;

namespace DevExpress.CodeRush.Core {

    public class PathLineGroup : CollectionBase {
        /// <summary>
        /// Keys are text such as "[3,7]", so two PathPoint objects with the same line and column
        /// map to the same entry.
        /// </summary>
        string GetPointKey(PathPoint point) {
            return GetPointKey(point.Line, point.Column);
        }
        string GetPointKey(int line, int column) {
            return String.Format("[{0},{1}]", line, column);
        }
        /// <summary>
        /// A line whose start position is already present is skipped and reported as -1, not as a
        /// list index. Otherwise it is indexed first and then appended.
        /// </summary>
        public int Add(PathLine aPathLine) {
            if (Contains(aPathLine))
                return -1;
            _Lines.Add(GetPointKey(aPathLine.Start), aPathLine);
            return base.List.Add(aPathLine);
        }
        public void AddGroup(PathLineGroup group) {
            if ((group == null) || (group.Count == 0))
                return;
            for (int i = 0; i < group.Count; i++)
                Add(group[i]);
        }
        public void AddLineGroups(ArrayList groups) {
            if ((groups == null) || (groups.Count == 0))
                return;
            for (int i = 0; i < groups.Count; i++) {
                if (groups[i] is PathLineGroup) {
                    PathLineGroup group = (PathLineGroup) groups[i];
                    AddGroup(group);
                }
            }
        }
        /// <summary>
        /// Lookup is by start position, so the line removed is the one held here, which may be a
        /// different object from the argument.
        /// </summary>
        public void Remove(PathLine aPathLine) {
            PathLine held = Find(aPathLine.Start);
            if (held == null)
                return;
            _Lines.Remove(GetPointKey(held.Start));
            base.List.Remove(held);
        }
        public void RemoveGroup(PathLineGroup group) {
            if ((group == null) || (group.Count == 0))
                return;
            for (int i = 0; i < group.Count; i++)
                Remove(group[i]);
        }
        public void RemoveLineGroups(ArrayList groups) {
            if ((groups == null) || (groups.Count == 0))
                return;
            for (int i = 0; i < groups.Count; i++) {
                if (groups[i] is PathLineGroup) {
                    PathLineGroup group = (PathLineGroup) groups[i];
                    RemoveGroup(group);
                }
            }
        }
        /// <summary>
        /// The Hashtable indexer returns null for an unknown key, so a position with no line gives
        /// null.
        /// </summary>
        public PathLine Find(PathPoint aPathPoint) {
            string key = GetPointKey(aPathPoint);
            return _Lines[key] as PathLine;
        }
        public PathLine Find(int line, int column) {
            string key = GetPointKey(line, column);
            return _Lines[key] as PathLine;
        }
        public bool Contains(PathLine aPathLine) {
            return Find(aPathLine.Start) != null;
        }
        /// <summary>
        /// Each line is cloned with new points, so the copy can be edited without changing this
        /// group's lines.
        /// </summary>
        public PathLineGroup Clone() {
            PathLineGroup group = new PathLineGroup();
            for (int i = 0; i < Count; i++) {
                PathLine line = this[i].Clone();
                group.Add(line);
            }
            return group;
        }
        public void Sort() {
            Sort(new PathLineComparer());
        }
        /// <summary>
        /// Only the ordered list is reordered; the index is keyed by position and stays valid. A
        /// null comparer leaves the order as it is.
        /// </summary>
        public void Sort(IComparer comparer) {
            if (comparer == null)
                return;
            InnerList.Sort(comparer);
        }
        private Hashtable _Lines = new Hashtable();
        public PathLine this[int index] {
            get { return (PathLine) base.List[index]; }
            // The old line's key is removed before the new one is stored, so a replacement with
            // the same start keeps its entry.
            set {
                PathLine old = this[index];
                base.List[index] = value;
                _Lines.Remove(GetPointKey(old.Start));
                _Lines[GetPointKey(value.Start)] = value;
            }
        }
        /// <summary>
        /// Comes from the first line in the current order, so it changes after Sort; the same holds
        /// for EndPoint, which takes the last line's end.
        /// </summary>
        public PathPoint StartPoint {
            get {
                if (Count == 0)
                    return null;
                return this[0].Start;
            }
        }
        public PathPoint EndPoint {
            get {
                if (Count == 0)
                    return null;
                int count = Count;
                return this[count - 1].End;
            }
        }
    }
}
