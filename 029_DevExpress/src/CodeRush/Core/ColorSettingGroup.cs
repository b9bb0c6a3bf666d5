/*
 * Groups color settings under one named plug-in extension and batches their change notifications.
 * Each setting reports edits through ItemChanged, which records it once in a pending list. Outside
 * a BeginChange/EndChange bracket the notification fires at once; inside one it fires when the
 * outermost EndChange brings the nesting count back to zero. OnChanged raises the group's Changed
 * event, then the global color-settings event, and clears the pending list. Bulk operations such
 * as CancelChanges and RestoreDefaults walk the settings through the group's enumerator, and
 * CommitChanges clears caches before saving through CodeRush.Color.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;

namespace DevExpress.CodeRush.Core {
	[ToolboxItem(false)]
	public class ColorSettingGroup : PlugInExtension, IEnumerable<ColorSetting>, IEnumerable {
		/// <summary>
		/// Nesting depth of BeginChange calls; IsInChange is true while this is above zero.
		/// </summary>
		private int _Count;
		private const string STR_Color = "Color";
		ColorSettingCollection _Items;
		/// <summary>
		/// Settings changed since the last notification; null means nothing is pending, and
		/// OnChanged resets it to null after notifying.
		/// </summary>
		List<ColorSetting> _ChangedItems;


		public ColorSettingGroup()
			: base() {
		}
		public ColorSettingGroup(IContainer container)
			: base(container) {
		}
		public ColorSettingGroup(string name) {
			_Name = name;
		}
		protected virtual void OnChanged() {
			// With nothing pending or while Initializing this returns before the reset, so the
			// pending list is kept and a later change notifies for those settings too.
			if (_ChangedItems == null || _Initializing)
				return;
			ColorSettingsChangedEventArgs ea = new ColorSettingsChangedEventArgs(this);
			if (Changed != null) {
				// Handler exceptions are logged so the global notification and the reset of the
				// pending list still run.
				try {
					Changed(this, ea);
				}
				catch (Exception ex) {
					LogBase<Log>.SendException(ex);
				}
			}
			EventNexus.OnColorSettingsChanged(ea);
			_ChangedItems = null;
		}
		protected virtual void OnCollectDefaultSettings(CollectDefaultColorSettingsEventArgs ea) {
			if (CollectDefaults == null)
				return;
			try {
				CollectDefaults(this, ea);
			}
			catch (Exception ex) {
				LogBase<Log>.SendException(ex);
			}
		}
		protected ColorSetting AddSetting(string name, string displayName, Color defaultColor) {
			ColorSetting item = new ColorSetting();
			item.Name = name;
			item.DisplayName = displayName;
			item.DefaultColor = defaultColor;
			Items.Add(item);
			return item;
		}
		protected internal virtual IColorSamplePreviewProvider GetPreviewProvider(ColorSetting setting) {
			// With no handler attached there is no preview; otherwise the Provider left on the
			// event args by the handlers is returned.
			if (PreparePreviewProvider == null)
				return null;
			PrepareColorSettingPreviewProviderEventArgs ea = new PrepareColorSettingPreviewProviderEventArgs(setting);
			PreparePreviewProvider(this, ea);
			return ea.Provider;
		}
		internal void ItemChanged(ColorSetting setting) {
			if (setting == null)
				return;
			if (_ChangedItems == null)
				_ChangedItems = new List<ColorSetting>();
			// Keeps each setting listed once even if it is edited repeatedly inside a bracket.
			if (!_ChangedItems.Contains(setting))
				_ChangedItems.Add(setting);
			if (!IsInChange)
				OnChanged();
		}
		internal void SetName(string name) {
			_Name = name;
		}
		public void BeginChange() {
			_Count++;
		}
		public void EndChange() {
			// An EndChange with no open bracket is ignored, so the count never goes negative.
			if (_Count == 0)
				return;
			_Count--;
			// Example: Begin, Begin, End leaves the count at 1 and nothing fires; the second End
			// reaches 0 and fires one notification for all pending settings.
			if (_Count == 0)
				OnChanged();
		}
		public virtual void OnPrepareOptionsPage() {
			foreach (ColorSetting item in this)
				item.OnPrepareOptionsPage();
		}
		public virtual void CancelChanges() {
			foreach (ColorSetting item in this) {
				item.CancelChanges();
			}
		}
		public void ClearCachedValues() {
			foreach (ColorSetting item in this) {
				item.ClearCache();
			}
		}
		public virtual void RestoreDefaults() {
			foreach (ColorSetting item in this) {
				item.RestoreDefaults();
			}
		}
		public virtual void CommitChanges() {
			// Cached values are dropped before saving.
			ClearCachedValues();
			if (CodeRush.Color != null)
				CodeRush.Color.Save(this);
		}
		public void CollectDefaultSettings(CollectDefaultColorSettingsEventArgs ea) {
			OnCollectDefaultSettings(ea);
		}
		public IEnumerator<ColorSetting> GetEnumerator() {
			foreach (ColorSetting setting in Items) {
				yield return setting;
			}
		}
		IEnumerator IEnumerable.GetEnumerator() {
			return Items.GetEnumerator();
		}
		public void RegisterExtension() {
			if (CodeRush.PlugInExtensions != null)
				CodeRush.PlugInExtensions.Register(this);
		}
		protected internal override string ExtensionCategory {
			get { return STR_Color; }
		}
		public event EventHandler<ColorSettingsChangedEventArgs> Changed;
		public event EventHandler<CollectDefaultColorSettingsEventArgs> CollectDefaults;
		public event EventHandler<PrepareColorSettingPreviewProviderEventArgs> PreparePreviewProvider;
		public IEnumerable<ColorSetting> ChangedItems {
			get { return _ChangedItems; }
		}
		public bool IsInChange {
			get { return _Count > 0; }
		}
		public ColorSettingCollection Items {
			get {
				// Created lazily, with this group set as its owner.
				if (_Items == null) {
					_Items = new ColorSettingCollection();
					_Items.Owner = this;
				}
				return _Items;
			}
		}
		public ColorSetting this[string name] {
			get {
				// A null or empty name finds nothing.
				if (string.IsNullOrEmpty(name))
					return null;
				foreach (ColorSetting item in Items) {
					// Matching ignores case and returns the first setting found.
					if (string.Compare(item.Name, name, true) == 0)
						return item;
				}
				return null;
			}
		}
		bool _Initializing;
		[Browsable(false)]
		public bool Initializing
		{
			get { return _Initializing; }
			set { _Initializing = value; }
		}
	}
}
