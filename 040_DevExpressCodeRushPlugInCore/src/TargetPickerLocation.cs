/*
 * Tracks an insertion gap among the sibling members of one type, moves it by a member or by a
 * region boundary at a time, and turns it into a document position. TopElement sits above the gap
 * and BottomElement below it. ActiveElement is the element whose start or end gives the position,
 * and synthetic elements stand in past the first and last member. Each successful move calls
 * SetPositions to refresh the cached active start and end points, which feed the insertion points.
 * Options.Bounds can refuse a move. DropTargetEditPoint must run before SourcePoint or
 * AdjustExpansion is read, since both go through EditPoint.
 */
using DevExpress.CodeRush.StructuralParser;
using EnvDTE;
using CodeElement = DevExpress.CodeRush.StructuralParser.CodeElement;
using System;
using System.Collections;
using System.ComponentModel;
using System.Text;

namespace DevExpress.CodeRush.PlugInCore {
	public class TargetPickerLocation {
		/// <summary>
		/// Member range plus its doc comment. The fake boundaries use BlockElementsWithRegions
		/// instead, so they fall outside any region that wraps the first or last member.
		/// </summary>
		public const BlockElements DefaultBlockElements = BlockElements.FullMethod | BlockElements.Documentation;
		public const BlockElements BlockElementsWithRegions = BlockElements.FullMethod | BlockElements.Documentation | BlockElements.Regions;

		TargetPickerOptions _Options;

		/// <summary>
		/// Top is the element above the gap and bottom the element below it; either may be a fake
		/// element. After a member move, active is the bottom element, or the old bottom when no
		/// next element or fake end exists.
		/// </summary>
		protected LanguageElement _TopElement;
		protected LanguageElement _BottomElement;
		protected LanguageElement _ActiveElement;

		/// <summary>
		/// Cached by SetPositions from the active element's plain range or its full block range,
		/// depending on Options.UseFullBlock.
		/// </summary>
		protected SourcePoint _ActiveStartPoint;
		protected SourcePoint _ActiveEndPoint;
		/// <summary>
		/// Sorted region boundary points strictly inside the current gap. An empty active inner
		/// point means the gap sits at a member edge rather than at a region boundary.
		/// </summary>
		SourcePoint _ActiveInnerPoint;
		ArrayList _InnerPoints;

		LanguageElement _FirstSibling;
		LanguageElement _LastSibling;
		/// <summary>
		/// Zero-width Method elements one line above the first sibling's block and one line below
		/// the last; they act as the outer walls of movement. Either is null when it can't be
		/// placed.
		/// </summary>
		LanguageElement _FakeStart;
		LanguageElement _FakeEnd;
		bool _IsUnderActive;
		/// <summary>
		/// Set only by DropTargetEditPoint.
		/// </summary>
		EditPoint _EditPoint;

		/// <summary>
		/// Leaves top and bottom null, so MoveUp and MoveDown return at once until Initialize has
		/// run.
		/// </summary>
		protected TargetPickerLocation(TargetPickerOptions options)
		{
			_ActiveInnerPoint = SourcePoint.Empty;
			_ActiveStartPoint = SourcePoint.Empty;
			_ActiveEndPoint = SourcePoint.Empty;
			_Options = options;
			_IsUnderActive = false;
		}

		public TargetPickerLocation(LanguageElement startElement, TargetPickerOptions options)
			: this(options)
		{
			Initialize(startElement);
		}

		/// <summary>
		/// Returns null when no earlier sibling is a CodeElement; TakePrevMembers then falls back
		/// to _FakeStart.
		/// </summary>
		LanguageElement GetPreviousElement()
		{
			LanguageElement element;
			for ( element = _TopElement.PreviousCodeSibling; element != null; element = element.PreviousCodeSibling ) {
				if ( element is CodeElement )
					break;
			}
			return element;
		}

		LanguageElement GetNextElement()
		{
			LanguageElement element;
			for ( element = _BottomElement.NextCodeSibling; element != null; element = element.NextCodeSibling ) {
				if ( element is CodeElement )
					break;
			}
			return element;
		}

		void CollectPoints(ArrayList list, SourceRange scope, SourcePoint point, bool takeLineStart)
		{
			if ( point.IsEmpty )
				return;
			if ( scope.Contains(point) && scope.Start.Line != point.Line && scope.End.Line != point.Line ) {
				SourcePoint newPoint = point;
				if ( takeLineStart )
					newPoint = new SourcePoint(point.Line, 1);
				if ( !list.Contains(newPoint) )
					list.Add(newPoint);
			}
		}

		/// <summary>
		/// Region starts are taken as they are, and region ends at the start of their line; nested
		/// regions are walked recursively. A node that is not a RegionDirective, including a null
		/// from the cast, ends that branch.
		/// </summary>
		void CollectRegionsInScope(ArrayList list, LanguageElement region, SourceRange scope)
		{
			if ( !(region is RegionDirective) )
				return;
			CollectPoints(list, scope, region.Range.Start, false);
			CollectPoints(list, scope, region.Range.End, true);
			for ( int i = 0; i < region.NodeCount; i++ )
				CollectRegionsInScope(list, region.Nodes[i] as LanguageElement, scope);
		}

		/// <summary>
		/// The gap runs from the top's end to the bottom's start. With UseFullBlock both are
		/// widened to the full block, so doc comments belong to their member and not to the gap.
		/// </summary>
		void GetInnerPointsBounds(LanguageElement start, LanguageElement end, out SourcePoint startPos, out SourcePoint endPos)
		{
			startPos = SourcePoint.Empty;
			endPos = SourcePoint.Empty;
			if ( start == null || end == null )
				return;
			startPos = start.Range.End;
			if ( Options.UseFullBlock )
				startPos = start.GetFullBlockRange(DefaultBlockElements).End;
			endPos = end.Range.Start;
			if ( Options.UseFullBlock )
				endPos = end.GetFullBlockRange(DefaultBlockElements).Start;
		}

		/// <summary>
		/// Sorting by SourcePointComparer puts the list in text order, which the previous and next
		/// lookups rely on.
		/// </summary>
		ArrayList GetInnerPoints(SourceFile file, SourceRange scope)
		{
			ArrayList list = new ArrayList();
			if ( file == null || file.RegionRootNode == null || scope.IsEmpty)
				return list;
			for ( int i = 0; i < file.RegionRootNode.NodeCount; i++ ) {
				CollectRegionsInScope(list, file.RegionRootNode.Nodes[i] as LanguageElement, scope);
			}
			list.Sort(new SourcePointComparer());
			return list;
		}

		/// <summary>
		/// Returns an empty list when either bound is missing or the gap is empty or inverted.
		/// </summary>
		ArrayList GetInnerPoints(LanguageElement start, LanguageElement end)
		{
			ArrayList list = new ArrayList();
			SourcePoint startPos, endPos;
			GetInnerPointsBounds(start, end, out startPos, out endPos);
			if ( startPos.IsEmpty || endPos.IsEmpty || startPos >= endPos)
				return list;
			SourceRange scope = new SourceRange(startPos, endPos);
			SourceFile file = start.FileNode;
			if ( file == null || file.RegionRootNode == null )
				return list;
			return GetInnerPoints(file, scope);
		}

		/// <summary>
		/// Linear search by equality; returns -1 for a null list or an empty point.
		/// </summary>
		int GetIndex(ArrayList points, SourcePoint active)
		{
			if ( points == null || active.IsEmpty )
				return -1;
			int count = points.Count;
			for ( int i = 0; i < count; i++ ) {
				SourcePoint point = (SourcePoint)points[i];
				if ( point == active )
					return i;
			}
			return -1;
		}

		/// <summary>
		/// An empty active point, meaning the member edge, starts past the end, so the first step
		/// up picks the last point. For points [A, B]: empty gives B, B gives A, and A is clamped
		/// to give A again, which the caller sees as no movement.
		/// </summary>
		SourcePoint GetPrevInnerPoint(ArrayList points, SourcePoint active)
		{
			int index = GetIndex(points, active);
			if ( index < 0 ) {
				if ( active.IsEmpty && points != null )
					index = points.Count;
				else
					return SourcePoint.Empty;
			}
			--index;
			if ( index < 0 )
				index = 0;
			if ( index >= points.Count )
				return SourcePoint.Empty;
			return (SourcePoint)points[index];
		}

		/// <summary>
		/// Returns empty from an empty point or from the last point, signalling that the gap has
		/// left its inner points.
		/// </summary>
		SourcePoint GetNextInnerPoint(ArrayList points, SourcePoint active)
		{
			int index = GetIndex(points, active);
			if ( index < 0 )
				return SourcePoint.Empty;
			index++;
			if ( index >= points.Count )
				return SourcePoint.Empty;
			return (SourcePoint)points[index];
		}

		/// <summary>
		/// True only when the active point changed to another non-empty point inside Bounds.
		/// Reaching the first point again returns false, so MoveUp goes on to the previous member.
		/// </summary>
		bool GetPrevInnerPoint()
		{
			SourcePoint oldPoint = _ActiveInnerPoint;
			SourcePoint newPoint = GetPrevInnerPoint(_InnerPoints, oldPoint);
			SourceRange bounds = _Options.Bounds;
			if ( !newPoint.IsEmpty && !bounds.IsEmpty && !bounds.Contains(newPoint) )
				return false;
			_ActiveInnerPoint = newPoint;
			if ( !_ActiveInnerPoint.IsEmpty && _ActiveInnerPoint != oldPoint )
				return true;
			return false;
		}

		/// <summary>
		/// Also true when stepping off the last point onto empty, the bottom member's edge. For [A,
		/// B]: A goes to B, B goes to empty (still true), and only the next call returns false so
		/// that MoveDown takes the next member.
		/// </summary>
		bool TakeNextInnerPoint()
		{
			SourcePoint oldPoint = _ActiveInnerPoint;
			SourcePoint newPoint = GetNextInnerPoint(_InnerPoints, oldPoint);
			SourceRange bounds = _Options.Bounds;
			if ( !newPoint.IsEmpty && !bounds.IsEmpty && !bounds.Contains(newPoint) )
				return false;
			_ActiveInnerPoint = newPoint;
			if ( !_ActiveInnerPoint.IsEmpty )
				return true;
			if ( _ActiveInnerPoint.IsEmpty && !oldPoint.IsEmpty )
				return true;
			return false;
		}

		/// <summary>
		/// Shifts the gap up one member: the old top becomes bottom and active, and the inner point
		/// is cleared so the position is at that member's edge, the lowest spot of the new gap. The
		/// move is refused when Bounds starts on a line below the old top's start line.
		/// </summary>
		bool TakePrevMembers(bool considerInnerPoints)
		{
			LanguageElement element = GetPreviousElement();
			LanguageElement top = _TopElement;
			LanguageElement activeElement = _TopElement;
			if ( element == null )
				element = _FakeStart;
			if ( !_Options.Bounds.IsEmpty && _Options.Bounds.Start.Line > activeElement.Range.Start.Line )
				return false;
			_TopElement = element;
			_BottomElement = top;
			_ActiveElement = activeElement;
			_InnerPoints = null;
			_ActiveInnerPoint = SourcePoint.Empty;
			if ( considerInnerPoints )
				_InnerPoints = GetInnerPoints(_TopElement, _BottomElement);
			return true;
		}

		/// <summary>
		/// Shifts the gap down one member: the old bottom becomes top, and the position starts at
		/// the first inner point, the highest spot of the new gap. The move is refused when Bounds
		/// ends on a line above the active element's end line.
		/// </summary>
		bool TakeNextMembers(bool considerInnerPoints)
		{
			LanguageElement top = _BottomElement;
			LanguageElement element = GetNextElement();
			if ( element == null )
				element = _FakeEnd;
			// With no next element and no fake end, bottom becomes null and the old bottom stays
			// active, so the insertion point uses its end.
			LanguageElement activeElement = element != null ? element : top;
			if ( !_Options.Bounds.IsEmpty && _Options.Bounds.End.Line < activeElement.Range.End.Line )
				return false;
			_TopElement = top;
			_BottomElement = element;
			_ActiveElement = activeElement;
			_InnerPoints = null;
			_ActiveInnerPoint = SourcePoint.Empty;
			if ( considerInnerPoints ) {
				_InnerPoints = GetInnerPoints(_TopElement, _BottomElement);
				_ActiveInnerPoint = _InnerPoints != null && _InnerPoints.Count > 0 ? (SourcePoint)_InnerPoints[0] : SourcePoint.Empty;
			}
			return true;
		}

		/// <summary>
		/// Inner points are used up before the gap moves past a member, and a gap already topped by
		/// the fake start stays put.
		/// </summary>
		void MoveUp(bool considerInnerPoints)
		{
			if ( _TopElement == null )
				return;
			if ( considerInnerPoints && GetPrevInnerPoint() )
				return;
			if ( _FakeStart != null && _TopElement == _FakeStart )
				return;
			if ( TakePrevMembers(considerInnerPoints) )
				SetPositions();
		}

		void MoveDown(bool considerInnerPoints)
		{
			if ( _BottomElement == null )
				return;
			if ( considerInnerPoints && TakeNextInnerPoint() )
				return;
			if ( _FakeEnd != null && _BottomElement == _FakeEnd )
				return;
			if ( TakeNextMembers(considerInnerPoints) )
				SetPositions();
		}

		LanguageElement CreateFakeElement(SourceFile file, int line, int offset)
		{
			if ( file == null || line <= 0 || offset <= 0 )
				return null;
			Method result = new Method();
			result.SetRange(line, offset, line, offset);
			result.SetParent(file);
			return result;
		}

		SourcePoint GetFirstInnerPoint(SourceFile file, LanguageElement scope)
		{
			if ( file == null || scope == null )
				return SourcePoint.Empty;
			ArrayList points = GetInnerPoints(file, scope.Range);
			if ( points == null || points.Count == 0 )
				return SourcePoint.Empty;
			return (SourcePoint)points[0];
		}

		SourcePoint GetLastInnerPoint(SourceFile file, LanguageElement scope)
		{
			if ( file == null || scope == null )
				return SourcePoint.Empty;
			ArrayList points = GetInnerPoints(file, scope.Range);
			if ( points == null || points.Count == 0 )
				return SourcePoint.Empty;
			return (SourcePoint)points[points.Count - 1];
		}

		LanguageElement CreateFakeStart(LanguageElement element)
		{
			if ( element == null )
				return null;
			SourceFile file = element.FileNode;
			LanguageElement first = element.FirstSibling;
			if ( file == null || first == null )
				return null;
			SourcePoint result = first.GetFullBlockRange(BlockElementsWithRegions).Start;
			if ( result.IsEmpty )
				return null;
			SourcePoint innerPoint = GetFirstInnerPoint(file, element.Parent);
			if ( !innerPoint.IsEmpty && innerPoint < result )
				result = innerPoint;
			return CreateFakeElement(file, result.Line - 1, 1);
		}

		LanguageElement CreateFakeEnd(LanguageElement element)
		{
			if ( element == null )
				return null;
			SourceFile file = element.FileNode;
			LanguageElement last = element.LastSibling;
			if ( file == null || last == null )
				return null;
			SourcePoint result = last.GetFullBlockRange(BlockElementsWithRegions).End;
			if ( result.IsEmpty )
				return null;
			SourcePoint innerPoint = GetLastInnerPoint(file, element.Parent);
			if ( !innerPoint.IsEmpty && innerPoint > result )
				result = innerPoint;
			// One line below the latest member or region end, e.g. an end on line 40 gives line
			// 41, column 1. A member ending on the line where its type ends has no line below it
			// inside the type: then there is no synthetic end, and the last target is that member's end.
			if ( element.Parent != null && element.Parent.Range.End.Line == result.Line )
				return null;
			return CreateFakeElement(file, result.Line + 1, 1);
		}

		/// <summary>
		/// Throws on null. With StartAfterMember the first MoveDown puts the element above the gap;
		/// otherwise MoveUp puts it below the gap as the active element. The first move skips inner
		/// points because _InnerPoints is still null.
		/// </summary>
		public void Initialize(LanguageElement element)
		{
			if ( element == null )
				throw new ArgumentNullException("element", "Element must be not null.");
			_FirstSibling = element.FirstSibling;
			_LastSibling = element.LastSibling;
			_FakeStart = CreateFakeStart(element);
			_FakeEnd = CreateFakeEnd(element);
			if ( _Options.StartAfterMember ) {
				_BottomElement = element;
				MoveDown();
			}
			else {
				_TopElement = element;
				MoveUp();
			}
		}

		public virtual void MoveUp()
		{
			MoveUp(true);
		}

		public virtual void MoveDown()
		{
			MoveDown(true);
		}

		/// <summary>
		/// Zero or negative step counts do nothing. Each step can be refused by its own checks.
		/// </summary>
		public void MoveUp(int steps)
		{
			for ( int i = 0; i < steps; i++ )
				MoveUp();
		}

		public void MoveDown(int steps)
		{
			for ( int i = 0; i < steps; i++ )
				MoveDown();
		}

		/// <summary>
		/// A page is ten single moves.
		/// </summary>
		public void MovePageUp()
		{
			MoveUp(10);
		}

		public void MovePageDown()
		{
			MoveDown(10);
		}

		/// <summary>
		/// Places the gap between the fake start and the first sibling at its first inner point.
		/// Options.Bounds is not consulted here.
		/// </summary>
		public void MoveHome()
		{
			_TopElement = _FakeStart;
			_BottomElement = _FirstSibling;
			_ActiveElement = _BottomElement;
			_InnerPoints = GetInnerPoints(_TopElement, _BottomElement);
			_ActiveInnerPoint = _InnerPoints != null && _InnerPoints.Count > 0 ? (SourcePoint)_InnerPoints[0] : SourcePoint.Empty;
			SetPositions();
		}

		/// <summary>
		/// The fake end becomes active, and the inner point is cleared, so the position comes from
		/// the fake end itself.
		/// </summary>
		public void MoveEnd()
		{
			_TopElement = _LastSibling;
			_BottomElement = _FakeEnd;
			_ActiveElement = _BottomElement;
			_InnerPoints = GetInnerPoints(_TopElement, _BottomElement);
			_ActiveInnerPoint = SourcePoint.Empty;
			SetPositions();
		}

		/// <summary>
		/// Runs the insertion point through CorrectEndPoint and keeps the resulting edit point for
		/// SourcePoint and AdjustExpansion.
		/// </summary>
		public EditPoint DropTargetEditPoint(DevExpress.CodeRush.Core.TextDocument document)
		{
			if ( document == null )
				return null;
			SourcePoint position = CorrectEndPoint(InsertionPoint);
			_EditPoint = document.CreateEditPoint(position);
			return _EditPoint;
		}

		/// <summary>
		/// Appends a line break when the edit point is at the active element's start, on the first
		/// line of its full block, or on its doc comment's first line. A break is prepended when
		/// the point is at the active element's end, on the top element's last line, or on the line
		/// just above the full block's last line.
		/// </summary>
		public string AdjustExpansion(string expansion)
		{
			if ( expansion == null || expansion.Length == 0 )
				return expansion;
			StringBuilder resultExpansion = new StringBuilder(expansion);
			SourceRange fullElementRange = ActiveElement.GetFullBlockRange();
			if ( ActiveElement.Range.Start == SourcePoint )
				resultExpansion.AppendFormat("{0}", "\r\n");
			else if ( fullElementRange.Start.Line == SourcePoint.Line )
				resultExpansion.AppendFormat("{0}", "\r\n");
			else if ( ActiveElement is CodeElement ) {
				CodeElement ar = (CodeElement)ActiveElement;
				if ( ar.DocComment != null ) {
					if ( ar.DocComment.StartLine == SourcePoint.Line )
						resultExpansion.AppendFormat("{0}", "\r\n");
				}
			}
			if ( ActiveElement.Range.End == SourcePoint || (HasTopElement && TopElement.Range.End.Line == SourcePoint.Line) )
				resultExpansion.Insert(0, "\r\n");
			else if ( fullElementRange.End.Line - 1 == SourcePoint.Line )
				resultExpansion.Insert(0, "\r\n");
			return resultExpansion.ToString();
		}

		SourcePoint CorrectEndPoint(SourcePoint point)
		{
			if ( point == SourcePoint.Empty )
				return point;
			if ( HasActiveElement ) {
				SourcePoint fullElementRangeEnd = ActiveElement.GetFullBlockRange(DefaultBlockElements).End;
				if ( fullElementRangeEnd == ActiveElement.Range.End )
					return point;
				if ( fullElementRangeEnd.Line == point.Line ) {
					int line = fullElementRangeEnd.Line - 1;
					int offset = fullElementRangeEnd.Offset;
					if ( ActiveElement.Document != null )
						offset = ActiveElement.Document.LengthOfLine(line) + 1;
					fullElementRangeEnd.Set(line, offset);
					return fullElementRangeEnd;
				}
			}
			return point;
		}

		/// <summary>
		/// Column 0 becomes the column after the line's leading whitespace; "    int x;" gives 5.
		/// Without a document it becomes 1.
		/// </summary>
		SourcePoint CorrectOffsetIfZero(DevExpress.CodeRush.Core.TextDocument document, SourcePoint point)
		{
			if ( point.Offset != 0 )
				return point;
			if ( document == null ) {
				point.SetOffset(1);
				return point;
			}
			string line = document.GetLine(point.Line);
			int intend = DevExpress.CodeRush.Text.StringUtils.GetLeadingWhiteSpaceCharCount(line) + 1;
			return new SourcePoint(point.Line, intend);
		}

		/// <summary>
		/// An active inner point overrides the member edge; otherwise the active start point is
		/// used with its column corrected.
		/// </summary>
		SourcePoint GetStartInsertionPoint()
		{
			SourcePoint sp = SourcePoint.Empty;
			if ( HasActiveElement ) {
				sp = ActiveStartPoint;
				if ( !_ActiveInnerPoint.IsEmpty )
					sp = _ActiveInnerPoint;
				else
					sp = CorrectOffsetIfZero(ActiveElement.Document as DevExpress.CodeRush.Core.TextDocument, sp);
			}
			return sp;
		}

		/// <summary>
		/// Same as the start variant, but falls back to the active end point.
		/// </summary>
		SourcePoint GetEndInsertionPoint()
		{
			SourcePoint sp = SourcePoint.Empty;
			if ( HasActiveElement ) {
				sp = ActiveEndPoint;
				if ( !_ActiveInnerPoint.IsEmpty )
					sp = _ActiveInnerPoint;
				else
					sp = CorrectOffsetIfZero(ActiveElement.Document as DevExpress.CodeRush.Core.TextDocument, sp);
			}
			return sp;
		}

		/// <summary>
		/// IsUnderActive forces the end point. Otherwise a bottom element means the gap is above
		/// the active element, so its start is used; without one, the end is used.
		/// </summary>
		SourcePoint GetInsertionPoint()
		{
			if ( IsUnderActive )
				return GetEndInsertionPoint();
			if ( HasBottomElement )
				return GetStartInsertionPoint();
			return GetEndInsertionPoint();
		}

		/// <summary>
		/// With no bottom element the end point is shifted with OffsetPoint(1, 0), unless the last
		/// node in the active element's full block is a using directive.
		/// </summary>
		SourcePoint GetPosition()
		{
			SourcePoint sp = SourcePoint.Empty;
			if ( HasBottomElement )
				sp = GetStartInsertionPoint();
			else {
				sp = GetEndInsertionPoint();
				LanguageElement first, last;
				ActiveElement.GetFullBlockNodes(out first, out last);
				if ( last.ElementType != LanguageElementType.UsingDirective )
					sp = sp.OffsetPoint(1, 0);
			}
			return sp;
		}

		/// <summary>
		/// With no active element the previous cached value is kept, not reset.
		/// </summary>
		protected virtual void SetActiveStartPoint()
		{
			if ( !HasActiveElement )
				return;
			_ActiveStartPoint = ActiveElement.Range.Start;
			if ( Options.UseFullBlock )
				_ActiveStartPoint = ActiveElement.GetFullBlockRange(DefaultBlockElements).Start;
		}

		protected virtual void SetActiveEndPoint()
		{
			if ( !HasActiveElement )
				return;
			_ActiveEndPoint = ActiveElement.Range.End;
			if ( Options.UseFullBlock )
				_ActiveEndPoint = ActiveElement.GetFullBlockRange(DefaultBlockElements).End;
		}

		/// <summary>
		/// Called after every successful move and when IsUnderActive changes.
		/// </summary>
		protected virtual void SetPositions()
		{
			SetActiveStartPoint();
			SetActiveEndPoint();
		}

		// Properties
		public EditPoint EditPoint {
			get { return _EditPoint; }
		}
		/// <summary>
		/// Built from the line and character offset of the stored edit point.
		/// </summary>
		public SourcePoint SourcePoint {
			get { return new SourcePoint(EditPoint.Line, EditPoint.LineCharOffset); }
		}
		public bool HasTopElement {
			get { return _TopElement != null; }
		}
		public bool HasBottomElement {
			get { return _BottomElement != null; }
		}
		public bool HasActiveElement {
			get { return _ActiveElement != null; }
		}

		public TargetPickerOptions Options {
			get { return _Options; }
		}
		public LanguageElement TopElement {
			get { return _TopElement; }
		}
		public LanguageElement BottomElement {
			get { return _BottomElement; }
		}
		public LanguageElement ActiveElement {
			get { return _ActiveElement; }
		}
		public SourcePoint Position {
			get { return GetPosition(); }
		}
		public int Line {
			get { return Position.Line; }
		}
		public int Offset {
			get { return Position.Offset; }
		}
		public SourcePoint ActiveStartPoint {
			get { return _ActiveStartPoint; }
		}
		public SourcePoint ActiveEndPoint {
			get { return _ActiveEndPoint; }
		}
		public SourcePoint InsertionPoint {
			get { return GetInsertionPoint(); }
		}
		public SourcePoint StartInsertionPoint {
			get { return GetStartInsertionPoint(); }
		}
		public SourcePoint EndInsertionPoint {
			get { return GetEndInsertionPoint(); }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsUnderActive {
			get { return _IsUnderActive; }
			// Positions are refreshed only on an actual change.
			set {
				if ( _IsUnderActive == value )
					return;
				_IsUnderActive = value;
				SetPositions();
			}
		}
		// Internal classes
		class SourcePointComparer : IComparer {
			/// <summary>
			/// Arguments that are not SourcePoints compare as equal.
			/// </summary>
			public int Compare(object x, object y)
			{
				if ( !(x is SourcePoint) || !(y is SourcePoint) )
					return 0;
				SourcePoint a = (SourcePoint)x;
				SourcePoint b = (SourcePoint)y;
				if ( a < b )
					return -1;
				if ( a > b )
					return 1;
				return 0;
			}
		}
	}
}
