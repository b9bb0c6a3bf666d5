/*
 * Moves a picker location step by step through the code blocks around a start element. In Default
 * mode MoveUp and MoveDown defer to the base class. In ByRequest mode each move first works out a
 * new top, bottom and active element, plus whether the point sits before or after the active
 * element. It then measures the active element's span and commits the new state through
 * SetPositions only if that span fits the constraint range. Navigation enters an element's
 * children only when an IterateElement subscriber approves it, so with no subscribers it never
 * descends.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.PlugInCore {
	using System.Windows.Forms;

	public class BlockTargetPickerLocation : TargetPickerLocation {

		// Fields
		private LocationMode _LocationMode;
		private IterationMode _IterationMode;
		private SourceRange _ConstraintRange;

		// Ctors
		public BlockTargetPickerLocation(LanguageElement startElement,    
			TargetPickerOptions options, IterationMode iterMode)
			: this(startElement, options, iterMode, SourceRange.Empty) {
		}
		public BlockTargetPickerLocation(LanguageElement startElement,    
			TargetPickerOptions options, IterationMode iterMode, 
			               SourceRange constraintRange)
            : base(options) {
			// Define makes the active start and end points cover the whole active element, not one
			// edge of it.
			_LocationMode = LocationMode.Define;
			_IterationMode = iterMode;
			// CorrectConstraintRange returns the range it is given, so the caller's range is used
			// as is; an empty range places no limit on moves.
			_ConstraintRange = CorrectConstraintRange(startElement, constraintRange);
			Initialize(startElement);
		}
		private SourceRange CorrectConstraintRange(LanguageElement start, SourceRange range) {
			return range;
		}
		/// <summary>
		/// Looks only at direct children, skipping nodes that are not LanguageElements; a null
		/// element or one with no nodes gives false.
		/// </summary>
		private bool HasCodeNodes(LanguageElement element) {
			if(element == null || element.NodeCount == 0) {
				return false;
			}
			for(int i = 0; i < element.NodeCount; i++) {
				LanguageElement child = element.Nodes[i] as LanguageElement;
				if(child == null) {
					continue;
				}
				if(child is CodeElement) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Scans Nodes in order and returns the first direct child that is a CodeElement, or null
		/// when there is none.
		/// </summary>
		private LanguageElement GetFirstCodeNode(LanguageElement element) {
			if(element == null) {
				return null;
			}
			for(int i = 0; i < element.NodeCount; i++) {
				LanguageElement child = element.Nodes[i] as LanguageElement;
				if(child == null) {
					continue;
				}
				if(child is CodeElement) {
					return child;
				}
			}
			return null;
		}
		/// <summary>
		/// Scans every child and keeps overwriting the result, so it ends holding the final
		/// CodeElement child or null.
		/// </summary>
		private LanguageElement GetLastCodeNode(LanguageElement element) {
			if(element == null) {
				return null;
			}
			LanguageElement last = null;
			for(int i = 0; i < element.NodeCount; i++) {
				LanguageElement child = element.Nodes[i] as LanguageElement;
				if(child == null) {
					continue;
				}
				if(child is CodeElement) {
					last = child;
				}
			}
			return last;
		}
		/// <summary>
		/// Any Member qualifies except a BaseVariable whose IsField is false.
		/// </summary>
		private bool ElementIsMember(LanguageElement element) {
			if(element == null || (!(element is Member))) {
				return false;
			}
			if(element is BaseVariable && !((element as BaseVariable).IsField)) {
				return false;
			}
			return true;
		}
		private bool ElementTypeIsValidForIteration(LanguageElement element) {
			return element is ParentingStatement || ElementIsMember(element);
		}
		/// <summary>
		/// All three tests must pass: the type is a parenting statement or a qualifying member, it
		/// has at least one code child, and a subscriber sets CanIterate. OnIterateElement returns
		/// false when nothing is subscribed.
		/// </summary>
		private bool ElementCanBeIterated(LanguageElement element) {
			if(element == null || (!ElementTypeIsValidForIteration(element))) {
				return false;
			}
			if(!HasCodeNodes(element)) {
				return false;
			}
			return OnIterateElement(element);
		}
		/// <summary>
		/// If the element can be entered, the result is its last code child. Otherwise the loop
		/// walks back through previous code siblings, stepping over SupportElements. When the
		/// siblings run out, it climbs to the parent and continues with the parent's previous
		/// sibling, not the parent itself. It stops with null when the element whose siblings ran
		/// out is a member, so it never leaves a member, or when there is no parent. Example: the
		/// first statement in an if block returns the statement before the if.
		/// </summary>
		private LanguageElement GetPreviousElementByRequest(LanguageElement element) {
			if(ElementCanBeIterated(element)) {
				return GetLastCodeNode(element);
			}
			LanguageElement prev = null;
			LanguageElement current = element;
			while(true) {
				prev = current;
				current = current.PreviousCodeSibling;
				if(current is SupportElement) {
					continue;
				}
				if(current != null || ElementIsMember(prev)) {
					break;
				}
				LanguageElement parent_element = prev.Parent;
				if(parent_element == null) {
					break;
				}
				current = parent_element;
			}
			return current;
		}
		/// <summary>
		/// Mirrors GetPreviousElementByRequest, using next siblings and the first code child;
		/// unlike that method, it checks for a null element up front.
		/// </summary>
		private LanguageElement GetNextElementByRequest(LanguageElement element) {
			if(element == null) {
				return null;
			}
			if(ElementCanBeIterated(element)) {
				return GetFirstCodeNode(element);
			}
			LanguageElement prev = null;
			LanguageElement current = element;
			while(true) {
				prev = current;
				current = current.NextCodeSibling;
				if(current is SupportElement) {
					continue;
				}
				if(current != null || ElementIsMember(prev)) {
					break;
				}
				LanguageElement parent_element = prev.Parent;
				if(parent_element == null) {
					break;
				}
				current = parent_element;
			}
			return current;
		}
		/// <summary>
		/// Decides which element the point is attached to. With no top, the point goes before the
		/// bottom (both null leaves the active element null). With no bottom, or top equal to
		/// bottom, it goes after the top. Otherwise the deeper element wins, and the bottom wins
		/// ties. Example: top at depth 3 and bottom at depth 5 gives before bottom; top at 5 and
		/// bottom at 3 gives after top.
		/// </summary>
		private void RefreshActiveElement(LanguageElement topElement,
			LanguageElement bottomElement, ref LanguageElement activeElement, 
			                           ref LocationMode locationMode) {
			if(topElement == null) {
				activeElement = bottomElement;
				locationMode = LocationMode.BeforeActiveElement;
				return;
			}
			if(bottomElement == null || topElement == bottomElement) {
				activeElement = topElement;
				locationMode = LocationMode.AfterActiveElement;
				return;
			}
			if(topElement.LevelsDeep <= bottomElement.LevelsDeep) {
				activeElement = bottomElement;
				locationMode = LocationMode.BeforeActiveElement;
			}
			else  {
				activeElement = topElement;
				locationMode = LocationMode.AfterActiveElement;
			}
		}
		/// <summary>
		/// True when bottom is not inside top but bottom's parent is inside top's parent, so the
		/// pair sits at different levels under a shared ancestor. Any null element or null parent
		/// gives false.
		/// </summary>
		private bool InFarCommonParent(LanguageElement topElement, LanguageElement bottomElement) {
			if(topElement == null || bottomElement == null) {
				return false;
			}
			if(topElement.Parent == null || bottomElement.Parent == null) {
				return false;
			} 
			return (bottomElement.IsParentedBy(topElement) == false) && 
				          bottomElement.Parent.IsParentedBy(topElement.Parent);
		}
		/// <summary>
		/// Works on copies of the fields and changes no state, so MoveUpByRequest can reject the
		/// result. The branches are tried in order, and the first match decides the step.
		/// </summary>
		private void MoveUpInternal(out LanguageElement topElement, out LanguageElement bottomElement, 
			                       out LanguageElement activeElement, out LocationMode locationMode) {
			topElement = _TopElement;
			bottomElement = _BottomElement;
			activeElement = _ActiveElement;
			locationMode = _LocationMode;
			if(topElement == null) {
				if(bottomElement == null) {
					return;
				}
				// Only bottom is set, so the point is before it; bottom rises to its parent if the
				// parent can be entered, otherwise nothing changes.
				LanguageElement bottom_parent_element = bottomElement.Parent;
				if(bottom_parent_element != null && ElementCanBeIterated(bottom_parent_element)) {
					bottomElement = bottom_parent_element;
				}
			}
			else if(InFarCommonParent(topElement, bottomElement)) {
				// The pair is at different levels under a shared ancestor, so bottom is lifted one
				// level before any sideways move.
				bottomElement = bottomElement.Parent;
			}
			else if((activeElement == null && bottomElement == null) || 
				(bottomElement != null && topElement.Parent == bottomElement.Parent)) {
				// The pair are siblings, or nothing is active and there is no bottom: shift the
				// pair back one step, so the old top becomes the bottom.
				bottomElement = topElement;
				topElement = GetPreviousElementByRequest(topElement);
			}
			else if(bottomElement != null && bottomElement.IsParentedBy(topElement)) {
				// Bottom is inside top: top becomes the bottom, and the new top is top's previous
				// code sibling, or its parent when there is no sibling and the parent can be
				// entered.
				bottomElement = topElement;
				LanguageElement prev_code = topElement.GetPreviousCodeElementSibling();
				if(prev_code != null) {
					topElement = prev_code;
				}
				else {
					LanguageElement parent_element = topElement.Parent;
					if(parent_element != null && ElementCanBeIterated(parent_element)) {
						topElement = parent_element;
					}
				}
			}
			else {
				// Otherwise, if top can be entered, top moves to its last code child. If not, the
				// pair shifts back one step as in the sibling case.
				LanguageElement last_child = null;
				if(ElementCanBeIterated(topElement)) {
					last_child = GetLastCodeNode(topElement);
				}
				if(last_child != null) {
					topElement = last_child;
				}
				else {
					bottomElement = topElement;
					topElement = GetPreviousElementByRequest(topElement);
				}
			}
			// Derives the active element and mode from whichever pair was produced.
			RefreshActiveElement(topElement, bottomElement, ref activeElement, ref locationMode);
		}
		/// <summary>
		/// Downward counterpart of MoveUpInternal, also working only on copies of the fields.
		/// </summary>
		private void MoveDownInternal(out LanguageElement topElement, out LanguageElement bottomElement, 
			                         out LanguageElement activeElement, out LocationMode locationMode) {
			topElement = _TopElement;
			bottomElement = _BottomElement;
			activeElement = _ActiveElement;
			locationMode = _LocationMode;
			if(bottomElement == null && topElement == null) {
				return;
			}
			// Nothing is active and there is no top, so top is filled in with the element before
			// bottom and bottom stays.
			if(activeElement == null && topElement == null) {
				topElement = GetPreviousElementByRequest(bottomElement);
			}
			else if(topElement == null || InFarCommonParent(topElement, bottomElement) || 
				(bottomElement != null) && ((bottomElement.IsParentedBy(topElement)) || 
				(topElement.Parent == bottomElement.Parent))) {
				// Covers no top, different levels under a shared ancestor, bottom inside top, or
				// siblings: the old bottom becomes top and bottom moves to the next element.
				topElement = bottomElement;
				bottomElement = GetNextElementByRequest(bottomElement);
			}
			else if(topElement.IsParentedBy(bottomElement)) {
				// Top is inside bottom: bottom becomes the new top, and the new bottom is the
				// element after the old top.
				LanguageElement temp = topElement;
				topElement = bottomElement;
				bottomElement = GetNextElementByRequest(temp);
			}
			else {
				// Otherwise top climbs to its parent when the parent can be entered, and bottom is
				// kept.
				LanguageElement parent_element = topElement.Parent;
				if(parent_element != null && ElementCanBeIterated(parent_element)) {
					topElement = parent_element;
				}
			}
			RefreshActiveElement(topElement, bottomElement, ref activeElement, ref locationMode);
		}
		private SourcePoint GetActiveStartPoint() {
			return GetActiveStartPoint(_LocationMode, _ActiveElement);
		}
		/// <summary>
		/// A null element yields an empty range, whose start and end the callers then use as the
		/// point.
		/// </summary>
		private SourceRange GetFullBlockRange(LanguageElement element) {
			if(element == null) {
				return SourceRange.Empty;
			}
			BlockElements blocks = (BlockElements) (BlockElements.Missing | 
				BlockElements.RightMost | BlockElements.BraceFormat |
				                          BlockElements.Structure);
			return element.GetFullBlockRange(blocks);
		}
		/// <summary>
		/// Define and Before start at the element's start, and After starts at its end. Together
		/// with GetActiveEndPoint this gives Define a point pair spanning the element, while Before
		/// and After collapse to a single edge. With UseFullBlock, the full block range replaces
		/// Range. A null element gives SourcePoint.Empty.
		/// </summary>
		private SourcePoint GetActiveStartPoint(LocationMode locationMode, LanguageElement element) {
			SourcePoint result = SourcePoint.Empty;
			if(element == null) {
				return result;
			}
			if((locationMode == LocationMode.Define) || 
				(locationMode == LocationMode.BeforeActiveElement)) {
				result = element.Range.Start;
				if(Options.UseFullBlock) {
					result = GetFullBlockRange(element).Start;
				}
			}
			else if(locationMode == LocationMode.AfterActiveElement) {
				result = element.Range.End;
				if(Options.UseFullBlock) {
					result = GetFullBlockRange(element).End;
				}
			}
			return result;
		}
		private SourcePoint GetActiveEndPoint() {
			return GetActiveEndPoint(_LocationMode, _ActiveElement);
		}
		/// <summary>
		/// End-point twin of the start-point overload: Define and After use the end, and Before
		/// uses the start.
		/// </summary>
		private SourcePoint GetActiveEndPoint(LocationMode locationMode, LanguageElement element) {
			SourcePoint result = SourcePoint.Empty;
			if(element == null) {
				return result;
			}
			if((locationMode == LocationMode.Define) || 
				locationMode == LocationMode.AfterActiveElement) {
				result = element.Range.End;
				if(Options.UseFullBlock) {
					result = GetFullBlockRange(element).End;
				}
			}
			else if(locationMode == LocationMode.BeforeActiveElement) {
				result = element.Range.Start;
				if(Options.UseFullBlock) {
					result = GetFullBlockRange(element).Start;
				}
			}
			return result;
		}
		/// <summary>
		/// Stores the new state in the fields first, because the parameterless SetPositions call
		/// afterwards reads from them.
		/// </summary>
		private void SetPositions(LanguageElement topElement, LanguageElement bottomElement,
			LanguageElement activeElement, LocationMode locationMode) {
			_TopElement = topElement;
			_BottomElement = bottomElement;
			_ActiveElement = activeElement;
			_LocationMode = locationMode;
			SetPositions();
		}
		/// <summary>
		/// An empty constraint allows everything. Otherwise an empty point fails, so a step that
		/// leaves no active element is refused. Any other step must have its start-to-end range
		/// inside the constraint.
		/// </summary>
		private bool PointsInConstraintRange(SourcePoint start, SourcePoint end) {
			if(_ConstraintRange.IsEmpty) {
				return true;
			}
			if(start.IsEmpty || end.IsEmpty) {
				return false;
			}
			return _ConstraintRange.Contains(new SourceRange(start, end));
		}
		/// <summary>
		/// A refused step leaves every field unchanged, so repeated requests at the edge of the
		/// constraint do nothing.
		/// </summary>
		private void MoveUpByRequest() {
			LanguageElement top_element;
			LanguageElement bottom_element;
			LanguageElement active_element;
			LocationMode location_mode;
			MoveUpInternal(out top_element, out bottom_element, out active_element, out location_mode);
			SourcePoint start_point = GetActiveStartPoint(location_mode, active_element);
			SourcePoint end_point = GetActiveEndPoint(location_mode, active_element);
			if(!PointsInConstraintRange(start_point, end_point)) {
				return;
			}
			SetPositions(top_element, bottom_element, active_element, location_mode);
		}
		private void MoveDownByRequest() {
			LanguageElement top_element;
			LanguageElement bottom_element;
			LanguageElement active_element;
			LocationMode location_mode;
			MoveDownInternal(out top_element, out bottom_element, out active_element, out location_mode);
			SourcePoint start_point = GetActiveStartPoint(location_mode, active_element);
			SourcePoint end_point = GetActiveEndPoint(location_mode, active_element);
			if(!PointsInConstraintRange(start_point, end_point)) {
				return;
			}
			SetPositions(top_element, bottom_element, active_element, location_mode);
		}
		/// <summary>
		/// With no active element, _ActiveStartPoint keeps whatever value it already had.
		/// </summary>
		protected override void SetActiveStartPoint() {
			if(!HasActiveElement) {
				return;
			}
			_ActiveStartPoint = GetActiveStartPoint();
		}
		protected override void SetActiveEndPoint() {
			if(!HasActiveElement) {
				return;
			}
			_ActiveEndPoint = GetActiveEndPoint();
		}
		/// <summary>
		/// Only Default and ByRequest are handled; any other mode makes the move do nothing.
		/// </summary>
		public override void MoveUp() {
			switch(_IterationMode) {
				case IterationMode.Default:
					base.MoveUp();
					break;
				case IterationMode.ByRequest:
					MoveUpByRequest();
					break;
			}
		}
		public override void MoveDown() {
			switch(_IterationMode) {
				case IterationMode.Default:
					base.MoveDown();
					break;
				case IterationMode.ByRequest:
					MoveDownByRequest();
					break;
			}
		}
		public event IterateElementEventHandler IterateElement;
		/// <summary>
		/// Returns false for a null element or when nothing is subscribed. All subscribers receive
		/// the same args object, so the last one to set CanIterate decides the result.
		/// </summary>
		protected virtual bool OnIterateElement(LanguageElement element) {
			if(element == null || IterateElement == null) {
				return false;
			}
			IterateElementEventArgs args = new IterateElementEventArgs(element);
			IterateElement(this, args);
			return args != null && args.CanIterate;
		}
	}
}
