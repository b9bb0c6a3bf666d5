/*
 * Works out and caches where an adornment for a source range sits in a text view, and how much
 * vertical room its line must gain. UpdateBounds fills BorderRect from a range binding.
 * CalculateBorderRect, CalculateHeight and GetLineTransformation each call UpdateBounds lazily
 * while BorderRect is still empty, and CalculateHeight then fixes the height. Level and
 * LevelVerticalOffset push the rectangle down below the code, and the virtual gap and expand
 * members are no-op hooks for subclasses.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_DebuggerVisualizer
{
    class AdornmentRect
    {
        /// <summary>
        /// Zero means no fixed height yet. CalculateHeight caches the rounded-up measured height
        /// here, and UpdateBounds then uses that value instead of the line's height.
        /// </summary>
        private double _Height;
        public AdornmentRect(IElementLocation location, int level, double height)
            : this(location, level)
        {
            _Height = height;
        }

        /// <summary>
        /// Leaves BorderRect empty so that the first size or position request measures it.
        /// </summary>
        protected AdornmentRect(IElementLocation location, int level)
        {
            ElementLocation = location;
            Level = level;
            LevelVerticalOffset = 0;
            BorderRect = Rect.Empty;
        }

        protected Rect BorderRect { get; set; }
        protected Point ClientLocation { get; set; }
        public IElementLocation ElementLocation { get; private set; }
        public int Level { get; private set; }
        public double LevelVerticalOffset { get; private set; }
        public double? FreeLeftSpace { get; set; }
        public double? FreeRightSpace { get; set; }
        public bool NeedsAdditionalBottomGap { get; protected set; }
        public SourceRange Range
        {
            get { return ElementLocation.Range; }
        }
        public int Line
        {
            get { return Range.Start.Line; }
        }

        public Rect CalculateBorderRect(TextView view)
        {
            return CalculateBorderRect(view, false);
        }

        /// <summary>
        /// BorderRect is in the geometry's coordinates after ToLocation; for host coordinates the
        /// result is offset by ClientLocation, the start corner taken before that conversion. If
        /// there is no binding manager, UpdateBounds leaves BorderRect empty, and it is measured
        /// again on the next call.
        /// </summary>
        public Rect CalculateBorderRect(TextView view, bool useHostCoordinates)
        {
            if (BorderRect.IsEmpty)
            {
                UpdateBounds(view);
            }
            if (useHostCoordinates)
            {
                return BorderRect.Offset(ClientLocation);
            }
            return BorderRect;
        }

        /// <summary>
        /// Measured only while _Height is zero: a border 15.2 high gives 16, and that value stays
        /// cached even if the bounds are recomputed later.
        /// </summary>
        public virtual double CalculateHeight(TextView view)
        {
            if (_Height == 0)
            {
                if (BorderRect.IsEmpty)
                {
                    UpdateBounds(view);
                }
                _Height = Math.Ceiling(BorderRect.Height);
            }

            return _Height;
        }

        public virtual int CalculateStartOffset(TextView view)
        {
            return CalculateDisplayOffset(view, Range.Start.Line, Range.Start.Offset);
        }

        public virtual int CalculateEndOffset(TextView view)
        {
            return CalculateDisplayOffset(view, Range.End.Line, Range.End.Offset);
        }

        /// <summary>
        /// Converts a character offset into a tab-expanded column; without a view or a document,
        /// the raw offset is returned.
        /// </summary>
        protected int CalculateDisplayOffset(TextView view, int line, int offset)
        {
            if ((view != null) && (view.TextDocument != null))
            {
                offset = view.TextDocument.OffsetToTabColumn(line, offset);
            }
            return offset;
        }

        /// <summary>
        /// Measures through a temporary range binding that is cleaned up as soon as its geometry is
        /// read. The rectangle starts under the first line, lowered by LevelVerticalOffset, and its
        /// width is the distance from the start's left edge to the end's left edge.
        /// </summary>
        public virtual void UpdateBounds(TextView view)
        {
            var bindingManager = CodeRush.Adornments.BindingManager;
            if (bindingManager == null)
            {
                return;
            }

            var frame = bindingManager.CreateRangeBinding(view, Range);
            var geometry = frame.CalculateGeometry();
            frame.CleanUp();

            ClientLocation = new Point(geometry.StartRect.Left, geometry.StartRect.Bottom + LevelVerticalOffset);

            geometry = geometry.ToLocation();
            BorderRect = new Rect(geometry.StartRect.Left,
                geometry.StartRect.Bottom + LevelVerticalOffset,
                geometry.EndRect.Left - geometry.StartRect.Left,
                _Height == 0 ? geometry.StartRect.Height : _Height);
        }

        public virtual bool IsLockedLeft
        {
            get
            {
                return true;
            }
        }

        public virtual bool IsLockedRight
        {
            get
            {
                return true;
            }
        }

        public virtual bool RequiresRightGap
        {
            get
            {
                return false;
            }
        }

        public virtual bool RequiresLeftGap
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Only stores the value; BorderRect and ClientLocation pick it up the next time
        /// UpdateBounds runs, so it must be set before the bounds are measured.
        /// </summary>
        public void MoveLevelDown(double verticalOffset)
        {
            LevelVerticalOffset = verticalOffset;
        }

        public LineTransformation GetLineTransformation(TextView view)
        {
            if (BorderRect.IsEmpty)
            {
                UpdateBounds(view);
            }

            // Example: offset 20 and height 16 on level 1 with a bottom gap gives 20 + 16 + 3 + 3
            // = 42; a total of zero gets no extra pixels.
            double height = LevelVerticalOffset + CalculateHeight(view);

            if (height > 0 && Level > 0) //Size of bottom adornment borders needs to be accounted for.
            {
                height += 3;
            }

            if (height > 0 && NeedsAdditionalBottomGap)
            {
                height += 3;
            }

            return new LineTransformation(0, height, 1, 0);
        }

        /// <summary>
        /// Base no-op hooks for layout adjustments, which subclasses override as needed.
        /// </summary>
        public virtual void ExpandLeft()
        {
        }

        public virtual void ExpandLeft(int borderOffset)
        {
        }

        public virtual void ExpandRight()
        {
        }

        public virtual void ExpandRight(int borderOffset)
        {
        }

        public virtual void LockLeftIfNotFirst()
        {
        }

        public virtual void LockRightIfNotLast()
        {
        }

        public virtual void CreateRightGap()
        {
        }
    }
}
