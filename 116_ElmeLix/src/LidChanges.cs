/*
 * Undo units that roll back linked-identifier work: one disposes a newly created identifier, one
 * swaps an identifier's range back and restores the selection, one breaks all links in a group of
 * containers, and parent units wrap child changes between the plug-in's BeginChanges and
 * EndChanges. Every unit holds its targets through WeakReference, so the undo history does not
 * keep identifiers, lists or containers alive. When a target has been collected, Execute quietly
 * does nothing. Reversing a create or group unit yields an empty unit, so redo does not rebuild
 * what undo removed.
 */
using System;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Interop.OLE;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Extensions;

namespace ElmeLix {
	#region LidCreateUndoUnit
	internal class LidCreateUndoUnit : UndoUnit {
		/// <summary>
		/// Null when the unit was built with a null identifier, which makes Execute a no-op;
		/// ReverseUnit relies on this to make an empty unit.
		/// </summary>
		private WeakReference _Identifier;
		public LidCreateUndoUnit(LinkedIdentifier identifier) {
			if (identifier != null)
				_Identifier = new WeakReference(identifier);
			else
				_Identifier = null;
		}
		protected override void Execute() {
			if (_Identifier == null)
				return;
			if (!_Identifier.IsAlive)
				return;
			LinkedIdentifier identifier = _Identifier.Target as LinkedIdentifier;
			// Disposing only when not already disposing or disposed makes a repeated or late
			// Execute harmless.
			if ((identifier != null) && (!identifier.IsDisposing) && (!identifier.IsDisposed))
				identifier.Dispose();
		}
		protected override UndoUnit ReverseUnit() {
			return new LidCreateUndoUnit(null);
		}
		protected override string Description { get { return "Linked identifier created"; } }
	}
	#endregion
	#region RangeRestoreUndoUnit
	internal class RangeRestoreUndoUnit : UndoUnit {
		private WeakReference _Identifier;
		private SourceRange _OldRange;
		private SourceRange _NewRange;
		private SourcePoint _ActivePoint;
		private SourcePoint _AnchorPoint;
		/// <summary>
		/// The selection is captured here, from the document's last active view, not when Execute
		/// runs; with no document or view both points keep their default values.
		/// </summary>
		public RangeRestoreUndoUnit(LinkedIdentifier identifier, SourceRange oldRange) {
			_Identifier = new WeakReference(identifier);
			_OldRange = oldRange;
			if (identifier.TextDocument == null)
				return;
			TextView view = identifier.TextDocument.LastActiveView;
			if (view == null)
				return;
			view.Selection.Get(out _AnchorPoint, out _ActivePoint);
		}
		protected override void Execute() {
			LinkedIdentifier identifier = _Identifier.Target as LinkedIdentifier;
			if (identifier == null)
				return;
			// The range being replaced is saved so ReverseUnit can build the opposite unit.
			// Example: the unit holds range A and the identifier now spans B; Execute sets A and
			// saves B, and the reverse unit holds B.
			_NewRange = identifier.Range;
			identifier.Range = _OldRange;
			// As in the constructor, a link with no document leaves the selection alone.
			if (identifier.TextDocument == null)
				return;
			TextView view = identifier.TextDocument.LastActiveView;
			if (view == null)
				return;
			// Puts back the anchor and caret recorded by the constructor.
			view.Selection.Set(_AnchorPoint, _ActivePoint);
		}
		protected override UndoUnit ReverseUnit() {
			// While linked-identifier changes are being rolled back, no reverse unit is produced.
			if (CodeRush.LinkedIdentifiers.RollingBackLidChanges)
				return null;
			LinkedIdentifier identifier = _Identifier.Target as LinkedIdentifier;
			if (identifier == null)
				return null;
			// _NewRange is only set by Execute; the new unit captures the selection as it is at
			// the time of this call.
			return new RangeRestoreUndoUnit(identifier, _NewRange);
		}
		protected override string Description { get { return "Linked identifier range change"; } }
	}
	#endregion
	#region BaseLidChangeParentUnit
	internal abstract class BaseLidChangeParentUnit : ParentUndoUnit {
		private LinkedIdentifiersPlugIn m_PlugIn;
		public BaseLidChangeParentUnit(LinkedIdentifiersPlugIn plugIn)
			: base() {
			m_PlugIn = plugIn;
		}
		public BaseLidChangeParentUnit(LinkedIdentifiersPlugIn plugIn, string description)
			: base(description) {
			m_PlugIn = plugIn;
		}
		/// <summary>
		/// With a null plug-in, both bracketing hooks do nothing.
		/// </summary>
		protected override void BeforeDo() {
			if (m_PlugIn == null)
				return;
			m_PlugIn.BeginChanges();
		}
		protected override void AfterDo() {
			if (m_PlugIn == null)
				return;
			// EndChanges must come before CheckActive so the check sees the finished set of
			// changes.
			m_PlugIn.EndChanges();
			m_PlugIn.CheckActive();
		}
		protected LinkedIdentifiersPlugIn PlugIn { get { return m_PlugIn; } }
	}
	#endregion
	#region SimpleLidChangeUndoUnit
	internal class SimpleLidChangeUndoUnit : BaseLidChangeParentUnit {
		public SimpleLidChangeUndoUnit(LinkedIdentifiersPlugIn plugIn, string description)
		: base(plugIn, description) {
		}
		/// <summary>
		/// Each new instance keeps the same plug-in, so nested units bracket changes the same way.
		/// </summary>
		protected override IParentUndoUnit NewInstance(string description) {
			return new SimpleLidChangeUndoUnit(this.PlugIn, description);
		}
	}
	#endregion
	#region PropogatingLidChangeUndoUnit
	internal class PropogatingLidChangeUndoUnit : BaseLidChangeParentUnit {
		private WeakReference[] _Lists;
		public PropogatingLidChangeUndoUnit(LinkedIdentifiersPlugIn plugIn, ILinkedIdentifierList[] lists, string description)
			: base(plugIn, description) {
			SetLists(lists);
		}

		private void SetLists(ILinkedIdentifierList[] lists) {
			if (lists == null) {
				_Lists = null;
				return;
			}
			_Lists = GetWeakLists(lists);
		}

		/// <summary>
		/// Every entry is wrapped, a null one included; GetLists later drops any entry whose target
		/// is null.
		/// </summary>
		private WeakReference[] GetWeakLists(ILinkedIdentifierList[] lists) {
			if (lists == null)
				return null;
			System.Collections.ArrayList weakLists = new System.Collections.ArrayList();
			foreach (ILinkedIdentifierList list in lists)
				weakLists.Add(new WeakReference(list));
			return (WeakReference[])weakLists.ToArray(typeof(WeakReference));
		}

		/// <summary>
		/// Only lists still alive are returned, so the result can be shorter than the original
		/// array, or empty, but is null only when no lists were given.
		/// </summary>
		private ILinkedIdentifierList[] GetLists(WeakReference[] weakLists) {
			if (weakLists == null)
				return null;
			System.Collections.ArrayList lists = new System.Collections.ArrayList();
			foreach (WeakReference weakRef in weakLists) {
				if (weakRef.IsAlive) {
					ILinkedIdentifierList list = weakRef.Target as ILinkedIdentifierList;
					if (list != null)
						lists.Add(list);
				}
			}
			return (ILinkedIdentifierList[])lists.ToArray(typeof(ILinkedIdentifierList));
		}

		/// <summary>
		/// The new instance gets only the lists that survive at this moment.
		/// </summary>
		protected override IParentUndoUnit NewInstance(string description) {
			return new PropogatingLidChangeUndoUnit(this.PlugIn, this.Lists, description);
		}
		public bool ContainsLink(ILinkedIdentifier link) {
			ILinkedIdentifierList[] lists = Lists;
			if (lists == null)
				return false;
			// Matches the link's owning list against the surviving lists using Equals, as
			// Array.IndexOf does.
			return (Array.IndexOf(lists, link.List) >= 0);
		}
		/// <summary>
		/// Each read builds a fresh array from the weak references.
		/// </summary>
		public ILinkedIdentifierList[] Lists { get { return GetLists(_Lists); } }
	}
	#endregion
	#region MultiLidContainerGroupUndoUnit
	internal class MultiLidContainerGroupUndoUnit : UndoUnit {
		private WeakReference[] _Containers;
		public MultiLidContainerGroupUndoUnit(MultiLidContainerGroup group) {
			if (group != null)
				_Containers = SaveWeakReferences(group.Containers);
			else
				_Containers = null;
		}
		public MultiLidContainerGroupUndoUnit(IMultiDocumentLinkedIdentifierContainter[] containers) {
			_Containers = SaveWeakReferences(containers);
		}
		/// <summary>
		/// Null containers are skipped, and a null array stays null, which makes Execute a no-op.
		/// </summary>
		private WeakReference[] SaveWeakReferences(IMultiDocumentLinkedIdentifierContainter[] containers) {
			if (containers == null)
				return null;
			int count = containers.Length;
			System.Collections.ArrayList weakReferences = new System.Collections.ArrayList();
			for (int i = 0; i < count; i++) {
				IMultiDocumentLinkedIdentifierContainter container = containers[i];
				if (container != null)
					weakReferences.Add(new WeakReference(container));
			}
			return (WeakReference[])weakReferences.ToArray(typeof(WeakReference));
		}
		/// <summary>
		/// Every container still alive has all of its links broken; dead or null entries are
		/// skipped.
		/// </summary>
		protected override void Execute() {
			if (_Containers == null)
				return;
			int count = _Containers.Length;
			for (int i = 0; i < count; i++) {
				if (_Containers[i] == null) continue;
				if (!_Containers[i].IsAlive) continue;
				IMultiDocumentLinkedIdentifierContainter container = _Containers[i].Target as IMultiDocumentLinkedIdentifierContainter;
				if (container != null)
					container.BreakAllLinks();
			}
		}
		/// <summary>
		/// The cast picks the group constructor, whose null argument gives an empty unit.
		/// </summary>
		protected override UndoUnit ReverseUnit() {
			return new MultiLidContainerGroupUndoUnit((MultiLidContainerGroup)null);
		}
		protected override string Description { get { return "Linked identifier group created"; } }
	}
	#endregion
} // ElmeLix
