/*
 * Sorts PathLineGroup objects by descending Count, so the largest groups come first; nulls go
 * after all groups and equal counts compare as 0.
 */
namespace DevExpress.CodeRush.Core
{
    using System;
    using System.Collections;

    public class LineGroupComparer : IComparer
    {
        #region IComparer Members

        public int Compare(object x, object y)
        {
            PathLineGroup first = x as PathLineGroup;
            PathLineGroup second = y as PathLineGroup;
            
            if (first == null && second == null)
                return 0;
            
            if (first == null) 
                return 1;
            
            if (second == null) 
                return -1;
            
            // A group of 5 lines therefore sorts before a group of 3.
            if (first.Count < second.Count) 
                return 1;
            
            if (first.Count > second.Count) 
                return -1;
            
            return 0;
        }

        #endregion
    }
}
