/*
 * Holds one monotone path of points through a jagged integer grid indexed by line and column.
 * BuldFromPoint walks from a cell and steps diagonally whenever the next diagonal cell holds 1,
 * counting each such step as a common element. Otherwise it goes right and hands the downward
 * branch to a clone added to the parent GraphPathCollection, so one call can fill the collection
 * with many paths. AddPoint, FillPoints, AddLineGroup and ConnectWithLine append points directly
 * instead. ChangedBlocksCount and FirstNonDiagonalPathDirection are derived lazily from the points
 * and drive the ordering in GraphPathComparer.
 */
namespace DevExpress.CodeRush.Core
{
    using System;
    using System.Collections;
    
    public class GraphPath
    {
        /// <summary>
        /// Grid shared by the path and all its clones; a cell value of 1 allows a diagonal step
        /// into that cell.
        /// </summary>
        private int[][] _Graph;

        private GraphPathCollection _ParentCollection;
        private ArrayList _PathElements;
        /// <summary>
        /// _ChangedBlocksCount starts at -1, meaning not yet computed.
        /// </summary>
        private int _CommonElementsCount, _ChangedBlocksCount;
        private PathDirection _FirstNonDiagonalPathDirection;
        /// <summary>
        /// Copied by Clone and exposed through PassedDiagonalsCount; no method of the path changes
        /// it.
        /// </summary>
        private int _PassedDiagonalsCount;
        
        public GraphPath(GraphPathCollection parentCollection, int[][] graph)
        {
            this._Graph = graph;
            this._ParentCollection = parentCollection;

            this._CommonElementsCount = 0;
            this._ChangedBlocksCount = -1;
            
            this._PassedDiagonalsCount = 0;
            this._FirstNonDiagonalPathDirection = PathDirection.None;

            this._PathElements = new ArrayList();
        }

        /// <summary>
        /// Rows may differ in length, so the column is checked against that row's own length.
        /// </summary>
        private bool PointInGraph(int line, int column)
        {
            return (line >= 0 && line < this._Graph.Length 
                && column >= 0 && column < this._Graph[line].Length);
        }
        
        private bool PathElementIsValid(PathPoint element)
        {
            return (element != null && !element.IsEmpty && this.PointInGraph(element.Line, element.Column));
        }
        
        private bool PathElementAtRightBorder(PathPoint element)
        {
            return (element != null && this.PointInGraph(element.Line, element.Column) 
                && element.Column == this._Graph[element.Line].Length - 1);
        }
        
        /// <summary>
        /// A diagonal step needs the cell one line down and one column right to exist and to hold
        /// 1.
        /// </summary>
        private bool CanAddDiagonalElement(PathPoint element)
        {
            return (this.PointInGraph(element.Line + 1, element.Column + 1) 
                && this._Graph[element.Line + 1][element.Column + 1] == 1);   
        }
        
        /// <summary>
        /// Each successful diagonal step adds one common element before the walk continues from the
        /// new cell.
        /// </summary>
        private bool AddDiagonalElement(PathPoint element)
        {
            if (!this.CanAddDiagonalElement(element))
                return false;
                
            this._CommonElementsCount ++;

            PathPoint newElement = new PathPoint(element.Line + 1, element.Column + 1);

            this.BuldFromElement(newElement);
            
            return true;
        }

        /// <summary>
        /// With createNewPath set, a clone added to the parent collection takes the step and this
        /// path is left unchanged.
        /// </summary>
        private bool AddRightElement(PathPoint element, bool createNewPath)
        {
            if (!this.PointInGraph(element.Line, element.Column + 1))
                return false;
                
            PathPoint newRightElement = new PathPoint(element.Line, element.Column + 1);

            GraphPath path = this;

            if (createNewPath)
            {
                path = this.Clone();

                if (path == null) return false;

                this._ParentCollection.Add(path);
            }

            path.BuldFromElement(newRightElement);
            
            return true;
        }

        private bool AddBottomElement(PathPoint element, bool createNewPath)
        {
            // Requires a parent collection even when no clone is made, so a path with a null
            // collection never moves down.
            if (!this.PointInGraph(element.Line + 1, element.Column) || this._ParentCollection == null)
                return false;
            
            PathPoint newBottomElement = new PathPoint(element.Line + 1, element.Column);
            
            GraphPath path = this;

            if (createNewPath)
            {
                path = this.Clone();

                if (path == null) return false;

                this._ParentCollection.Add(path);
            }
            
            path.BuldFromElement(newBottomElement);
            
            return true;
        }

        /// <summary>
        /// Recursive depth-first walk: an invalid cell ends it, a diagonal step is taken alone, a
        /// cell on the right border can only go down, and any other cell first gives the downward
        /// branch to a clone, then continues this path to the right. The clone copies the points up
        /// to and including this cell, and recursion depth grows with path length.
        /// </summary>
        private void BuldFromElement(PathPoint element)
        {
            if (!this.PathElementIsValid(element))
                return;

            this._PathElements.Add(element);

            if (this.AddDiagonalElement(element))
                return;

            if (this.PathElementAtRightBorder(element))
                this.AddBottomElement(element, false);
            else
            {
                this.AddBottomElement(element, true);
                this.AddRightElement(element, false);
            }
        }
        
        /// <summary>
        /// Same line means a column move (Horizontal) and same column a line move (Vertical);
        /// anything else, including two equal points, counts as Diagonal. A null point gives None.
        /// </summary>
        private PathDirection GetPathDirection(PathPoint first, PathPoint second)
        {   
            if (first == null || second == null)
                return PathDirection.None;
            
            if (first.Line == second.Line && first.Column != second.Column)
                return PathDirection.Horizontal;
            
            if (first.Line != second.Line && first.Column == second.Column)
                return PathDirection.Vertical;

            return PathDirection.Diagonal;
        }
        
        /// <summary>
        /// Counts runs of non-diagonal steps: a block starts at each change of direction, and a
        /// diagonal step resets the last direction, so the next horizontal or vertical step opens a
        /// new block. For steps H, H, D, V, H the count is 3, and a path with no non-diagonal step
        /// keeps -1.
        /// </summary>
        private void CalculateChangedBlocksCount()
        {
            PathDirection lastDirection = PathDirection.None;
            PathDirection currentDirection = PathDirection.None;
            
            for (int i = 1; i < this._PathElements.Count; i++)
            {
                if (this._PathElements[i] is PathPoint)
                {
                    PathPoint lastElement = (PathPoint)this._PathElements[i - 1];
                    PathPoint currrentElement = (PathPoint)this._PathElements[i];

                    currentDirection = this.GetPathDirection(lastElement, currrentElement);
                    
                    if (currentDirection == PathDirection.Diagonal)
                    {
                        lastDirection = currentDirection;
                        
                        continue;
                    }
                    
                    if (lastDirection != currentDirection)
                    {
                        lastDirection = currentDirection;

                        if (this._ChangedBlocksCount == -1)
                            this._ChangedBlocksCount = 0;

                        this._ChangedBlocksCount ++;
                    }
                }
            }
        }
        
        #region Public methods
        
        public void BuldFromPoint(int line, int column)
        {
            PathPoint element = new PathPoint(line, column);

            this.BuldFromElement(element);
        }

        public void AddPoint(int line, int column)
        {
            PathPoint newPoint = new PathPoint(line, column);

            this.AddPoint(newPoint);
        }

        /// <summary>
        /// A point strictly below and to the right of the current end counts as a common element:
        /// from end (2,3), (3,4) counts but (3,3) does not. Null points are ignored.
        /// </summary>
        public void AddPoint(PathPoint point)
        {
            if (point == null)
                return;

            if (this.EndPoint != null && point.Line > this.EndPoint.Line && point.Column > this.EndPoint.Column)
                this._CommonElementsCount ++;

            this._PathElements.Add(point);
        }

        public void FillPoints(bool addStartPoint, bool addLastPoint, PathPoint toPoint)
        {
            this.FillPoints(addStartPoint, addLastPoint, this.EndPoint, toPoint);
        }
        
        public void FillPoints(bool addStartPoint, bool addLastPoint, PathPoint fromPoint, PathPoint toPoint)
        {
            if (fromPoint == null || toPoint == null)
                return;
                
            this.FillPoints(addStartPoint, addLastPoint, fromPoint.Line, fromPoint.Column, toPoint.Line, toPoint.Column);
        }
        
        /// <summary>
        /// Appends an L-shaped run, down the start column to the line before toLine and then along
        /// toLine up to toColumn. From (1,1) to (3,3) with both flags false it adds (2,1), (3,1)
        /// and (3,2). A negative start or a target above or left of the start adds nothing.
        /// </summary>
        public void FillPoints(bool addStartPoint, bool addLastPoint, int fromLine, int fromColumn, int toLine, int toColumn)
        {
            if (fromLine < 0 || fromColumn < 0 || toLine < fromLine || toColumn < fromColumn)
                return;
                
            for (int fl = fromLine; fl < toLine; fl++)
                if (fl != fromLine || addStartPoint) this.AddPoint(fl, fromColumn);

            for (int fc = fromColumn; fc <= toColumn; fc++)
                if (fc != fromColumn || fromLine != toLine || addStartPoint)
                {
                    if (fc == toColumn && !addLastPoint)
                        break;

                    this.AddPoint(toLine, fc);
                }
        }

        /// <summary>
        /// Adds the Start of every line in the group, skipping the first unless addStartPoint is
        /// set, then the End of the last line if addLastPoint is set.
        /// </summary>
        public void AddLineGroup(bool addStartPoint, bool addLastPoint, PathLineGroup group)
        {
            if (group == null || group.Count == 0)
                return;
            
            for (int i = 0; i < group.Count; i ++)
            {
                if (i != 0 || addStartPoint) 
                    this.AddPoint(group[i].Start);
            }
                
            if (addLastPoint) 
                this.AddPoint(group[group.Count - 1].End);
        }
        
        /// <summary>
        /// Extends the path to a line and through it. endPoint is read before (0,0) may be added,
        /// so an empty path gets (0,0) followed directly by line.Start, without the L-shaped fill
        /// used for a non-empty path.
        /// </summary>
        public void ConnectWithLine(PathLine line)
        {
            if (line == null)
                return;
                
            PathPoint endPoint = this.EndPoint;
                
            if (endPoint == null && (line.Start.Line != 0 || line.Start.Column != 0))
                this.AddPoint(0, 0);
                
            if (endPoint != null)
                this.FillPoints(false, false, endPoint, line.Start);        

            if (!line.Start.Equals(endPoint))
                this.AddPoint(line.Start);

            this.AddPoint(line.End);
        }

        /// <summary>
        /// Copies the counters and a clone of each point; the cached changed-block count and first
        /// direction are not copied, so the clone derives them again.
        /// </summary>
        public GraphPath Clone()
        {
            GraphPath cloned = new GraphPath(this._ParentCollection, this._Graph);

            cloned._CommonElementsCount = this._CommonElementsCount;
            cloned._PassedDiagonalsCount = this._PassedDiagonalsCount;

            for (int i = 0; i < this._PathElements.Count; i ++)
            {
                if (this._PathElements[i] is PathPoint)
                {
                    PathPoint point = (this._PathElements[i] as PathPoint).Clone();
            
                    cloned._PathElements.Add(point);
                }
            }
            
            return cloned;
        }

        #endregion
        
        #region Private methods
        
        /// <summary>
        /// Returns the direction of the first non-diagonal step; Diagonal when every step is
        /// diagonal, and None when the path has fewer than two points.
        /// </summary>
        private PathDirection GetFirstNonDiagonalPathDirection()
        {
            PathDirection currentDirection = PathDirection.None;
            
            for (int i = 1; i < this._PathElements.Count; i ++)
            {
                if (this._PathElements[i] is PathPoint)
                {
                    PathPoint lastElement = (PathPoint)this._PathElements[i - 1];
                    PathPoint currentElement = (PathPoint)this._PathElements[i];

                    currentDirection = this.GetPathDirection(lastElement, currentElement);
                    
                    if (currentDirection != PathDirection.Diagonal)
                        return currentDirection;
                }
            }

            return currentDirection;
        }
        
        #endregion
        
        #region Public properties
        
        public ArrayList PathElements
        {
            get { return this._PathElements; }
        }
        
        public PathPoint StartPoint
        {
            get 
            {
                if (this.ElementsCount == 0) return null;

                return (PathPoint)this._PathElements[0]; 
            }
        }
        
        public PathPoint EndPoint
        {
            get 
            { 
                if (this.ElementsCount == 0) return null;

                return (PathPoint)this._PathElements[this._PathElements.Count - 1]; 
            }
        }

        public int ElementsCount
        {
            get 
            {
                if (this._PathElements == null) 
                    return 0;
                
                return this._PathElements.Count;
            }
        }
        
        public int CommonElementsCount
        {
            get { return this._CommonElementsCount; }
        }
        
        /// <summary>
        /// Computed on the first read and cached once it is 0 or more, so read it only after the
        /// path is complete; a path with no non-diagonal step recomputes on each read and returns
        /// -1.
        /// </summary>
        public int ChangedBlocksCount
        {
            get 
            {
                if (this._ChangedBlocksCount == -1)
                    this.CalculateChangedBlocksCount();
                
                return this._ChangedBlocksCount; 
            }
        }
        
        public int PassedDiagonalsCount
        {
            set { this._PassedDiagonalsCount = value; }
            get { return this._PassedDiagonalsCount; }
        }
        
        /// <summary>
        /// Cached once it is not None, so like ChangedBlocksCount it should be read only after the
        /// path is built.
        /// </summary>
        public PathDirection FirstNonDiagonalPathDirection
        {
            get
            {
	            if (this._FirstNonDiagonalPathDirection == PathDirection.None)
                	this._FirstNonDiagonalPathDirection = this.GetFirstNonDiagonalPathDirection();

                return this._FirstNonDiagonalPathDirection;
            }
        }

        #endregion
    }
}
