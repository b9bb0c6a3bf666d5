/*
 * Defines the service that registers features, templates and shortcuts by name, answers whether a
 * shortcut, template or feature may run, enables or disables features, shows hint windows and
 * reports request counts.
 */
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// IDE lifecycle states stored in a byte; Unknown has the value 0.
	/// </summary>
	public enum IDEState : byte { Unknown, Up, StartingUp, ShuttingDown, Loading, Interactive, Design, SolutionLoaded }

	#region IFeatureService Interface
	/// <summary>
	/// Response to questions about CodeRush Features
	/// </summary>
	public interface IFeatureService {
		#region Methods
		FeatureState GetFeatureState(string featureName);

		bool VSBindingHasMachesFirstKey(ShortcutBase firstKey);
		/// <summary>
		/// Takes both keys of a shortcut, with the action name, description and options page.
		/// </summary>
		bool CanExecuteShortcut(ShortcutBase firstKey, ShortcutBase secondKey, string actionName, string description,string optionPage);
		bool CanExecuteTemplate(string templateName, string expansionText, string comments, string optionPage);
		bool CanExecuteFeature(IFeature feature);
		void IncreaseQuery(ProviderBase provider);
		void AddTemplate(string name);
		void AddShortcut(string name);
		void AddFeature(string name);
		void RemoveFeature(string name);
		void Disable(string featureName);
		void Enable(string featureName);
		void ShowHintWindow(ActionWindowHint hint);
		/// <summary>
		/// The request count is looked up by feature name together with a scope string.
		/// </summary>
		int GetRequestCount(string featureName, string featureScope);
		#endregion
	}
	#endregion
}
