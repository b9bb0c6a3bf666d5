using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Foundation.ContextMenu {
	/// <summary>Which context menu a context is for: the editor's, or the one a member icon opens.</summary>
	public enum ContextMenuType { Normal, MemberIconContextMenu }

	/// <summary>What a context menu was opened on: the document, the symbol, the language; it applies an item's result.</summary>
	public interface IMenuContext {
		ContextMenuType MenuType { get; }
		string ActiveLanguage { get; }
		ITextDocument ActiveDocument { get; }
		Document Document { get; }
		ISymbol SelectedSymbol { get; }
		void TryApplyChanges(Solution solution);
	}

	/// <summary>An entry of a context menu (Export(typeof(IContextMenuItem))): shown when available, in Position order.</summary>
	public interface IContextMenuItem {
		string DisplayName { get; }
		ImageSource Image { get; }
		int Position { get; }
		bool PutSeparatorBefore { get; }
		IEnumerable<IContextMenuItem> SubItems { get; }
		Task<bool> IsAvailable(IMenuContext context);
		Task Execute(IMenuContext context);
	}

	/// <summary>Shows the context menu of the available items for a context beside its target; one menu at a time.</summary>
	public interface IContextMenuManager {
		Popup ActiveMenu { get; }
		void Show(IMenuContext context, UIElement target);
		void Hide();
	}
}
