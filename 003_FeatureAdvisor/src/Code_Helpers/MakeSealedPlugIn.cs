/*
 * Offers a CodeRush code provider that marks a class sealed, or NotInheritable in Visual Basic,
 * and demotes its protected members to private. GetActiveClass finds the class from its own
 * declaration or from one of its constructors. CheckAvailability offers the provider only for a
 * plain class with no descendants and no virtual members, and only when the caret or selection is
 * on its declaration. Apply and PreparePreview compute the same insertion point and the same
 * protected visibility ranges, so the preview mirrors the edits that Apply makes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Constants;

namespace Code_Helpers
{
    public class MakeSealedPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Hint texts that SetHintText picks depending on whether the active language is a Basic
        /// language.
        /// </summary>
        private const string DescriptionCS = "Marks the class as 'sealed'.";
        private const string DescriptionVB = "Marks the class as 'NotInheritable'.";
        private System.ComponentModel.IContainer components;
        private CodeProvider cpMakeSealed;

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        void cpMakeSealed_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            SourceRange nameRange, range;
            var activeClass = GetActiveClass(ea.Element, out nameRange, out range);
            if (activeClass == null) return;
            // The element type must be exactly Class. Sealed, static and abstract classes cannot
            // take the modifier, so the next line skips them.
            if (activeClass.ElementType != LanguageElementType.Class) return;
            if (activeClass.IsSealed || activeClass.IsStatic || activeClass.IsAbstract ) return;

            if (ea.SelectionExists)
            {
                // A selection must equal the name range exactly, and for a constructor that is the
                // constructor's name, not the class's.
                if (ea.SelectionRange != nameRange) return;
            }
            else
            {
                // Without a selection, the caret must lie between the start of the declaration and
                // the end of its name: anywhere in "public class Foo" qualifies, but the class
                // body does not.
                SourceRange seek = new SourceRange(range.Start, nameRange.End);
                if (!seek.Contains(ea.Caret)) return;
            }

            // A language that returns no sealed keyword gets no provider, so Apply never inserts
            // an empty keyword.
            if (String.IsNullOrEmpty(CodeRush.Language.GetSealedKeyword())) return;

            var descendants = activeClass.GetDescendants();
            // Any known descendant disables the provider, because sealing the class would leave
            // those subclasses without a base they can derive from.
            if (descendants != null && descendants.Length > 0) return;

            if (HasVirtualMembers(activeClass)) return;

            SetHintText(ea);
            ea.Available = true;
        }

        private void SetHintText(CheckContentAvailabilityEventArgs ea)
        {
            string language = ea.ActiveLanguage;

            if (CodeRush.Language.IsBasicLanguage(language))
                ea.HintText = DescriptionVB;
            else
                ea.HintText = DescriptionCS;
        }

        /// <summary>
        /// Returns true as soon as one entry of AllMembers implements IMemberElement and reports
        /// IsVirtual. Entries without that interface are skipped, and a null class gives false; any
        /// virtual member blocks the provider.
        /// </summary>
        private bool HasVirtualMembers(Class classDeclaration)
        {
            if (classDeclaration == null) return false;
            foreach (var item in classDeclaration.AllMembers)
            {
                IMemberElement element = item as IMemberElement;
                if (element != null && element.IsVirtual) return true;
            }
            return false;
        }

        private Class GetActiveClass(LanguageElement element)
        {
            SourceRange nameRange, range;
            return GetActiveClass(element, out nameRange, out range);
        }
        /// <summary>
        /// For a constructor, the out ranges are the constructor's own name and range, and the
        /// result is its parent type cast to Class. Any other element, ordinary methods included,
        /// yields null with both ranges empty.
        /// </summary>
        private Class GetActiveClass(LanguageElement element, out SourceRange nameRange, out SourceRange range)
        {
            nameRange = SourceRange.Empty;
            range = SourceRange.Empty;
            var classDeclaration = element as Class;
            if (classDeclaration == null)
            {
                Method method = element as Method;
                if (method != null)
                {
                    if (method.IsConstructor)
                    {
                        nameRange = method.NameRange;
                        range = method.Range;
                        return method.GetParentTypeDeclaration() as Class;
                    }
                }
            }
            else
            {
                nameRange = classDeclaration.NameRange;
                range = classDeclaration.Range;
                return classDeclaration;
            }

            return null;
        }

        void cpMakeSealed_Apply(object sender, ApplyContentEventArgs ea)
		{
			string sealedKeyword = CodeRush.Language.GetSealedKeyword();
			var activeClass = GetActiveClass(ea.Element);
            // GetInsertionPoint rewrites sealedKeyword by ref, adding the caret marker and the
            // space that the chosen position needs.
            SourcePoint insertionPoint = GetInsertionPoint( activeClass, ref sealedKeyword );
			var ranges = GetProtectedMembersVisibilityRanges( activeClass );
			string visibility;
			CodeRush.Language.GetVisibility( MemberVisibility.Private, out visibility );
			// The member visibility ranges were gathered before any edit; they lie in the class
			// body, after the insertion point on the declaration, and are replaced before the
			// keyword is inserted.
			foreach ( SourceRange range in ranges )
				ea.TextDocument.SetText( range, visibility );
			CodeRush.TextExpansions.Insert( ea.TextDocument, insertionPoint, sealedKeyword, false, false );
		}

        private SourceRangeCollection GetProtectedMembersVisibilityRanges( Class activeClass )
        {
            SourceRangeCollection result = new SourceRangeCollection();
            foreach (Member member in activeClass.AllMembers)
            {
                // Overrides keep their visibility, since C# requires an override to match the
                // accessibility of the member it overrides.
                if (member.IsOverride) continue;
                if (member.Visibility == MemberVisibility.Protected || member.Visibility == MemberVisibility.ProtectedInternal)
                    result.Add(member.VisibilityRange);
            }
            return result;
        }

		private SourcePoint GetInsertionPoint( Class activeClass, ref string sealedKeyword )
		{
			if ( activeClass == null )
				return SourcePoint.Empty;

            SourceRange visibilityRange = activeClass.VisibilityRange;
            // With no visibility keyword, the keyword goes at the start of the declaration,
            // followed by a space: "class Foo" becomes "sealed class Foo". Otherwise it goes after
            // the visibility keyword with a leading space: "public class Foo" becomes "public
            // sealed class Foo". In both cases the caret marker sits just before the keyword.
            if (visibilityRange.IsEmpty || visibilityRange.IsPoint)
            {
                sealedKeyword = TextCommands.Caret + sealedKeyword + " ";
                return activeClass.Range.Start;
            }
            sealedKeyword = " " + TextCommands.Caret + sealedKeyword;
            return visibilityRange.End;
		}


        void cpMakeSealed_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
			string sealedKeyword = CodeRush.Language.GetSealedKeyword();
			var activeClass = GetActiveClass(ea.Element);
			var insertionPoint = GetInsertionPoint( activeClass, ref sealedKeyword );
            // The caret marker and padding spaces are stripped, so the preview draws only the bare
            // keyword at the insertion point.
            CodeRush.StrUtil.RemoveTagsForPreview(ref sealedKeyword);
            sealedKeyword = sealedKeyword.Replace(" ", string.Empty);
            ea.AddCodePreview(insertionPoint, sealedKeyword);
			var ranges = GetProtectedMembersVisibilityRanges( activeClass );
			string visibility;
			CodeRush.Language.GetVisibility( MemberVisibility.Private, out visibility );
			foreach ( SourceRange range in ranges )
				if ( ea.TextView.LineOffsetIsVisible( range.Start ) || ea.TextView.LineOffsetIsVisible( range.End ) )
				{
					ea.AddStrikethrough( range );
					ea.AddCodePreview( range.Start, visibility );
				}
        }

        public MakeSealedPlugIn()
        {
            InitializeComponent();
            // Set after InitializeComponent, which assigns null to CodeIssueMessage and would
            // otherwise overwrite this value.
            cpMakeSealed.CodeIssueMessage = "Virtual call in constructor";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cpMakeSealed = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cpMakeSealed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cpMakeSealed
            // 
            this.cpMakeSealed.ActionHintText = "";
            this.cpMakeSealed.ApplicationSphere.CodeMoving = false;
            this.cpMakeSealed.ApplicationSphere.CodeSimplification = false;
            this.cpMakeSealed.ApplicationSphere.MemberSignature = false;
            this.cpMakeSealed.AutoActivate = true;
            this.cpMakeSealed.AutoUndo = true;
            this.cpMakeSealed.CodeIssueMessage = null;
            this.cpMakeSealed.Description = "Marks the class as 'sealed' (C#) or NotInheritable (VB).";
            this.cpMakeSealed.Image = null;
            this.cpMakeSealed.NeedsSelection = false;
            this.cpMakeSealed.ParentMenu = null;
            this.cpMakeSealed.ProviderName = "Seal Class";
            this.cpMakeSealed.Register = true;
            this.cpMakeSealed.RequiresSubMenuChoice = false;
            this.cpMakeSealed.SupportsAsyncMode = true;
            this.cpMakeSealed.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpMakeSealed_CheckAvailability);
            this.cpMakeSealed.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpMakeSealed_Apply);
            this.cpMakeSealed.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpMakeSealed_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.cpMakeSealed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
    }
}
