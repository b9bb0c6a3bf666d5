/*
 * Lets a ScrollViewer drive scrolling of the formatted lines by implementing IScrollInfo on the
 * container itself. The offsets are stored in two fields and clamped by the two Set*Offset
 * methods, and each change calls InvalidateVisual. At render time the painter made by
 * CreatePainter reads the offsets back and shifts drawing by them. Changes to content, lines,
 * measure or arrange call InvalidateScrollInfo so the owner re-reads extent, viewport and offsets,
 * and wheel input is routed back through the owner's own line commands.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;

namespace CR_ContinuousTesting.UI.View.CodeView
{
    public class ScrollableLineContainer : FormattedLineContainer, IScrollInfo
    {
        /// <summary>
        /// Fraction of the viewport moved per page command: with a 500-unit viewport, PageDown adds
        /// 400 to the vertical offset.
        /// </summary>
        readonly double PageSize = 0.8;
        /// <summary>
        /// Line steps per wheel notch; it is truncated to int when used, so 2 means two line
        /// commands on the owner.
        /// </summary>
        readonly double MouseWheelScrollSpeed = 2;

        bool canHorizontallyScroll;
        bool canVerticallyScroll;
        double horizOffset;
        double vertOffset;
        ScrollViewer scrollOwner;

        /// <summary>
        /// Upper clamp for the vertical offset, taken from the owner rather than from ExtentHeight;
        /// with no owner it is 0, so every vertical offset clamps to 0.
        /// </summary>
        double MaxScrollHeight
        {
            get
            {
                if (ScrollOwner == null) return 0;
                if (ScrollOwner.ScrollableHeight == 0) return ScrollOwner.ActualHeight;
                return ScrollOwner.ScrollableHeight;
            }
        }

        double MaxScrollWidth
        {
            get
            {
                if (ScrollOwner == null) return 0;
                if (ScrollOwner.ScrollableWidth == 0) return ScrollOwner.ActualWidth;
                return ScrollOwner.ScrollableWidth;
            }
        }

        void Scroll(Action scrollAction, int count)
        {
            for (int i = 0; i < count; i++)
                scrollAction();
        }

        void MouseWheelScroll(Action scrollAction)
        {
            Scroll(scrollAction, (int)MouseWheelScrollSpeed);
        }

        protected override FormattedLinePainter CreatePainter()
        {
            return new ScrollableLinePainter(this);
        }

        /// <summary>
        /// New content starts at the top-left. Offsets are reset before InvalidateScrollInfo so the
        /// owner reads zero offsets together with the new extent; without an owner the offsets are
        /// left as they were.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);

            if (ScrollOwner != null)
            {
                SetHorizontalOffset(0);
                SetVerticalOffset(0);
                ScrollOwner.InvalidateScrollInfo();
            }
        }

        public override IEnumerable<IFormattedLine> Lines
        {
            set
            {
                base.Lines = value;
                if (ScrollOwner != null)
                    ScrollOwner.InvalidateScrollInfo();
            }
        }

        /// <summary>
        /// Measure and arrange, here and in ArrangeOverride, can change viewport size and extent,
        /// so the owner is told to query them again after the base pass.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            Size size = base.MeasureOverride(constraint);
            if (ScrollOwner != null)
                ScrollOwner.InvalidateScrollInfo();
            return size;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            Size size = base.ArrangeOverride(arrangeBounds);
            if (ScrollOwner != null)
                ScrollOwner.InvalidateScrollInfo();
            return size;
        }

        #region IScrollInfo implementation

        public bool CanHorizontallyScroll
        {
            get { return canHorizontallyScroll; }
            set { canHorizontallyScroll = value; }
        }

        public bool CanVerticallyScroll
        {
            get { return canVerticallyScroll; }
            set { canVerticallyScroll = value; }
        }

        public double ExtentHeight
        {
            get { return LinesInfo.ExtentHeight; }
        }

        public double ExtentWidth
        {
            get { return LinesInfo.ExtentWidth; }
        }

        public double HorizontalOffset
        {
            get { return horizOffset; }
        }

        public double VerticalOffset
        {
            get { return vertOffset; }
        }

        /// <summary>
        /// The viewport is the container's rendered size, so before the first layout it is 0 and
        /// page commands move nothing.
        /// </summary>
        public double ViewportHeight
        {
            get { return ActualHeight; }
        }

        public double ViewportWidth
        {
            get { return ActualWidth; }
        }

        public ScrollViewer ScrollOwner
        {
            get { return scrollOwner; }
            set { scrollOwner = value; }
        }

        /// <summary>
        /// One horizontal line step is the average character width, e.g. offset 30 with width 7
        /// goes to 23; a result below 0 clamps to 0.
        /// </summary>
        public void LineLeft()
        {
            SetHorizontalOffset(HorizontalOffset - LinesInfo.AvgCharWidth);
        }

        public void LineRight()
        {
            SetHorizontalOffset(HorizontalOffset + LinesInfo.AvgCharWidth);
        }

        public void LineDown()
        {
            SetVerticalOffset(VerticalOffset + LinesInfo.AvgCharHeight);
        }

        public void LineUp()
        {
            SetVerticalOffset(VerticalOffset - LinesInfo.AvgCharHeight);
        }

        /// <summary>
        /// Puts the rectangle's top-left at the offsets and returns the viewport at the clamped
        /// offsets, e.g. X 1000 with a MaxScrollWidth of 300 yields a rectangle at X 300.
        /// </summary>
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            SetHorizontalOffset(rectangle.X);
            SetVerticalOffset(rectangle.Y);
            if (ScrollOwner != null)
                ScrollOwner.InvalidateScrollInfo();
            return new Rect(HorizontalOffset, VerticalOffset, ViewportWidth, ViewportHeight);
        }

        /// <summary>
        /// Goes through the owner's LineDown rather than this container's, so the ScrollViewer
        /// handles each step; without an owner the wheel does nothing.
        /// </summary>
        public void MouseWheelDown()
        {
            if (ScrollOwner != null)
                MouseWheelScroll(ScrollOwner.LineDown);
        }

        public void MouseWheelLeft()
        {
            if (ScrollOwner != null)
                MouseWheelScroll(ScrollOwner.LineLeft);
        }

        public void MouseWheelRight()
        {
            if (ScrollOwner != null)
                MouseWheelScroll(ScrollOwner.LineRight);
        }

        public void MouseWheelUp()
        {
            if (ScrollOwner != null)
                MouseWheelScroll(ScrollOwner.LineUp);
        }

        public void PageDown()
        {
            SetVerticalOffset(VerticalOffset + ViewportHeight * PageSize);
        }

        public void PageLeft()
        {
            SetHorizontalOffset(HorizontalOffset - ViewportWidth * PageSize);
        }

        public void PageRight()
        {
            SetHorizontalOffset(HorizontalOffset + ViewportWidth * PageSize);
        }

        public void PageUp()
        {
            SetVerticalOffset(VerticalOffset - ViewportHeight * PageSize);
        }

        /// <summary>
        /// Clamps to the range 0 to MaxScrollWidth, so 350 with a bound of 300 stores 300, then
        /// requests a re-render so the painter picks up the offset; the owner is not notified here.
        /// </summary>
        public void SetHorizontalOffset(double offset)
        {
            if (offset < 0) horizOffset = 0;
            else if (offset > MaxScrollWidth) horizOffset = MaxScrollWidth;
            else horizOffset = offset;
            InvalidateVisual();
        }

        public void SetVerticalOffset(double offset)
        {
            if (offset < 0) vertOffset = 0;
            else if (offset > MaxScrollHeight) vertOffset = MaxScrollHeight;
            else vertOffset = offset;
            InvalidateVisual();
        }
        #endregion
    }
}
