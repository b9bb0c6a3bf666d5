/*
 * Two typed collections built on CollectionBase keep tiles and groups tied to their containers.
 * Each insert, replacement or removal runs a completion hook. The hook sets or clears the
 * element's back-reference (item.Collection or group.Groups), then calls OnPropertiesChanged on
 * the owning control so it can refresh. Items reach their control through the owner group, while
 * groups hold the control directly.
 */
using System;
using System.Collections;

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	public class TileItemCollection : CollectionBase {
		TileGroup owner;
		public TileGroup Owner {
			get { return this.owner; }
			private set { this.owner = value; }
		}
		public TileItemCollection(TileGroup group) {
			Owner = group;
		}
		/// <summary>
		/// Returns the zero-based position that List.Add gives the new item.
		/// </summary>
		public int Add(ITileItem item) {
			return List.Add(item);
		}
		public void Insert(int index, TileItem item) {
			List.Insert(index, item);
		}
		public void Remove(TileItem item) {
			List.Remove(item);
		}
		public int IndexOf(TileItem item) {
			return List.IndexOf(item);
		}
		public bool Contains(TileItem item) {
			return List.Contains(item);
		}
		public new DevExpress.ZenmeRix.Controls.XtraEditors.TileItem this[int index] {
			get {
				return ((DevExpress.ZenmeRix.Controls.XtraEditors.TileItem)(List[index]));
			}
			set {
				List[index] = value;
			}
		}
		protected override void OnInsertComplete(int index, Object value) {
			base.OnInsertComplete(index, value);
			SetCollection((TileItem)value);
		}
		/// <summary>
		/// Clearing does not run OnRemoveComplete per element, so no item's Collection is reset
		/// here; only the control is told to refresh.
		/// </summary>
		protected override void OnClearComplete() {
			base.OnClearComplete();
			// Notification is skipped while the owner group has no control.
			if(Owner.Control != null)
				Owner.Control.OnPropertiesChanged();
		}
		protected override void OnRemoveComplete(int index, Object value) {
			base.OnRemoveComplete(index, value);
			ClearCollection((TileItem)value);
		}
		/// <summary>
		/// Replacing through the indexer detaches the old item before attaching the new one, so the
		/// control is notified twice.
		/// </summary>
		protected override void OnSetComplete(int index, Object oldValue, Object newValue) {
			base.OnSetComplete(index, oldValue, newValue);
			ClearCollection((TileItem)oldValue);
			SetCollection((TileItem)newValue);
		}
		void SetCollection(TileItem item) {
			if(item != null)
				item.Collection = this;
			if(Owner.Control != null)
				Owner.Control.OnPropertiesChanged();
		}
		void ClearCollection(TileItem item) {
			// If the removed item is the one currently recorded as pressed, the control's pressed
			// state is dropped so the view no longer points at a tile outside the group.
			if(item != null && item.Control != null && item.Control.ViewInfo.PressedInfo != null && item.Control.ViewInfo.PressedInfo.ItemInfo == item.ItemInfo)
				item.Control.ViewInfo.PressedInfo = null;
			if(item != null)
				item.Collection = null;
			if(Owner.Control != null)
				Owner.Control.OnPropertiesChanged();
		}
	}
	public class TileGroupCollection : CollectionBase {
		ITileControl owner;
		public ITileControl Owner {
			get { return this.owner; }
			private set { this.owner = value; }
		}
		public TileGroupCollection(ITileControl control) {
			Owner = control;
		}
		public int Add(TileGroup group) {
			return List.Add(group);
		}
		/// <summary>
		/// An index at or past Count appends instead of throwing; with Count 3 and index 5 the
		/// group lands at position 3. A negative index still reaches List.Insert, which rejects it.
		/// </summary>
		public void Insert(int index, TileGroup group) {
			if(index < Count)
				List.Insert(index, group);
			else
				Add(group);
		}
		public void Remove(TileGroup group) {
			List.Remove(group);
		}
		public int IndexOf(TileGroup group) {
			return List.IndexOf(group);
		}
		public bool Contains(TileGroup group) {
			return List.Contains(group);
		}
		public new TileGroup this[int index] {
			get {
				return ((TileGroup)(List[index]));
			}
			set {
				List[index] = value;
			}
		}
		/// <summary>
		/// As with items, clearing resets no group's Groups reference; only the owner is notified.
		/// </summary>
		protected override void OnClearComplete() {
			base.OnClearComplete();
			if(Owner != null)
				Owner.OnPropertiesChanged();
		}
		protected override void OnInsertComplete(int index, Object value) {
			base.OnInsertComplete(index, value);
			SetCollection((TileGroup)value);
		}
		protected override void OnRemoveComplete(int index, Object value) {
			base.OnRemoveComplete(index, value);
			ClearCollection((TileGroup)value);
		}
		protected override void OnSetComplete(int index, Object oldValue, Object newValue) {
			base.OnSetComplete(index, oldValue, newValue);
			ClearCollection((TileGroup)oldValue);
			SetCollection((TileGroup)newValue);
		}
		void SetCollection(TileGroup item) {
			if(item != null)
				item.Groups = this;
			if(Owner != null)
				Owner.OnPropertiesChanged();
		}
		/// <summary>
		/// Unlike the item collection, no pressed state is checked here; the group is only detached
		/// and the owner notified when present.
		/// </summary>
		void ClearCollection(TileGroup item) {
			if(item != null)
				item.Groups = null;
			if(Owner != null)
				Owner.OnPropertiesChanged();
		}
	}
}
