/*
 * Root hint appearance that owns the Messages and Shortcut sub-appearances, which take their
 * painting option, Hinting color group and theme from it. The constructor reads colors before
 * subscribing, so the Hinting group is already fetched and cached when its Changed event is
 * hooked. A group change or a theme change ends in a broadcast through EventNexus, while
 * SubscribeToChanges sends a first event aimed only at the new control.
 */
using System;
using System.IO;
using DevExpress.CodeRush.Common;

using System.Drawing;

namespace DevExpress.CodeRush.Core {
	public class HintAppearance : HintAppearanceBase {

		/// <summary>
		/// Null means not yet read; IsDarkThemeEnabled fills it, and a failed read during a theme
		/// change resets it.
		/// </summary>
		bool? _DarkThemeEnabled;
		ColorSettingGroup _HintingColors;
		MessagesAppearance _Messages;
		ShortcutHintAppearance _Shortcut;
		bool _UsePaintingOptions = true;

		public HintAppearance() {
			UpdateColors();
			SubscrbeEvents();
		}

		~HintAppearance() {
			UnsubscrbeEvents();
		}

		ColorSettingGroup GetHintingColorGroup() {
			try {
				if(CodeRush.LoaderEngine == null || CodeRush.Color == null)
					return null;
				CodeRush.LoaderEngine.Demand(DemandType.OptionsPage, Path.Combine("Color", STR_Hinting));
				ColorSettingGroup result = CodeRush.Color.GetColorSettingGroup(STR_Hinting);
				return result;
			}
			catch {
			}
			return null;
		}

		void VSSettings_VSThemeChanged(object sender, EventArgs e) {
			try {
				bool enabled = CodeRush.VSSettings.IsDarkThemeEnabled();
				// Only an already cached value is replaced, and the changed event is broadcast
				// even if reading the theme threw.
				if(_DarkThemeEnabled.HasValue)
					if(_DarkThemeEnabled != enabled)
						_DarkThemeEnabled = enabled;
			}
			catch {
				_DarkThemeEnabled = null;
			}
			FireChangedEvent(null);
		}

		void HintingColors_Changed(object sender, ColorSettingsChangedEventArgs ea) {
			if(ea == null)
				return;
			if(HintingColors == null)
				return;
			// Events from any group other than the cached one are ignored.
			if(!Object.ReferenceEquals(_HintingColors, ea.Group))
				return;
			UpdateColors();
		}

		void SubscrbeEvents() {
			if(CodeRush.VSSettings != null)
				CodeRush.VSSettings.VSThemeChanged += VSSettings_VSThemeChanged;
			if(HintingColors != null)
				HintingColors.Changed += HintingColors_Changed;
		}

		void UnsubscrbeEvents() {
			if(CodeRush.VSSettings != null)
				CodeRush.VSSettings.VSThemeChanged -= VSSettings_VSThemeChanged;
			if(HintingColors != null)
				HintingColors.Changed -= HintingColors_Changed;
		}

		void FireChangedEvent(object destination) {
			HintsAppearanceChangedEventArgs args = new HintsAppearanceChangedEventArgs(this, destination);
			EventNexus.OnHintsAppearanceChanged(args);
		}

		public MessagesAppearance Messages {
			get {
				if(_Messages == null)
					_Messages = new MessagesAppearance(this);
				return _Messages;
			}
		}
		public ShortcutHintAppearance Shortcut {
			get {
				if(_Shortcut == null)
					_Shortcut = new ShortcutHintAppearance(this);
				return _Shortcut;
			}
		}

		/// <summary>
		/// A null control registers nothing; the first event has the control as its destination, so
		/// MustHandleBy accepts it only for that control.
		/// </summary>
		public void SubscribeToChanges(object control, HintsAppearanceChangedEventHandler handler) {
			if(control == null)
				return;
			EventNexus.HintsAppearanceChanged += handler;
			FireChangedEvent(control);
		}

		public void UnsubscribeFromChanges(HintsAppearanceChangedEventHandler handler) {
			EventNexus.HintsAppearanceChanged -= handler;
		}

		#region Base
		public override void UpdateColors() {
			if(!UsePaintingOptions)
				return;
			Messages.UpdateColors();
			Shortcut.UpdateColors();
			FireChangedEvent(null);
		}
		public override bool IsDarkThemeEnabled() {
			try {
				if(_DarkThemeEnabled.HasValue)
					return _DarkThemeEnabled.Value;
				if(CodeRush.VSSettings != null)
					_DarkThemeEnabled = CodeRush.VSSettings.IsDarkThemeEnabled();
				if(_DarkThemeEnabled.HasValue)
					return _DarkThemeEnabled.Value;
			}
			catch {
			}
			return false;
		}


		public override ColorSettingGroup HintingColors {
			get {
				if(_HintingColors == null)
					_HintingColors = GetHintingColorGroup();
				return _HintingColors;
			}
		}
		/// <summary>
		/// Turning it on re-reads all colors and broadcasts; turning it off only stops SelectColor
		/// from using stored colors.
		/// </summary>
		public override bool UsePaintingOptions {
			get { return _UsePaintingOptions; }
			set {
				_UsePaintingOptions = value;
				UpdateColors();
			}
		}
		#endregion
	}
}
