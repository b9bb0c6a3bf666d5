/*
 * Keeps an ordered, typed list of shortcut-hint rows on top of CollectionBase's untyped List,
 * adding rows in order, looking them up by reference or by action name, and cloning row by row.
 * AddSeparator changes the row that is last at the moment of the call into a group separator. It
 * must therefore come after a group's rows are added and before the next group starts. Every
 * lookup is a linear scan that returns the first match.
 */
using System;
using DevExpress.CodeRush.Diagnostics.Core;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core
{
    public class ShortcutsHintRows : CollectionBase, ICloneable
    {
        public void AddSeparator()
        {
            // On an empty collection Last is null, so no row is changed.
            ShortcutsHintRow lastRow = Last;
            if (lastRow != null)
                lastRow.RowStyle = RowStyle.GroupSeparator;
        }
        public int Add(ShortcutsHintRow shortcutsHintRow)
        {
            return List.Add(shortcutsHintRow);
        }
        public int Add(string actionName)
        {
            ShortcutsHintRow shortcutsHintRow = new ShortcutsHintRow(actionName);
            return List.Add(shortcutsHintRow);
        }
        public int Add(string actionName, string behavior)
        {
            ShortcutsHintRow shortcutsHintRow = new ShortcutsHintRow(actionName, behavior);
            return List.Add(shortcutsHintRow);
        }
        public int Add(string actionName, string behavior, BehaviorIcon icon)
        {
            ShortcutsHintRow shortcutsHintRow = new ShortcutsHintRow(actionName, behavior, icon);
            return List.Add(shortcutsHintRow);
        }
        public void ChangeBehaviorDescription(string actionName, string newDescription)
        {
            // Only the first row whose ActionName matches is changed. A missing name is logged and
            // not thrown.
            ShortcutsHintRow rowToChange = Find(actionName);
            if (rowToChange == null)
            {
                Log.SendError("ChangeBehaviorDescription failed. \"{0}\" actionName not found.", actionName);
                return;
            }
            rowToChange.Behavior = newDescription;
        }
        public int IndexOf(ShortcutsHintRow shortcutsHintRow)
        {
            // Returns -1 when no row matches, as IList.IndexOf does.
            for (int index = 0; index < List.Count; index++)
            {
                if (this[index] == shortcutsHintRow)
                    return index;
            }
            return -1;
        }
        public void Insert(int index, ShortcutsHintRow shortcutsHintRow)
        {
            List.Insert(index, shortcutsHintRow);
        }
        public void Remove(ShortcutsHintRow shortcutsHintRow)
        {
            List.Remove(shortcutsHintRow);
        }
        public ShortcutsHintRow Find(ShortcutsHintRow shortcutsHintRow)
        {
            foreach (ShortcutsHintRow row in this)
            {
                if (row == shortcutsHintRow)
                    return row;
            }
            return null;
        }
        public ShortcutsHintRow Find(string actionName)
        {
            foreach (ShortcutsHintRow row in this)
            {
                // String == compares ordinally and is case-sensitive. A null actionName matches a
                // row whose ActionName is null.
                if (row.ActionName == actionName)
                    return row;
            }
            return null;
        }
        public bool Contains(ShortcutsHintRow shortcutsHintRow)
        {
            // Goes through Find, so it uses the same == comparison as IndexOf.
            return Find(shortcutsHintRow) != null;
        }
        public ShortcutsHintRow this[int index]
        {
            get { return (ShortcutsHintRow)List[index]; }
            set { List[index] = value; }
        }
        public ShortcutsHintRow Last
        {
            get
            {
                // With three rows, Count is 3 and this returns this[2].
                if (Count > 0)
                    return this[Count - 1];
                return null;
            }
        }
        public object Clone()
        {
            ShortcutsHintRows result = new ShortcutsHintRows();
            // Rows are cloned one at a time in index order, so the copy keeps the original
            // ordering.
            for (int i = 0; i < Count; i++)
                result.Add((ShortcutsHintRow)this[i].Clone());
            return result;
        }
    }
}
