/*
 * Keeps a static registry of code preview windows. It hides them while Ctrl is held and shows them
 * again on release. It also moves message hints so they avoid reserved source lines, the
 * registered windows and each other. A private instance, created during static setup, subscribes
 * to key events. _CTRLKeyIsDown makes only actual Ctrl transitions act. For relocation, reserved
 * ranges are widened to whole lines and turned into screen rectangles, and the window bounds are
 * added to them. Candidate spots above, to the right of and below each rectangle are then
 * gathered. Each spot must fit one screen, and the closest by squared distance wins.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;
using Point = System.Drawing.Point;

namespace DevExpress.CodeRush.UserControls {
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;
	public sealed class CodePreviewWindowManager {
		static readonly CodePreviewWindowHintCollection _Windows = new CodePreviewWindowHintCollection();
		/// <summary>
		/// Creating this instance runs the private constructor, which hooks the key events. Nothing
		/// else reads it.
		/// </summary>
		static readonly CodePreviewWindowManager _Instance = new CodePreviewWindowManager();
		static bool _CTRLKeyIsDown;
		
		CodePreviewWindowManager() {
			EventNexus.KeyDown += new KeyDownEventHandler(EventNexus_KeyDown);
			EventNexus.KeyUp += new KeyUpEventHandler(EventNexus_KeyUp);
		}

		/// <summary>
		/// Acts only on the change from Ctrl held to released, so repeated key-up events do not
		/// reshow the windows each time.
		/// </summary>
		void EventNexus_KeyUp(KeyUpEventArgs ea) {
			bool CtrlKeyDown = ea.CtrlKeyDown;
			if(!CtrlKeyDown && _CTRLKeyIsDown) {
				_CTRLKeyIsDown = false;
				MakeOpaque();
			}
		}

		/// <summary>
		/// Key repeat while Ctrl is held does not call MakeTransparent again, because the flag is
		/// already set.
		/// </summary>
		void EventNexus_KeyDown(KeyDownEventArgs ea) {
			bool CtrlKeyDown = ea.CtrlKeyDown;
			if(CtrlKeyDown && !_CTRLKeyIsDown) {
				_CTRLKeyIsDown = true;
				MakeTransparent();
			}
		}

		public static void AddWindow(CodePreviewWindowHint win) {
			if(_Windows != null)
				_Windows.Add(win);
		}
		public static void RemoveWindow(CodePreviewWindowHint win) {
			if(_Windows.Contains(win))
				_Windows.Remove(win);
		}

		/// <summary>
		/// Besides making each window transparent, this also hides it.
		/// </summary>
		public static void MakeTransparent() {
			if(_Windows == null)
				return;

			foreach(CodePreviewWindowHint win in _Windows) {
				win.MakeTransparent();
				win.Hide();
			}

		}

		public static void MakeOpaque() {
			if(_Windows == null)
				return;

			foreach(CodePreviewWindowHint win in _Windows) {
				win.MakeOpaque();
				win.Show();
			}
		}

		/// <summary>
		/// An empty rectangle never intersects.
		/// </summary>
		public static bool IntersectsWith(Rectangle rect) {
			if(rect.IsEmpty)
				return false;
			foreach(CodePreviewWindowHint win in _Windows) {
				if(win.Bounds.IntersectsWith(rect)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Evaluated lazily, so each enumeration reflects the registry at that moment.
		/// GetReservedBounds depends on this.
		/// </summary>
		public static IEnumerable<Rectangle> CodePreviewWindowBounds {
			get {
				if(_Windows == null)
					yield break;

				foreach(CodePreviewWindowHint win in _Windows)
					yield return win.Bounds;
			}
		}

		public static void CorrectLocationIfNeeded(MessageHintBase hint, IEnumerable<SourceRange> reservedRanges) {
			if(hint == null || reservedRanges == null)
				return;
			CorrectLocationsIfNeeded(new MessageHintBase[] { hint }, reservedRanges);
		}

		/// <summary>
		/// Returns Point.Empty when there is no active document view. Returns the original location
		/// when nothing overlaps.
		/// </summary>
		public static Point GetNearestBestPosition(IEnumerable<SourceRange> reservedRanges, Rectangle bounds) {
			TextView view = CodeRush.Documents.ActiveTextView;
			if(view == null || view.TextDocument == null)
				return System.Drawing.Point.Empty;
			List<SourceRange> reservedRangesCorrected = GetReservedSourceRanges(view, reservedRanges);
			List<Rectangle> reservedBounds = GetReservedBounds(view, reservedRangesCorrected);
			if(!IsIntersected(bounds, reservedBounds))
				return bounds.Location;
			return GetNearestAvailablePosition(reservedBounds, bounds);
		}

		/// <summary>
		/// Preview windows in the batch are taken out of the registry for the duration, so their
		/// own bounds are not treated as obstacles to themselves. removedHints stops a hint listed
		/// twice from being removed twice. The finally block re-adds them even if relocation
		/// throws.
		/// </summary>
		public static void CorrectLocationsIfNeeded(IEnumerable<MessageHintBase> hints, IEnumerable<SourceRange> reservedRanges) {
			if(hints == null || reservedRanges == null)
				return;

			List<CodePreviewWindowHint> removedHints = new List<CodePreviewWindowHint>();
			try {
				foreach(MessageHintBase messageHint in hints) {
					CodePreviewWindowHint hint = messageHint as CodePreviewWindowHint;
					if(hint != null && _Windows.Contains(hint)) {
						if(!removedHints.Contains(hint)) {
							removedHints.Add(hint);
							_Windows.Remove(hint);
						}
					}
				}
				CorrectLocation(hints, reservedRanges);
			} finally {
				foreach(CodePreviewWindowHint hint in removedHints) {
					_Windows.Add(hint);
				}
			}
		}

		/// <summary>
		/// Hints are placed in order, and each hint's final bounds join the reserved set. Later
		/// hints therefore avoid earlier ones. Disposed or null hints are skipped, and an empty
		/// result leaves the hint where it is.
		/// </summary>
		static void CorrectLocation(IEnumerable<MessageHintBase> hints, IEnumerable<SourceRange> reservedRanges) {
			TextView view = CodeRush.Documents.ActiveTextView;
			if(view == null || view.TextDocument == null)
				return;
			List<SourceRange> reservedRangesCorrected = GetReservedSourceRanges(view, reservedRanges);
			List<Rectangle> reservedBounds = GetReservedBounds(view, reservedRangesCorrected);

			foreach(MessageHintBase hint in hints) {
				if(hint != null && !hint.IsDisposed) {
					if(IsIntersected(hint.Bounds, reservedBounds)) {
						Point availableLocation = GetNearestAvailablePosition(reservedBounds, hint.Bounds);
						if(!availableLocation.IsEmpty) {
							hint.Location = availableLocation;
						}
					}
					reservedBounds.Add(hint.Bounds);
				}
			}
		}

		static List<SourceRange> GetReservedSourceRanges(TextView view, IEnumerable<SourceRange> reservedRanges) {
			List<SourceRange> result = new List<SourceRange>();
			TextDocument document = view.TextDocument;
			if(document == null || reservedRanges == null)
				return result;

			foreach(SourceRange range in reservedRanges)
				AddReservedSourceRange(result, document, range);
			return result;
		}

		static List<Rectangle> GetReservedBounds(TextView view, IEnumerable<SourceRange> reservedRanges) {
			List<Rectangle> result = new List<Rectangle>();

			List<SourceRange> reservedRangesCorrected = GetReservedSourceRanges(view, reservedRanges);

			foreach(SourceRange range in reservedRangesCorrected) {
				AddToReservedBounds(result, view, range);
			}

			foreach(Rectangle bounds in CodePreviewWindowBounds) {
				if(!result.Contains(bounds))
					result.Add(bounds);
			}

			return result;
		}

		static void AddReservedSourceRange(List<SourceRange> ranges, TextDocument document, SourceRange range) {
			if(ranges == null || document == null)
				return;
			int start = range.Start.Line;
			int end = range.End.Line;
			for(int line = start; line <= end; ++line) {
				SourceRange lineRange = document.GetLineRange(line);
				if(!ranges.Contains(lineRange))
					ranges.Add(lineRange);
			}
		}

		/// <summary>
		/// The view rectangle is converted to screen coordinates so it can be compared with window
		/// bounds.
		/// </summary>
		static void AddToReservedBounds(List<Rectangle> result, TextView view, SourceRange range) {
			DevExpress.ZenmeRix.Platform.Drawing.Rect rect = view.GetRectangleFromSourceRange(range);
			System.Drawing.Rectangle r = rect.ConvertTo<Rectangle>();
			r = view.ToScreenRect(r);
			if(!result.Contains(r))
				result.Add(r);
		}

		static Point GetNearestAvailablePosition(IEnumerable<Rectangle> reserved, Rectangle bounds) {
			List<Rectangle> availablePositions = new List<Rectangle>();

			foreach(Rectangle item in reserved) {
				GetAvailablePositionsFor(item, availablePositions, reserved, bounds);
			}
			return GetNearestPosition(availablePositions, bounds);
		}

		/// <summary>
		/// Falls back to the current location when there are no candidates. The strict comparison
		/// in UpdateMinSpace keeps the first candidate on a tie.
		/// </summary>
		static Point GetNearestPosition(List<Rectangle> availablePositions, Rectangle bounds) {
			if(availablePositions == null || availablePositions.Count == 0)
				return bounds.Location;

			double minSpace = double.MaxValue;
			Rectangle nearestRect = Rectangle.Empty;
			foreach(Rectangle item in availablePositions) {
				double space = GetSpace(bounds.Location, item.Location);
				UpdateMinSpace(item, space, ref minSpace, ref nearestRect);
			}
			return nearestRect.Location;
		}

		static void UpdateMinSpace(Rectangle item, double space, ref double minSpace, ref Rectangle nearest) {
			if(space >= minSpace)
				return;
			minSpace = space;
			nearest = item;
		}

		/// <summary>
		/// Squared distance keeps the same ordering without a square root. For example, (0,0) and
		/// (3,4) give 25.
		/// </summary>
		static double GetSpace(Point point, Point point_2) {
			return (point.X - point_2.X) * (point.X - point_2.X) + (point.Y - point_2.Y) * (point.Y - point_2.Y);
		}

		/// <summary>
		/// Only the top, right and bottom sides are tried, never the left.
		/// </summary>
		static void GetAvailablePositionsFor(Rectangle item, List<Rectangle> availablePositions, IEnumerable<Rectangle> reserved, Rectangle bounds) {
			if(item.IsEmpty || availablePositions == null || reserved == null || bounds.IsEmpty)
				return;
			TryTop(item, availablePositions, reserved, bounds);
			TryRight(item, availablePositions, reserved, bounds);
			TryBottom(item, availablePositions, reserved, bounds);
		}

		static void TryBottom(Rectangle item, List<Rectangle> availablePositions, IEnumerable<Rectangle> reserved, Rectangle bounds) {
			bounds.Location = new Point(bounds.X, item.Bottom);
			if(Try(item, availablePositions, reserved, bounds))
				return;

			TryShifted(item, bounds, availablePositions, reserved);
		}

		/// <summary>
		/// Steps right past whichever other reserved rectangle overlaps, until the spot is free.
		/// For example, a blocker with Right 300 moves X to 300. If a step leaves every screen, no
		/// candidate is added. Adjacent rectangles do not count as intersecting, so touching the
		/// item itself is allowed.
		/// </summary>
		static void TryShifted(Rectangle item, Rectangle bounds, List<Rectangle> availablePositions, IEnumerable<Rectangle> reserved) {
			Rectangle intersected = GetIntersected(bounds, item, reserved);
			while(!intersected.IsEmpty) {
				bounds.Location = new Point(intersected.Right, bounds.Y);
				if(IsOutOfTheScreen(bounds))
					return;
				intersected = GetIntersected(bounds, item, reserved);
			}
			if(!availablePositions.Contains(bounds))
				availablePositions.Add(bounds);
		}

		/// <summary>
		/// Rectangles equal in value to item are skipped too. The first overlapping rectangle found
		/// is returned, not the closest.
		/// </summary>
		static Rectangle GetIntersected(Rectangle bounds, Rectangle item, IEnumerable<Rectangle> reserved) {
			foreach(Rectangle it in reserved) {
				if(it == item)
					continue;
				if(it.IntersectsWith(bounds))
					return it;
			}
			return Rectangle.Empty;
		}

		static bool IsIntersected(Rectangle bounds, IEnumerable<Rectangle> reserved) {
			foreach(Rectangle item in reserved) {
				if(item.IntersectsWith(bounds))
					return true;
			}
			return false;
		}

		static void TryRight(Rectangle item, List<Rectangle> availablePositions, IEnumerable<Rectangle> reserved, Rectangle bounds) {
			bounds.Location = new Point(item.Right, bounds.Top);
			if(Try(item, availablePositions, reserved, bounds))
				return;
			TryShifted(item, bounds, availablePositions, reserved);
		}

		/// <summary>
		/// Places the bottom edge of bounds on the item's top edge and keeps X.
		/// </summary>
		static void TryTop(Rectangle item, List<Rectangle> availablePositions, IEnumerable<Rectangle> reserved, Rectangle bounds) {
			bounds.Location = new Point(bounds.X, item.Top - bounds.Height);
			if(Try(item, availablePositions, reserved, bounds))
				return;
			TryShifted(item, bounds, availablePositions, reserved);
		}

		/// <summary>
		/// A candidate already listed counts as success. A candidate that is off screen or blocked
		/// by another reserved rectangle fails, and the caller then tries shifting it.
		/// </summary>
		static bool Try(Rectangle item, List<Rectangle> availablePositions, IEnumerable<Rectangle> reserved, Rectangle bounds) {
			if(availablePositions.Contains(bounds))
				return true;

			if(IsOutOfTheScreen(bounds))
				return false;

			if(!GetIntersected(bounds, item, reserved).IsEmpty)
				return false;

			availablePositions.Add(bounds);
			return true;
		}

		/// <summary>
		/// bounds must be wholly inside one screen. A rectangle spanning two monitors counts as out
		/// of the screen.
		/// </summary>
		static bool IsOutOfTheScreen(Rectangle bounds) {
			Screen[] screens = Screen.AllScreens;
			foreach(Screen screen in screens) {
				if(screen.Bounds.Contains(bounds))
					return false;
			}
			return true;
		}
	}
}
