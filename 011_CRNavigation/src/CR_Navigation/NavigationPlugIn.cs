/*
 * Declares one part of the partial plug-in class: fields for a popup menu, a big-feedback element,
 * command actions, many navigation providers and a smart tag provider. The constructor calls
 * InitializeComponent and then BuildColorSettingGroup, in that order. When CodeRush calls
 * InitializePlugIn, base initialization runs and then the plug-in hands its smart tag provider to
 * the shared CodeRush navigation service. A navigation helper is kept in a field that other code
 * reads or replaces through a property.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using EnvDTE;

using DevExpress.CodeRush.Library;

using CR_Navigation.NavExt;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using Action = DevExpress.CodeRush.Core.Action;

namespace CR_Navigation {
	/// <summary>
	/// The main plug-in class.
	/// </summary>
	public partial class NavigationPlugIn : StandardPlugIn {
		private PopupMenu _PopupMenu;
		private BigFeedback bfCurrentActive;
		private Action actJumpPrev;
		/// <summary>
		/// Backs LastStoredHelper and is null until something assigns it.
		/// </summary>
		NavigationHelperBase _LastStoredHelper;



        #region Relative Paths

        /// <summary>
        /// Holds one NavigationProvider field for each navigation kind, while the Action fields in
        /// this region and above hold commands rather than providers.
        /// </summary>
        private NavigationProvider npGotoAncestor;
        private NavigationProvider npGoToDeclaration;
        private Action actNavigate;
        private NavigationProvider npGoToBaseTypes;
        private NavigationProvider npGoToDescendants;
        private NavigationProvider npGoToOverrides;
        private NavigationProvider npGoToExits;
        private NavigationProvider npGoToFirstChild;
        private NavigationProvider npGoToParent;
        private NavigationProvider npGoToBaseWithinAncestors;
        private NavigationProvider npGoToOverloads;
        private NavigationProvider npGoToOverloadsWithinAncestors;
        private NavigationProvider npGoToVirtualAncestor;
        private NavigationProvider npGoToImplementors;
        private NavigationProvider npGoToFirstEnumElement;

        private NavigationProvider npGotoLastEnumElement;
        private NavigationProvider npGotoMemebers;
        private NavigationProvider npGoToFirstMember;
        private NavigationProvider npGotoLastMember;
        private NavigationProvider npGotoEnumElement;
        private NavigationProvider npGotoNextEnumElement;
        private NavigationProvider npGoToNextMember;
        private NavigationProvider npGotoPrevMember;
        private NavigationProvider npGotoPrevEnumElement;
        private NavigationProvider npGotoStatements;
        private NavigationProvider npGoToFirstStatement;
        private NavigationProvider npGotoLastStatement;
        private NavigationProvider npGotoNextStatement;
        private NavigationProvider npGotoPrevStatement;
        private NavigationProvider npGotoParentMember;
        private NavigationProvider npGotoParentType;
        private Action actJumpNext;
        private SmartTagProvider stpNavigations;
        private NavigationProvider npGoToAbstractMemberAncestor;
        private NavigationProvider npJumpToImplementations;
        private NavigationProvider npGotoMvcView;
        private NavigationProvider npGotoAction;
        private NavigationProvider npGotoController;
        private NavigationProvider npGotoPartialView;
        private NavigationProvider npGotoEditorTemplate;
        private NavigationProvider npGotoRenderSection;
        private NavigationProvider npGotoRazorSection;
        private NavigationProvider npInstantiations;
        private Action actNavigateLast;
        private NavigationProvider npGotoOverridesWithinAncestors;
        /// <summary>
        /// Standard designer container field, separate from the provider fields listed above.
        /// </summary>
        private IContainer components;
        #endregion

		/// <summary>
		/// Plain pass-through to _LastStoredHelper with no validation or notification, so a caller
		/// may store null and readers must handle a null helper.
		/// </summary>
		public NavigationHelperBase LastStoredHelper
		{
			get
			{
				return _LastStoredHelper;
			}
			set
			{
				_LastStoredHelper = value;
			}
		}

        #region Constructor, Initialize & Finalize
        public NavigationPlugIn() {
			// Required to support the ZenmeRix Designer 
			InitializeComponent();
			// If you prefer, you can use the constructor or OnInitialize method for your initialization code. 
			BuildColorSettingGroup();
		}
		/// <summary>
		/// The "official" plug-in initialization method. This is the first method that 
		/// CodeRush will call after the CodeRush engine has completed initialization.
		/// </summary>
		public override void InitializePlugIn() {
			// Base initialization runs before the smart tag provider is published, so the
			// engine-side plug-in setup is complete first.
			base.InitializePlugIn();
            // Makes stpNavigations the provider that the global navigation service uses for
            // navigation smart tags.
            DevExpress.CodeRush.Core.CodeRush.Navigation.NavigationSmartTagProvider = stpNavigations;
		}
		/// <summary>
		/// The "official" plug-in termination method. This is the last method that 
		/// CodeRush will call prior to unloading your plug-in. At this point, the
		/// plug-in has already been deactivated.
		/// </summary>
		public override void FinalizePlugIn() {
			// Only base finalization runs here, and this part of the class does no cleanup of its
			// own.
			base.FinalizePlugIn();
		}
        #endregion

        #region Variables
        /// <summary>
        /// These folder names match the ASP.NET MVC view folder conventions, where DisplayTemplates
        /// and EditorTemplates folders can sit under a Shared folder.
        /// </summary>
        const string STR_DisplayTemlates = "DisplayTemplates";
        const string STR_EditorTemplates = "EditorTemplates";
        const string STR_Shared = "Shared";
        #endregion

    }
}
