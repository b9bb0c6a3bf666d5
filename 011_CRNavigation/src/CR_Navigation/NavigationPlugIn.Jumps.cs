using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using CR_Navigation.NavExt;

namespace CR_Navigation {
	/// <summary>
	/// The jumps every navigation provider of the plug-in runs through: the element the jump starts
	/// from, whether a helper offers its target where the caret is, and the jump itself (one target
	/// directly, several through the popup menu), with the jumps that start from the caret.
	/// </summary>
	public partial class NavigationPlugIn : StandardPlugIn {
		#region Start element
		/// <summary>
		/// A single selected node, else the code element at the caret; an element of XAML-backed
		/// code is replaced by the XAML element at the caret.
		/// </summary>
		private IElement GetStartElement(LanguageElement[] selectedNodes, LanguageElement codeActive) {
			LanguageElement start = codeActive;
			if (selectedNodes != null && selectedNodes.Length == 1 && selectedNodes[0] != null)
				start = selectedNodes[0];
			if (start == null)
				return null;
			return ElementHelper.CorrectNavigationElementIfNeed(start, CodeRush.Caret.SourcePoint);
		}
		#endregion

		#region Availability
		private void CheckAvailability(NavigationHelperBase helper, CheckContentAvailabilityEventArgs ea) {
			helper.Caret = ea.Caret;
			ea.Available = helper.AvailableJump();
		}
		private void CheckAvailability(NavigationHelperBase helper, NavigationType type, CheckContentAvailabilityEventArgs ea) {
			helper.Caret = ea.Caret;
			ea.Available = helper.AvailableJump() && AvailableJump(helper, type);
		}
		private static bool AvailableJump(NavigationHelperBase helper, NavigationType type) {
			switch (type) {
				case NavigationType.NavigateFirst:
					return helper.AvailableJumpFirst();
				case NavigationType.NavigateLast:
					return helper.AvailableJumpLast();
				case NavigationType.NavigateNext:
					return helper.AvailableJumpNext();
				case NavigationType.NavigatePrev:
					return helper.AvailableJumpPrev();
			}
			return false;
		}
		/// <summary>
		/// Whether the stored helper of the last jump can step on (next) or back through its
		/// targets.
		/// </summary>
		private bool CanDoNavigationAction(bool next) {
			NavigationHelperBase helper = LastStoredHelper;
			if (helper == null || !helper.CanGoToNext || !helper.IsValid)
				return false;
			return next ? helper.AvailableJumpNext() : helper.AvailableJumpPrev();
		}
		#endregion

		#region Jumps
		/// <summary>
		/// Jumps to the helper's only target, or offers its targets in the popup menu at the caret.
		/// </summary>
		private void DoNavigation(NavigationHelperBase helper) {
			if (helper == null || !helper.IsValid)
				return;
			helper.Caret = CodeRush.Caret.SourcePoint;
			List<IElement> targets = helper.NavigableElements;
			if (targets == null || targets.Count == 0)
				return;
			if (targets.Count == 1) {
				NavigateTo(helper, targets[0]);
				return;
			}
			if (_PopupMenu != null && !_PopupMenu.IsDisposed)
				_PopupMenu.Dispose();
			_PopupMenu = PopupMenu.CreateInstance(PointsHelper.GetCaretPositionScreenPoint(), helper);
			_PopupMenu.ShowPopup(_PopupMenu.Location);
			_PopupMenu.Accepted += PopupMenu_Accepted;
		}
		private void DoNavigation(NavigationHelperBase helper, NavigationType type) {
			if (helper == null || !helper.IsValid)
				return;
			helper.Caret = CodeRush.Caret.SourcePoint;
			IElement target = null;
			switch (type) {
				case NavigationType.NavigateFirst:
					target = helper.GetFirst();
					break;
				case NavigationType.NavigateLast:
					target = helper.GetLast();
					break;
				case NavigationType.NavigateNext:
					target = helper.GetNext();
					break;
				case NavigationType.NavigatePrev:
					target = helper.GetPrev();
					break;
			}
			NavigateTo(helper, target);
		}
		private void PopupMenu_Accepted(object sender, object item, NavigationHelperBase helper) {
			NavigateTo(helper, item as IElement);
		}
		/// <summary>
		/// Drops a marker where the jump starts (when the helper asks for one) and shows the
		/// target: its start, its end for a helper that navigates to ends, its whole range selected
		/// for one that selects. A target in a referenced assembly is looked up in the object browser
		/// by a helper that shows it there. The target becomes the helper's start, so the next and
		/// previous jumps step on from it.
		/// </summary>
		private void NavigateTo(NavigationHelperBase helper, IElement target) {
			if (helper == null || target == null)
				return;
			if (!String.IsNullOrEmpty(helper.ExecCommand)) {
				CodeRush.Command.Execute(helper.ExecCommand);
				return;
			}
			if (helper.DropsMarker)
				DropMarker();
			if (target.InReferencedAssembly || target.FirstFile == null) {
				if (helper.ShowObjectBrowser)
					ShowInObjectBrowser(target, helper.SearchForObjectBeforeShowingInBrowser);
				return;
			}
			SourceRange range = target.FirstRange;
			if (helper.NavigateToEnd && !range.IsEmpty) {
				CodeRush.Navigation.Navigate(target);
				CodeRush.Caret.MoveTo(range.End);
			}
			else if (helper.SelectNavTarget && !range.IsEmpty) {
				CodeRush.Navigation.Navigate(target);
				CodeRush.Selection.SelectRange(range.Start, range.End);
			}
			else
				CodeRush.Navigation.Navigate(target);
			helper.StartElement = target;
			if (helper.CanGoToNext)
				LastStoredHelper = helper;
		}
		/// <summary>
		/// Shows the IDE's object browser, searching it for the element's full name first when asked.
		/// </summary>
		private static void ShowInObjectBrowser(IElement element, bool search) {
			if (search && !String.IsNullOrEmpty(element.FullName))
				CodeRush.Command.Execute("View.ObjectBrowserSearch", element.FullName);
			else
				CodeRush.Command.Execute("View.ObjectBrowser");
		}
		/// <summary>
		/// Leaves a marker at the caret, so that the user can come back to where the jump started.
		/// </summary>
		private void DropMarker() {
			if (CodeRush.Documents.ActiveTextDocument != null)
				CodeRush.Markers.Drop(MarkerStyle.System);
		}
		/// <summary>
		/// Shows the name of the stored helper's jump in the big feedback window.
		/// </summary>
		private void ShowBigHint() {
			if (LastStoredHelper == null)
				return;
			bfCurrentActive.Text = LastStoredHelper.Name;
			bfCurrentActive.Show();
		}
		#endregion

		#region Colors
		/// <summary>
		/// The colour settings of the "Jump to" popup menu ("ZenmeRix Smart Tag Menu.Jump to"), the
		/// light set as their values and the scheme's set as its defaults.
		/// </summary>
		private void BuildColorSettingGroup() {
			ColorSettingGroup group = new ColorSettingGroup(String.Format("{0}.{1}", SmartTagPopupMenuColors.STR_SmartTag, NavigatePopupMenuColors.STR_SubGroupName));
			SmartTagPopupMenuColors.ColorSet colors = NavigatePopupMenuColors.GetLightColorSet();
			foreach (KeyValuePair<string, System.Drawing.Color> setting in GetColorSettings(colors))
				SmartTagPopupMenuColors.AddSetting(group, setting.Key, setting.Value);
			group.RegisterExtension();
			group.CollectDefaults += ColorGroup_CollectDefaults;
		}
		private void ColorGroup_CollectDefaults(object sender, CollectDefaultColorSettingsEventArgs ea) {
			if (ea == null)
				return;
			SmartTagPopupMenuColors.ColorSet colors = ColorSchemeNames.IsDarkScheme(ea.SchemeName) ? NavigatePopupMenuColors.GetDarkColorSet() : NavigatePopupMenuColors.GetLightColorSet();
			foreach (KeyValuePair<string, System.Drawing.Color> setting in GetColorSettings(colors))
				ea.SetDefaultColor(setting.Key, setting.Value);
		}
		private static IEnumerable<KeyValuePair<string, System.Drawing.Color>> GetColorSettings(SmartTagPopupMenuColors.ColorSet colors) {
			yield return new KeyValuePair<string, System.Drawing.Color>(SmartTagPopupMenuColors.STR_BackgroundColor, colors._MenuBackgroundColor);
			yield return new KeyValuePair<string, System.Drawing.Color>(SmartTagPopupMenuColors.STR_TextColor, colors._MenuTextColor);
			yield return new KeyValuePair<string, System.Drawing.Color>(SmartTagPopupMenuColors.STR_SelectedTextColor, colors._MenuSelectedTextColor);
			yield return new KeyValuePair<string, System.Drawing.Color>(SmartTagPopupMenuColors.STR_SelectedBorderColor, colors._MenuSelectedBorderColor);
			yield return new KeyValuePair<string, System.Drawing.Color>(SmartTagPopupMenuColors.STR_SelectedBackgroundColor, colors._MenuSelectedBackgroundColor);
			yield return new KeyValuePair<string, System.Drawing.Color>(SmartTagPopupMenuColors.STR_BorderLeftOuterColor, colors._MenuBorderLeftOuterColor);
			yield return new KeyValuePair<string, System.Drawing.Color>(SmartTagPopupMenuColors.STR_BorderLeftInnerColor, colors._MenuBorderLeftInnerColor);
			yield return new KeyValuePair<string, System.Drawing.Color>(SmartTagPopupMenuColors.STR_BorderRightOuterColor, colors._MenuBorderRightOuterColor);
			yield return new KeyValuePair<string, System.Drawing.Color>(SmartTagPopupMenuColors.STR_BorderRightInnerColor, colors._MenuBorderRightInnerColor);
			yield return new KeyValuePair<string, System.Drawing.Color>(SmartTagPopupMenuColors.STR_BorderTopColor, colors._MenuBorderTopColor);
			yield return new KeyValuePair<string, System.Drawing.Color>(SmartTagPopupMenuColors.STR_BorderBottomColor, colors._MenuBorderBottomColor);
			yield return new KeyValuePair<string, System.Drawing.Color>(SmartTagPopupMenuColors.STR_TitleTextColor, colors._TitleTextColor);
			yield return new KeyValuePair<string, System.Drawing.Color>(SmartTagPopupMenuColors.STR_TitleActiveTextColor, colors._TitleActiveTextColor);
			yield return new KeyValuePair<string, System.Drawing.Color>(SmartTagPopupMenuColors.STR_TitleBackgroundColor, colors._TitleBackgroundColor);
			yield return new KeyValuePair<string, System.Drawing.Color>(SmartTagPopupMenuColors.STR_TitleActiveBackgroundColor, colors._TitleActiveBackgroundColor);
		}
		#endregion

		#region Providers
		private void npGotoAncestor_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			ITypeReferenceExpression typeReference = GetStartElement(ea.SelectedNodes, ea.CodeActive) as ITypeReferenceExpression;
			CheckAvailability(new JumpToAncestorNavHelper(typeReference), ea);
		}
		private void npGotoAncestor_Apply(object sender, ApplyContentEventArgs ea) {
			ITypeReferenceExpression typeReference = GetStartElement(ea.SelectedNodes, ea.CodeActive) as ITypeReferenceExpression;
			DoNavigation(new JumpToAncestorNavHelper(typeReference));
		}
		private void npGoToDeclaration_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			CheckAvailability(new JumpToDeclarationNavHelper(GetStartElement(ea.SelectedNodes, ea.CodeActive)), ea);
		}
		private void npGoToDeclaration_Apply(object sender, ApplyContentEventArgs ea) {
			DoNavigation(new JumpToDeclarationNavHelper(GetStartElement(ea.SelectedNodes, ea.CodeActive)));
		}
		private void npGoToBaseTypes_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			CheckAvailability(new JumpToBaseTypesNavHelper(GetStartElement(ea.SelectedNodes, ea.CodeActive) as ITypeElement), ea);
		}
		private void npGoToBaseTypes_Apply(object sender, ApplyContentEventArgs ea) {
			DoNavigation(new JumpToBaseTypesNavHelper(GetStartElement(ea.SelectedNodes, ea.CodeActive) as ITypeElement));
		}
		private void npGoToBaseWithinAncestors_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			CheckAvailability(new JumpToBaseTypesWithinAncestorsNavHelper(GetStartElement(ea.SelectedNodes, ea.CodeActive) as ITypeElement), ea);
		}
		private void npGoToBaseWithinAncestors_Apply(object sender, ApplyContentEventArgs ea) {
			DoNavigation(new JumpToBaseTypesWithinAncestorsNavHelper(GetStartElement(ea.SelectedNodes, ea.CodeActive) as ITypeElement));
		}
		private void npGoToInheritor_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			CheckAvailability(new JumpToInheritorsNavHelper(GetStartElement(ea.SelectedNodes, ea.CodeActive) as ITypeElement), ea);
		}
		private void npGoToInheritor_Apply(object sender, ApplyContentEventArgs ea) {
			DoNavigation(new JumpToInheritorsNavHelper(GetStartElement(ea.SelectedNodes, ea.CodeActive) as ITypeElement));
		}
		private void npGoToImplementors_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			CheckAvailability(new JumpToImplementorsNavHelper(GetStartElement(ea.SelectedNodes, ea.CodeActive) as ITypeElement), ea);
		}
		private void npGoToImplementors_Apply(object sender, ApplyContentEventArgs ea) {
			DoNavigation(new JumpToImplementorsNavHelper(GetStartElement(ea.SelectedNodes, ea.CodeActive) as ITypeElement));
		}
		private void npGoToOverrides_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			CheckAvailability(new JumpToOverridesNavHelper(GetMemberFromReference(ea.SelectedNodes, ea.CodeActive)), ea);
		}
		private void npGoToExits_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			CheckAvailability(new JumpToFlowBreaksNavHelper(GetStartElement(ea.SelectedNodes, ea.CodeActive)), ea);
		}
		private void npGoToExits_Apply(object sender, ApplyContentEventArgs ea) {
			DoNavigation(new JumpToFlowBreaksNavHelper(GetStartElement(ea.SelectedNodes, ea.CodeActive)));
		}
		private void npGoToFirstChild_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			CheckAvailability(new JumpToChildrenNavHelper(GetStartElement(ea.SelectedNodes, ea.CodeActive)), NavigationType.NavigateFirst, ea);
		}
		private void npGoToFirstChild_Apply(object sender, ApplyContentEventArgs ea) {
			DoNavigation(new JumpToChildrenNavHelper(GetStartElement(ea.SelectedNodes, ea.CodeActive)), NavigationType.NavigateFirst);
		}
		#endregion

		#region Navigate action
		/// <summary>
		/// Runs the navigation provider the action's parameter names, where it is available.
		/// </summary>
		private void actNavigate_Execute(ExecuteEventArgs ea) {
			string providerName = ea.Action.Parameters.GetString("providerName");
			if (String.IsNullOrEmpty(providerName))
				return;
			// The provider checks and runs in the smart tag context, which otherwise follows the caret only on idle.
			CodeRush.SmartTags.UpdateContext();
			NavigationProviderBase provider = CodeRush.Navigation.Get(providerName);
			if (provider == null || provider.GetAvailability() == RefactoringAvailability.NotAvailable)
				return;
			provider.Execute();
		}
		#endregion
	}
}
