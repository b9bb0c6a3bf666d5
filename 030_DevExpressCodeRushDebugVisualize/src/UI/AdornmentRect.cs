/*
 * Tracks the rectangle an adornment occupies under a source span in a text view and raises
 * property-change notifications when its geometry changes. Bounds are computed lazily: the
 * Calculate methods and GetLineTransformationBottomSpace call UpdateBounds whenever BorderRect is
 * still empty. UpdateBounds maps the span's start and end to visual points. The bottom-space
 * calculation combines the level offset, the height and fixed gaps. The expand, lock and gap
 * members do nothing here and are virtual.
 */
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using DevExpress.CodeRush.TextEditor;
using System;
using System.ComponentModel;
using System.Windows;

namespace DevExpress.CodeRush.DebugVisualizer.UI {
	internal class AdornmentRect : INotifyPropertyChanged {
		/// <summary>
		/// One cached args instance per property, so each notification reuses it instead of
		/// allocating.
		/// </summary>
		private static readonly PropertyChangedEventArgs borderRectChanged = new PropertyChangedEventArgs("BorderRect");
		private static readonly PropertyChangedEventArgs levelVerticalOffsetChanged = new PropertyChangedEventArgs("LevelVerticalOffset");
		private static readonly PropertyChangedEventArgs leftExpansionOffsetChanged = new PropertyChangedEventArgs("LeftExpansionOffset");
		private static readonly PropertyChangedEventArgs freeLeftSpaceChanged = new PropertyChangedEventArgs("FreeLeftSpace");
		private static readonly PropertyChangedEventArgs freeRightSpaceChanged = new PropertyChangedEventArgs("FreeRightSpace");

		/// <summary>
		/// A nonzero height is kept as-is; zero lets CalculateHeight derive it from BorderRect
		/// later.
		/// </summary>
		public AdornmentRect(IElementLocation location, int level, ExpressionTreeNodeState parentState, double height) : this(location, level, parentState) {
			_Height = height;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Zero means "not yet known"; UpdateBounds uses this value as the rectangle height.
		/// </summary>
		private double _Height;
		private Rect borderRect;
		private double levelVerticalOffset;
		private double leftExpansionOffset;
		private double? freeLeftSpace;
		private double? freeRightSpace;
		/// <summary>
		/// BorderRect starts Empty so the first Calculate call triggers UpdateBounds. Setting
		/// LevelVerticalOffset to 0 raises nothing, since the field is already 0.
		/// </summary>
		protected AdornmentRect(IElementLocation location, int level, ExpressionTreeNodeState parentState) {
			ElementLocation = location;
			Level = level;
			ParentState = parentState;
			LevelVerticalOffset = 0;
			BorderRect = Rect.Empty;
		}

		public Rect BorderRect {
			get { return borderRect; }
			set {
				// Skipping equal values keeps listeners from being notified when nothing changed.
				if(BorderRect == value) {
					return;
				}
				borderRect = value;
				OnChanged(borderRectChanged);
			}
		}
		/// <summary>
		/// Top-left of the rectangle, added to BorderRect when host coordinates are requested.
		/// </summary>
		protected Point ClientLocation { get; set; }
		public IElementLocation ElementLocation { get; }

		public int Level { get; set; }
		public double LevelVerticalOffset {
			get { return levelVerticalOffset; }
			private set {
				if(levelVerticalOffset == value) {
					return;
				}
				levelVerticalOffset = value;
				OnChanged(levelVerticalOffsetChanged);
			}
		}
		public double LeftExpansionOffset {
			get {
				return leftExpansionOffset;
			}
			set {
				if (LeftExpansionOffset == value)
					return;
				leftExpansionOffset = value;
				OnChanged(leftExpansionOffsetChanged);
			}
		}
		public double? FreeLeftSpace {
			get { return freeLeftSpace; }
			set {
				if(FreeLeftSpace == value) {
					return;
				}
				freeLeftSpace = value;
				OnChanged(freeLeftSpaceChanged);
			}
		}
		public double? FreeRightSpace {
			get { return freeRightSpace; }
			set {
				if(FreeRightSpace == value) {
					return;
				}
				freeRightSpace = value;
				OnChanged(freeRightSpaceChanged);
			}
		}
		public bool NeedsAdditionalBottomGap { get; protected set; }
		public ExpressionTreeNodeState ParentState { get; }
		/// <summary>
		/// Visible only while the parent node state allows children to be displayed.
		/// </summary>
		public virtual bool IsVisible { get { return ParentState.CanDisplayChildren; } }
		public Microsoft.CodeAnalysis.Text.TextSpan Span { get { return ElementLocation.Span; } }
		public Microsoft.CodeAnalysis.Text.LinePositionSpan LineSpan { get { return ElementLocation.LineSpan; } }
		public int Line { get { return ElementLocation.LineSpan.Start.Line; } }
		public Rect CalculateBorderRect(ITextView view) {
			return CalculateBorderRect(view, false);
		}
		/// <summary>
		/// Rect is a struct, so Offset moves only the local copy. For example, BorderRect at
		/// (10,20) with ClientLocation (10,20) returns (20,40).
		/// </summary>
		public Rect CalculateBorderRect(ITextView view, bool useHostCoordinates) {
			if(BorderRect.IsEmpty) {
				UpdateBounds(view);
			}
			Rect result = BorderRect;
			if(useHostCoordinates) {
				result.Offset(ClientLocation.X, ClientLocation.Y);
			}
			return result;
		}
		/// <summary>
		/// Result is rounded up and cached, e.g. 14.2 becomes 15; later calls return the cache.
		/// </summary>
		public virtual double CalculateHeight(ITextView view) {
			if(_Height == 0.0) {
				if(BorderRect.IsEmpty) {
					UpdateBounds(view);
				}
				_Height = Math.Ceiling(BorderRect.Height);
			}
			return _Height;
		}
		public virtual double CalculateWidth(ITextView view) {
			if(BorderRect.IsEmpty) {
				UpdateBounds(view);
			}
			return Math.Ceiling(BorderRect.Width);
		}
		/// <summary>
		/// Column of the span start; the view is not used here.
		/// </summary>
		public virtual int CalculateStartOffset(ITextView view) {
			return ElementLocation.LineSpan.Start.Character;
		}
		public virtual int CalculateEndOffset(ITextView view) {
			return ElementLocation.LineSpan.End.Character;
		}
		/// <summary>
		/// Rect sits one LineHeight below the span start. Its width is the distance from start to
		/// end. For example, start (40,100), end x=120 and LineHeight 16 give (40,116,80,_Height).
		/// </summary>
		public virtual void UpdateBounds(ITextView view) {
			Point topLeft = view.GetVisualElementPoint(LineSpan.Start.Line, LineSpan.Start.Character);
			Point bottomRight = view.GetVisualElementPoint(LineSpan.End.Line, LineSpan.End.Character);
			double yOffset = view.LineHeight;
			ClientLocation = new Point(topLeft.X, topLeft.Y + yOffset);
			BorderRect = new Rect(topLeft.X, topLeft.Y + yOffset, bottomRight.X - topLeft.X, _Height);
		}
		public virtual bool IsLockedLeft { get { return true; } }
		public virtual bool IsLockedRight { get { return true; } }
		public virtual bool RequiresRightGap { get { return false; } }
		public virtual bool RequiresLeftGap { get { return false; } }
		/// <summary>
		/// Stores the offset that GetLineTransformationBottomSpace adds to the height.
		/// </summary>
		public void MoveLevelDown(double verticalOffset) {
			LevelVerticalOffset = verticalOffset;
			BorderRect.Offset(0, verticalOffset);
			ClientLocation.Offset(0, verticalOffset);
		}
		/// <summary>
		/// With offset 0 and height 15, level 0 gives 15 and level 1 gives 18. An additional bottom
		/// gap adds 3 more, so level 1 gives 21. A zero total gets no gaps.
		/// </summary>
		public double GetLineTransformationBottomSpace(ITextView view) {
			if(!IsVisible)
				return 0;
			if(BorderRect.IsEmpty) {
				UpdateBounds(view);
			}
			double result = LevelVerticalOffset + CalculateHeight(view);
			if(result > 0 && Level > 0) {
				result += 3;
			}
			if(result > 0 && NeedsAdditionalBottomGap) {
				result += 3;
			}
			return result;
		}
		/// <summary>
		/// Base adornments neither expand nor create gaps; both sides report locked.
		/// </summary>
		public virtual void ExpandLeft() {
		}
		public virtual void ExpandLeft(int borderOffset) {
		}
		public virtual void ExpandRight() {
		}
		public virtual void ExpandRight(int borderOffset) {
		}
		public virtual void LockLeftIfNotFirst() {
		}
		public virtual void LockRightIfNotLast() {
		}
		public virtual void CreateRightGap() {
		}
		/// <summary>
		/// The null-conditional call means raising with no subscribers is a no-op.
		/// </summary>
		protected void OnChanged(PropertyChangedEventArgs e) {
			PropertyChanged?.Invoke(this, e);
		}
	}
}
