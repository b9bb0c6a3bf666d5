using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

namespace TelraTia {
	/// <summary>
	/// The hinting engine behind CodeRush.Hints (the core's HintServices
	/// forwards its Settings here, and a shortcut hint, a tooltip or a big hint asks them): it registers with the
	/// core and keeps the hints' settings, with what the shortcut hints' options page stores.
	/// </summary>
	partial class HintingEngine : StandardPlugIn, IHintingEngine {
		readonly HintSettings _Settings = new HintSettings();

		public HintSettings Settings { get { return _Settings; } }

		public override void InitializePlugIn() {
			base.InitializePlugIn();
			LoadSettings();
			OptionsChanged += HintingEngine_OptionsChanged;
			CodeRush.Interfaces.RegisterHintingEngine(this);
		}

		public override void FinalizePlugIn() {
			OptionsChanged -= HintingEngine_OptionsChanged;
			CodeRush.Interfaces.UnregisterHintingEngine();
			base.FinalizePlugIn();
		}

		void HintingEngine_OptionsChanged(OptionsChangedEventArgs ea) {
			LoadSettings();
		}

		void LoadSettings() {
			using (DecoupledStorage storage = OptShortcutHints.Storage) {
				_Settings.ShortcutsHintsEnabled = storage.ReadBoolean(REG.Settings, REG.Enabled, true);
				_Settings.ShortcustHintAnimationSpeed = (AnimationSpeed)storage.ReadInt32(REG.Settings, REG.Animation, (int)HintSettings.DEFAULT_ShortcutsHintAnimationSpeed);
			}
		}
	}
}
