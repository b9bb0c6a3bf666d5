/*
 * Keeps the linked-identifier lists of one text document in a hash list keyed by list ID, and fans
 * editor operations (range breaking, deletion, painting, clip validation, searching and
 * navigation) out to each list. CheckActive finds the best active link across all lists, passes it
 * to every list, then compares the new set of active lists with the one saved by the previous
 * call. The flag and array it saves there are what Active reports and what the next CheckActive
 * compares against. Results from several lists are merged into typed arrays built from an
 * ArrayList.
 */
using System;
using System.Linq;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace ElmeLix
{
	#region :: LinkedIdentifierStorage ::
	internal sealed class LinkedIdentifierStorage: DisposableObject, IEnumerable, ILinkedIdentifierStorage
	{
		#region :: Constants and Fields ::
		/// <summary>
		/// Starts as an empty array, not null, so the first CheckActive can walk it without a null
		/// check.
		/// </summary>
		private LinkedIdentifierList[] _ActiveLists = new LinkedIdentifierList[0];
		private HashList _Lists;
		private TextDocument _TextDocument;
		private bool _Active;
		public const string STORAGE_NAME = "#CR.LinkedIdentifiers#";
		#endregion
		#region :: Constructor/Destructor ::
		public LinkedIdentifierStorage(TextDocument textDoc)
		{
			if(textDoc == null) 
				throw new ArgumentNullException("textDoc");
			_TextDocument = textDoc;
		}
		#endregion
		#region :: Helpers and Implementation ::
		private string CreateUniqueID()
		{
			return Guid.NewGuid().ToString("B"); //{12345678-1234-1234-1234-123456789012}
		}
		/// <summary>
		/// Keeps in active the link that compares lowest: a candidate replaces it only when
		/// active.Compare(candidate) is positive. An existing value in active takes part, so calls
		/// can be chained across lists.
		/// </summary>
		private void CompareActiveLinks(LinkedIdentifier[] links, ref LinkedIdentifier active)
		{
			if(links == null || links.Length == 0) return;
			for(int i = 0; i < links.Length; i++)
			{
				if(active == null || active.Compare(links[i]) > 0)
					active = links[i];
			}
		}
		/// <summary>
		/// Creates the hash list on first use, so Count, the indexers and enumeration work even
		/// before any list is added.
		/// </summary>
		private HashList Lists
		{
			get	
			{
				if(_Lists == null)
					_Lists = new HashList();
				return _Lists;
			}
		}
		#endregion

		#region ILinkedIdentifierStorage Members
		/// <summary>
		/// Calls Clear whatever the disposing flag is.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			Clear();
		}
		internal void AddLinkedIdentifierList(LinkedIdentifierList list)
		{
			Lists.Add(list.ID, list);
		}
		internal void RemoveLinkedIdentifierList(LinkedIdentifierList list)
		{
			Lists.Remove(list.ID);
		}
		public void BreakLinksInRange(SourceRange range)
		{
			BreakLinksInRange(range, LinkedIdentifierFindOptions.None);
		}
		/// <summary>
		/// Walks from the last index down so that indices stay valid if a list leaves the storage
		/// during the call.
		/// </summary>
		public void BreakLinksInRange(SourceRange range, LinkedIdentifierFindOptions options)
		{
			for(int i = Count - 1; i >= 0; i--)
			{
				LinkedIdentifierList list = (LinkedIdentifierList)this[i];
				if(list == null)
					continue;
				list.BreakLinksInRange(range, options);
			}
		}
		public LinkedIdentifier GetActiveLink()
		{
			LinkedIdentifier result = null;
			foreach(LinkedIdentifierList list in this)
			{
				LinkedIdentifier[] active = list.GetActiveIdentifiers();
				CompareActiveLinks(active, ref result);
			}
			return result;
		}
		/// <summary>
		/// Returns ActiveStateChanged when the storage goes from no active lists to some or back.
		/// It also returns it when the active lists share no member with the previous set. If at
		/// least one active list was already active last time, it returns ActiveStateNotChanged.
		/// For example, old {A} and new {B} gives Changed, while old {A} and new {A, B} gives
		/// NotChanged.
		/// </summary>
		public CheckActiveResult CheckActive() 
		{
			LinkedIdentifier active = GetActiveLink();
			foreach(LinkedIdentifierList list in this)
				list.CheckActive(active);
			LinkedIdentifierList[] activeLists = GetActiveLists();
			bool active_Lists = activeLists != null && activeLists.Length > 0;
			LinkedIdentifierList[] old = _ActiveLists;
			CheckActiveResult result;
			if(_Active != active_Lists)
				result = CheckActiveResult.ActiveStateChanged;
			else
				result = CheckActiveResult.ActiveStateNotChanged;
			// Saved before the comparison, so Active already reflects this call when the result is
			// returned.
			_Active = active_Lists; 
			if(active_Lists)
			{
				bool found = false;
				for(int i = 0; i < activeLists.Length; i++)
				{
					for(int j = 0; j < old.Length; j++)
					{
						if(old[j] == activeLists[i])
						{
							result = CheckActiveResult.ActiveStateNotChanged;
							found = true;
							break;
						}
					}
					if(found) break;
				}
				if(!found) result = CheckActiveResult.ActiveStateChanged;
			}
			// Stored for the next call to compare against.
			_ActiveLists = activeLists;
			return result;
		}
		public void Clear()
		{
			// Disposes each list but does not empty the hash list itself; entries are left to
			// whatever each list's Dispose does, which removes the list, so the walk goes backwards.
			for(int i = Lists.Count - 1; i >= 0; i--)
				((IDisposable)Lists[i]).Dispose();
		}
		/// <summary>
		/// Same backward walk as BreakLinksInRange; entries that are not LinkedIdentifierList are
		/// skipped.
		/// </summary>
		public void DeleteRange(SourceRange range, bool useRecentCoordinates) 
		{
			for(int i = Count - 1; i >= 0; i--)
			{
				LinkedIdentifierList list = this[i] as LinkedIdentifierList;
				if(list == null)
					continue;
				list.DeleteRange(range, useRecentCoordinates);
			}
		}
		public LinkedIdentifierList[] GetActiveLists()
		{
			ArrayList result = new ArrayList();
			foreach(LinkedIdentifierList list in this)
				if(list.Active)
					result.Add(list);
			return (LinkedIdentifierList[])result.ToArray(typeof(LinkedIdentifierList));
		}
		public ILinkedIdentifier GetPreviousIdentifier(SourcePoint point)
		{
			ILinkedIdentifier result = null;
			SourcePoint resultPoint = SourcePoint.Empty;
			for(int i = 0; i < Count; i++)
			{
				LinkedIdentifierList list = (LinkedIdentifierList)Lists[i];
				ILinkedIdentifier linkedIdentifier = list.GetPreviousIdentifier(point);
				if(linkedIdentifier != null)
				{
					SourcePoint linkPoint = linkedIdentifier.Range.End;
					if(linkPoint < point)
					{
						if(linkPoint > resultPoint || resultPoint == SourcePoint.Empty)
						{
							result = linkedIdentifier;
							resultPoint = linkPoint;
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Mirror of GetPreviousIdentifier: it keeps the candidate whose start is strictly after
		/// point and nearest to it.
		/// </summary>
		public ILinkedIdentifier GetNextIdentifier(SourcePoint point)
		{
			ILinkedIdentifier result = null;
			SourcePoint resultPoint = SourcePoint.Empty;
			for(int i = 0; i < Count; i++)
			{
				LinkedIdentifierList list = (LinkedIdentifierList)Lists[i];
				ILinkedIdentifier linkedIdentifier = list.GetNextIdentifier(point);
				if(linkedIdentifier != null)
				{
					SourcePoint linkPoint = linkedIdentifier.Range.Start;
					if(linkPoint > point)
					{
						if(linkPoint < resultPoint || resultPoint == SourcePoint.Empty)
						{
							result = linkedIdentifier;
							resultPoint = linkPoint;
						}
					}
				}
			}
			return result;
		}
		public void Invalidate()
		{
			foreach(LinkedIdentifierList item in this)
				item.Invalidate();
		}
		/// <summary>
		/// Only active lists are painted. Inactive ones draw nothing, even in the disabled colors.
		/// </summary>
		public void Paint(EditorPaintEventArgs e, Color borderColor, Color fillColor, Color disabledBorderColor, Color disabledFillColor, Color navLinkColor, Color navFieldColor)
		{
			foreach(LinkedIdentifierList list in this)
				if(list.Active)
					list.Paint(e, borderColor, fillColor, disabledBorderColor, disabledFillColor, navLinkColor, navFieldColor);
		}
		public void ValidateClipRegion(EditorValidateClipRegionEventArgs ea)
		{
			foreach(LinkedIdentifierList list in this)
				if(list.Active)
					list.ValidateClipRegion(ea);
		}
		public LinkedIdentifier[] GetLids()
		{
			ArrayList result = new ArrayList();
			foreach(LinkedIdentifierList list in Lists)
				result.AddRange(list.GetLids());
			return (LinkedIdentifier[])result.ToArray(typeof(LinkedIdentifier));
		}
		public int Count
		{
			get { return Lists.Count; }
		}
		public bool Active
		{
			get {return _Active;}
		}
		public TextDocument TextDocument
		{
			get {return _TextDocument;}
		}
		#endregion

		#region IEnumerable Members
		public IEnumerator GetEnumerator()
		{
			return Lists.GetEnumerator();
		}
		#endregion

		#region ILinkedIdentifierStorage Members

		public ILinkedIdentifier[] GetLinksAtPoint(SourcePoint point)
		{
			ArrayList result = new ArrayList();
			foreach(ILinkedIdentifierList list in this)
				result.AddRange(list.GetLinksAtPoint(point));
			return (ILinkedIdentifier[])result.ToArray(typeof(ILinkedIdentifier));
		}

		/// <summary>
		/// With ActiveOnly set, lists whose Active is false are skipped entirely. Otherwise every
		/// list is searched and the options are still passed on to each list.
		/// </summary>
		public ILinkedIdentifier[] Find(SourceRange range, LinkedIdentifierFindOptions options)
		{
			ArrayList result = new ArrayList();
			foreach(ILinkedIdentifierList list in this)
				if ((options & LinkedIdentifierFindOptions.ActiveOnly) == 0 || ((LinkedIdentifierList)list).Active)
					result.AddRange(list.Find(range, options));
			return (ILinkedIdentifier[])result.ToArray(typeof(ILinkedIdentifier));
		}

		public ILinkedIdentifier[] Find(SourceRange range)
		{
			return Find(range, LinkedIdentifierFindOptions.None);
		}

		/// <summary>
		/// Runs CheckActive first so each list's active state is updated before every list is
		/// invalidated.
		/// </summary>
		void ILinkedIdentifierStorage.Invalidate()
		{
			CheckActive();
			Invalidate();
		}

		/// <summary>
		/// The generated ID is a GUID in braced "B" format, so repeated calls get distinct IDs.
		/// </summary>
		public ILinkedIdentifierList NewList()
		{
			return new LinkedIdentifierList(this, CreateUniqueID(), LinkedIdentifierListOptions.None);
		}

		public ILinkedIdentifierList NewList(LinkedIdentifierListOptions options)
		{
			return new LinkedIdentifierList(this, CreateUniqueID(), options);
		}

		/// <summary>
		/// The caller-supplied ID becomes the key used by the string indexer.
		/// </summary>
		public ILinkedIdentifierList NewList(string id)
		{
			return new LinkedIdentifierList(this, id, LinkedIdentifierListOptions.None);
		}

		public ILinkedIdentifierList NewList(string id, LinkedIdentifierListOptions options)
		{
			return new LinkedIdentifierList(this, id, options);
		}
		public ILinkedIdentifierList this[int index]
		{
			get { return (ILinkedIdentifierList)Lists[index]; }
		}
		public ILinkedIdentifierList this[string id]
		{
			get { return (ILinkedIdentifierList)Lists[id]; }
		}
		#endregion
	}
	#endregion
}
