/*
 * Answers queries about other installed editor extensions and a few editor-state flags. The state
 * properties read an analyzer object supplied through SetAnalyzer and report false until one is
 * set. The extension queries forward to Manager.ExtensionManager and report false when an argument
 * is empty or no manager is available. The fixed identifier constant feeds the two properties that
 * check one particular extension.
 */
using DevExpress.CodeRush.VSCore;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core
{
	public sealed class ThirdPartyExtensionsService : Service  {
		const string STR_PowerToolsName = "Productivity Power Tools";
		const string STR_PowerToolsId = "VSProPack.Microsoft.f4ef2e6e-e531-48d5-940d-eb955306da9a";
		const string STR_PowerToolsAuthor = "Microsoft";

		/// <summary>
		/// Null until SetAnalyzer is called; while null, every analyzer-backed flag reads false.
		/// </summary>
		private IThirdPartyExtensionsAnalyzer _Analyzer;

		internal ThirdPartyExtensionsService() {
		}

		protected internal override string Name {
			get {
				return "ThirdPartyExtensions";
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public IThirdPartyExtensionsAnalyzer Analyzer {
			get {
				return _Analyzer;
			}
		}

		public bool IsAutoBraceCompleteOn {
			get {
				if (_Analyzer == null)
					return false;

				return _Analyzer.IsAutoBraceCompleteOn;
			}
		}

		public bool IsPowerToolsEnabled {
			get {
				// Only the identifier constant is passed, so the single-argument overload decides
				// the result.
				return IsExtensionEnabled(STR_PowerToolsId);
			}
		}

		public bool IsPowerToolsInstalled {
			get {
				return IsExtensionInstalled(STR_PowerToolsId);
			}
		}

		public bool IsQuickFindActive {
			get {
				if (_Analyzer == null)
					return false;

				return _Analyzer.IsQuickFindActive;
			}
		}

		public bool IsQuickFindFocused {
			get {
				if (_Analyzer == null)
					return false;

				return _Analyzer.IsQuickFindFocused;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetAnalyzer(IThirdPartyExtensionsAnalyzer analyzer) {
			_Analyzer = analyzer;
		}

		public bool IsExtensionEnabled(string identifier) {
			if (string.IsNullOrEmpty(identifier))
				return false;

			IExtensionManager extensionManager = Manager.ExtensionManager;
			if (extensionManager == null)
				return false;

			return extensionManager.IsExtensionEnabled(identifier);
		}

		public bool IsExtensionEnabled(string name, string identifier, string author) {
			// All three values must be non-empty; if any is empty the manager is not consulted and
			// the result is false.
			if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(identifier) || string.IsNullOrEmpty(author))
				return false;

			IExtensionManager extensionManager = Manager.ExtensionManager;
			if (extensionManager == null)
				return false;

			return extensionManager.IsExtensionEnabled(name, identifier, author);
		}

		public bool IsExtensionInstalled(string identifier) {
			if (string.IsNullOrEmpty(identifier))
				return false;

			IExtensionManager extensionManager = Manager.ExtensionManager;
			if (extensionManager == null)
				return false;

			return extensionManager.IsExtensionInstalled(identifier);
		}

		public bool IsExtensionInstalled(string name, string identifier, string author) {
			if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(identifier) || string.IsNullOrEmpty(author))
				return false;

			IExtensionManager extensionManager = Manager.ExtensionManager;
			if (extensionManager == null)
				return false;

			return extensionManager.IsExtensionInstalled(name, identifier, author);
		}
	}
}
