/*
 * Wires the plug-in's navigation providers, jump actions and smart-tag provider to shared
 * navigation helpers. Most providers come in pairs: a CheckAvailability handler and an Apply
 * handler, which both find the element at the caret or selection, wrap it in a JumpTo…NavHelper
 * and pass it to CheckAvailability or DoNavigation. Where a NavigationType is passed, it picks the
 * first, last, next or previous target from the helper's list of targets. The Jump Next and Jump
 * Prev actions build no helper of their own and step through LastStoredHelper instead. The
 * smart-tag handlers expose whatever providers CodeRush.Navigation reports as available.
 */
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
using DevExpress.Refactor.Core;
using CR_Navigation.NavExt;
using DevExpress.CodeRush.VSCore;
using EnvDTE;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Extensions;

namespace CR_Navigation {
	public partial class NavigationPlugIn : StandardPlugIn {
        /// <summary>
        /// The override handlers take the member from GetMemberFromReference, which already yields
        /// an IMemberElement, so they need no "as" cast, unlike the other handlers, which use
        /// GetStartElement.
        /// </summary>
        private void npGoToOverrides_Apply(object sender, ApplyContentEventArgs ea) {
			IMemberElement SourceMember = GetMemberFromReference(ea.SelectedNodes, ea.CodeActive);
			DoNavigation(new JumpToOverridesNavHelper(SourceMember));
		}
		/// <summary>
		/// Same source member as the plain overrides handler, but with the helper that searches
		/// within ancestors.
		/// </summary>
		private void npGotoOverridesWithinAncestors_Apply(object sender, ApplyContentEventArgs ea) {
			IMemberElement SourceMember = GetMemberFromReference(ea.SelectedNodes, ea.CodeActive);
			DoNavigation(new JumpToOverridesWithinAncestorsNavHelper(SourceMember));
		}
		/// <summary>
		/// Builds a new helper from the same member the Apply handler would use and lets
		/// CheckAvailability write the result into ea.
		/// </summary>
		private void npGotoOverridesWithinAncestors_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			IMemberElement SourceMember = GetMemberFromReference(ea.SelectedNodes, ea.CodeActive);
			CheckAvailability(new JumpToOverridesWithinAncestorsNavHelper(SourceMember), ea);
		}
		/// <summary>
		/// The "as" cast gives null when the start element is not a method, for example when the
		/// caret is on a field; that null is still passed to the helper's constructor.
		/// </summary>
		private void npGoToOverloads_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			IMethodElement SourceMethod = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IMethodElement;
			CheckAvailability(new JumpToOverloadsNavHelper(SourceMethod), ea);
		}
		private void npGoToOverloads_Apply(object sender, ApplyContentEventArgs ea) {
			IMethodElement SourceMethod = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IMethodElement;
			DoNavigation(new JumpToOverloadsNavHelper(SourceMethod));
		}
		private void npGoToOverloadsWithinAncestors_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			IMethodElement SourceMethod = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IMethodElement;
			CheckAvailability(new JumpToOverloadsWithinAncestorsNavHelper(SourceMethod), ea);
		}
		private void npGoToOverloadsWithinAncestors_Apply(object sender, ApplyContentEventArgs ea) {
			IMethodElement SourceMethod = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IMethodElement;
			DoNavigation(new JumpToOverloadsWithinAncestorsNavHelper(SourceMethod));
		}
		/// <summary>
		/// Check and Apply both pass NavigateFirst, so availability is judged on the same target
		/// the jump will reach. If the two handlers were changed separately, the menu state and the
		/// actual jump could disagree.
		/// </summary>
		private void npGoToParent_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			IElement SourceElement = GetStartElement(ea.SelectedNodes, ea.CodeActive);
			CheckAvailability(new JumpToParentNavHelper(SourceElement), NavigationType.NavigateFirst, ea);
		}
		private void npGoToParent_Apply(object sender, ApplyContentEventArgs ea) {
			IElement SourceElement = GetStartElement(ea.SelectedNodes, ea.CodeActive);
			DoNavigation(new JumpToParentNavHelper(SourceElement), NavigationType.NavigateFirst);
		}
		/// <summary>
		/// Availability here uses the CheckAvailability overload without a navigation type, while
		/// the matching Apply jumps with NavigateFirst.
		/// </summary>
		private void npGoToVirtualAncestor_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			IMemberElement SourceMember = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IMemberElement;
			CheckAvailability(new JumpToVirtualMemberAncestorNavHelper(SourceMember), ea);
		}
		private void npGoToVirtualAncestor_Apply(object sender, ApplyContentEventArgs ea) {
			IMemberElement SourceMember = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IMemberElement;
			DoNavigation(new JumpToVirtualMemberAncestorNavHelper(SourceMember), NavigationType.NavigateFirst);
		}
		/// <summary>
		/// Same split as the virtual-ancestor pair: the check has no navigation type, and Apply
		/// navigates to the first target.
		/// </summary>
		private void npGoToAbstractMemberAncestor_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			IMemberElement SourceMember = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IMemberElement;
			CheckAvailability(new JumpToAbstractMemberAncestorNavHelper(SourceMember), ea);
		}
		private void npGoToAbstractMemberAncestor_Apply(object sender, ApplyContentEventArgs ea) {
			IMemberElement SourceMember = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IMemberElement;
			DoNavigation(new JumpToAbstractMemberAncestorNavHelper(SourceMember), NavigationType.NavigateFirst);
		}
		/// <summary>
		/// First and last enum element share one helper type built from the enum declaration; only
		/// the NavigationType differs between the two pairs.
		/// </summary>
		private void npGoToFirstEnumElement_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			IEnumerationElement Enum = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IEnumerationElement;
			CheckAvailability(new JumpToEnumElementsNavHelper(Enum), NavigationType.NavigateFirst, ea);
		}
		private void npGoToFirstEnumElement_Apply(object sender, ApplyContentEventArgs ea) {
			IEnumerationElement Enum = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IEnumerationElement;
			DoNavigation(new JumpToEnumElementsNavHelper(Enum), NavigationType.NavigateFirst);
		}
		private void npGotoLastEnumElement_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			IEnumerationElement Enum = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IEnumerationElement;
			CheckAvailability(new JumpToEnumElementsNavHelper(Enum), NavigationType.NavigateLast, ea);
		}
		private void npGotoLastEnumElement_Apply(object sender, ApplyContentEventArgs ea) {
			IEnumerationElement Enum = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IEnumerationElement;
			DoNavigation(new JumpToEnumElementsNavHelper(Enum), NavigationType.NavigateLast);
		}
		/// <summary>
		/// Without a NavigationType, both calls use the overloads that take only the helper, unlike
		/// the first and last member handlers below.
		/// </summary>
		private void npGotoMembers_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			ITypeElement Type = GetStartElement(ea.SelectedNodes, ea.CodeActive) as ITypeElement;
			CheckAvailability(new JumpToMembersNavHelper(Type), ea);
		}
		private void npGotoMembers_Apply(object sender, ApplyContentEventArgs ea) {
			ITypeElement Type = GetStartElement(ea.SelectedNodes, ea.CodeActive) as ITypeElement;
			DoNavigation(new JumpToMembersNavHelper(Type));
		}
		private void npGoToFirstMember_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			ITypeElement Type = GetStartElement(ea.SelectedNodes, ea.CodeActive) as ITypeElement;
			CheckAvailability(new JumpToMembersNavHelper(Type), NavigationType.NavigateFirst, ea);
		}
		private void npGoToFirstMember_Apply(object sender, ApplyContentEventArgs ea) {
			ITypeElement Type = GetStartElement(ea.SelectedNodes, ea.CodeActive) as ITypeElement;
			DoNavigation(new JumpToMembersNavHelper(Type), NavigationType.NavigateFirst);
		}
		private void npGotoLastMember_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			ITypeElement Type = GetStartElement(ea.SelectedNodes, ea.CodeActive) as ITypeElement;
			CheckAvailability(new JumpToMembersNavHelper(Type), NavigationType.NavigateLast, ea);
		}
		private void npGotoLastMember_Apply(object sender, ApplyContentEventArgs ea) {
			ITypeElement Type = GetStartElement(ea.SelectedNodes, ea.CodeActive) as ITypeElement;
			DoNavigation(new JumpToMembersNavHelper(Type), NavigationType.NavigateLast);
		}
		/// <summary>
		/// Same helper and enum source as the first and last handlers, but it uses the overloads
		/// without a navigation type.
		/// </summary>
		private void npGotoEnumElement_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			IEnumerationElement Enum = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IEnumerationElement;
			CheckAvailability(new JumpToEnumElementsNavHelper(Enum), ea);
		}
		private void npGotoEnumElement_Apply(object sender, ApplyContentEventArgs ea) {
			IEnumerationElement Enum = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IEnumerationElement;
			DoNavigation(new JumpToEnumElementsNavHelper(Enum));
		}
		/// <summary>
		/// Next and previous start from a single enum element (IEnumElement) rather than the enum
		/// declaration, so they use a different constructor of JumpToEnumElementsNavHelper. The
		/// cast gives null if the caret is not on an enum element.
		/// </summary>
		private void npGotoNextEnumElement_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			IEnumElement EnumElement = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IEnumElement;
			CheckAvailability(new JumpToEnumElementsNavHelper(EnumElement), NavigationType.NavigateNext, ea);
		}
		private void npGotoNextEnumElement_Apply(object sender, ApplyContentEventArgs ea) {
			IEnumElement EnumElement = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IEnumElement;
			DoNavigation(new JumpToEnumElementsNavHelper(EnumElement), NavigationType.NavigateNext);
		}
		/// <summary>
		/// Next and previous member start from the current member itself, while the first, last and
		/// list handlers start from the containing type.
		/// </summary>
		private void npGoToNextMember_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			IMemberElement Member = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IMemberElement;
			CheckAvailability(new JumpToMembersNavHelper(Member), NavigationType.NavigateNext, ea);
		}
		private void npGoToNextMember_Apply(object sender, ApplyContentEventArgs ea) {
			IMemberElement Member = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IMemberElement;
			DoNavigation(new JumpToMembersNavHelper(Member), NavigationType.NavigateNext);
		}
		private void npGotoPrevMember_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			IMemberElement Member = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IMemberElement;
			CheckAvailability(new JumpToMembersNavHelper(Member), NavigationType.NavigatePrev, ea);
		}
		private void npGotoPrevMember_Apply(object sender, ApplyContentEventArgs ea) {
			IMemberElement Member = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IMemberElement;
			DoNavigation(new JumpToMembersNavHelper(Member), NavigationType.NavigatePrev);
		}
		private void npGotoPrevEnumElement_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			IEnumElement EnumElement = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IEnumElement;
			CheckAvailability(new JumpToEnumElementsNavHelper(EnumElement), NavigationType.NavigatePrev, ea);
		}
		private void npGotoPrevEnumElement_Apply(object sender, ApplyContentEventArgs ea) {
			IEnumElement EnumElement = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IEnumElement;
			DoNavigation(new JumpToEnumElementsNavHelper(EnumElement), NavigationType.NavigatePrev);
		}
		private void npGotoStatements_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			//	This is done to prevent showing Lastest Navigations links
			ea.Available = false;
		}
		/// <summary>
		/// Apply still builds the statements helper from the member at the caret, even though the
		/// check above always reports the provider as unavailable.
		/// </summary>
		private void npGotoStatements_Apply(object sender, ApplyContentEventArgs ea) {
			IMemberElement Method = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IMemberElement;
			DoNavigation(new JumpToStatementsNavHelper(Method));
		}
		/// <summary>
		/// First and last statement start from the enclosing member, cast to IMemberElement, and
		/// use the same helper type as next and previous.
		/// </summary>
		private void npGoToFirstStatement_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			IMemberElement Method = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IMemberElement;
			CheckAvailability(new JumpToStatementsNavHelper(Method), NavigationType.NavigateFirst, ea);
		}
		private void npGoToFirstStatement_Apply(object sender, ApplyContentEventArgs ea) {
			IMemberElement Method = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IMemberElement;
			DoNavigation(new JumpToStatementsNavHelper(Method), NavigationType.NavigateFirst);
		}
		private void npGotoLastStatement_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			IMemberElement Method = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IMemberElement;
			CheckAvailability(new JumpToStatementsNavHelper(Method), NavigationType.NavigateLast, ea);
		}
		private void npGotoLastStatement_Apply(object sender, ApplyContentEventArgs ea) {
			IMemberElement Method = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IMemberElement;
			DoNavigation(new JumpToStatementsNavHelper(Method), NavigationType.NavigateLast);
		}
		/// <summary>
		/// Next and previous statement need the start element to be an IStatement; anything else is
		/// turned into null by the cast before reaching the helper.
		/// </summary>
		private void npGotoNextStatement_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			IStatement Statement = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IStatement;
			CheckAvailability(new JumpToStatementsNavHelper(Statement), NavigationType.NavigateNext, ea);
		}
		private void npGotoNextStatement_Apply(object sender, ApplyContentEventArgs ea) {
			IStatement Statement = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IStatement;
			DoNavigation(new JumpToStatementsNavHelper(Statement), NavigationType.NavigateNext);
		}
		private void npGotoPrevStatement_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			IStatement Statement = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IStatement;
			CheckAvailability(new JumpToStatementsNavHelper(Statement), NavigationType.NavigatePrev, ea);
		}
		private void npGotoPrevStatement_Apply(object sender, ApplyContentEventArgs ea) {
			IStatement Statement = GetStartElement(ea.SelectedNodes, ea.CodeActive) as IStatement;
			DoNavigation(new JumpToStatementsNavHelper(Statement), NavigationType.NavigatePrev);
		}
		/// <summary>
		/// Parent member and parent type take the start element uncast, so it is not filtered by
		/// kind here; choosing the parent is left to the helper, with NavigateFirst in both check
		/// and apply.
		/// </summary>
		private void npGotoParentMember_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			IElement StartElement = GetStartElement(ea.SelectedNodes, ea.CodeActive);
			CheckAvailability(new JumpToParentMemberNavHelper(StartElement), NavigationType.NavigateFirst, ea);
		}
		private void npGotoParentMember_Apply(object sender, ApplyContentEventArgs ea) {
			IElement StartElement = GetStartElement(ea.SelectedNodes, ea.CodeActive);
			DoNavigation(new JumpToParentMemberNavHelper(StartElement), NavigationType.NavigateFirst);
		}
		private void npGotoParentType_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			IElement StartElement = GetStartElement(ea.SelectedNodes, ea.CodeActive);
			CheckAvailability(new JumpToParentTypeNavHelper(StartElement), NavigationType.NavigateFirst, ea);
		}
		private void npGotoParentType_Apply(object sender, ApplyContentEventArgs ea) {
			IElement StartElement = GetStartElement(ea.SelectedNodes, ea.CodeActive);
			DoNavigation(new JumpToParentTypeNavHelper(StartElement), NavigationType.NavigateFirst);
		}
		#region Action handlers
		/// <summary>
		/// CanDoNavigationAction receives true for the forward direction and false for backward;
		/// when it refuses, the method returns before the hint is shown. ShowBigHint runs before
		/// DoNavigation, so the hint appears as the jump is made with the stored helper.
		/// </summary>
		private void actJumpNext_Execute(ExecuteEventArgs ea) {
			if (!CanDoNavigationAction(true))
				return;
			ShowBigHint();
			DoNavigation(LastStoredHelper, NavigationType.NavigateNext);
		}
		/// <summary>
		/// Mirror of actJumpNext: same stored helper, backward direction, and false passed to the
		/// guard.
		/// </summary>
		private void actJumpPrev_Execute(ExecuteEventArgs ea) {
			if (!CanDoNavigationAction(false))
				return;
			ShowBigHint();
			DoNavigation(LastStoredHelper, NavigationType.NavigatePrev);
		}
		#endregion
		#region SmartTagProvider handlers
		/// <summary>
		/// Every smart-tag popup from this provider gets the one shared
		/// NavigatePopupMenuColors.Instance object.
		/// </summary>
		private void stpNavigations_GetSmartTagItemColors(object sender, GetSmartTagItemColorsEventArgs ea) {
			ea.PopupMenuColors = NavigatePopupMenuColors.Instance;
		}
		/// <summary>
		/// A null or empty provider array returns early and leaves ea with no items, so no
		/// navigation entries appear.
		/// </summary>
		private void stpNavigations_GetSmartTagItems(object sender, GetSmartTagItemsEventArgs ea) {
			NavigationProviderBase[] ValidProviders = CodeRush.Navigation.AvailableProviders;
			if (ValidProviders == null || ValidProviders.Length == 0)
				return;
			// Null entries in the array are skipped one by one instead of stopping the loop, so
			// the remaining providers are still added.
			foreach (NavigationProviderBase item in ValidProviders) {
				if (item != null) {
					ISmartTagItem x = item;
                    // Each provider is tied to this smart-tag provider before being added. The
                    // same provider objects are reused on every call, so Provider is overwritten
                    // each time.
                    x.Provider = this.stpNavigations;
					ea.Add(x);
				}
			}
		}
		/// <summary>
		/// Whether the smart tag can show depends only on CodeRush.Navigation.CanShowSmartTag;
		/// sender and ea are not used.
		/// </summary>
		private bool stpNavigations_CheckSmartTagAvailability(object sender, EventArgs ea) {
			return CodeRush.Navigation.CanShowSmartTag;
		}
		#endregion
	}
}
