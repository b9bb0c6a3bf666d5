/*
 * Holds a request pairing two shortcuts with an action name, compared by value, plus a set of
 * three options that are read from and written to a DecoupledStorage section named "General". Each
 * Save or Load call disposes the storage it is given, so every call needs its own storage object.
 * The static Load builds a fresh instance from OptFeatureEngine.Storage.
 */
using System;

using DevExpress.CodeRush.Core;

namespace ObmeLin {
	internal class ConflictShortcutRequest {
		private ShortcutBase _FirstShortcut;
		private ShortcutBase _SecondShortcut;
		private string _ActionName;

		public ConflictShortcutRequest(ShortcutBase firstShortcut, ShortcutBase secondShortcut, string actionName) {
			_FirstShortcut = firstShortcut;
			_SecondShortcut = secondShortcut;
			_ActionName = actionName;
		}

		/// <summary>
		/// Two requests are equal when their ActionName strings match and each shortcut pair is
		/// either both null or equal by ShortcutBase.Equals.
		/// </summary>
		public override bool Equals(object obj) {
			ConflictShortcutRequest cs = obj as ConflictShortcutRequest;
			if (cs == null)
				return false;
			if (ActionName != cs.ActionName)
				return false;
			if (FirstShortcut == null) {
				if (cs.FirstShortcut != null)
					return false;
			}
			else if (!FirstShortcut.Equals(cs.FirstShortcut))
				return false;
			if (SecondShortcut == null)
				return cs.SecondShortcut == null;
			return SecondShortcut.Equals(cs.SecondShortcut);
		}
		/// <summary>
		/// Only the action name is hashed, so requests that are equal always share a hash, while
		/// requests that differ only in their shortcuts land on the same hash.
		/// </summary>
		public override int GetHashCode() {
			return ActionName == null ? 0 : ActionName.GetHashCode();
		}
		public ShortcutBase FirstShortcut {
			get { return _FirstShortcut; }
			set { _FirstShortcut = value; }
		}
		public ShortcutBase SecondShortcut {
			get { return _SecondShortcut; }
			set { _SecondShortcut = value; }
		}
		public string ActionName {
			get { return _ActionName; }
			set { _ActionName = value; }
		}
	}
	internal class FeatureEngineOptions {
		const string STR_General = "General";
		const string STR_ConflictShortcutMode = "ConflictShortcutMode";
		const string STR_TemplatesMode = "TemplatesMode";
		const string STR_ShowWindow = "ShowWindow";
		const ConflictShortcutsMode _DefaultConflictShortcutMode = ConflictShortcutsMode.DXShortcuts;
		const FeaturesMode _DefaultTemplatesMode = FeaturesMode.AllowExecuting;
		const bool _DefaultShowWindow = true;

		ConflictShortcutsMode _ConflictShortcutMode;
		FeaturesMode _TemplatesMode;
		bool _ShowWindow;

		public void Save(DecoupledStorage storage) {
			if (storage == null)
				return;
			// The using block disposes the caller's storage after writing, so that storage cannot
			// be used again afterwards.
			using (storage) {
				storage.WriteEnum(STR_General, STR_ConflictShortcutMode, ConflictShortcutMode);
				// The FeaturesMode value is written under the TemplatesMode key, and Load reads it
				// back from that key into the same field.
				storage.WriteEnum(STR_General, STR_TemplatesMode, FeaturesMode);
				storage.WriteBoolean(STR_General, STR_ShowWindow, ShowWindow);
			}
		}

		/// <summary>
		/// Keys that are missing fall back to the same values SetDefault assigns. A null storage
		/// leaves all three fields unchanged.
		/// </summary>
		public void Load(DecoupledStorage storage) {
			if (storage == null)
				return;
			using (storage) {
				_ConflictShortcutMode = storage.ReadEnum<ConflictShortcutsMode>(STR_General, STR_ConflictShortcutMode, ConflictShortcutsMode.DXShortcuts);
				_TemplatesMode = storage.ReadEnum<FeaturesMode>(STR_General, STR_TemplatesMode, FeaturesMode.AllowExecuting);
				_ShowWindow = storage.ReadBoolean(STR_General, STR_ShowWindow, true);
			}
		}
		public void SetDefault() {
			_ConflictShortcutMode = _DefaultConflictShortcutMode;
			_TemplatesMode = _DefaultTemplatesMode;
			_ShowWindow = _DefaultShowWindow;
		}
		/// <summary>
		/// If OptFeatureEngine.Storage is null, the fields keep their type defaults rather than the
		/// SetDefault values.
		/// </summary>
		public static FeatureEngineOptions Load() {
			FeatureEngineOptions options = new FeatureEngineOptions();
			options.Load(OptFeatureEngine.Storage);
			return options;
		}
		public ConflictShortcutsMode ConflictShortcutMode {
			get { return _ConflictShortcutMode; }
			set { _ConflictShortcutMode = value; }
		}
		public FeaturesMode FeaturesMode {
			get { return _TemplatesMode; }
			set { _TemplatesMode = value; }
		}
		public bool ShowWindow {
			get { return _ShowWindow; }
			set { _ShowWindow = value; }
		}
		/// <summary>
		/// These two values are fixed and are never saved or loaded.
		/// </summary>
		public bool EnableStatistics { get { return true; } }
		public bool ShowZeroExecutionCountInStatistic { get { return false; } }
	}
}
