/*
 * Finds the IDE menu bars and context menus that the menu code needs, and returns each one as a
 * MenuBar. Most getters fetch a bar by name through Manager.Menus.Bars. File, Debug and Tools
 * instead scan the popups of the main menu and return the popup's bar whose name matches, or null
 * if none does. GetEditorContext chooses among several editor context menus. It checks the active
 * window, the active language and whether the caret sits inside an HTML script block. The
 * constructor requires a non-null CommandBars and keeps it.
 */
using Microsoft.VisualStudio.CommandBars;
using System;
using System.Diagnostics;
using DevExpress.CodeRush.VSCore;

namespace DevExpress.CodeRush.Menus {
	public class MenuBarFinder10 : MenuBarFinder {
		CommandBars _CommandBars;

		public MenuBarFinder10(CommandBars bars) : base() {
			if (bars == null) throw new ArgumentNullException("bars");
			_CommandBars = bars;
		}

		/// <summary>
		/// Walks the main menu's controls and returns the first popup whose bar has the given name,
		/// or null. Controls that are not popups are skipped.
		/// </summary>
		private MenuBar GetMenuBar(string name) {
			foreach (IMenuControl ctrl in DevExpress.CodeRush.Core.CodeRush.Menus.Main) {
				IMenuPopup popup = ctrl as IMenuPopup;
				if ((popup != null) && (popup.Bar.Name == name)) return popup.Bar;
			}
			return null;
		}

		private CommandBars CommandBars { get { return _CommandBars; } }

		protected override MenuBar GetMainMenu() {
			// Resolved by name through the menu manager's wrapped bars, like the other menus.
			return Manager.Menus.Bars["MenuBar"];
		}

		protected override MenuBar GetFileMenu() {
			foreach (IMenuControl ctrl in DevExpress.CodeRush.Core.CodeRush.Menus.Main) {
				IMenuPopup popup = ctrl as IMenuPopup;
				if ((popup != null) && (popup.Bar.Name == "File")) return popup.Bar;
			}
			return null;
		}

		protected override MenuBar GetEditMenu() {
			return Manager.Menus.Bars["Edit"];
		}

		protected override MenuBar GetDebugMenu() {
			foreach (IMenuControl ctrl in DevExpress.CodeRush.Core.CodeRush.Menus.Main) {
				IMenuPopup popup = ctrl as IMenuPopup;
				if ((popup != null) && (popup.Bar.Name == "Debug")) return popup.Bar;
			}
			return null;
		}

		protected override MenuBar GetToolsMenu() {
			foreach (IMenuControl ctrl in DevExpress.CodeRush.Core.CodeRush.Menus.Main) {
				IMenuPopup popup = ctrl as IMenuPopup;
				if ((popup != null) && (popup.Bar.Name == "Tools")) return popup.Bar;
			}
			return null;
		}

		protected override MenuBar GetWindowMenu() {
			return Manager.Menus.Bars["Window"];
		}

		protected override MenuBar GetHelpMenu() {
			return Manager.Menus.Bars["Help"];
		}

		/// <summary>
		/// True only when an active text document exists, it has a language extension, and that
		/// extension's ID equals "JavaScript".
		/// </summary>
		private bool IsJavaScriptEditor() {
			var xDocument = DevExpress.CodeRush.Core.CodeRush.Documents.ActiveTextDocument;
			return xDocument != null
				&& xDocument.LanguageExtension != null
				&& xDocument.LanguageExtension.LanguageID == "JavaScript";
		}
		private bool IsXAMLEditor() {
			var xDocument = DevExpress.CodeRush.Core.CodeRush.Documents.ActiveTextDocument;
			return xDocument != null
				&& xDocument.LanguageExtension != null
				&& xDocument.LanguageExtension.LanguageID == "XAML";
		}
		/// <summary>
		/// The active element counts as inside a script when it is an HTMLScript element itself or
		/// has one as an ancestor. With no active element the result is false.
		/// </summary>
		private bool InsideScript() {
			var xActiveElement = DevExpress.CodeRush.Core.CodeRush.Source.Active;
			if (xActiveElement == null)
				return false;
			// Source.Active never returns blocks, so check for type directly
			if (xActiveElement.ElementType == DevExpress.CodeRush.StructuralParser.LanguageElementType.HTMLScript)
				return true;

			return xActiveElement.GetParent(DevExpress.CodeRush.StructuralParser.LanguageElementType.HTMLScript) != null;
		}
		/// <summary>
		/// Unlike InsideScript, this also needs the caret to lie inside the script block's
		/// InnerRange. A caret on the block's own tags therefore gives false. It also gives false
		/// when no active text view exists.
		/// </summary>
		private bool InsideScriptCode() {
			var xActiveElement = DevExpress.CodeRush.Core.CodeRush.Source.Active;
			if (xActiveElement == null)
				return false;
			DevExpress.CodeRush.StructuralParser.HtmlScriptDefinition xScriptBlock;
			// Source.Active never returns blocks, so check for type directly
			xScriptBlock = xActiveElement as DevExpress.CodeRush.StructuralParser.HtmlScriptDefinition;
			if (xScriptBlock == null)
				xScriptBlock = xActiveElement.GetParent(DevExpress.CodeRush.StructuralParser.LanguageElementType.HTMLScript) as DevExpress.CodeRush.StructuralParser.HtmlScriptDefinition;
			if (xScriptBlock == null)
				return false;
			var xTextView = DevExpress.CodeRush.Core.CodeRush.TextViews.Active;
			if (xTextView == null)
				return false;
			var xSourcePoint = xTextView.Caret.SourcePoint;
			return xScriptBlock.InnerRange.Contains(xSourcePoint);
		}

		/// <summary>
		/// Reports the ASP page language of the file that holds the active element. It returns
		/// Unknown when there is no active element or the element has no file node.
		/// </summary>
		private DevExpress.CodeRush.StructuralParser.DotNetLanguageType GetPageLanguage() {
			var xActiveElement = DevExpress.CodeRush.Core.CodeRush.Source.Active;
			if (xActiveElement == null)
				return DevExpress.CodeRush.StructuralParser.DotNetLanguageType.Unknown;
			var xFile = xActiveElement.FileNode;
			if (xFile == null)
				return DevExpress.CodeRush.StructuralParser.DotNetLanguageType.Unknown;
			return xFile.AspPageLanguage;
		}
		private bool IsVbPage() {
			return GetPageLanguage() == DevExpress.CodeRush.StructuralParser.DotNetLanguageType.VB;
		}
		private bool IsCSharpPage() {
			return GetPageLanguage() == DevExpress.CodeRush.StructuralParser.DotNetLanguageType.CSharp;
		}
		private bool IsJavaPage() {
			return GetPageLanguage() == DevExpress.CodeRush.StructuralParser.DotNetLanguageType.Java;
		}
		/// <summary>
		/// Decision order, traced. In an HTML code window a JavaScript editor gives "Script
		/// Context". If the caret is inside script code, a VB page gives "ASPX Context" and any
		/// other page gives "ASPX Code Context". Elsewhere in the HTML window the result is "ASPX
		/// Context". Outside HTML, XAML gives "XAML Editor". CSS gives "CSS Context" on versions
		/// newer than VS2010 and "CSSSource" otherwise. Everything else gives "Code Window".
		/// </summary>
		protected override MenuBar GetEditorContext() {
			if (DevExpress.CodeRush.Core.CodeRush.Windows.IsHTMLCodeWindow(DevExpress.CodeRush.Core.CodeRush.Windows.Active)) {
				if (IsJavaScriptEditor()) return Manager.Menus.Bars["Script Context"];
				if (InsideScriptCode()) {
					if (IsVbPage()) return Manager.Menus.Bars["ASPX Context"];
					return Manager.Menus.Bars["ASPX Code Context"];
				} else return Manager.Menus.Bars["ASPX Context"];
			} else if (DevExpress.CodeRush.Core.CodeRush.Language.IsXAML)
				return Manager.Menus.Bars["XAML Editor"];
			else if (DevExpress.CodeRush.Core.CodeRush.Language.Active == "CSS") {
				if (DevExpress.CodeRush.Core.CodeRush.VSSettings.VersionGreaterThan(DevExpress.CodeRush.Core.VisualStudioVersion.VS2010))
					return Manager.Menus.Bars["CSS Context"];
				else
					return Manager.Menus.Bars["CSSSource"];
			} else return Manager.Menus.Bars["Code Window"];
		}

		protected override MenuBar GetProjectContext() {
			return Manager.Menus.Bars["Project"];
		}

		protected override MenuBar GetSolutionContext() {
			return Manager.Menus.Bars["Solution"];
		}

		protected override MenuBar GetDevExpress() {
			// Null until the ZenmeRix menu exists.
			if (DevExpress.CodeRush.Core.CodeRush.Menus.ZenmeRix == null) return null;
			return DevExpress.CodeRush.Core.CodeRush.Menus.ZenmeRix.Bar;
		}

		protected override MenuBar GetModulesWindowContext() {
			return Manager.Menus.Bars["Modules Window"];
		}
	}
}
