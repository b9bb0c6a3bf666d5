/*
 * Shows a smart-tag tile next to the caret or selection in a text view, plus a popup window that
 * opens while the mouse is over the tile. ShowSmartTag first drops any open window and monitor
 * registration and raises Invalidated. It then registers with the view's smart-tag monitor and the
 * intellisense engine, computes the tile's source position, adds the tile and creates the window.
 * HideSmartTag undoes the registrations and removes the tile. _VsReservedSpace holds the screen
 * area taken by the IDE's own smart tag. It is shared by the placement code and by the
 * VSSmartTagPositionChanged and PositionAndDisplay callbacks, which move the tile sideways when
 * the two overlap.
 */
using System;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.PlugInCore;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Adornments;
using Rect = DevExpress.ZenmeRix.Platform.Drawing.Rect;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;
using System.ComponentModel;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;

namespace JalmeVo {
	internal class DefaultSmartTagManager : SmartTagManagerBase, IVSSmartTagListener, IDXSpaceReservationAgent {
		#region Fields
		#region Components definition
		private System.ComponentModel.IContainer components;
		private BigHint _BigHint;
		#endregion
		private SmartTagWindow _SmartTag;
		/// <summary>
		/// Source position worked out at show time; MoveSmartTag and GetCorrectedLocation rebuild
		/// the tile from it rather than recomputing it from the caret.
		/// </summary>
		private SourcePoint _TilePos;
		private ZenmeRixEvents _CREvents;
		/// <summary>
		/// Tile currently added to the view, or null when none; the mouse handlers only act when it
		/// is the view's active tile visual.
		/// </summary>
		private CRSmartTagVisual _LastSmartTagTile;
		/// <summary>
		/// Set in ShowSmartTag's finally block even when showing fails, so HideSmartTag still runs
		/// its cleanup; HideSmartTag returns Fail while this is false.
		/// </summary>
		private bool _TagIsVisible;
		//To avoid infinitive recursion on hiding.
		private bool _InnerClosing;
		private VSSmartTagMonitor _VSSmartTagMonitor;
		/// <summary>
		/// Screen rectangle used to push the tile right in GetTilePoint; empty means no shift.
		/// Filled by RegisterInMonitor and the two callbacks, emptied by UnregisterInMonitor.
		/// </summary>
		private Rect _VsReservedSpace;
		#endregion
		public DefaultSmartTagManager() {
			components = new Container();
			_BigHint = new BigHint(components);
			InitializeEvents();
		}
		protected override void Dispose(bool disposing) {
			if(disposing) {
				FinalizeEvents();
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Component Designer generated code
		private void InitializeEvents() {
			_CREvents = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(this.components);
		}
		private void FinalizeEvents() {
		}
		#endregion
		/// <summary>
		/// Clearing the field makes the next SmartTag access build a fresh window.
		/// </summary>
		private void SmartTag_Closed(object sender, EventArgs e) {
			_SmartTag = null;
		}
		/// <summary>
		/// Accepting a menu item notifies the base class first and then hides the whole smart tag.
		/// </summary>
		private void SmartTag_MenuAccepted(object sender, EventArgs e) {
			OnAccepted();
			Hide();
		}
		/// <summary>
		/// Closing the menu keeps the window while the mouse is still over it.
		/// </summary>
		private void SmartTag_MenuClosed(object sender, EventArgs e) {
			if(_SmartTag == null || _SmartTag.MouseInForm || _InnerClosing)
				return;
			HideTagHint();
		}
		private void SmartTag_TagDeactivated(object sender, EventArgs e) {
			HideTagHint();
		}
		private SmartTagProviderBase[] GetSmartTagProviders() {
			return SmartTagProviders;
		}
		/// <summary>
		/// Builds the window at most once while one exists. Providers are passed as a delegate, so
		/// the window reads SmartTagProviders when it needs them rather than a copy taken now.
		/// </summary>
		private void CreateTagHint() {
			if(_SmartTag != null)
				return;
			_SmartTag = new SmartTagWindow();
			_SmartTag.TopMost = false;
			_SmartTag.Closed += new System.EventHandler(SmartTag_Closed);
			_SmartTag.TagDeactivated += new System.EventHandler(SmartTag_TagDeactivated);
			_SmartTag.MenuClosed += new System.EventHandler(SmartTag_MenuClosed);
			_SmartTag.MenuAccepted += new System.EventHandler(SmartTag_MenuAccepted);
			_SmartTag.BestLayout();
			GetSmartTagProvidersHandler handler = new GetSmartTagProvidersHandler(GetSmartTagProviders);
			_SmartTag.SetProviders(handler);
		}
		/// <summary>
		/// Handlers are removed before Hide and Dispose, so events raised during teardown never
		/// reach this manager, and the field is nulled last so SmartTag can build a new window.
		/// </summary>
		private void HideTagHint() {
			if(_SmartTag == null)
				return;
			_InnerClosing = true;
			_SmartTag.CloseMenu();
			_InnerClosing = false;
			_SmartTag.Closed -= new System.EventHandler(SmartTag_Closed);
			_SmartTag.TagDeactivated -= new System.EventHandler(SmartTag_TagDeactivated);
			_SmartTag.MenuClosed -= new System.EventHandler(SmartTag_MenuClosed);
			_SmartTag.MenuAccepted -= new System.EventHandler(SmartTag_MenuAccepted);
			_BigHint.UnstickFromTextView();
			_SmartTag.Hide();
			_SmartTag.Dispose();
			_SmartTag = null;
		}
		/// <summary>
		/// False without a view or document. On a blank line both sides are empty, so GetTilePos
		/// keeps the caret position instead of looking for an identifier.
		/// </summary>
		private bool PointIsInText(SourcePoint point) {
			if(TextView == null || TextView.TextDocument == null)
				return false;
			string before;
			string after;
			TextView.TextDocument.GetSurroundingText(point, out before, out after);
			return (before.Length > 0 || after.Length > 0);
		}
		/// <summary>
		/// Offsets are 1-based, so sLine[offset - 1] is the character just before the caret.
		/// Clipping to the line length keeps that index in range when the caret sits past the end
		/// of the line.
		/// </summary>
		private SourcePoint GetIdentifierStart(SourcePoint point) {
			int line = point.Line;
			string sLine = TextView.Lines.GetText(line);
			int offset = Math.Min(point.Offset, sLine.Length);
			// A caret right after punctuation that follows an identifier targets that identifier:
			// with "foo." and the caret after the dot, the scan starts at the last "o".
			if(offset > 1 && !CodeRush.Language.IsLeadingIdentifierChar(sLine[offset - 1]) && !CodeRush.Language.IsTrailingIdentifierChar(sLine[offset - 1]) && CodeRush.Language.IsTrailingIdentifierChar(sLine[offset - 2]))
				offset--;
			// Example: in "  foo.Bar" with the caret at the end of the line, offset clips to 9 and
			// steps back to index 5 ('.'). It then returns to 6, and the method returns column 7,
			// the "B".
			while(offset > 1) {
				offset--;
				if(!CodeRush.Language.IsLeadingIdentifierChar(sLine[offset]) && !CodeRush.Language.IsTrailingIdentifierChar(sLine[offset])) {
					offset++;
					break;
				}
			}
			return new SourcePoint(line, offset + 1);
		}
		private SourcePoint CorrectPointIfNotVisible(SourcePoint activePoint, SourceRange selection) {
			if(activePoint == SourcePoint.Empty) {
				Log.SendError("activePoint is empty in call to CorrectPointIfNotVisible.");
				activePoint = selection.Start;
			}
			// Empty inputs are logged and the best point available is returned, so placement still
			// proceeds.
			if(selection == SourceRange.Empty) {
				Log.SendError("selection is empty in call to CorrectPointIfNotVisible.");
				return activePoint;
			}
			if(selection.Height == 1)
				return activePoint;
			int topLine;
			int bottomLine;
			TextView.GetTopAndBottomLines(out topLine, out bottomLine);
			if(activePoint.Line >= topLine && activePoint.Line <= bottomLine)
				return activePoint;
			if(selection.Top.Line > bottomLine || selection.Bottom.Line < topLine)
				return activePoint;
			int startLine = Math.Max(selection.Top.Line, topLine);
			int endLine = Math.Min(selection.Bottom.Line, bottomLine);
			int halfLine = (endLine - startLine) / 2;
			return new SourcePoint(startLine + halfLine, 1);
		}
		/// <summary>
		/// Without a selection the tile goes at the caret, moved to the start of an identifier when
		/// the line has text. With a selection it goes on the last selected line.
		/// </summary>
		private SourcePoint GetTilePos() {
			SourcePoint result;
			#region Get Source Point
			TextViewSelection selection = TextView.Selection;
			if(!selection.Exists) {
				result = selection.ActiveSourcePoint;
				if(PointIsInText(result)) {
					result = GetIdentifierStart(result);
				}
			} else {
				int offset;
				SourcePoint start = selection.StartSourcePoint;
				SourcePoint end = selection.EndSourcePoint;
				int endLine = end.Line;
				if(end.Offset <= 1)
					endLine--;
				if(start.Line == endLine)
					offset = start.Offset;
				else
					offset = 1;
				//Shift smart tag to nearest position when interferes with VB3 drop-down bar.
				int visibleStartOffset = TextView.TextDocument.TabColumnToOffset(endLine, TextView.GetDisplayLeftColumn(endLine));//#12939
				// Never lets the tile start left of the first displayed column of that line.
				if(offset < visibleStartOffset)
					offset = visibleStartOffset;
				result = new SourcePoint(endLine, offset);
			}
			#endregion
			result = CorrectPointIfNotVisible(result, TextView.Selection.LogicalRange);
			return result;
		}
		/// <summary>
		/// The frame is sized to the painted tag's best size and placed relative to the binding by
		/// GetTilePoint.
		/// </summary>
		private IElementFrame GetTileBounds(TextView view, IElementFrame binding) {
			SizeF bestSize = SmartTagPainting.GetBestSize();
			Size tagSize = new Size(bestSize.Width, bestSize.Height);
			Point point = GetTilePoint(view, binding, tagSize);
			return new TileElementFrame(binding) {
				TileWidth = bestSize.Width,
				TileHeight = bestSize.Height,
				XOffset = point.X,
				YOffset = point.Y
			};
		}
		private Point GetTilePoint(TextView view, IElementFrame binding, Size tagSize) {
			Point result = Point.Zero;
			ElementFrameGeometry geometry = binding.CalculateGeometry();
			double textHeight = geometry.Size.Height;
			double yOffset = 0;
			double to = CodeRush.VSSettings.Font.Size * view.FontScalingFactor;
			double offset = (textHeight - to) / 2;
			// Puts the tag relative to the glyphs inside the line. Example: line height 20, scaled
			// font 14, tag height 16 and circle 10 give 20 - 3 - 3 = 14.
			yOffset = textHeight - offset - (tagSize.Height - SmartTagPainting.CircleDiameter()) / 2;
			double xOffset = 0;
			double mousePosX = geometry.Bounds.Location.X;
			double mousePosY = geometry.Bounds.Location.Y;
			//Shift smart tag to nearest position when interferes with ide UI.
			if(!_VsReservedSpace.IsEmpty) {
				int x = (int)mousePosX;
				int y = (int)(mousePosY + yOffset);//Do not change it to yOffset.
				System.Drawing.Rectangle bestRect = new System.Drawing.Rectangle(x, y, (int)tagSize.Width, (int)tagSize.Height);
				bestRect = view.GetHostElementRect(bestRect);
				System.Drawing.Rectangle rect = view.ToClientRect(_VsReservedSpace.ConvertTo<System.Drawing.Rectangle>());
				// On overlap with the reserved area, the tile is shifted so its left edge meets
				// the area's right edge.
				if(bestRect.IntersectsWith(rect))
					xOffset = rect.Right - bestRect.Left;
			}
			result = result.Offset(xOffset, yOffset);
			Rect rect1 = new Rect(result.X + mousePosX, result.Y + mousePosY, tagSize.Width, tagSize.Height);
			Rect intersectedRect = view.GetIntersectedBounds(rect1);
			if(intersectedRect.IsEmpty)
				return result;
			// Then steps clear of any bounds the view reports as overlapping: an intersection
			// ending at 120 with the tile starting at 100 shifts it by 21.
			xOffset = Math.Abs(intersectedRect.Right - rect1.Left) + 1;
			return result.Offset(xOffset, 0);
		}
		/// <summary>
		/// Returns Fail after logging any exception instead of throwing.
		/// </summary>
		protected override SmartTagManagerBase.SmartTagActionResult ShowSmartTag() {
			HideTagHint();
			UnregisterInMonitor();
			UnRegisterAgent(this, EventArgs.Empty);
			try {
				RegisterInMonitor();
				RegisterAgent();
				_TilePos = GetTilePos();
				CreateSmartTagTile(_TilePos);
				CreateTagHint();
				return SmartTagActionResult.Success;
			} catch(Exception e) {
				Log.SendException(e);
				return SmartTagActionResult.Fail;
			} finally {
			_TagIsVisible = true;
		}
		}
		private Rect GetVSSmartTagStartPosition() {
			if(_VSSmartTagMonitor == null)
				return Rect.Empty;
			return _VSSmartTagMonitor.GetLastVSSmartTagPosition();
		}
		/// <summary>
		/// Without a monitor the reserved space stays empty. With one, this manager becomes its
		/// listener and is seeded with the last reported tag position.
		/// </summary>
		private void RegisterInMonitor() {
			if(TextView == null)
				return;
			_VSSmartTagMonitor = TextView.VSSmartTagMonitor;
			_VsReservedSpace = Rect.Empty;
			if(_VSSmartTagMonitor != null) {
				_VSSmartTagMonitor.RegisterListener(this);
				_VsReservedSpace = GetVSSmartTagStartPosition();
			}
		}
		/// <summary>
		/// UnRegisterAgent only raises Invalidated with this manager as sender; no unregistration
		/// call is made there.
		/// </summary>
		private void RegisterAgent() {
			if(TextView == null)
				return;
			IIntellisenseEngine ie = CodeRush.Windows.IntellisenseEngine;
			if(ie != null)
					ie.RegisterSpaceRaservationAgent(TextView, this);
		}
		private void CreateSmartTagTile(SourcePoint position) {
			if(TextView == null || position == SourcePoint.Empty)
				return;
			TextView textView = TextView;
			CreateSmartTag(position, textView);
		}
		private void CreateSmartTag(SourcePoint position, TextView textView) {
			// The fractional parts are zero and start equals end, so the binding is a single point
			// at the line and offset.
			DocPoint point = new DocPoint(position.Line, 0f, position.Offset, 0f);
			IElementFrame binding = CodeRush.Adornments.BindingManager.CreateDocPointBinding(textView, point, point);
			IElementFrame bounds = GetTileBounds(textView, binding);
			_LastSmartTagTile = new CRSmartTagVisual(bounds, _CREvents, null);
			SetTileProperties(textView);
			textView.AddTile(_LastSmartTagTile);
			// Mouse handlers are attached after the tile is in the view; RemoveSmartTagTile
			// detaches them before removal.
			HandleEvents(_LastSmartTagTile);
		}
		private void SetTileProperties(TextView view) {
			if(_LastSmartTagTile == null || view == null)
				return;
			if(view.Selection.Exists) {
				SmartTag.SetIconProperties(_LastSmartTagTile);
			} else {
				SmartTag.SetIconInSelectionProperties(_LastSmartTagTile);
			}
		}
		private void HandleEvents(CRSmartTagVisual tile) {
			tile.MouseEnter += new EditorMouseEventHandler(tile_MouseEnter);
			tile.MouseLeave += new EditorMouseEventHandler(tile_MouseLeave);
		}
		private void UnHandleEvents(CRSmartTagVisual tile) {
			tile.MouseEnter -= new EditorMouseEventHandler(tile_MouseEnter);
			tile.MouseLeave -= new EditorMouseEventHandler(tile_MouseLeave);
		}
		/// <summary>
		/// Enter and leave are ignored unless this tile is the view's active tile visual.
		/// </summary>
		private void tile_MouseEnter(EditorMouseEventArgs ea) {
			if(_LastSmartTagTile == null || _LastSmartTagTile != _LastSmartTagTile.TextView.ActiveTileVisual)
				return;
			ShowTagHint();
		}
		private void tile_MouseLeave(EditorMouseEventArgs ea) {
			if(_LastSmartTagTile == null || _LastSmartTagTile != _LastSmartTagTile.TextView.ActiveTileVisual)
				return;
			HideTagHint();
		}
		/// <summary>
		/// Reading SmartTag creates the window if needed; the window is then sized to the tile's
		/// screen rectangle and stuck to the text view.
		/// </summary>
		private void ShowTagHint() {
			if(_LastSmartTagTile == null || _LastSmartTagTile.TextView == null)
				return;
			System.Drawing.Rectangle realRect = GetSmartTagScreenRectangle();
			SmartTag.TopMost = true;
			System.Drawing.Point point;
			if(_LastSmartTagTile.TextView is IGdiTextView) {
				// GDI views place the window 2 pixels right and 1 down from the tile instead of
				// inflating it.
				point = new System.Drawing.Point(realRect.Location.X + 2, realRect.Location.Y + 1);
			} else {
				realRect.Inflate(1, 1);//Solved the bug with lost focus.
				point = realRect.Location;
			}
			SmartTag.Size = new System.Drawing.Size(realRect.Width, realRect.Height);
			_BigHint.StickToTextView(SmartTag, _LastSmartTagTile.TextView, point);
		}
		/// <summary>
		/// Rebuilding at the same _TilePos makes GetTilePoint recompute offsets against the current
		/// _VsReservedSpace, and an open window is then moved to match.
		/// </summary>
		private void MoveSmartTag() {
			RemoveSmartTagTile();
			CreateSmartTagTile(_TilePos);
			CorrectTagWindowPosition();
		}
		private Rect GetSmartTagScreenRect() {
			return Rect.ConvertFrom(GetSmartTagScreenRectangle());
		}
		/// <summary>
		/// Converts tile geometry to host-element, then screen coordinates; Empty when there is no
		/// tile or view.
		/// </summary>
		private System.Drawing.Rectangle GetSmartTagScreenRectangle() {
			if(_LastSmartTagTile == null || _LastSmartTagTile.TextView == null)
				return System.Drawing.Rectangle.Empty;
			ElementFrameGeometry geometry = _LastSmartTagTile.CalculateGeometry();
			System.Drawing.Rectangle rect = geometry.Bounds.ConvertTo<System.Drawing.Rectangle>();
			rect = _LastSmartTagTile.TextView.GetHostElementRect(rect);
			return _LastSmartTagTile.TextView.ToScreenRect(rect);
		}
		protected override SmartTagManagerBase.SmartTagActionResult HideSmartTag() {
			if(!_TagIsVisible)
				return SmartTagActionResult.Fail;
			HideTagHint();
			try {
				RemoveSmartTagTile();
				UnregisterInMonitor();
				return SmartTagActionResult.Success;
			} finally {
				_TagIsVisible = false;
				UnRegisterAgent(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// Moves only a visible window, and only its top-left corner; the size set in ShowTagHint
		/// is kept.
		/// </summary>
		private void CorrectTagWindowPosition() {
			if(_SmartTag == null || !_SmartTag.Visible)
				return;
			if(_LastSmartTagTile == null || _LastSmartTagTile.TextView == null)
				return;
			System.Drawing.Rectangle rect = GetSmartTagScreenRectangle();
			if(_SmartTag.Location != rect.Location)
				_SmartTag.Location = rect.Location;
		}
		private void RemoveSmartTagTile() {
			if(_LastSmartTagTile != null) {
				UnHandleEvents(_LastSmartTagTile);
				// The adornment is removed through the tile's own view, which may differ from the
				// current TextView.
				_LastSmartTagTile.TextView.RemoveAdornment(_LastSmartTagTile);
				_LastSmartTagTile = null;
			}
		}
		private void UnregisterInMonitor() {
			if(_VSSmartTagMonitor != null) {
				_VSSmartTagMonitor.UnRegisterListener(this);
				_VSSmartTagMonitor = null;
			}
			_VsReservedSpace = Rect.Empty;
		}
		private void UnRegisterAgent(object sender, EventArgs e) {
			EventHandler handler = Invalidated;
			if(handler != null)
				handler(sender, e);
		}
		/// <summary>
		/// Recomputes where the tile would go now, just as CreateSmartTag does, and offsets it by
		/// the binding location so it can be compared with the current tile's geometry.
		/// </summary>
		private Point GetCorrectedLocation() {
			TextView textView = TextView;
			DocPoint point = new DocPoint(_TilePos.Line, 0f, _TilePos.Offset, 0f);
			IElementFrame binding = DevExpress.CodeRush.Core.CodeRush.Adornments.BindingManager.CreateDocPointBinding(textView, point, point);
			IElementFrame bounds = GetTileBounds(textView, binding);
			ElementFrameGeometry origGeometry = binding.CalculateGeometry();
			Point location = bounds.CalculateGeometry().Bounds.Location;
			location.Offset(origGeometry.Location);
			return location;
		}
		/// <summary>
		/// False when there is no tile, otherwise whether its screen rectangle overlaps the
		/// reserved space.
		/// </summary>
		private bool CorrectionNeeded() {
			Rect rect = GetSmartTagScreenRect();
			if(rect.IsEmpty)
				return false;
			return _VsReservedSpace.IntersectsWith(rect);
		}
		/// <summary>
		/// With no visible tile, the monitor is dropped instead of updated. Exceptions are logged
		/// and never propagate to the caller.
		/// </summary>
		public void VSSmartTagPositionChanged(Rect screenRect) {
			try {
				if(!_TagIsVisible || _LastSmartTagTile == null) {
					UnregisterInMonitor();
					return;
				}
				_VsReservedSpace = screenRect;
				if(!_VsReservedSpace.IsEmpty && CorrectionNeeded())
					MoveSmartTag();
			} catch(Exception e) {
				Log.SendException(e);
			}
		}
		/// <summary>
		/// Returns the tile's screen rectangle after any move, or null when nothing is shown or an
		/// error occurs.
		/// </summary>
		public Rect? PositionAndDisplay(Rect reservedRect) {
			try {
				if(!_TagIsVisible || _LastSmartTagTile == null) {
					UnregisterInMonitor();
					return null;
				}
				_VsReservedSpace = reservedRect;
				if(!_VsReservedSpace.IsEmpty && CorrectionNeeded()) {
					MoveSmartTag();
					return GetSmartTagScreenRect();
				}
				// An empty request falls back to the monitor's last known position before the
				// computed location is compared with the current one.
				if(_VsReservedSpace.IsEmpty)
					_VsReservedSpace = GetVSSmartTagStartPosition();
				Point correctPoint = GetCorrectedLocation();
				ElementFrameGeometry bounds = _LastSmartTagTile.CalculateGeometry();
				if(correctPoint != bounds.Location)
					MoveSmartTag();
				return GetSmartTagScreenRect();
			} catch(Exception e) {
				Log.SendException(e);
				return null;
			}
		}
		public void HideMenu() {
			// Closes only when the window's handle has been created.
			if(_SmartTag != null && _SmartTag.Created)
				_SmartTag.CloseMenu();
		}
		private SmartTagWindow SmartTag {
			get {
				if(_SmartTag == null)
					CreateTagHint();
				return _SmartTag;
			}
		}
		public override bool MenuActive {
			get {
				return _SmartTag != null && _SmartTag.MenuActive;
			}
		}
		/// <summary>
		/// Both HasFocus and IsMouseOver are constant false regardless of state.
		/// </summary>
		public bool HasFocus {
			get { return false; }
		}
		public event EventHandler Invalidated;
		public bool IsMouseOver {
			get { return false; }
		}
	}
	internal class DefaultSmartTagManagerProvider : ISmartTagManagerProvider {
		/// <summary>
		/// Each call returns a new, independent manager.
		/// </summary>
		public ISmartTagManager Create() {
			return new DefaultSmartTagManager();
		}
	}
	internal class WhidbeySmartTagMangerProvider : ISmartTagManagerProvider {
		public ISmartTagManager Create() {
			return new WhidbeySmartTagManager();
		}
	}
}
