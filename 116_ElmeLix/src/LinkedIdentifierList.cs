/*
 * Keeps one position-ordered set of linked identifiers for a text document and drives their
 * creation, navigation, activation, painting and lifetime. The Add overloads build lid data and
 * hand it to LidFactory, while the set itself is filled only through AddLinkedIdentifier, which
 * issues a cookie and inserts the lid by position. RemoveLinkedIdentifier takes lids out and may
 * dispose the list itself. Next/previous navigation wraps within the list and, when a
 * multi-document container is set, continues into neighbouring lists. The list registers with its
 * storage on construction and unregisters on dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace ElmeLix
{
	class LinkedIdentifierList : DevExpress.CodeRush.Common.DisposableObject, IEnumerable
		, ILinkedIdentifierList
	{
		/// <summary>
		/// Optional hint that recolours the lids in Paint; null leaves the passed colours
		/// unchanged.
		/// </summary>
		private DevExpress.CodeRush.Core.LidHint _LidHint;

		private LinkedIdentifierStorage _Storage;
		/// <summary>
		/// Set through MultiDocumentContainer; null disables every cross-list step in navigation,
		/// first-identifier lookup and file-path queries.
		/// </summary>
		private MultiDocumentLidContainer _MultiDocumentContainer;
		/// <summary>
		/// Keyed by cookie for removal and kept in document position order by AddLinkedIdentifier;
		/// the binary search there and this[int] read it by position.
		/// </summary>
		private HashList _Identifiers = new HashList();
		private string _ID;
		private DevExpress.CodeRush.Core.LinkedIdentifierListOptions _Options;
		private bool _Active;
		/// <summary>
		/// Result of the last CheckActive call; null until then, so the first check relies only on
		/// the active/inactive flip.
		/// </summary>
		private LinkedIdentifier[] _PreviouslyActiveIdentifiers;
		private LinkedIdentifier _ActiveLink;
		/// <summary>
		/// Last cookie handed out; starting at int.MinValue makes the first cookie int.MinValue +
		/// 1.
		/// </summary>
		private int _LastIdentifierCookie = int.MinValue;
		/// <summary>
		/// True while Clear disposes lids, so RemoveLinkedIdentifier does not dispose the list in
		/// the middle of that loop and a nested Clear returns at once.
		/// </summary>
		private bool _Clearing;

		#region LidInsertionComparer class
		private class LidInsertionComparer : IComparer
		{
			int IComparer.Compare(object x, object y)
			{
				return 0;
			}
		}
		#endregion
		/// <summary>
		/// Registers the new list with storage at once, before any lid is added; a null storage
		/// throws before anything is registered, while id and options are stored unchecked.
		/// </summary>
		public LinkedIdentifierList(LinkedIdentifierStorage storage, string id, LinkedIdentifierListOptions options)
		{
			if (storage == null)
				throw new ArgumentNullException("storage");
			this._Storage = storage;
			this._ID = id;
			this._Options = options;
			this._Storage.AddLinkedIdentifierList(this);
		}
		#region GetSelectionPoints
		/// <summary>
		/// Gets active and anchor points for an active selection.
		/// </summary>
		/// <param name="activePoint">Active point or empty point if no active selection</param>
		/// <param name="anchorPoint">Anchor point or empty point if no active selection</param>
		/// <returns></returns>
		private bool GetSelectionPoints(out SourcePoint activePoint, out SourcePoint anchorPoint)
		{
			// Both points start empty, so every false return leaves callers with empty points,
			// which GetActiveIdentifiers(p1, p2) also rejects.
			activePoint = SourcePoint.Empty;
			anchorPoint = SourcePoint.Empty;
			if (TextDocument == null)
				return false;
			EnvDTE.Window activeWindow = TextDocument.ActiveWindow;
			if (TextDocument != null
				&& !TextDocument.IsXamlDocument
				&& !CodeRush.Windows.IsCodeWindow(activeWindow)
				&& !CodeRush.Windows.IsHTMLCodeWindow(activeWindow))
				return false;  // Only support Active-Only Lids in code windows.
			TextView lastActiveView = TextDocument.LastActiveView;
			if (lastActiveView == null)
				return false;
			int startLine, startOffset, endLine, endOffset;
			lastActiveView.Selection.Get(out startLine, out startOffset, out endLine, out endOffset);
			// An end offset more than one past the length of its line, e.g. offset 12 on a
			// 10-character line, is reported as no selection.
			if (endOffset - 1 > lastActiveView.LengthOfLine(endLine))
			{ // Workaround to ignore LIDs in idle state when goto next possible touch point
				activePoint = SourcePoint.Empty;
				anchorPoint = SourcePoint.Empty;
				return false;
			}
			// The selection end becomes the active point and its start the anchor.
			activePoint = new SourcePoint(endLine, endOffset);
			anchorPoint = new SourcePoint(startLine, startOffset);
			return true;
		}
		#endregion
		#region FindRecentLinks
		/// <summary>
		/// Matches against RecentRange rather than Range; a lid qualifies when it contains either
		/// end of range, so partial overlaps count but a lid lying strictly inside a larger range
		/// does not.
		/// </summary>
		internal LinkedIdentifier[] FindRecentLinks(SourceRange range)
		{
			ArrayList linkedIdentifiersInRange = new ArrayList();
			foreach (LinkedIdentifier lid in this)
			{
				SourceRange lidRange = lid.RecentRange;
				if (lidRange.Contains(range.Start) || lidRange.Contains(range.End))
					linkedIdentifiersInRange.Add(lid);
			}
			return (LinkedIdentifier[])(linkedIdentifiersInRange.ToArray(typeof(LinkedIdentifier)));
		}
		#endregion
		/// <summary>
		/// First lid in position order that is not touched, or null when the list is empty or every
		/// lid is touched.
		/// </summary>
		private LinkedIdentifier FirstUnTouchedIdentifier
		{
			get
			{
				for (int i = 0; i < Count; i++)
				{
					if (!this[i].Touched)
						return this[i];
				}
				return null;
			}
		}
		/// <summary>
		/// Same search as FirstUnTouchedIdentifier, scanning from the last lid backwards.
		/// </summary>
		private LinkedIdentifier LastUnTouchedIdentifier
		{
			get
			{
				for (int i = Count - 1; i >= 0; i--)
				{
					if (!this[i].Touched)
						return this[i];
				}
				return null;
			}
		}
		#region Dispose(bool disposing)
		/// <summary>
		/// Clear runs only when disposing is true, but the storage unregistration runs for both
		/// values of disposing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Clear();
			this._Storage.RemoveLinkedIdentifierList(this);
		}
		#endregion
		#region TakeIdentifierFromPreviousList
		/// <summary>
		/// Walks backwards through the container's lists from this one until a list yields an
		/// identifier: its last untouched lid when takeUnTouchedIdentifier is set, otherwise its
		/// last lid. Stops with null when the container has no previous list or the walk comes back
		/// round to this list.
		/// </summary>
		private LinkedIdentifier TakeIdentifierFromPreviousList(bool takeUnTouchedIdentifier)
		{
			LinkedIdentifier identifier = null;
			if (_MultiDocumentContainer == null)
				return identifier;
			LinkedIdentifierList list = this;
			do
			{
				LinkedIdentifierList prevList = _MultiDocumentContainer.GetPreviousList(list) as LinkedIdentifierList;
				if (prevList == null || prevList == this) // breaking circular references
					break;
				list = prevList;
				if (takeUnTouchedIdentifier)
					identifier = list.LastUnTouchedIdentifier;
				else
				{
					if (list.Count > 0)
						identifier = list[prevList.Count - 1];
				}
			} while (identifier == null);
			return identifier;
		}
		#endregion
		#region TakeIdentifierFromNextList
		/// <summary>
		/// Forward counterpart of TakeIdentifierFromPreviousList, taking the first (untouched) lid
		/// of the next list that has one. Besides stopping at null or at this list, it stops when
		/// the container returns the same list again or after more than 10000 steps, returning null
		/// in those cases.
		/// </summary>
		private LinkedIdentifier TakeIdentifierFromNextList(bool takeUnTouchedIdentifier)
		{
			LinkedIdentifier identifier = null;
			if (_MultiDocumentContainer == null)
				return identifier;
			int counter = 0; // to prevent infinite loop
			LinkedIdentifierList list = this;
			while (true)
			{
				if (counter > 10000)
					break; // too many iterations
				LinkedIdentifierList nextList = _MultiDocumentContainer.GetNextList(list) as LinkedIdentifierList;
				if (nextList == null || nextList == this || nextList == list) // breaking circular references
					break;
				list = nextList;
				if (takeUnTouchedIdentifier)
					identifier = list.FirstUnTouchedIdentifier;
				else
				{
					if (list.Count > 0)
						identifier = list[0];
				}
				if (identifier != null)
					break; // load only one identifier
				counter++;
			};
			return identifier;
		}
		#endregion
		#region Core

		#region AddLinkedIdentifier
		/// <summary>
		/// ID list must maintain the property that the
		/// Range.Start.Line and Range.Start.Offset values
		/// are always increasing (e.g. no two lids can start
		/// at the same point). This is critical for the behavior
		/// of the Next and Previous segment.
		/// <para>To insert a Linked identifier in an ordered fashion
		/// in the list, this function performs a binary search on
		/// the set of IDs.</para>
		/// <para>That means that the LIDs have to be on the screen
		/// in the correct ordering.</para>
		/// </summary>
		internal int AddLinkedIdentifier(LinkedIdentifier lid)
		{
			// Be sure that we don't create a duplicate cookie.
			do
			{
				// The cookie wraps from int.MaxValue to int.MinValue instead of overflowing, and
				// the loop steps past cookies still in use, so each live lid keeps a distinct key.
				if (_LastIdentifierCookie != int.MaxValue)
					_LastIdentifierCookie++;
				else
					_LastIdentifierCookie = int.MinValue;
			} while (_Identifiers.ContainsKey(_LastIdentifierCookie));

			SourcePoint startPoint = lid.StartPoint;
			// Count, meaning append, is used when the search ends without choosing an index, e.g.
			// when startPoint lies after the last lid's end.
			int iInsertionPoint = _Identifiers.Count;
			// Iterative binary search algorithm.
			int iLow = 0;
			int iHigh = _Identifiers.Count - 1;

			while (iLow <= iHigh)
			{
				// Slot iIndex is chosen when startPoint is not after that lid's end and not before
				// the previous lid's end. With lids ending at (1,5), (3,5) and (6,5), a start of
				// (4,1) tests index 1, is after (3,5) and moves right, then at index 2 is not
				// after (6,5) and not before (3,5), so it is inserted at index 2.
				int iIndex = (iLow + iHigh) / 2;
				LinkedIdentifier lidTemp = (LinkedIdentifier)_Identifiers[iIndex];
				if (startPoint > lidTemp.EndPoint)
				{
					iLow = iIndex + 1;
					continue;
				}
				if (iIndex > 0)
				{
					LinkedIdentifier lidPrevious = (LinkedIdentifier)_Identifiers[iIndex - 1];
					if (startPoint < lidPrevious.EndPoint)
					{
						iHigh = iIndex - 1;
						continue;
					}
				}
				iInsertionPoint = iIndex;
				break;
			}
			// The cookie is both the key for later removal and the value returned to the caller.
			_Identifiers.Insert(iInsertionPoint, _LastIdentifierCookie, lid);
			return _LastIdentifierCookie;
		}
		#endregion
		#region RemoveLinkedIdentifier
		/// <summary>
		/// Removes by cookie, then disposes the whole list once it is empty, or down to one lid
		/// without CanHaveASingleIdentifier. Nothing further happens during Clear or while the list
		/// is already being disposed, which keeps Dispose from re-entering itself.
		/// </summary>
		internal void RemoveLinkedIdentifier(int cookie)
		{
			_Identifiers.Remove(cookie);
			if (_Clearing)
				return;
			if (IsDisposing || IsDisposed)
				return;
			if ((Count == 1 && !AllowsOne) || Count == 0)
				this.Dispose();
		}
		#endregion
		#region BreakLinksInRange(SourceRange range)
		/// <summary>
		/// Defaults to breaking only lids wholly inside range.
		/// </summary>
		public void BreakLinksInRange(SourceRange range)
		{
			BreakLinksInRange(range, LinkedIdentifierFindOptions.MustContainEntireLink);
		}
		#endregion
		#region BreakLinksInRange(SourceRange, LinkedIdentifierFindOptions)
		public void BreakLinksInRange(SourceRange range, LinkedIdentifierFindOptions options)
		{
			bool includeBoundaries = (options & LinkedIdentifierFindOptions.IncludeBoundaries) == LinkedIdentifierFindOptions.IncludeBoundaries;
         // We need a copy of this collection because dispose props can delete stuff from us
         ArrayList linkedIdentifiers = new ArrayList(_Identifiers.Values);
         // Walks the copy from last to first and disposes each lid inside range, or touching it at
         // all when IncludeBoundaries is set; lids already disposed as a side effect of an earlier
         // disposal are skipped.
         for (int i = linkedIdentifiers.Count - 1; i >= 0; i--)
			{
				LinkedIdentifier lid = (LinkedIdentifier)linkedIdentifiers[i];
				if (lid == null || lid.IsDisposed)
					continue;
				SourceRange lidRange = lid.Range;
				if (range.Contains(lidRange) || (includeBoundaries && range.IntersectsWith(lidRange)))
					lid.Dispose();
			}
		}
		#endregion
		#region CheckActive
		/// <summary>
		/// Records the first active lid as ActiveLink and stores activeIdentifiers as the previous
		/// set for the next call, so results compare consecutive calls.
		/// </summary>
		private CheckActiveResult CheckActive(LinkedIdentifier[] activeIdentifiers)
		{
			bool priorActive = _Active;
			bool newActive = (activeIdentifiers.Length > 0);
			if (newActive)
				_ActiveLink = activeIdentifiers[0];
			else
				_ActiveLink = null;

			LinkedIdentifier[] previousActiveIdentifiers = _PreviouslyActiveIdentifiers;
			CheckActiveResult result;
			// The result starts as changed only when the list flips between active and inactive.
			// When it stays active, the nested search below marks it changed only when none of
			// the new active lids overlap the previous ones.
			if (_Active != newActive) // active state changed
				result = CheckActiveResult.ActiveStateChanged;
			else
				result = CheckActiveResult.ActiveStateNotChanged;
			_Active = newActive;
			// If the previous call saw lid A and this one sees A and B, the overlap gives
			// ActiveStateNotChanged; seeing only B gives ActiveStateChanged even though the list
			// stays active.
			if (newActive && previousActiveIdentifiers != null)
			{
				bool activeLidFound = false;
				for (int i = 0; i < activeIdentifiers.Length; i++)
				{
					for (int j = 0; j < previousActiveIdentifiers.Length; j++)
					{
						if (previousActiveIdentifiers[j] == activeIdentifiers[i])
						{
							result = CheckActiveResult.ActiveStateNotChanged;
							activeLidFound = true;
							break;
						}
					}
					if (activeLidFound)
						break;
				}
				if (!activeLidFound) // another link is active, LidList stay active
					result = CheckActiveResult.ActiveStateChanged;
			}
			_PreviouslyActiveIdentifiers = activeIdentifiers;
			return result;
		}
		/// <summary>
		/// A link not found in this list, or null, is passed on as an empty set, which marks this
		/// list inactive.
		/// </summary>
		public CheckActiveResult CheckActive(LinkedIdentifier activeLink)
		{
			LinkedIdentifier[] identifiers = new LinkedIdentifier[0];
			if (activeLink != null)
			{
				if (_Identifiers.Contains(activeLink))
					identifiers = new LinkedIdentifier[] { activeLink };
			}
			return CheckActive(identifiers);
		}
		#endregion
		#region DeleteRange
		/// <summary>
		/// Disposes lids wholly inside range, measured by RecentRange or Range as chosen by
		/// useRecentCoordinates.
		/// </summary>
		public void DeleteRange(SourceRange range, bool useRecentCoordinates)
		{
			ArrayList linkedIdentifiers = new ArrayList(_Identifiers.Values);
			for (int i = 0; i < linkedIdentifiers.Count; i++)
			{
				LinkedIdentifier lid = (LinkedIdentifier)linkedIdentifiers[i];
				if (lid.IsDisposed)
					continue;
				SourceRange lidRange;
				if (useRecentCoordinates)
					lidRange = lid.RecentRange;
				else
					lidRange = lid.Range;
				// A lid whose range equals range exactly survives unless an undo is in progress,
				// and restored lids always survive.
				if (range == lidRange && !CodeRush.UndoStack.IsUndoing)
					continue;
				if (lid.WasRestored)
					continue;
				if (range.Contains(lidRange))
					lid.Dispose();
			}
		}
		#endregion
		#region GetPreviouslyActiveIdentifiers
		/// <summary>
		/// Returns an empty array before the first CheckActive call; afterwards it returns the
		/// stored array itself.
		/// </summary>
		public LinkedIdentifier[] GetPreviouslyActiveIdentifiers()
		{
			if (_PreviouslyActiveIdentifiers == null)
				return new LinkedIdentifier[0];
			return _PreviouslyActiveIdentifiers;
		}
		#endregion
		#region GetActiveIdentifiers
		/// <summary>
		/// Reads the selection of the document's last active view; outside code, HTML code or XAML
		/// windows, or with no view, the result is empty.
		/// </summary>
		public LinkedIdentifier[] GetActiveIdentifiers()
		{
			SourcePoint activePoint, anchorPoint;
			if (!GetSelectionPoints(out activePoint, out anchorPoint))
				return new LinkedIdentifier[0];  // Only support Active-Only Lids in code windows.
			return GetActiveIdentifiers(activePoint, anchorPoint);
		}
		#endregion
		#region GetActiveIdentifiers(p1, p2)
		/// <summary>
		/// Each lid decides through Contains(activePoint, anchorPoint); any empty point yields an
		/// empty result, and matches come back in position order.
		/// </summary>
		public LinkedIdentifier[] GetActiveIdentifiers(SourcePoint activePoint, SourcePoint anchorPoint)
		{
			if (activePoint.IsEmpty || anchorPoint.IsEmpty)
				return new LinkedIdentifier[0];

			ArrayList foundLinks = new ArrayList();
			int count = _Identifiers.Count;
			for (int i = 0; i < count; i++)
			{
				LinkedIdentifier lid = (LinkedIdentifier)_Identifiers[i];
				if (lid.Contains(activePoint, anchorPoint))
					foundLinks.Add(lid);
			}
			return (LinkedIdentifier[])(foundLinks.ToArray(typeof(LinkedIdentifier)));
		}
		#endregion
		#region GetPreviousIdentifier
		public ILinkedIdentifier GetPreviousIdentifier(SourcePoint point)
		{
			return GetPreviousIdentifier(point, false);
		}

		/// <summary>
		/// Picks the lid whose end is closest before point, skipping touched lids when
		/// takeUnTouchedIdentifier is set; SourcePoint.Empty marks that none has been found yet.
		/// </summary>
		public ILinkedIdentifier GetPreviousIdentifier(SourcePoint point, bool takeUnTouchedIdentifier)
		{
			ILinkedIdentifier identifier = null;

			SourcePoint endPoint = SourcePoint.Empty;
			for (int i = 0; i < Count; i++)
			{
				LinkedIdentifier lid = this[i];
				SourcePoint identifierEnd = lid.Range.End;
				if (identifierEnd < point && (identifierEnd > endPoint || endPoint == SourcePoint.Empty))
				{
					if (!takeUnTouchedIdentifier || !lid.Touched)
					{
						identifier = lid;
						endPoint = identifierEnd;
					}
				}
			}
			// With nothing before point the search wraps to this list's last (untouched) lid, but
			// a lid from an earlier list in the container replaces it when one is found. E.g. with
			// lids ending at (2,5) and (4,5), point (3,1) gives the first lid, while point (1,1)
			// falls through to here.
			if (identifier == null)
			{
				if (Count > 0)
				{
					if (!takeUnTouchedIdentifier)
						identifier = this[Count - 1];
					else
						identifier = LastUnTouchedIdentifier;
				}
				LinkedIdentifier nextIdentifier = TakeIdentifierFromPreviousList(takeUnTouchedIdentifier);
				if (nextIdentifier != null)
					identifier = nextIdentifier;
			}
			return identifier;
		}
		#endregion
		#region GetNextIdentifier
		public ILinkedIdentifier GetNextIdentifier(SourcePoint point)
		{
			return GetNextIdentifier(point, false);
		}

		/// <summary>
		/// Mirror of GetPreviousIdentifier using lid starts: the nearest start after point wins,
		/// and with none the search wraps to this list's first (untouched) lid unless a following
		/// list supplies one.
		/// </summary>
		public ILinkedIdentifier GetNextIdentifier(SourcePoint point, bool takeUnTouchedIdentifier)
		{
			ILinkedIdentifier identifier = null;

			SourcePoint startPoint = SourcePoint.Empty;
			for (int i = 0; i < Count; i++)
			{
				LinkedIdentifier lid = this[i];
				SourcePoint identifierStart = lid.Range.Start;
				if (identifierStart > point && (identifierStart < startPoint || startPoint == SourcePoint.Empty))
				{
					if (!takeUnTouchedIdentifier || !lid.Touched)
					{
						identifier = lid;
						startPoint = identifierStart;
					}
				}
			}
			if (identifier == null)
			{
				if (Count > 0)
				{
					if (!takeUnTouchedIdentifier)
						identifier = this[0];
					else
						identifier = FirstUnTouchedIdentifier;
				}

				LinkedIdentifier nextIdentifier = TakeIdentifierFromNextList(takeUnTouchedIdentifier);
				if (nextIdentifier != null)
					identifier = nextIdentifier;
			}
			return identifier;
		}
		#endregion
		#region GetFirstIdentifier
		/// <summary>
		/// Looks up another document's list by filePath and returns its first lid. If untouched
		/// lids are wanted and that lid is touched, it continues with that list's GetNextIdentifier
		/// from the lid's start, which may wrap or cross lists. Returns null with no container, no
		/// list or an empty list.
		/// </summary>
		public ILinkedIdentifier GetFirstIdentifier(string filePath, bool takeUnTouchedIdentifier)
		{
			if (_MultiDocumentContainer == null)
				return null;
			LinkedIdentifierList list = _MultiDocumentContainer.GetList(filePath) as LinkedIdentifierList;
			if (list == null || list.Count == 0)
				return null;
			LinkedIdentifier id = list[0];
			if (takeUnTouchedIdentifier && id.Touched)
				return list.GetNextIdentifier(id.Range.Start, takeUnTouchedIdentifier);
			return id;
		}
		#endregion
		#region GetNextFilePath
		/// <summary>
		/// Empty string when no container is set; otherwise the container works from this list's
		/// document.
		/// </summary>
		public string GetNextFilePath()
		{
			if (_MultiDocumentContainer == null)
				return string.Empty;
			return _MultiDocumentContainer.GetNextFilePath(TextDocument, true);
		}
		#endregion
		#region GetPreviousFilePath
		public string GetPreviousFilePath()
		{
			if (_MultiDocumentContainer == null)
				return string.Empty;
			return _MultiDocumentContainer.GetPreviousFilePath(TextDocument, true);
		}
		#endregion
		#region Invalidate
		public void Invalidate()
		{
			foreach (LinkedIdentifier lid in this)
			{
				lid.Invalidate();
			}
		}
		/// <summary>
		/// The interface call asks the storage to recompute active state before the lids repaint;
		/// the public Invalidate skips that step.
		/// </summary>
		void ILinkedIdentifierList.Invalidate()
		{
			_Storage.CheckActive();
			Invalidate();
		}
		#endregion
		#region Paint
		/// <summary>
		/// With a hint, border and fill colours come from the hint, the fill then set to the
		/// settings' fixed alpha; disabled and navigation colours pass through unchanged.
		/// </summary>
		public void Paint(EditorPaintEventArgs ea, Color borderColor, Color fillColor,
			Color disabledBorderColor, Color disabledFillColor,
			Color navLinkColor, Color navFieldColor)
		{
			// Apply LID hints
			if (Hint != null)
			{
				borderColor = Hint.GetBorderColor(borderColor);
				fillColor = LinkedIdentifierSettings.GetFillColor(Hint.GetFillColor(fillColor));
			}
			foreach (LinkedIdentifier lid in this)
			{
				lid.Paint(ea, borderColor, fillColor, disabledBorderColor, disabledFillColor, navLinkColor, navFieldColor);
			}
		}
		#endregion
		#region ValidateClipRegion
		public void ValidateClipRegion(EditorValidateClipRegionEventArgs ea)
		{
			foreach (LinkedIdentifier lid in this)
			{
				lid.ValidateClipRegion(ea);
			}
		}
		#endregion

		#endregion

		#region ILinkedIdentifierList implementation
		public bool Active { get { return _Active; } }
		public LinkedIdentifier ActiveLink { get { return _ActiveLink; } }
		public TextDocument TextDocument { get { return _Storage.TextDocument; } }
		public LinkedIdentifierStorage Storage { get { return _Storage; } }
		public IMultiDocumentLinkedIdentifierContainter MultiDocumentContainer
		{
			get { return _MultiDocumentContainer; }
			// The as cast stores null for any container that is not a MultiDocumentLidContainer,
			// which turns off cross-document navigation.
			set { _MultiDocumentContainer = value as MultiDocumentLidContainer; }
		}
		public LinkedIdentifier this[int index]
		{
			get { return (LinkedIdentifier)_Identifiers[index]; }
		}
		public IEnumerator GetEnumerator() { return _Identifiers.GetEnumerator(); }
		#endregion

		#region Add methods and actual cretions of Lids

		#region Add
		public ILinkedIdentifier Add(SourceRange range, ITypeLinkClient client)
		{
			return Add(range, client, false);
		}
		public ILinkedIdentifier Add(SourceRange range, ITextLinkClient client)
		{
			return Add(range, client, false);
		}
		public ILinkedIdentifier Add(SourceRange range, ITypeLinkClient client, bool undoable)
		{
			return Add(range, client, string.Empty, string.Empty, undoable);
		}
		public LinkedIdentifier[] GetLids()
		{
			return (LinkedIdentifier[])(_Identifiers.ToArray(typeof(LinkedIdentifier)));
		}
		#endregion
		#region InsertAffix
		public void InsertAffix()
		{
			foreach (LinkedIdentifier lid in this)
			{
				lid.InsertAffix();
			}
		}
		#endregion
		#region Add methods
		/// <summary>
		/// Builds a formattable lid from range's top and bottom with the language's default link
		/// client; unlike the other client overloads it never adds an undo unit.
		/// </summary>
		public ILinkedIdentifier Add(SourceRange range, string formatIn, string formatOut)
		{
			return LidFactory.New(
				new FormattableLidData(this, range.Top, range.Bottom, CodeRush.Language.GetLinkClient(), formatIn, formatOut));
		}

		#region Clear
		/// <summary>
		/// Disposes every live lid while _Clearing is set, so RemoveLinkedIdentifier neither
		/// disposes the list mid-loop nor lets a nested Clear start. The finally block resets the
		/// flag even if a lid's Dispose throws, and the list itself is not disposed here.
		/// </summary>
		public void Clear()
		{
			if (_Clearing)
				return;
			_Clearing = true;
			try
			{
				// We need a copy of the values, because Dispose
				// removes the LID from the collection
				// causing an exception to be thrown
				// when we enumerate the collection.
				ArrayList linkedIdentifiers = new ArrayList(_Identifiers.Values);
				for (int i = 0; i < linkedIdentifiers.Count; i++)
				{
					LinkedIdentifier lid = (LinkedIdentifier)linkedIdentifiers[i];
					if (lid.IsDisposed)
						continue;
					lid.Dispose();
				}
			}
			finally
			{
				_Clearing = false;
			}
		}
		#endregion
		/// <summary>
		/// Returns null, not an empty array, for an empty point; otherwise every lid whose Range
		/// contains point.
		/// </summary>
		public ILinkedIdentifier[] GetLinksAtPoint(SourcePoint point)
		{
			if (point.IsEmpty)
				return null;
			ArrayList identifiers = new ArrayList();
			foreach (LinkedIdentifier lid in this)
			{
				if (lid.Range.Contains(point))
					identifiers.Add(lid);
			}
			return (ILinkedIdentifier[])(identifiers.ToArray(typeof(ILinkedIdentifier)));
		}

		#region Find methods
		/// <summary>
		/// Same containment test as BreakLinksInRange, but the lids are only collected.
		/// </summary>
		public ILinkedIdentifier[] Find(SourceRange range, LinkedIdentifierFindOptions options)
		{
			bool includeBoundaries = (options & LinkedIdentifierFindOptions.IncludeBoundaries) == LinkedIdentifierFindOptions.IncludeBoundaries;
			ArrayList foundIdentifiers = new ArrayList();
			foreach (LinkedIdentifier lid in this)
			{
				SourceRange lidRange = lid.Range;
				if (range.Contains(lidRange) || (includeBoundaries && range.IntersectsWith(lidRange)))
					foundIdentifiers.Add(lid);
			}
			return (ILinkedIdentifier[])(foundIdentifiers.ToArray(typeof(ILinkedIdentifier)));
		}
		public ILinkedIdentifier[] Find(SourceRange range)
		{
			return Find(range, LinkedIdentifierFindOptions.MustContainEntireLink);
		}
		#endregion

		#region Contains
		public bool Contains(ILinkedIdentifierInfo link)
		{
			foreach (LinkedIdentifier lid in this)
			{
				if (lid == link)
					return true;
			}
			return false;
		}
		#endregion
		#region GetLinksInGroup
		/// <summary>
		/// Group names compare case-sensitively; a null groupName matches only lids with no group,
		/// since string.Compare orders null before any string.
		/// </summary>
		public ILinkedIdentifierInfo[] GetLinksInGroup(string groupName)
		{
			List<ILinkedIdentifierInfo> ids = new List<ILinkedIdentifierInfo>();
			foreach (LinkedIdentifier lid in this)
			{
				if ((lid.PropagationGroup == null && groupName == null) || 0 == string.Compare(lid.PropagationGroup, groupName, false))
					ids.Add(lid);
			}
			return ids.ToArray();
		}
		#endregion
		#region Add
		/// <summary>
		/// Formatter names go into the lid data before LidFactory builds the lid; with undoable
		/// set, a LidCreateUndoUnit records the creation on the document's undo stack.
		/// </summary>
		public ILinkedIdentifier Add(SourceRange range, ITypeLinkClient client, string formatIn, string formatOut, bool undoable)
		{
			LinkedIdentifier lid = LidFactory.New(new TypeAwareLidData(this, range.Top, range.Bottom, client)
				{ InFormatterName = formatIn, OutFormatterName = formatOut });
			if (undoable)
				CodeRush.UndoStack.Add(TextDocument, new LidCreateUndoUnit(lid));
			return lid;
		}
		public ILinkedIdentifier Add(SourceRange range, ITextLinkClient client, bool undoable)
		{
			return Add(range, client, string.Empty, string.Empty, undoable);
		}
		public ILinkedIdentifier Add(SourceRange range, ITextLinkClient client, string formatIn, string formatOut, bool undoable)
		{
			LidData lidData = new TextLidData(this, range.Top, range.Bottom, (ILinkClient)client)
				{ InFormatterName = formatIn, OutFormatterName = formatOut };
			LinkedIdentifier lid = LidFactory.New(lidData);
			if (undoable)
				CodeRush.UndoStack.Add(TextDocument, new LidCreateUndoUnit(lid));
			return lid;
		}
		#region No Client
		public ILinkedIdentifier Add(SourceRange range)
		{
			return Add(range, false);
		}
		/// <summary>
		/// The no-client default is a Normal link with DestinationOnly propagation that is not a
		/// nav field.
		/// </summary>
		public ILinkedIdentifier Add(SourceRange range, bool undoable)
		{
			return Add(range, LinkType.Normal, Propagation.DestinationOnly, false, undoable);
		}
		public ILinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation)
		{
			return Add(range, type, propagation, false);
		}
		public ILinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation, bool isNavField)
		{
			return Add(range, type, propagation, isNavField, false);
		}
		public ILinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation, string propagationGroup, bool isNavField)
		{
			return Add(range, type, propagation, propagationGroup, isNavField, false);
		}
		public ILinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation, bool isNavField, bool undoable)
		{
			return Add(range, type, propagation, null, isNavField, undoable);
		}
		public ILinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation, string propagationGroup, bool isNavField, bool undoable)
		{
			return Add(range, type, propagation, propagationGroup, isNavField, string.Empty, string.Empty, undoable);
		}
		public ILinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation, bool isNavField, string formatIn, string formatOut, bool undoable)
		{
			return Add(range, type, propagation, null, isNavField, formatIn, formatOut, undoable);
		}
		/// <summary>
		/// Each link type gets its own lid data and language link client; propagationGroup reaches
		/// only Text and TypeAware data. A type outside the three cases leaves result null, so no
		/// lid and no undo unit are created.
		/// </summary>
		public ILinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation, string propagationGroup, bool isNavField, string formatIn, string formatOut, bool undoable)
		{
			LinkedIdentifier result = null;
			LidData lidData = null;
			switch (type)
			{
				case LinkType.Normal:
					lidData = new LidData(this, range.Top, range.Bottom,
						propagation, isNavField, CodeRush.Language.GetLinkClient());
					break;
				case LinkType.Text:
					lidData = new TextLidData(this, range.Top, range.Bottom,
						propagation, propagationGroup, isNavField, (ILinkClient)CodeRush.Language.GetTextLinkClient());
					break;
				case LinkType.TypeAware:
					lidData = new TypeAwareLidData(this, range.Top, range.Bottom,
						propagation, propagationGroup, isNavField, CodeRush.Language.GetTypeLinkClient());
					break;
			}
			if (lidData != null)
			{
				lidData.InFormatterName = formatIn;
				lidData.OutFormatterName = formatOut;
				result = LidFactory.New(lidData);
			}
			if (result != null && undoable)
				CodeRush.UndoStack.Add(TextDocument, new LidCreateUndoUnit(result));
			return result;
		}
		#endregion
		#endregion
		#endregion
		#endregion
		#region Properties
		public bool AllowsOne
		{
			// Tests the CanHaveASingleIdentifier flag that decides whether RemoveLinkedIdentifier
			// keeps a list holding one lid.
			get { return (_Options & LinkedIdentifierListOptions.CanHaveASingleIdentifier) == LinkedIdentifierListOptions.CanHaveASingleIdentifier; }
		}
		public int Count { get { return _Identifiers.Count; } }
		public LidHint Hint
		{
			get { return _LidHint; }
			set { _LidHint = value; }
		}
		public string ID
		{
			get { return _ID; }
			set
			{
				if (_ID == value)
					return;
				_ID = value;
			}
		}
		public LinkedIdentifierListOptions Options
		{
			get { return _Options; }
			set
			{
				if (_Options == value)
					return;
				_Options = value;
			}
		}
		ILinkedIdentifierStorage ILinkedIdentifierList.Storage
		{
			get { return _Storage; }
		}
		#endregion
		#region Remove
		/// <summary>
		/// Goes through the identifier's own Dispose; nothing here edits _Identifiers directly.
		/// </summary>
		public void Remove(ILinkedIdentifier identifier)
		{
			identifier.Dispose();
		}
		#endregion
	}
}
