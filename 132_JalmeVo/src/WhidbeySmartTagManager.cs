/*
 * Shows an IDE smart tag for the code element at the caret, or for the current selection.
 * ShowSmartTag works out a one-line span with GetContextSpan and converts it to 0-based buffer
 * coordinates. It then either opens the tip window at once (when there is a selection or the mouse
 * is inside the span) or places a factoid marker, and hovering that marker opens the window later
 * through OnHoverOverMarker. The tip window calls back through IVsSmartTagData for the context
 * stream and the menu, and a clicked menu item is run and then the tag is hidden. The marker,
 * window, view, context coordinates and menu are shared fields, and HideSmartTag and OnDismiss
 * clear them. IOleCommandTarget.Exec routes rename and refactoring command IDs to wrapper objects.
 */
using System;
using System.Threading;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Content;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Win32;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Win32;
using HResult = DevExpress.ZenmeRix.Win32.HResult;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace JalmeVo
{
	/// <summary>
	/// Holds at most one factoid marker and one tip window at a time: ShowSmartTag fails while a
	/// marker exists, and CreateSmartTagWindow returns early while a window exists.
	/// </summary>
	class WhidbeySmartTagManager : SmartTagManagerBase
		, IVsTextMarkerClient
		, IVsTextMarkerClientAdvanced
		, IVsTextMarkerClientEx
		, IVsSmartTagData
		, IOleCommandTarget
	{
		#region Constants
		/// <summary>
		/// HRESULT codes returned to the IDE from the hover callback and from Exec when a command
		/// is rejected or cancelled.
		/// </summary>
		const int E_UNEXPECTED = unchecked((int)0x8000FFFF);
		const int OLECMDERR_E_CANCELED = unchecked((int)0x80040103);

		/// <summary>
		/// Command IDs matched in Exec; the two rename IDs are treated alike in both command
		/// groups.
		/// </summary>
		const uint cmdidRename = 1550;
		const uint cmdidRenameObsolete = 452;
		const uint cmdidExtractMethod = 1551;
		const uint cmdidEncapsulateField = 1552;
		const uint cmdidExtractInterface = 1553;
		const uint cmdidPromoteLocalVariable = 1554;
		const uint cmdidRemoveParameters = 1555;
		const uint cmdidReorderParameters = 1556;
		#endregion

		#region Fields
		/// <summary>
		/// Set only when ShowSmartTag defers the tip window; hover callbacks are accepted only for
		/// this marker, and it is released once the window is created or the tag is hidden.
		/// </summary>
		IVsTextLineMarker _FactoidMarker;
		IVsSmartTagTipWindow _SmartTagWindow;
		IVsTextViewEx _TextViewEx;

		/// <summary>
		/// Stream position (already shifted to 0-based) and length of the tagged span, handed to
		/// the tip window by GetContextStream.
		/// </summary>
		int _ContextPosition;
		int _ContextLength;

		IMenuContainer _Menu;
		/// <summary>
		/// True only while GetContextMenuInfo runs, so an OnDismiss arriving meanwhile does not
		/// tear down the menu being built.
		/// </summary>
		bool _IsMenuLoading;
		#endregion

		/// <summary>
		/// Single-line spans come back unchanged; otherwise the result runs from the first
		/// non-whitespace character of the first visible line to that line's end, with a 1-based
		/// column, so "    foo" gives column 5. Returns Empty if no visible line has any
		/// non-whitespace text.
		/// </summary>
		SourceRange CondenseSpan(SourceRange span)
		{
			if (span.Height == 1)
				return span;

			for (int line = span.Start.Line; line <= span.End.Line; line++)
			{
				if (!TextView.Lines.IsVisible(line))
					continue;

				string lineText = TextView.Lines.GetText(line);
				for (int index = 0; index < lineText.Length; index++)
				{
					if (char.IsWhiteSpace(lineText[index]))
						continue;

					return new SourceRange(line, index + 1, line, TextView.LengthOfLine(line));
				}
			}

			return SourceRange.Empty;
		}

		/// <summary>
		/// Without a selection the span is a region's start or end tag under the caret, else the
		/// active element's name or range; with a selection it is the selection. Multi-line results
		/// are cut down to one line, and Empty means there is nothing to tag.
		/// </summary>
		SourceRange GetContextSpan()
		{
			SourceRange contextRange = SourceRange.Empty;

			if (!TextView.Selection.Exists)
			{
				RegionDirective activeRegion = CodeRush.Source.ActiveRegion;
				if (activeRegion != null)
				{
					// Calculate the start tag range, in the case of a region.
					int length = activeRegion.NameRange.End.Offset - activeRegion.StartOffset;
					// The start tag runs from the region's start across the length up to the end
					// of the region's name.
					SourceRange regionStartTag = new SourceRange(activeRegion.Range.Start, activeRegion.Range.Start.OffsetPoint(0, length));
					SourcePoint sourcePointUnderMouse = TextView.Caret.SourcePoint;
					if (regionStartTag.Contains(sourcePointUnderMouse))
						return regionStartTag;

					// Calculate the end tag range, in the case of a region.
					SourcePoint regionEndTagStart = activeRegion.Range.End.OffsetPoint(0, -activeRegion.EndTokenLength);
					SourceRange regionEndTag = new SourceRange(regionEndTagStart, activeRegion.Range.End);
					if (regionEndTag.Contains(sourcePointUnderMouse))
						return regionEndTag;
				}

				LanguageElement element = CodeRush.Source.Active;
				if (element == null)
					return contextRange;

				// Accessors are replaced by their owning property or event so that the tag anchors
				// on the member's name.
				switch (element.ElementType)
				{
					case LanguageElementType.PropertyGetter:
					case LanguageElementType.PropertySetter:
					case LanguageElementType.GetAccessor:
						{
							element = element.GetParentProperty();
							break;
						}
					case LanguageElementType.EventAdder:
					case LanguageElementType.EventRaiser:
					case LanguageElementType.EventRemover:
						{
							element = element.GetParentEvent();
							break;
						}
				}

				#region Constructor Fix
				// Declarations and expressions use their NameRange; other element types fall to
				// the full range.
				switch (element.ElementType)
				{
					case LanguageElementType.Class:
					case LanguageElementType.Struct:
					case LanguageElementType.Interface:
					case LanguageElementType.Enum:
					case LanguageElementType.Event:
					case LanguageElementType.Field:
					case LanguageElementType.Method:
					case LanguageElementType.Namespace:
					case LanguageElementType.Property:
					case LanguageElementType.Type:
					case LanguageElementType.Expression:
						contextRange = ((LanguageElement)element).NameRange;
						break;
					case LanguageElementType.ConstructorHeader:
						SourceRange elementRange = element.Range;
						// A one-line constructor header is narrowed to its name; the text index is
						// 0-based and relative to the header start, so index 8 of a 4-character name
						// in a header starting at column 1 gives columns 9 to 13.
						if (elementRange.Height == 1)
						{
							string content = TextDocument.GetText(element.Range);
							string name = element.Name;
							if (!CodeRush.StrUtil.IsNullOrEmpty(name))
							{
								int index = content.IndexOf(name);
								if (index >= 0)
								{
									int line = elementRange.Start.Line;
									int column = elementRange.Start.Offset + index;
									contextRange = new SourceRange(line, column, line, column + name.Length);
								}
							}
						}

						// If the header spans several lines or its name is not found in the text,
						// the full header range is used instead.
						if (!contextRange.IsEmpty)
							break;

						contextRange = element.Range;
						break;
					default:
						contextRange = element.Range;
						break;
				}
				#endregion

				// A multi-line range keeps only its first line, from the start column to the line
				// end; if that line is hidden the result is Empty, which makes ShowSmartTag fail.
				if (contextRange.Height > 1)
				{
					int line = contextRange.Start.Line;

					// Condense range if line is not hidden.
					if (TextView.Lines.IsVisible(line))
						contextRange = new SourceRange(line, contextRange.Start.Offset, line, TextView.LengthOfLine(line));
					else
						contextRange = SourceRange.Empty;
				}
			}
			else
			{
				contextRange = TextView.Selection.LogicalRange;
				if (contextRange.Height > 1)
				{
					int startLine = contextRange.Start.Line;

					// Buffer offset of the leftmost displayed column on the start line, used as
					// the start column for the line that is kept.
					int startLineStartOffset = TextDocument.TabColumnToOffset(startLine, TextView.GetDisplayLeftColumn(startLine));

					int endLine = contextRange.End.Line;
					if (contextRange.End.Offset == startLineStartOffset)
						endLine -= 1; // Exclude last line if selection spans 1 more lines than expected.

					for (int line = endLine; line >= startLine; line--)
					{
						if (!TextView.Lines.IsVisible(line))
							continue;

						contextRange = new SourceRange(line, startLineStartOffset, line, TextView.LengthOfLine(line));
						break;
					}
				}
			}

			return contextRange;
		}

		/// <summary>
		/// Returns true if any ephemeral or factoid smart tag marker overlaps the span, which makes
		/// ShowSmartTag give up.
		/// </summary>
		bool SpanContainsSmartTagMarkers(IVsTextLines buffer, int startLine, int startOffset, int endLine, int endOffset)
		{
			// MARKERTYPE.MARKER_REFACTORING_FACTOID markers may still be present when the actual generating smart tag
			// has been hidden, but the VS hasn't updated the status yet.  Building a non-detectable context due to an 
			// active smart tag will result in an infinite loop.

			// Check for the IDE's ephemeral smart tag markers (MARKER_REFACTORING_POWERTIP)
			if (SpanContainsMarkersOfType(buffer, startLine, startOffset, endLine, endOffset, (MARKERTYPE)MARKERTYPE2.MARKER_SMARTTAG_EPHEMERAL))
				return true;

			// Check for the IDE's smart tag factoid markers (MARKER_REFACTORING_FACTOID)
			if (SpanContainsMarkersOfType(buffer, startLine, startOffset, endLine, endOffset, (MARKERTYPE)MARKERTYPE2.MARKER_SMARTTAG_FACTOID))
				return true;

			return false;
		}

		/// <summary>
		/// A failure to enumerate or count the markers is logged and reported as no markers found.
		/// </summary>
		bool SpanContainsMarkersOfType(IVsTextLines buffer, int startLine, int startOffset, int endLine, int endOffset, MARKERTYPE markerType)
		{
			IVsEnumLineMarkers enumLineMarkers;

			const uint EM_FLAGS = 64;
			if (!HRESULT.Succeeded(buffer.EnumMarkers(startLine, startOffset, endLine, endOffset, (int)markerType, EM_FLAGS, out enumLineMarkers)))
			{
				Log.SendError("Could not enumerate line markers.");
				return false;
			}

			int count;
			if (enumLineMarkers.GetCount(out count) != 0)
			{
				Log.SendError("Could not get count of line markers.");
				return false;
			}

			if (count > 0)
				return true;

			return false;
		}

		/// <summary>
		/// Detaches this client before invalidating the marker, then clears the field so that
		/// ShowSmartTag can place a new marker.
		/// </summary>
		void CleanUpFactoidMarker()
		{
			if (_FactoidMarker == null)
				return;

			_FactoidMarker.UnadviseClient();
			_FactoidMarker.Invalidate();
			_FactoidMarker = null;
		}

		/// <summary>
		/// Hides the window through the held view; without a view the window reference is kept and
		/// nothing is hidden.
		/// </summary>
		void CleanUpSmartTagWindow()
		{
			if (_SmartTagWindow == null)
				return;

			if (_TextViewEx == null)
				return;

			const uint ST_HIDE_TOOLTIP = 4;
			_TextViewEx.UpdateSmartTagWindow(_SmartTagWindow, ST_HIDE_TOOLTIP);
			_SmartTagWindow = null;
		}

		/// <summary>
		/// Returns null when the text manager reports a failed HRESULT, which ShowSmartTag logs and
		/// treats as failure.
		/// </summary>
		IVsTextView GetActiveView()
		{
			IVsTextView view;
			if (HResult.Failed(VisualStudioServices.VsTextManager.GetActiveView(1, null, out view)))
				view = null;

			return view;
		}

		IVsTextLines GetBufferFromView(IVsTextView view)
		{
			IVsTextLines buffer;
			if (HResult.Failed(view.GetBuffer(out buffer)))
				buffer = null;

			return buffer;
		}

		/// <summary>
		/// The marker is created with this object as its client, so hovering over it reaches
		/// OnHoverOverMarker; coordinates are 0-based.
		/// </summary>
		IVsTextLineMarker CreateFactoidMarker(IVsTextLines buffer, int startLine, int startOffset, int endLine, int endOffset)
		{
			if (buffer == null)
			{
				Log.SendErrorWithStackTrace("WhidbeySmartTagManager.CreateFactoidMarker(): 'buffer' parameter is null.");
				return null;
			}

			IVsTextLineMarker[] marker = new IVsTextLineMarker[1];
			int hr = buffer.CreateLineMarker((int)MARKERTYPE2.MARKER_SMARTTAG_FACTOID, startLine, startOffset, endLine, endOffset, this, marker);
			if (HResult.Failed(hr))
			{
				Log.SendErrorWithStackTrace("WhidbeySmartTagManager.CreateFactoidMarker(): Bad HRESULT (0x{0:x8}) returned from IVsTextLine.CreateLineMarker.", hr);
				return null;
			}

			return marker[0];
		}

		/// <summary>
		/// Creates the COM object in-process through the local registry and returns IntPtr.Zero on
		/// failure.
		/// </summary>
		IntPtr CreateInstance(ref Guid clsid, ref Guid iid)
		{
			IntPtr punk = IntPtr.Zero;
			int hr = VisualStudioServices.LocalRegistry.CreateInstance(clsid, null, ref iid, (uint)CLSCTX.CLSCTX_INPROC_SERVER, out punk);
			if (HResult.Failed(hr))
			{
				Log.SendError("Could not create IVsSmartTagTipWindow instance.");
				return IntPtr.Zero;
			}

			return punk;
		}

		/// <summary>
		/// Wraps the native object as the given interface type, falling back to
		/// Activator.CreateInstance when native creation returns IntPtr.Zero.
		/// </summary>
		object CreateInstance(ref Guid clsid, ref Guid iid, Type type)
		{
			object newObject = null;

			IntPtr punk = CreateInstance(ref clsid, ref iid);
			if (punk != IntPtr.Zero)
				newObject = System.Runtime.InteropServices.Marshal.GetTypedObjectForIUnknown(punk, type);
			else
				newObject = Activator.CreateInstance(type);

			return newObject;
		}

		/// <summary>
		/// Drops the marker, creates the tip window, registers this object as its data source and
		/// hands it to the view, visible only when showUI is true. Both success and an already
		/// existing window return NoAction.
		/// </summary>
		SmartTagActionResult CreateSmartTagWindow(IVsTextView view, bool showUI)
		{
			if (_SmartTagWindow != null)
				return SmartTagActionResult.NoAction;

			// Get rid of the marker now that we're actually showing a popup since
			// nobody cares about it anymore.
			CleanUpFactoidMarker();

			Guid CLSID_XSmartTagTipWindow = new Guid("5A46C6DE-1FE4-43b8-8E1E-598AE65F184A");
			Guid SID_XSmartTagTipWindow = new Guid("E2DECE2A-3A77-4fd3-A4B2-FA5EC4EA41D9");

			_SmartTagWindow = CreateInstance(ref CLSID_XSmartTagTipWindow, ref SID_XSmartTagTipWindow, typeof(IVsSmartTagTipWindow)) as IVsSmartTagTipWindow;

			int hr = _SmartTagWindow.SetSmartTagData(this);
			if (HResult.Failed(hr))
			{
				Log.SendError("Could not set IVsSmartTagData for IVsSmartTagTipWindow instance.");

				return SmartTagActionResult.Failed;
			}

			IVsTextViewEx textViewEx = view as IVsTextViewEx;

			const uint ST_UPDATE = 16;
			const uint ST_HIDE = 0;

			hr = textViewEx.UpdateSmartTagWindow(_SmartTagWindow, (uint)(showUI ? ST_UPDATE : ST_HIDE));
			if (HResult.Failed(hr))
			{
				Log.SendError("Could not assign IVsSmartTagTipWindow instance to IVsTextView.");

				return SmartTagActionResult.Failed;
			}

			return SmartTagActionResult.NoAction;
		}

		private void ehButton_Click(object sender, MenuButtonClickEventArgs e)
		{
			// The item path is read from the button before the window and its menu are torn down.
			string itemPath = SmartTagUtils.GetItemPath(e.Button);

			// With a synchronization context the window and marker are dismissed first and
			// execution is posted, so the item runs after this click handler has returned;
			// otherwise it runs inline.
			SynchronizationContext syncContext = SynchronizationContext.Current;
			if (syncContext != null)
			{
				CleanUpSmartTagWindow();
				CleanUpFactoidMarker();
				syncContext.Post(delegate
				{
					ExecuteItem(itemPath);
				}, null);
			}
			else
			{
				CleanUpSmartTagWindow();
				CleanUpFactoidMarker();
				ExecuteItem(itemPath);
			}
		}

		/// <summary>
		/// Accepts the tag, looks up and runs the menu item, and logs any exception. Hide runs in
		/// every case through finally, and then the menu items are released.
		/// </summary>
		void ExecuteItem(string itemPath)
		{
			try
			{
				OnAccepted();
				ISmartTagItem item = CodeRush.SmartTags.GetSmartTagItem(itemPath);
				if (item == null)
				{
					Log.SendWarning("Could not find smart tag menu item with the given path:, '{0}'", itemPath);
					return;
				}
				SmartTagUtils.Execute(item);
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
			finally
			{
				Hide();
			}

			SmartTagUtils.CleanUpMenuItems(_Menu);
			_Menu = null;
		}

		/// <summary>
		/// The window is hidden before _TextViewEx is cleared, because CleanUpSmartTagWindow needs
		/// the view to hide it.
		/// </summary>
		protected override SmartTagActionResult HideSmartTag()
		{
			CleanUpSmartTagWindow();

			CleanUpFactoidMarker();

			_TextViewEx = null;

			return SmartTagActionResult.NoAction;
		}

		protected override SmartTagActionResult ShowSmartTag()
		{
			// A marker that is still pending means a tag is already up, so a second one is
			// refused.
			if (_FactoidMarker != null)
				return SmartTagActionResult.Failed;

			CleanUpSmartTagWindow();

			SourceRange smartRange = GetContextSpan();
			if (smartRange == SourceRange.Empty)
				return SmartTagActionResult.Failed;

			IVsTextView view = GetActiveView();
			if (view == null)
			{
				Log.SendError("Could not get the active IVsTextView");

				return SmartTagActionResult.Failed;
			}

			_TextViewEx = view as IVsTextViewEx;
			if (_TextViewEx == null)
			{
				Log.SendError("Active IVsTextView does not implement IVsTextViewEx");

				return SmartTagActionResult.Failed;
			}

			IVsTextLines buffer = GetBufferFromView(view);
			if (buffer == null)
			{
				Log.SendError("Could not get underlying line buffer from actve IVsTextView.");

				return SmartTagActionResult.Failed;
			}

			int startLine = smartRange.Start.Line - 1;
			int startOffset = smartRange.Start.Offset - 1;
			int endLine = smartRange.End.Line - 1;
			int endOffset = smartRange.End.Offset - 1;

			// Declines when the IDE already has smart tag markers on the span, which the comment
			// on SpanContainsSmartTagMarkers explains.
			if (SpanContainsSmartTagMarkers(buffer, startLine, startOffset, endLine, endOffset))
				return SmartTagActionResult.Failed;

			// We determine the context position/length in editing buffer coords.
			_ContextLength = TextDocument.GetStreamCoordinates(smartRange, out _ContextPosition);
			// The stream position is 1-based while the editing buffer is 0-based, so the
			// position is shifted down by one before the tip window reads it through
			// GetContextStream.
			_ContextPosition--;

			#region Selection
			// Show VS Context Window when a selection is present or the current range 
			// contains the mouse SourcePoint.
			if (TextView.Selection.Exists || smartRange.Contains(TextView.GetSourcePointUnderMouse()))
				return CreateSmartTagWindow(view, false);
			#endregion

			// Otherwise a marker is placed so that the window opens on hover; if placement fails,
			// the view is released so that state stays consistent with no tag shown.
			_FactoidMarker = CreateFactoidMarker(buffer, startLine, startOffset, endLine, endOffset);
			if (_FactoidMarker == null)
			{
				_TextViewEx = null;
				return SmartTagActionResult.Failed;
			}
			else
				return SmartTagActionResult.NoAction;
		}

		#region IVsTextMarkerClient
		/// <summary>
		/// Marker commands and tips are not supported; the other marker callbacks do nothing or
		/// report success.
		/// </summary>
		int IVsTextMarkerClient.GetMarkerCommandInfo(IVsTextMarker pMarker, int iItem, string[] pbstrText, uint[] pcmdf)
		{
			return (int)HRESULT.E_NOTIMPL;
		}

		void IVsTextMarkerClient.MarkerInvalidated()
		{
		}

		void IVsTextMarkerClient.OnAfterSpanReload()
		{
		}

		void IVsTextMarkerClient.OnBufferSave(string pszFileName)
		{
		}

		void IVsTextMarkerClient.OnBeforeBufferClose()
		{
		}

		int IVsTextMarkerClient.ExecMarkerCommand(IVsTextMarker pMarker, int iItem)
		{
			return (int)HRESULT.E_NOTIMPL;
		}

		int IVsTextMarkerClient.OnAfterMarkerChange(IVsTextMarker pMarker)
		{
			return (int)HRESULT.S_OK;
		}

		int IVsTextMarkerClient.GetTipText(IVsTextMarker pMarker, string[] pbstrText)
		{
			return (int)HRESULT.S_OK;
		}
		#endregion

		#region IVsTextMarkerClientAdvanced
		int IVsTextMarkerClientAdvanced.OnMarkerTextChanged(IVsTextMarker pMarker)
		{
			return (int)HRESULT.S_OK;
		}
		#endregion

		#region IVsTextMarkerClientEx
		int IVsTextMarkerClientEx.MarkerInvalidated(IVsTextLines pBuffer, IVsTextMarker pMarker)
		{
			return (int)HRESULT.S_OK;
		}

		// This is where we catch the end-user simply hovering the mouse over a factoid marker.
		int IVsTextMarkerClientEx.OnHoverOverMarker(IVsTextView pView, IVsTextMarker pMarker, int fShowUI)
		{
			// Hovers from any marker other than the current factoid marker are rejected.
			if (pView == null)
				return E_UNEXPECTED;

			if (pMarker != _FactoidMarker)
				return E_UNEXPECTED;

			// fShowUI equal to 1 makes the window visible; any other value creates it hidden.
			if (CreateSmartTagWindow(pView, fShowUI == 1) == SmartTagActionResult.Failed)
				return (int)HRESULT.E_FAIL;
			return (int)HRESULT.S_OK;
		}
		#endregion

		#region IVsSmartTagData
		/// <summary>
		/// Reports the span stored by ShowSmartTag in buffer stream coordinates.
		/// </summary>
		int IVsSmartTagData.GetContextStream(out int piPos, out int piLength)
		{
			piPos = _ContextPosition;
			piLength = _ContextLength;

			return (int)HRESULT.S_OK;
		}
		#endregion

		#region IVsSmartTagData.GetContextMenuInfo
		/// <summary>
		/// Points the IDE at the package menu with this object as command target, and rebuilds the
		/// menu items from the providers each time after releasing any earlier set.
		/// </summary>
		int IVsSmartTagData.GetContextMenuInfo(out Guid guidID, out int nMenuID, out IOleCommandTarget pCmdTarget)
		{
			_IsMenuLoading = true;
			try
			{
				guidID = new Guid(SmartTagConstants.guidZenmeRixPkg);
				nMenuID = SmartTagConstants.IDM_ST_ZENMERIX;
				pCmdTarget = this;

				if (_Menu != null)
				{
					SmartTagUtils.CleanUpMenuItems(_Menu);
					_Menu = null;
				}

				_Menu = CodeRush.Menus.Bars[SmartTagConstants.SmartTagMenuName];

				SmartTagUtils.AddMenuItems(_Menu, SmartTagProviders, false, ehButton_Click);
			}
			finally
			{
				_IsMenuLoading = false;
			}

			return (int)HRESULT.S_OK;
		}
		#endregion

		int IVsSmartTagData.GetImageIndex(out int piIndex)
		{
			piIndex = 2;
			return (int)HRESULT.S_OK;
		}

		#region IVsSmartTagData.GetTimerInterval
		/// <summary>
		/// No timer interval is supplied; the out value is set to 0 and E_NOTIMPL is returned.
		/// </summary>
		int IVsSmartTagData.GetTimerInterval(out int piTime)
		{
			piTime = 0;

			return (int)HRESULT.E_NOTIMPL;
		}
		#endregion

		/// <summary>
		/// Ignored while the menu is loading. Otherwise it releases the menu and forgets the window
		/// without hiding it through the view, then calls Hide.
		/// </summary>
		int IVsSmartTagData.OnDismiss()
		{
			if (_IsMenuLoading)
				return (int)HRESULT.S_OK;

			if (_Menu != null)
			{
				SmartTagUtils.CleanUpMenuItems(_Menu);
				_Menu = null;
			}

			_SmartTagWindow = null;

			Hide();

			return (int)HRESULT.S_OK;
		}

		int IVsSmartTagData.IsLeftJustified(out int pfIsLeftJustified)
		{
			pfIsLeftJustified = 1;
			return (int)HRESULT.S_OK;
		}
		int IVsSmartTagData.OnInvocation()
		{
			return (int)HRESULT.S_OK;
		}
		#region IVsSmartTagData.GetTipText
		int IVsSmartTagData.GetTipText(out string pbstrTipText)
		{
			pbstrTipText = null;
			return (int)HRESULT.E_NOTIMPL;
		}
		#endregion

		int IVsSmartTagData.UpdateView()
		{
			return (int)HRESULT.S_OK;
		}

		/// <summary>
		/// A refactoring that reports false is returned as cancelled rather than failed.
		/// </summary>
		int ExecuteVSRefactoring(VSRefactoring refactoring)
		{
			if (!refactoring.Execute())
				return OLECMDERR_E_CANCELED;
			return (int)HRESULT.S_OK;
		}

		#region IOleCommandTarget
		/// <summary>
		/// Rename in the rename group goes to VsRenameCommand; the refactoring group creates a
		/// wrapper per command ID. Any other group or ID returns E_NOTIMPL, leaving the command
		/// unhandled here.
		/// </summary>
		int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
		{
			// Trap rename clicks here...
			if (VsRenameCommand.RenameGuid == pguidCmdGroup)
				if (nCmdID == cmdidRename || nCmdID == cmdidRenameObsolete)
				{
					if (VsRenameCommand.Execute())
						return (int)HRESULT.S_OK;
					else
						return OLECMDERR_E_CANCELED;
				}

			// Trap refactorings as well.
			if (VSRefactoring.CommandGUID == pguidCmdGroup)
				switch (nCmdID)
				{
					case cmdidRename:
					case cmdidRenameObsolete:
						return ExecuteVSRefactoring(new VSRefactorRename());
					case cmdidExtractMethod:
						return ExecuteVSRefactoring(new VSRefactorExtractMethod());
					case cmdidEncapsulateField:
						return ExecuteVSRefactoring(new VSRefactorEncapsulateField());
					case cmdidExtractInterface:
						return ExecuteVSRefactoring(new VSRefactorExtractInterface());
					case cmdidPromoteLocalVariable:
						return ExecuteVSRefactoring(new VSRefactorPromoteLocalVariable());
					case cmdidRemoveParameters:
						return ExecuteVSRefactoring(new VSRefactorRemoveParameters());
					case cmdidReorderParameters:
						return ExecuteVSRefactoring(new VSRefactorReorderParameters());
				}

			return (int)HRESULT.E_NOTIMPL;
		}

		/// <summary>
		/// Status queries are not answered here; E_NOTIMPL is returned for every command.
		/// </summary>
		int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
		{
			return (int)HRESULT.E_NOTIMPL;
		}
		#endregion
	}
}
