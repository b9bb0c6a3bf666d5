/*
 * Declares the per-session context that bundles the editor, filter, intellisense, engine and
 * expansion services. Settings such as character insertion, tap delay and Home/End handling are
 * settable, while the services are read-only.
 */
using System.Windows.Media;
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.IntelliRush.Core {
	public interface IIntelliRushSessionContext {
		bool IsNativeIntellisense { get; }
		bool IsInsideEditor { get; }
		string Language { get; }
		EditorService Editor { get; }
		FilterService Filter { get; }
		IntellisenseService Intellisense { get; }
		IEngineService Engine { get; }
		IExpansionService Expansion { get; }
		bool InsertCharacter { get; set; }
		bool InsertArgumentList { get; set; }
		int TapDelay { get; set; }
		bool HighlightText { get; set; }
		bool HandleHomeEnd { get; set; }
		Visual VisualElement { get; }
	}
}
