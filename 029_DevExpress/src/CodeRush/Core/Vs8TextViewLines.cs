/*
 * Tracks which lines of a text view lie inside hidden outlining regions and whether those regions
 * are collapsed, by querying the hidden-text session of the view's buffer. Per-line flags are
 * cached and rebuilt lazily on the next query whenever needToRefresh is set: at construction,
 * after multi-line edits in the same buffer and after a layer mapping change completes.
 * Mapping-change notifications arrive through a sink attached to the view's top text layer.
 * Toggling word wrap detaches the sink before the command and reattaches it afterwards. If the
 * toggle comes in the middle of a mapping change, the swap waits until the change completes.
 */
using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.ZenmeRix.Win32;
using DevExpress.ZenmeRix.Interop;
using System.Runtime.CompilerServices;
using IComConnectionPoint = DevExpress.CodeRush.Win32.IComConnectionPoint;
using ComUtilities = DevExpress.CodeRush.Win32.ComUtilities;

namespace DevExpress.CodeRush.Core
{
	internal sealed class Vs8TextViewLines : TextViewLines
	{
		internal Vs8TextViewLines(TextView view) : base(view)
		{
			// Starts invalidated, so the first query builds the cache.
			needToRefresh = true;

			EventNexus.CommandExecuting += new CommandExecutingEventHandler(ehCommandExecuting);
			EventNexus.CommandExecuted += new CommandExecutedEventHandler(ehCommandExecuted);
			EventNexus.PreTextChanged += new TextChangedEventHandler(ehPreTextChanged);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Removed with matching handlers so the event source stops calling into a disposed
				// instance.
				EventNexus.CommandExecuting -= new CommandExecutingEventHandler(ehCommandExecuting);
				EventNexus.CommandExecuted -= new CommandExecutedEventHandler(ehCommandExecuted);
				EventNexus.PreTextChanged -= new TextChangedEventHandler(ehPreTextChanged);

				UnhookMappingChangeEvents();
			}
			base.Dispose(disposing);
		}
		private void ehCommandExecuting(CommandExecutingEventArgs ea)
		{
			if (CommandIsWordWrap(ea))
			{
				// Detaching now would lose the pending completion callback and leave
				// lineMapChangeCount above zero, so the sink is kept and rehook defers the swap to
				// ehMappingChangeComplete.
				if (LineMapChanging)
				{
					rehook = true;
					return;
				}

				UnhookMappingChangeEvents();
			}
		}

		private void ehCommandExecuted(CommandExecutedEventArgs ea)
		{
			if (CommandIsWordWrap(ea))
			{
				// With a change pending, reattaching happens in ehMappingChangeComplete instead.
				if (LineMapChanging)
					return;

				HookMappingChangeEvents();
			}
		}

		private void ehMappingChange()
		{
			// Begin and complete callbacks can nest; two begins followed by one completion leave
			// the count at 1, so nothing is refreshed yet.
			lineMapChangeCount++;
		}

		private void ehMappingChangeComplete()
		{
			lineMapChangeCount--;
			// Only the outermost completion invalidates the cache and raises EditorMappingChanged.
			if (lineMapChangeCount == 0)
			{
				TextView.InvalidateTopAndBottomLines();
				needToRefresh = true;

				EventNexus.OnEditorMappingChanged(new EditorMappingChangedEventArgs(TextView));

				if (rehook)
				{
					// Unhooking first resets hookState to Unhooked and releases the old sink, so
					// HookMappingChangeEvents attaches a fresh sink to the current top layer.
					UnhookMappingChangeEvents();
					HookMappingChangeEvents();
					rehook = false;
				}
			}
		}

		private void ehPreTextChanged(TextChangedEventArgs e)
		{
			// If both the insertion and the deletion span at most one line, the cache is kept;
			// heights 1 and 1 return here, while heights 3 and 1 invalidate.
			if (e.Insertion.Height <= 1 && e.Deletion.Height <= 1)
			{
				return;
			}

			if (e.TextDocument.VsTextLines == GetBuffer())
			{
				TextView.InvalidateTopAndBottomLines();
				needToRefresh = true;
			}
		}

		/// <summary>
		/// Returns true when the buffer call failed and false when it succeeded.
		/// </summary>
		private bool GetLastLineIndex(IVsTextBuffer buffer, out int lastLine, out int lastIndex)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			int hr = buffer.GetLastLineIndex(out lastLine, out lastIndex);

			if (HResult.Failed(hr))
			{
				return true;
			}

			return false;
		}
		private bool CommandIsWordWrap(CommandEventArgs ea)
		{
			return (ea.CommandName == "Edit.ToggleWordWrap");
		}

		private bool HookMappingChangeEvents()
		{
			// A hook goes ahead when the state is Unhooked, or when rehook is set and no mapping
			// change is pending. An Unsupported layer is therefore not retried unless rehook is
			// set.
			if (hookState != HookState.Unhooked && (!rehook || LineMapChanging))
			{
				return false;
			}

			IVsTextLayer textLayer = GetTopLayer();
			if (!ComUtilities.SupportsConnectionPoint<IVsTextLayerEvents>(textLayer))
			{
				// A layer without this connection point is marked Unsupported, which stops later
				// attempts.
				hookState = HookState.Unsupported;
				return false;
			}

			mappingChangeEvents = new TextLayerEventSink(this, textLayer);
			hookState = HookState.Hooked;
			// True only when a new sink was attached; GetLineState uses that to force a rebuild.
			return true;
		}

		private void UnhookMappingChangeEvents()
		{
			// With no sink, nothing changes, including an Unsupported state.
			if (mappingChangeEvents == null)
			{
				return;
			}

			mappingChangeEvents.Dispose();
			mappingChangeEvents = null;

			hookState = HookState.Unhooked;
		}

		private LineState GetLineState(int lineNumber)
		{
			// Each query first tries to hook. A fresh hook means mapping changes were not being
			// observed before, so the cache is rebuilt.
			bool hooked = HookMappingChangeEvents();
			if (!needToRefresh && hooked)
				needToRefresh = true;

			if (needToRefresh)
			{
				RefreshIfNeeded();
			}

			// Null when the buffer was unavailable or a call failed during the rebuild.
			if (lineStates == null)
			{
				return null;
			}

			if (lineNumber < 1 || lineNumber > lineStates.Count)
			{
				throw new ArgumentOutOfRangeException("lineNumber", lineNumber, String.Format("line is out of range. Possible ranges are from {0} to {1}.", 1, lineStates.Count));
			}

			return lineStates[lineNumber - 1];
		}

		private LineStateFlags GetLineStateFlags(int lineNumber)
		{
			LineState lineState = GetLineState(lineNumber);
			if (lineState == null)
			{
				// With no cache every flag is clear, so StartsRegion and EndsRegion report false.
				return 0;
			}

			return lineState.States;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		private void RefreshIfNeeded()
		{
			if (!needToRefresh)
			{
				return;
			}

			LineStateCollection oldLineStates = lineStates;
			// Cleared first so that any early return leaves no cache; the old collection is reused
			// only once every query has succeeded.
			lineStates = null;

			IVsTextLines buffer = GetBuffer();
			if (buffer == null)
			{
				return;
			}

			// Cleared only after a buffer is found, so a missing buffer is retried on the next
			// query, while a later failure leaves the cache null until the next invalidation.
			needToRefresh = false;

			IVsHiddenTextSession hiddenTextSession;
			int hr = VisualStudioServices.VsHiddenTextManager.GetHiddenTextSession((object)buffer, out hiddenTextSession);
			if (HResult.Failed(hr))
			{
				return;
			}

			int lastLine;
			int lastIndex;
			// The local holds true exactly when the call failed, which aborts the rebuild.
			bool sucessful = GetLastLineIndex(buffer, out lastLine, out lastIndex);
			if (sucessful)
			{
				return;
			}

			TextSpan[] textSpans = new TextSpan[1];
			// The start fields keep their default zeros, so the span covers the whole buffer up to
			// its last line and index.
			textSpans[0].iEndLine = lastLine;
			textSpans[0].iEndIndex = lastIndex;
			IVsEnumHiddenRegions enumRegions;
			hr = hiddenTextSession.EnumHiddenRegions(
				/*dwFindMask*/ 256u,
				/*TagType*/ IntPtr.Zero,
				/*pSpan*/ textSpans,
				/*ppEnum*/ out enumRegions);
			if (HResult.Failed(hr))
			{
				return;
			}

			uint hiddenRegionCount;
			hr = enumRegions.GetCount(out hiddenRegionCount);
			if (HResult.Failed(hr))
			{
				return;
			}

			IVsHiddenRegion[] hiddenRegions = new IVsHiddenRegion[hiddenRegionCount];
			uint numCollected;
			hr = enumRegions.Next(hiddenRegionCount, hiddenRegions, out numCollected);
			if (HResult.Failed(hr))
			{
				return;
			}

			int lineCount;
			hr = buffer.GetLineCount(out lineCount);
			if (HResult.Failed(hr))
			{
				return;
			}

			lineStates = oldLineStates;
			if (lineStates == null)
			{
				lineStates = new LineStateCollection();
			}

			lineStates.Alloc(lineCount);

			for (int i = hiddenRegions.Length - 1; i >= 0; i--)
			{
				IVsHiddenRegion hiddenRegion = hiddenRegions[i];
				TextSpan[] hiddenSpan = new TextSpan[1];
				hr = hiddenRegion.GetSpan(hiddenSpan);
				if (HResult.Failed(hr))
				{
					continue;
				}

				uint state;
				hr = hiddenRegion.GetState(out state);
				if (HResult.Failed(hr))
				{
					continue;
				}

				LineStateFlags lineState = LineStateFlags.InRegion;
				// A region state of zero is treated as collapsed; any other value leaves only
				// InRegion.
				if (state == 0u)
				{
					lineState |= LineStateFlags.InCollapsedRegion;
				}

				int startLine = hiddenSpan[0].iStartLine;
				int endLine = hiddenSpan[0].iEndLine;

				int startIndex = hiddenSpan[0].iStartIndex;
				int endIndex = hiddenSpan[0].iEndIndex;

				// Indexes are the buffer's zero-based lines, which matches lineNumber - 1 in
				// GetLineState.
				for (int line = startLine; line <= endLine; line++)
				{
					LineState theLineState = lineStates[line];
					if (theLineState != null)
					{
						theLineState.States = lineState;

						if (line == startLine)
						{
							theLineState.States |= LineStateFlags.StartsRegion;
							// Offsets are stored one greater than the zero-based span index, for
							// example iStartIndex 4 becomes 5, and InCollapsedRegion compares them
							// with pos.Offset.
							theLineState.RegionStartOffset = startIndex + 1;
						}
						if (line == endLine)
						{
							theLineState.States |= LineStateFlags.EndsRegion;
							theLineState.RegionEndOffset = endIndex + 1;
						}
					}
				}
			}
		}

		public override bool EndsRegion(int lineNumber)
		{
			return ((GetLineStateFlags(lineNumber) & LineStateFlags.EndsRegion) == LineStateFlags.EndsRegion);

		}

		public override bool StartsRegion(int lineNumber)
		{
			return ((GetLineStateFlags(lineNumber) & LineStateFlags.StartsRegion) == LineStateFlags.StartsRegion);
		}

		public override bool InCollapsedRegion(int lineNumber)
		{
			LineState lineState = GetLineState(lineNumber);
			return (lineState != null && lineState.InCollapsedRegion);
		}

		public override bool InCollapsedRegion(SourcePoint pos, bool checkStart, bool checkEnd)
		{
			if (pos.IsEmpty)
			{
				return false;
			}

			LineState lineState = GetLineState(pos.Line);
			if (lineState == null || !lineState.InCollapsedRegion)
			{
				return false;
			}

			// Lines strictly inside a collapsed region are hidden at every offset.
			if (!lineState.StartsRegion && !lineState.EndsRegion)
			{
				return true;
			}

			if (lineState.StartsRegion)
			{
				// && binds before ||. With a start offset of 5, offset 6 is hidden, and offset 5
				// is hidden only when checkStart is true.
				if (checkStart && pos.Offset == lineState.RegionStartOffset ||
					pos.Offset > lineState.RegionStartOffset)
				{
					return true;
				}
			}

			if (lineState.EndsRegion)
			{
				// With an end offset of 8, offset 7 is hidden, and offset 8 is hidden only when
				// checkEnd is true.
				if (checkEnd && pos.Offset == lineState.RegionEndOffset ||
					pos.Offset < lineState.RegionEndOffset)
				{
					return true;
				}
			}

			return false;
		}

		public override bool LineMapChanging
		{
			get
			{
				// True while at least one begin notification is still waiting for its completion.
				return lineMapChangeCount > 0;
			}
		}

		#region TextLayerEvents handler
		/// <summary>
		/// Advises the layer's connection point on construction and unadvises on Dispose. It
		/// forwards both mapping callbacks to the owning instance.
		/// </summary>
		private class TextLayerEventSink : DisposableObject, IVsTextLayerEvents
		{
			public TextLayerEventSink(Vs8TextViewLines textViewLines, IVsTextLayer layer)
			{
				this.textViewLines = textViewLines;
				eventSink = ComUtilities.GetConnectionPoint<IVsTextLayerEvents>(layer);
				eventSink.Advise(this);
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					eventSink.Unadvise();
				}
			}

			#region IVsTextLayerEvents Members

			void IVsTextLayerEvents.OnMappingChange()
			{
				textViewLines.ehMappingChange();
			}

			void IVsTextLayerEvents.OnMappingChangeComplete()
			{
				textViewLines.ehMappingChangeComplete();
			}

			#endregion

			private Vs8TextViewLines textViewLines;
			private IComConnectionPoint eventSink;
		}
		#endregion

		/// <summary>
		/// Holds the live sink while hookState is Hooked; otherwise null.
		/// </summary>
		private TextLayerEventSink mappingChangeEvents;

		private enum HookState
		{
			Unhooked,
			Hooked,
			Unsupported
		}
		/// <summary>
		/// Defaults to Unhooked, the first member.
		/// </summary>
		private HookState hookState;

		/// <summary>
		/// Set when word wrap is toggled during a mapping change, and cleared after the completion
		/// handler reattaches.
		/// </summary>
		private bool rehook;

		private int lineMapChangeCount;

		private bool needToRefresh;
		private LineStateCollection lineStates;
	}
}
