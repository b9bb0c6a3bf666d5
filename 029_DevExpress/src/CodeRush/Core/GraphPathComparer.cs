/*
 * Orders GraphPath objects best first: more common elements, then fewer changed blocks, then a
 * path whose first non-diagonal step is vertical ahead of one whose first is horizontal. Nulls
 * sort after all paths. A path with no changed blocks reports -1 and so comes before paths that
 * have blocks.
 */
namespace DevExpress.CodeRush.Core
{
    using System.Collections;

    public class GraphPathComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            GraphPath firstPath = x as GraphPath;
            GraphPath secondPath = y as GraphPath;
            
            if (firstPath == null && secondPath == null) return 0;
            if (firstPath == null) return 1;
            if (secondPath == null) return -1;
                
            if (firstPath.CommonElementsCount > secondPath.CommonElementsCount) return -1;
            if (secondPath.CommonElementsCount > firstPath.CommonElementsCount) return 1;
                
            if (firstPath.ChangedBlocksCount < secondPath.ChangedBlocksCount) return -1;
            if (secondPath.ChangedBlocksCount < firstPath.ChangedBlocksCount) return 1;
            
            PathDirection firstDirection = firstPath.FirstNonDiagonalPathDirection;
            PathDirection secondDirection = secondPath.FirstNonDiagonalPathDirection;

            if (firstDirection == PathDirection.Horizontal && secondDirection == PathDirection.Vertical) 
                return 1;
            
            if (firstDirection == PathDirection.Vertical && secondDirection == PathDirection.Horizontal) 
                return -1;
            
            return 0;
        }
    }
}
