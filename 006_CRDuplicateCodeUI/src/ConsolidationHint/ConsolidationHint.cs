/*
 * Lays out and paints a group of shapes for a consolidation hint: an optional ancestor class on
 * top, then two rows of shapes stacked below it, with inheritance lines drawn from a class down to
 * each of its descendants. Settings holds shared fonts and limits set once in its static
 * constructor. CalculateSize must run before Draw or DrawInheritancePath, because it places every
 * shape: GetRowSize packs each row from X zero, CenterRows shifts the rows and the ancestor to the
 * group's middle, and MoveRowsDown sets vertical positions. The drawing code then reads each
 * shape's location and LastSize.
 */
namespace Refactor_Consolidation.ConsolidationHint {
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    #endregion
    public class Settings {
        #region Data
        public static Font ClassNameFont { get; set; }
        public static Font ProjectNameFont { get; set; }
        public static Font OverflowSampleFont { get; set; }
        public static Font SolutionNameFont { get; set; }
        public static int MaxDescendents { get; set; }
        public static int MaxCodeSampleBlocks { get; set; }
        #endregion
        /// <summary>
        /// All fonts are Arial, with class names the largest at 10 points, and both limits start at
        /// 4; the setters are public, so any code may replace these values after this runs.
        /// </summary>
        static Settings() {
            Settings.MaxDescendents = 4;
            Settings.MaxCodeSampleBlocks = 4;
            Settings.ClassNameFont = new Font("Arial", 10f);
            Settings.ProjectNameFont = new Font("Arial", 8f);
            Settings.OverflowSampleFont = new Font("Arial", 7f);
            Settings.SolutionNameFont = new Font("Arial", 8f);
        }
    }
    public class ShapeGroup : BaseShape {
        #region Fields
        /// <summary>
        /// Shapes of the first row under the ancestor; CalculateSize packs, centers and then moves
        /// them down.
        /// </summary>
        protected List<BaseShape> _row1 = new List<BaseShape>();
        /// <summary>
        /// Shapes of the second row, placed below the first row.
        /// </summary>
        protected List<BaseShape> _row2 = new List<BaseShape>();
        #endregion
        /// <summary>
        /// Optional class drawn above both rows; when set it follows this group's Offset and Reset,
        /// and CalculateSize makes it the TopOfInheritancePath.
        /// </summary>
        public ClassShape Ancestor {
            get;
            set;
        }
        /// <summary>
        /// Class whose descendant lines start the inheritance path; CalculateSize sets it to the
        /// Ancestor, and MoveRowsDown picks the first row-one class with descendants when it is
        /// still null.
        /// </summary>
        public ClassShape TopOfInheritancePath {
            get;
            set;
        }
        #region Debug Aids
        /// <summary>
        /// Returns null for an empty row instead of throwing.
        /// </summary>
        public BaseShape FirstShapeRow1 {
            get {
                if (this._row1.Count == 0)
                    return null;
                return this._row1[0];
            }
        }
        public BaseShape FirstShapeRow2 {
            get {
                if (this._row2.Count == 0)
                    return null;
                return this._row2[0];
            }
        }
        #endregion
        /// <summary>
        /// The ancestor is held outside the rows, so it is moved here by the same delta.
        /// </summary>
        public override void Offset(int deltaX, int deltaY) {
            base.Offset(deltaX, deltaY);
            if (this.Ancestor != null)
                this.Ancestor.Offset(deltaX, deltaY);
        }
        #region Add-Clear Support
        public virtual void AddRow1(BaseShape item) {
            _row1.Add(item);
        }
        public virtual void AddRow2(BaseShape item) {
            _row2.Add(item);
        }
        /// <summary>
        /// Resets this shape, then every shape in both rows, then the ancestor.
        /// </summary>
        public override void Reset() {
            base.Reset();
            foreach (BaseShape shape in _row1)
                shape.Reset();
            foreach (BaseShape shape in _row2)
                shape.Reset();
            if (this.Ancestor != null)
                this.Ancestor.Reset();
        }
        /// <summary>
        /// Reset runs after the rows are emptied and the ancestor is dropped, so it only resets
        /// this group's own state, not the shapes that were removed.
        /// </summary>
        public virtual void Clear() {
            this.Ancestor = null;
            this.TopOfInheritancePath = null;
            _row1.Clear();
            _row2.Clear();
            Reset();
        }
        #endregion
        /// <summary>
        /// Sets the element's X outright so it is centered and keeps its Y; it uses LastSize, so
        /// the element must already be sized. Example: a container 200 wide and an element 60 wide
        /// give X = 100 - 30 = 70. Integer division can leave it one pixel left of true center.
        /// </summary>
        protected static void HorizontalCenter(int containerWidth, BaseShape element) {
            if (element == null)
                return;
            element.Location = new Point(containerWidth / 2 - element.LastSize.Width / 2, element.Location.Y);
        }
        /// <summary>
        /// Shifts the row by containerWidth/2 - rowWidth/2 rather than setting positions, which
        /// works because GetRowSize first packed the row starting at X zero; a second call would
        /// shift the row again.
        /// </summary>
        protected void HorizontalCenter(int containerWidth, List<BaseShape> row, int rowWidth) {
            int rowLeft = containerWidth / 2 - rowWidth / 2;
            this.OffsetRow(row, rowLeft, 0);
        }
        protected void OffsetRow(List<BaseShape> row, int deltaX, int deltaY) {
            foreach (BaseShape item in row)
                item.Offset(deltaX, deltaY);
        }
        /// <summary>
        /// Sizes each shape, sets its X to the running left edge while keeping its Y, and returns
        /// the total width and the tallest height. Example with widths 50 and 70 and spacing S: the
        /// items land at X 0 and 50+S, and the width is 120+S because the trailing spacing is taken
        /// off. An empty row returns 0 by 0.
        /// </summary>
        protected Size GetRowSize(Graphics graphics, List<BaseShape> row) {
            int rowLeft = 0;
            int rowHeight = 0;
            foreach (BaseShape item in row) {
                Size itemSize = item.CalculateSize(graphics);
                item.Location = new Point(rowLeft, item.Location.Y);
                rowLeft += itemSize.Width + Distance.HorizontalSpaceBetweenClasses;
                if (itemSize.Height > rowHeight)
                    rowHeight = itemSize.Height;
            }
            if (rowLeft > 0)
                rowLeft -= Distance.HorizontalSpaceBetweenClasses;
            return new Size(rowLeft, rowHeight);
        }
        #region Sizing - Draw Support
        private int MaxWidth(Size size1, Size size2) {
            return Math.Max(size1.Width, size2.Width);
        }
        /// <summary>
        /// Skips shapes that are not classes; returns null when no class in the row has a
        /// descendant.
        /// </summary>
        private ClassShape GetFirstClassWithDescendants(List<BaseShape> row) {
            foreach (BaseShape item in row) {
                ClassShape classElement = item as ClassShape;
                if (classElement != null && classElement.Decendants.Count > 0)
                    return classElement;
            }
            return null;
        }
        /// <summary>
        /// Adds vertical gaps to top and shifts rows down by it. Row one is moved only when there
        /// is an ancestor, by multiple or single inheritance spacing depending on its count;
        /// without an ancestor it keeps its Y. Row two goes to top plus row one's height plus a
        /// gap: inheritance spacing when the path's top class has descendants and row one does not
        /// start with a project, project spacing when it does, class spacing otherwise. With row
        /// one empty, row two lands at top with no gap.
        /// </summary>
        protected virtual void MoveRowsDown(ref int top, int row1Height) {
            if (_row1.Count > 0 && this.Ancestor != null) { // Inheritance Canvas
                if (_row1.Count > 1)
                    top += Distance.MultipleInheritanceRowSpacing;
                else
                    top += Distance.SingleInheritanceRowSpacing;
                this.OffsetRow(_row1, 0, top);
            }
            if (_row1.Count > 0) {
                if (TopOfInheritancePath == null)
                    TopOfInheritancePath = GetFirstClassWithDescendants(_row1);
                top += row1Height;
                if (_row2.Count > 0) {
                    if (TopOfInheritancePath != null && TopOfInheritancePath.Decendants.Count > 0 && !(_row1[0] is ProjectShape)) {
                        if (_row2.Count > 1)
                            top += Distance.MultipleInheritanceRowSpacing;
                        else
                            top += Distance.SingleInheritanceRowSpacing;
                    } else if (_row1[0] is ProjectShape)
                        top += Distance.VerticalSpaceBetweenProjects;
                    else
                        top += Distance.VerticalSpaceBetweenClasses;
                }
            }
            this.OffsetRow(_row2, 0, top);
        }
        /// <summary>
        /// Centers against _size.Width, so it must run after the group width is known.
        /// </summary>
        protected void CenterRows(Size row1Size, Size row2Size) {
            HorizontalCenter(_size.Width, Ancestor);
            this.HorizontalCenter(_size.Width, _row1, row1Size.Width);
            this.HorizontalCenter(_size.Width, _row2, row2Size.Width);
        }
        /// <summary>
        /// The order matters: the ancestor's height seeds top, rows are packed horizontally, the
        /// width becomes the widest of ancestor and rows, everything is centered, then rows are
        /// moved down. Example: an ancestor 30 high and a single row-one shape 40 high put row two
        /// at 30 + single spacing + 40 + its gap, and the height adds row two's height to that.
        /// </summary>
        public override Size CalculateSize(Graphics graphics) {
            this._needToRecalculateSize = false;
            _size = Size.Empty;
            int top = 0;
            if (this.Ancestor != null) {
                _size = this.Ancestor.CalculateSize(graphics);
                top += _size.Height;
                TopOfInheritancePath = this.Ancestor;
            }
            Size row1Size = GetRowSize(graphics, _row1);
            Size row2Size = GetRowSize(graphics, _row2);
            _size.Width = MaxWidth(_size, row1Size);
            _size.Width = MaxWidth(_size, row2Size);
            CenterRows(row1Size, row2Size);
            MoveRowsDown(ref top, row1Size.Height);
            _size.Height = top + row2Size.Height;
            // Only the ancestor gets the document border offset here; the rows stay where
            // MoveRowsDown put them.
            if (this.Ancestor != null)
                this.Ancestor.Offset(Distance.DocumentBorder, Distance.DocumentBorder);
            AdjustForBorders(graphics, ref _size);
            return _size;
        }
        /// <summary>
        /// Bottom center of the class in document coordinates, where the arrow and the vertical
        /// drop start.
        /// </summary>
        private Point GetInheritanceDropOutPoint(ClassShape classElement) {
            Point documentLocation = classElement.GetDocumentLocation();
            return new Point(documentLocation.X + classElement.LastSize.Width / 2, documentLocation.Y + classElement.LastSize.Height);
        }
        /// <summary>
        /// Draws an elbow: a horizontal line at the connection point's height over to the
        /// descendant's center, then a vertical line down to one pixel above the descendant's top
        /// edge.
        /// </summary>
        private void DrawConnectorLines(Graphics graphics, Pen inheritanceLinePen, Point connectionPoint, ClassShape classElement) {
            Point documentLocation = classElement.GetDocumentLocation();
            Point classConnectionPoint = new Point(documentLocation.X + classElement.LastSize.Width / 2, documentLocation.Y - 1);
            Point midwayConnectionPoint = new Point(classConnectionPoint.X, connectionPoint.Y);
            graphics.DrawLine(inheritanceLinePen, connectionPoint, midwayConnectionPoint);
            graphics.DrawLine(inheritanceLinePen, midwayConnectionPoint, classConnectionPoint);
        }
        #region DrawInheritancePath
        /// <summary>
        /// Recursively draws the tree under topClass: a vertical drop from its bottom center, a
        /// filled arrow whose tip touches the class, then an elbow to each descendant followed by
        /// the same drawing for that descendant. Recursion stops at classes without descendants.
        /// The drop is 6 pixels shorter when the first descendant belongs to a project.
        /// </summary>
        protected void DrawInheritancePath(Graphics graphics, ClassShape topClass) {
            if (topClass == null || topClass.Decendants.Count == 0)
                return;
            Point dropOutPoint = GetInheritanceDropOutPoint(topClass);
            int verticalConnectionDrop = Distance.VerticalConnectionDrop;
            if (topClass.Decendants.Count > 0 && topClass.Decendants[0].ParentProject != null)
                verticalConnectionDrop -= 6;
            Point connectionPoint = new Point(dropOutPoint.X, dropOutPoint.Y + verticalConnectionDrop);
            // Lines are drawn without anti-aliasing; only the arrow polygon is anti-aliased, and
            // smoothing is switched off again before the connector lines.
            graphics.SmoothingMode = SmoothingMode.None;
            using (Pen inheritanceLinePen = new Pen(Colors.InheritanceLines)) {
                graphics.DrawLine(inheritanceLinePen, dropOutPoint, connectionPoint);
                Point[] arrowPoints = new Point[] {dropOutPoint, 
                                                    new Point(dropOutPoint.X - Distance.InheritanceArrowWidth / 2, 
                                                                dropOutPoint.Y + Distance.InheritanceArrowHeight), 
                                                    new Point(dropOutPoint.X + Distance.InheritanceArrowWidth / 2, 
                                                                dropOutPoint.Y + Distance.InheritanceArrowHeight)};
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                using (SolidBrush arrowBrush = new SolidBrush(Colors.InheritanceLines))
                    graphics.FillPolygon(arrowBrush, arrowPoints);
                graphics.SmoothingMode = SmoothingMode.None;
                foreach (ClassShape shape in topClass.Decendants) {
                    DrawConnectorLines(graphics, inheritanceLinePen, connectionPoint, shape);
                    this.DrawInheritancePath(graphics, shape);
                }
            }
        }
        #endregion
        /// <summary>
        /// Hook for subclasses to grow the computed size for borders; the base leaves it unchanged.
        /// </summary>
        protected virtual void AdjustForBorders(Graphics graphics, ref Size size) { }
        protected virtual void DrawBackground(Graphics graphics) { }
        /// <summary>
        /// Paint order sets stacking: background, then ancestor, row one and row two, so later
        /// shapes paint over earlier ones.
        /// </summary>
        public override void Draw(Graphics graphics) {
            base.Draw(graphics);
            this.DrawBackground(graphics);
            if (this.Ancestor != null)
                this.Ancestor.Draw(graphics);
            foreach (BaseShape item in _row1)
                item.Draw(graphics);
            foreach (BaseShape item in _row2)
                item.Draw(graphics);
        }
        #endregion
    }
}
