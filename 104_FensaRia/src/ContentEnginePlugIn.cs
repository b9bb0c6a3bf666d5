/*
 * Plug-in that registers itself with the host as the content engine on load, unregisters on
 * unload, and answers whether a named content provider is available for a code element. A provider
 * name is mapped to a new availability helper, and that helper's IsAvailable override makes the
 * decision. When issue checking is requested, a caret inside one of the provider's code issues
 * makes the provider available without consulting any helper. It also creates code preview windows
 * on request.
 */
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.UserControls;
using System.ComponentModel;

namespace FensaRia {
	public class ContentEnginePlugIn : StandardPlugIn, IContentService {
		/// <summary>
		/// Registration runs after base initialization and only when the host interface object
		/// exists.
		/// </summary>
		public override void InitializePlugIn() {
			base.InitializePlugIn();
			if(DevExpress.CodeRush.Core.CodeRush.Interfaces != null)
				DevExpress.CodeRush.Core.CodeRush.Interfaces.RegisterContentEngine(this);
		}
		/// <summary>
		/// Unregisters before base finalization, the reverse of the order in InitializePlugIn.
		/// </summary>
		public override void FinalizePlugIn() {
			if(DevExpress.CodeRush.Core.CodeRush.Interfaces != null)
				DevExpress.CodeRush.Core.CodeRush.Interfaces.UnregisterContentEngine();
			base.FinalizePlugIn();
		}
		/// <summary>
		/// Maps both names of each provider, its command title and its code issue message, to the
		/// same helper type; "Unused member" has only the issue message. A new helper is created on
		/// every call, so no state carries over between checks. Unknown names return null, which
		/// IsAvailable treats as unavailable.
		/// </summary>
		ContentAvailabilityHelperBase GetAvailabilityHelper(string providerName) {
			switch(providerName) {
				case "Compress to Null Coalescing Operation":
				case "Null coalescing operation can be used":
					return new CompressToNullCoalescingOperationHelper();
				case "Compress to Ternary Expression":
				case "Ternary expression can be used":
					return new CompressToTernaryExpression();
				case "Conditional to Case":
				case "Case statement can be used":
					return new ConditionalToCaseHelper();
				case "Convert to Auto-implemented Property":
				case "Property can be auto-implemented":
					return new ConvertToAutoImplementedPropertyHelper();
				case "Convert to Constant":
				case "Declaration can be a constant":
					return new ConvertToConstantHelper();
				case "Convert to Initializer":
				case "Initializer can be used":
					return new ConvertToInitializerHelper();
				case "Compress to Lambda Expression":
				case "Delegate can be replaced with lambda expression":
					return new ConvertToLambdaExpressionHelper();
				case "Initialize Conditionally":
				case "Can initialize conditionally":
					return new InitializeConditionallyHelper();
				case "Introduce ForEach Action":
				case "ForEach Action can be called":
					return new IntroduceForEachActionHelper();
				case "Make Implicit":
				case "Implicit variable can be used":
					return new MakeImplicitHelper();
				case "Make Member Static":
				case "Member can be static":
					return new MakeMemberStaticHelper();
				case "Make Read-only":
				case "Field can be read-only":
					return new MakeReadOnlyHelper();
				case "Move Initialization to Declaration":
				case "Can combine initialization with declaration":
					return new MoveInitializationToDeclarationHelper();
				case "Move Type to File":
				case "Type can be moved to separate file":
					return new MoveTypeToFileHelper();
				case "Remove Event Handler":
				case "Empty event handler":
					return new RemoveEventHandlerHelper();
				case "Remove Private Setter":
				case "Redundant private setter":
					return new RemovePrivateSetterHelper();
				case "Remove Redundant Assignment":
				case "Redundant field initialization":
					return new RemoveRedundantAssignmentHelper();
				case "Remove Redundant Base Qualifier":
				case "Redundant base qualifier":
					return new RemoveRedundantBaseQualifierHelper();
				case "Remove Redundant Call":
				case "Redundant base constructor call":
					return new RemoveRedundantBaseConstructorCallHelper();
				case "Remove Redundant Constructor":
				case "Redundant constructor":
					return new RemoveRedundantConstructorHelper();
				case "Unused member":
					return new RemoveUnusedMemberHelper();
				case "Remove Redundant Delegate Creation":
				case "Redundant delegate creation":
					return new RemoveRedundantDelegateCreationHelper();
				case "Remove Redundant Destructor":
				case "Redundant destructor":
					return new RemoveRedundantDestructorHelper();
				case "Remove Redundant String.Format":
				case "Redundant String.Format call":
					return new RemoveRedundantStringFormatHelper();
				case "Remove Redundant This Qualifier":
				case "Redundant this qualifier":
					return new RemoveRedundantThisQualifierHelper();
				case "Remove Redundant ToString Call":
				case "Redundant ToString() call":
					return new RemoveRedundantToStringCallHelper();
				case "Remove Redundant Type Specification":
				case "Lambda parameter has redundant type specification":
					return new RemoveRedundantTypeSpecificationHelper();
				case "Remove Setter":
				case "Unused setter":
					return new RemoveSetterHelper();
				case "Rename Type to Match File":
				case "Type name does not correspond to file name":
					return new RenameTypeToMatchFileHelper();
				case "Replace Nested Conditional":
				case "Nested code can be flattened":
					return new ReplaceNestedConditional();
				case "Use Environment.NewLine":
				case "Environment.NewLine can be used":
					return new UseEnvironmentNewLineHelper();
				case "Use String.Compare":
				case "String.Compare can be used":
					return new UseStringCompareHelper();
				case "Use String.Format":
				case "String.Format can be used":
					return new UseStringFormatHelper();
				default:
					return null;
			}
		}
		/// <summary>
		/// Passes a null resolve result, so the helper resolves elements on its own.
		/// </summary>
		public bool IsAvailable(string providerName, IElement element, bool checkIssues) {
			return IsAvailable(providerName, null, element, checkIssues);
		}
		public bool IsAvailable(string providerName, ScopeResolveResult resolveResult, IElement element, bool checkIssues) {
			// The issue check runs first and can return true even for a name that has no helper.
			if(checkIssues && InsideCorrespondingCodeIssue(providerName))
				return true;
			ContentAvailabilityHelperBase helper = GetAvailabilityHelper(providerName);
			if(helper == null)
				return false;
			return helper.IsAvailable(resolveResult, element);
		}
		/// <summary>
		/// Looks up the provider by name and reports whether the caret is inside its own issue
		/// message or inside any issue it solves. A provider that is not found returns false, and
		/// an empty message or a null solved list skips only its own part of the test.
		/// </summary>
		bool InsideCorrespondingCodeIssue(string providerName) {
			ContentProvider provider = DevExpress.CodeRush.Core.CodeRush.Content.Get(providerName);
			if(provider == null)
				return false;
			string issue = provider.CodeIssueMessage;
			if(!string.IsNullOrEmpty(issue))
				if(DevExpress.CodeRush.Core.CodeRush.Issues.CaretInside(issue))
					return true;
			System.Collections.Generic.List<string> solvedIssues = provider.SolvedIssues;
			if(solvedIssues != null)
				foreach(string solvedIssue in solvedIssues)
					if(DevExpress.CodeRush.Core.CodeRush.Issues.CaretInside(solvedIssue))
						return true;
			return false;
		}
		/// <summary>
		/// textView is cast with as, so an object that is not a TextView reaches the window as
		/// null.
		/// </summary>
		public ICodePreviewWindowBase GetCodePreviewWindowInstance(object textView, SourcePoint point, bool moveByHalfLineUp, bool drawBottom) {
			return new CodePreviewWindow(textView as TextView, point, moveByHalfLineUp, drawBottom);
		}
#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The designer-support constructor builds the components container through
		/// InitializeComponent.
		/// </summary>
		public ContentEnginePlugIn() {
			//
			// This call is required for Component Designer support.
			//
			InitializeComponent();
		}

		/// <summary>
		/// Skips InitializeComponent, so components stays null; Dispose checks for null and then
		/// disposes only the base.
		/// </summary>
		public ContentEnginePlugIn(int tmp)
		{
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing && components != null) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

#endregion
	}
}
