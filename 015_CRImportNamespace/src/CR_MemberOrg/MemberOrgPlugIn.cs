using System;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using System.Text;
using System.ComponentModel;
using DevExpress.CodeRush.Menus;

namespace CR_MemberOrg {
	/// <summary>
	/// Groups a type's members into one region per visibility, each with comment blocks by member
	/// kind, and inserts the result at the start of the type's body.
	/// </summary>
	public class MemberOrgPlugIn : StandardPlugIn {

		private DevExpress.CodeRush.Core.Action actOrganizeMembers;
		private System.ComponentModel.IContainer components;

		#region ctors
		public MemberOrgPlugIn() {
			InitializeComponent();
			// Build the table of filters.
			_Filters = new FilterCollection();
			// Order of AddMainVisibiltyGroup calls sets both the match order and the order of the
			// groups in the output.
			AddMainVisibiltyGroup(MemberVisibility.StaticPublic);
			AddMainVisibiltyGroup(MemberVisibility.Protected);
			AddMainVisibiltyGroup(MemberVisibility.Public);
			AddMainVisibiltyGroup(MemberVisibility.Friend);
			AddMainVisibiltyGroup(MemberVisibility.Private);
		}
		#endregion 

		#region Filter table building routines
		
		FilterCollection _Filters;

		void AddSubFilter(VisibilityFilter newFilter, LanguageElementType elementType) { 
			MemberTypeFilter memberFilter = new MemberTypeFilter(elementType);
			memberFilter.Wrapper = WrapperMode.Comment;
			newFilter.Add(memberFilter);
		} 

		/// <summary>
		/// Inside each visibility region the members come as methods, properties, events and then
		/// fields.
		/// </summary>
		void AddMainVisibiltyGroup(MemberVisibility visibility) { 
			VisibilityFilter visibilityFilter = new VisibilityFilter(visibility);
			visibilityFilter.Wrapper = WrapperMode.Region;
			AddSubFilter(visibilityFilter, LanguageElementType.Method);
			AddSubFilter(visibilityFilter, LanguageElementType.Property);
			AddSubFilter(visibilityFilter, LanguageElementType.Event);
			AddSubFilter(visibilityFilter, LanguageElementType.Field);
			_Filters.Add(visibilityFilter);
		}

		#endregion 

		#region PlugIn overrides
		/// <summary>
		/// Called once, during CodeRush Initialization
		/// </summary>
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}

		/// <summary>
		/// Called once, when plugin is unloading
		/// </summary>
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MemberOrgPlugIn));
			this.actOrganizeMembers = new DevExpress.CodeRush.Core.Action(components);
			((System.ComponentModel.ISupportInitialize)(this.actOrganizeMembers)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actOrganizeMembers
			// 
			this.actOrganizeMembers.ActionName = "Organize Members";
			this.actOrganizeMembers.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actOrganizeMembers.Description = "Organizes and sorts the members of the active type.";
			this.actOrganizeMembers.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actOrganizeMembers_Execute);
			this.actOrganizeMembers.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			((System.ComponentModel.ISupportInitialize)(this.actOrganizeMembers)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		//
		//  Decides whether to skip a member when filtering
		//
		bool ShouldSkipMember(Member member) {
			// In a list like "int a, b;" only the first variable goes through the filters, so the
			// whole declaration is handled once.
			if (null == member)
				return true;

			Variable variableMember = member as Variable;
			if(variableMember == null)
				return false;

			if (!(variableMember).IsInDeclarationList)
				return false;

			return !variableMember.IsStart;
		}

		//
		//  Run the current member through the list of filters and place it in a comment/region wrapper for grouping in output
		//
		public void Filter(TextDocument textDocument, Member member) {
			if(ShouldSkipMember(member))
				return;

			// Run the member through the filter process.
			foreach (Filter filter in _Filters) {
				// Each member goes to the first top-level filter that catches it; members that no
				// filter catches are left out.
				if (filter.Catches(textDocument, member)){
					break;
				}
			}
		}
	
		//
		// Lets the filters dispose of references to members they are holding onto.
		//
		void CleanUpFilters() {
			foreach (Filter filter in _Filters)
				filter.CleanUp();
		}

		//
		//  Main Plugin Code
		//
		private void actOrganizeMembers_Execute(ExecuteEventArgs ea) {
			try
			{
			//
			//  Activation and setup
			//
			TypeDeclaration type = CodeRush.Source.ActiveType as TypeDeclaration;
			if(type == null) 
				return;

			TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
			if (textDocument == null) 
				return;

			//
			//  Filter the members of the type
			//
			foreach (Member member in type.AllMembers) {
				Filter(textDocument, member);
			}

			//
			//  Generate the code
			//
			StringBuilder buffer = new StringBuilder();
			foreach (Filter filter in _Filters) {
				filter.GenerateCode(textDocument, buffer);
			}

			//
			//  Code insertion and cleanup
			//
			SourcePoint point =  type.BlockCodeRange.Start;
			// The block starts after the opening brace: with nothing after the brace on its line,
			// the groups start on the next line.
			string beforePoint, afterPoint;
			textDocument.GetSurroundingText(point, out beforePoint, out afterPoint);
			if (afterPoint.Trim().Length == 0)
				point = new SourcePoint(point.Line + 1, 1);
			// Moves the insert point to the start of the empty line it is on, if any, so the
			// generated text starts in column one.
			point = textDocument.GetStartEmptyLinePoint(point);
			textDocument.QueueInsert(point, buffer.ToString());
			textDocument.ApplyQueuedEdits("Organize Members");
			}
			finally {
				// Runs after errors and early returns too, so filters never keep members from an
				// earlier run.
				CleanUpFilters();
			}
		}
	}
}
