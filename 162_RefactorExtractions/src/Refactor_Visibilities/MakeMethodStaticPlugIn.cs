/*
 * Registers a CodeRush refactoring that adds the static keyword (Shared in Visual Basic) to a
 * member and rewrites the references it finds so they are qualified by a type name instead of an
 * instance expression. The availability handler clears the per-run state and offers the
 * refactoring only when the caret or selection sits on the member's name, start word or type. On
 * apply, references are searched across the solution, and each qualifier becomes a FileChange that
 * replaces it with type text. Local variables that exist only to make those calls are queued for
 * removal, the keyword is inserted, and the queued changes are applied in one batch. All of this
 * runs inside one multi-file compound action and one linked-identifier group, while the preview
 * handler shows only the keyword insertion.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using System.Collections;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.CodeRush.Core.Replacement;
using DocumentElement = DevExpress.CodeRush.StructuralParser.LanguageElement;

namespace Refactor_Visibilities {
	public partial class MakeMethodStaticPlugIn : StandardPlugIn {
		/// <summary>
		/// Provider component created in InitializeComponent; its three event handlers drive the
		/// refactoring, and its DisplayName also names the compound action opened in
		/// ApplyRefactoring.
		/// </summary>
		private DevExpress.Refactor.Core.RefactoringProvider rpMakeStatic;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Pending edits for one apply run; set to null on every availability check and recreated
		/// by SetupChangesCollection, so it is only meaningful between those two calls.
		/// </summary>
		private FileChangeCollection _ChangeCollection;
		/// <summary>
		/// Local declarations already queued for deletion, so a variable used by several rewritten
		/// calls is cut only once.
		/// </summary>
		private ArrayList _RemovedDeclarations;
		
		/// <summary>
		/// InitializeComponent must run first because LoadUserInterfaceText writes to rpMakeStatic,
		/// which that method creates.
		/// </summary>
		public MakeMethodStaticPlugIn() {
			InitializeComponent();
			LoadUserInterfaceText();
		}
		/// <summary>
		/// Chooses the Visual Basic description and hint text when the active language is Basic;
		/// the two SolvedIssues entries tie the provider to both wordings of the code issue.
		/// </summary>
		public void LoadUserInterfaceText() {
			if (CodeRush.Language.IsBasic) {
				this.rpMakeStatic.DisplayName = UI.MakeMemberStatic.Name;
				this.rpMakeStatic.Description = UI.MakeMemberStatic.DescriptionVB;
				this.rpMakeStatic.ActionHintText = UI.MakeMemberStatic.ActionHintTextVB;
			} else {
				this.rpMakeStatic.DisplayName = UI.MakeMemberStatic.Name;
				this.rpMakeStatic.Description = UI.MakeMemberStatic.Description;
				this.rpMakeStatic.ActionHintText = UI.MakeMemberStatic.ActionHintText;
			}
			this.rpMakeStatic.SolvedIssues.Add("Member can be static");
			this.rpMakeStatic.SolvedIssues.Add("Member can be shared");
		}
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MakeMethodStaticPlugIn));
			this.rpMakeStatic = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpMakeStatic)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpMakeStatic
			// 
			this.rpMakeStatic.ActionHintText = "$Make Method Static";
			this.rpMakeStatic.AutoActivate = true;
			this.rpMakeStatic.AutoUndo = false;
			this.rpMakeStatic.CodeIssueMessage = null;
			this.rpMakeStatic.Description = "$Makes method static and replaces all references accordingly.";
			this.rpMakeStatic.NeedsSelection = false;
			this.rpMakeStatic.ProviderName = "Make Member Static";
			this.rpMakeStatic.Register = true;
			this.rpMakeStatic.SupportsAsyncMode = false;
			this.rpMakeStatic.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMakeStatic_CheckAvailability);
			this.rpMakeStatic.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMakeStatic_Apply);
			this.rpMakeStatic.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpMakeStatic_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.rpMakeStatic)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}		
		#endregion
		/// <summary>
		/// With a real selection, only an exact selection of the member name qualifies; otherwise
		/// the caret must be inside the name, the start word or the type range, so a caret on "int"
		/// in "int Foo()" is accepted.
		/// </summary>
		private bool IsValidSelection(DevExpress.CodeRush.StructuralParser.Member member, SourceRange selectionRange, SourcePoint caret) {
			if (member == null)
				return false;
			// An empty or single-point selection is treated as a plain caret position.
			if (!selectionRange.IsEmpty && !selectionRange.IsPoint) {
				return (member.NameRange == selectionRange);
			}

			SourceRange memberNameRange = member.NameRange;
			if (memberNameRange.Contains(caret))
				return true;

			SourceRange memberStartWordRange = CodeRush.Source.GetStartWordRange(member);
			if (memberStartWordRange.Contains(caret))
				return true;

			if (member.TypeRange.Contains(caret))
				return true;
			return false;
		}
		/// <summary>
		/// Also overwrites the provider's DisplayName, which ApplyRefactoring later uses as the
		/// compound action's name, so that name follows the language wording.
		/// </summary>
		private void SetupDisplayMenu(CheckAvailabilityEventArgs ea) {
			if (CodeRush.Language.IsBasic) {
				ea.MenuCaption = UI.MakeMemberStatic.NameVB;
				ea.HintCaption = UI.MakeMemberStatic.NameVB;
				this.rpMakeStatic.DisplayName = UI.MakeMemberStatic.NameVB;
			}
			else {
				ea.MenuCaption = UI.MakeMemberStatic.Name;
				ea.HintCaption = UI.MakeMemberStatic.Name;
				this.rpMakeStatic.DisplayName = UI.MakeMemberStatic.Name;
			}
		}
		/// <summary>
		/// Returns None for null arguments, no active member, or a caret off the member; otherwise
		/// CodeRush.Content.IsAvailable decides.
		/// </summary>
		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
			if (ea == null)
				return RefactoringAvailability.None;
			Member activeMember = GetActiveMember(ea.Element);
			if (activeMember == null)
				return RefactoringAvailability.None;
			if (!IsValidSelection(activeMember, ea.SelectionRange, ea.Caret))
				return RefactoringAvailability.None;
			if (CodeRush.Content.IsAvailable(rpMakeStatic, activeMember)) {
				// A variable in a list such as "int a, b;" is rejected, because one keyword
				// inserted before the declaration would apply to every variable in the list.
				if ((activeMember is Variable) && (activeMember as Variable).IsInDeclarationList)
					return RefactoringAvailability.None;
				SetupDisplayMenu(ea);
				return RefactoringAvailability.MenuAndHint;
			}
			return RefactoringAvailability.None;
		}
		/// <summary>
		/// Generates source text for the type reference's element type and strips the trailing line
		/// terminator so the text can be spliced inline; null input or a non-element result gives
		/// an empty string.
		/// </summary>
		private string GetElementCode(TypeReferenceExpression element) {
			if (element == null) return string.Empty;
			LanguageElement languageElement = element.GetElementType() as LanguageElement;
			if (languageElement == null) return string.Empty;
			string result = CodeRush.Language.GenerateElement(languageElement);
			return CodeRush.StrUtil.RemoveLastLineTerminator(result);
		}
		private string GetStaticKeyword() {
			if (CodeRush.Language.IsBasic)
				return "Shared";
			return "static";
		}
		/// <summary>
		/// Returns the insertion point and pads the keyword on the side facing existing code:
		/// "public void Foo()" gets " static" after "public", giving "public static void Foo()",
		/// while "void Foo()" gets "static " at the member start. C++ always inserts at the member
		/// start.
		/// </summary>
		private SourcePoint GetStaticKeywordPos(Member member, ref string staticKeyword) {
			if (member == null) return SourcePoint.Empty;
			if (CodeRush.Language.IsCPlusPlus) {
				staticKeyword += " ";
				return member.Range.Start;
			}
			SourceRange memberVisibilityRange = member.VisibilityRange;
			if (!memberVisibilityRange.IsEmpty) {
				staticKeyword = " " + staticKeyword;
				return memberVisibilityRange.End;
			}
			else {
				staticKeyword += " ";
				return member.Range.Start;
			}
		}
		/// <summary>
		/// Opens the reference's file buffer if needed and links the reference's first name range
		/// to the method name.
		/// </summary>
		private void AddLinkedIdentifier(LanguageElement reference, string methodName) {
			if ((reference == null) || CodeRush.StrUtil.IsNullOrEmpty(methodName)) return;
			ITextBuffer textBuffer = GetTextBuffer(reference);
			SourceRange referenceRange = GetNameRange(reference);
			CodeRush.LinkedIdentifiers.AddMultiLink(textBuffer, referenceRange, methodName);
		}
		/// <summary>
		/// Returns null when any argument or the file node is missing; when GetTypeReference yields
		/// empty text, the parent type's bare name is used instead.
		/// </summary>
		private FileChange GetFileChange(Member member, LanguageElement reference, Expression qualifier) {
			if ((member == null) || (reference == null) || (qualifier == null)) return null;
			SourceFile file = reference.FileNode;
			if (file == null) return null;
			string typeReference = GetTypeReference(member, reference, qualifier);
			if (CodeRush.StrUtil.IsNullOrEmpty(typeReference)) {
				ITypeElement parentType = member.ParentType;
				if (parentType != null)
					typeReference = parentType.Name;
			}
			SourceRange qualifierRange = GetQualifierRange(qualifier, reference, ref typeReference);
			return new FileChange(file.Name, qualifierRange, typeReference);
		}
		private SourceRange GetNameRange(LanguageElement reference) {
			return reference.FirstNameRange;
		}
		/// <summary>
		/// If the qualifier is itself a method reference, steps out exactly one level to that
		/// reference's own qualifier.
		/// </summary>
		private Expression GetQualifier(LanguageElement reference) {
			if (!(reference is IHasQualifier)) return null;
			Expression qualifier = ((IHasQualifier)reference).Qualifier;
			if (qualifier == null) return null;
			if (qualifier is IMethodReferenceExpression)
				qualifier = ((IHasQualifier)qualifier).Qualifier;
			return qualifier;
		}
		/// <summary>
		/// In C++ the range is stretched from the qualifier's end to the start of the reference
		/// name so the access operator between them is replaced too, and TypeAccessOperator is
		/// appended to the type text; a qualifier ending at offset 5 with the name at offset 7
		/// gives difference 2 and a new end at offset 7.
		/// </summary>
		private SourceRange GetQualifierRange(Expression qualifier, LanguageElement reference, ref string typeReference) {
			if ((qualifier == null) || (reference == null)) return SourceRange.Empty;
			SourceRange qualifierRange = qualifier.Range;
			if (CodeRush.Language.IsCPlusPlus) {
				SourceRange referenceRange = ((DocumentElement)reference).NameRange;
				int difference = referenceRange.Start.Offset - qualifier.Range.End.Offset;
				qualifierRange = new SourceRange(qualifierRange.Start, new SourcePoint(qualifierRange.End.Line, qualifierRange.End.Offset + difference));
				typeReference += CodeRush.Language.TypeAccessOperator;
			}
			return qualifierRange;
		}
		private ITextBuffer GetTextBuffer(LanguageElement element) {
			if (element == null) return null;
			SourceFile file = element.FileNode;
			if (file == null) return null;
			string fileName = file.Name;
			ITextBuffer textBuffer = CodeRush.TextBuffers[fileName];
			if (textBuffer == null)
				textBuffer = CodeRush.TextBuffers.Open(fileName);
			return textBuffer;
		}
		/// <summary>
		/// A new-expression qualifier yields the created type. A reference to a variable yields its
		/// declared type, resolved and simplified for the file when resolution succeeds and raw
		/// otherwise. A reference to anything else yields empty, and any other qualifier yields the
		/// containing type's name without its namespace.
		/// </summary>
		private string GetTypeReference(Member member, LanguageElement reference, Expression qualifier) {
			if (qualifier is ObjectCreationExpression)
				return GetElementCode(((ObjectCreationExpression)qualifier).ObjectType);
			if (qualifier is ElementReferenceExpression) {
				IElement declaration = qualifier.GetDeclaration();
				if (declaration != null) {
					LanguageElement element = declaration.ToLanguageElement();
					if ((element == null) || !(element is BaseVariable))
						return string.Empty;
					// A local that is not a parameter or detail node, and whose references are all
					// replaceable calls, is queued for cutting once, since the rewritten calls no
					// longer read it.
					if (!(element is Param) && !element.IsDetailNode && ((BaseVariable)element).IsLocal && ReplacableReferences(element, reference, member.Name) && !_RemovedDeclarations.Contains(element)) {
						_RemovedDeclarations.Add(element);
						_ChangeCollection.Add(new FileChange(reference.FileNode.Name, element.GetCutRange(), string.Empty));
					}
					TypeReferenceExpression typeReferenceExpression = ((Member)((BaseVariable)element)).MemberTypeReference;
					if (typeReferenceExpression != null) {
						TypeReferenceExpression typeRefExpression = typeReferenceExpression.GetElementType() as TypeReferenceExpression;
						if (typeRefExpression != null) {
							ITypeElement refTypeElement = typeRefExpression.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
							if (refTypeElement != null) {
								// The resolved type is rebuilt as a fresh reference and parented
								// to the variable before SimplifyTypeReference shortens it against
								// the reference's file.
								TypeReferenceExpression typeRefCopy = SourceModelUtils.CreateTypeReference(refTypeElement);
								typeRefCopy.SetParent(element);
								return GetElementCode(SourceModelUtils.SimplifyTypeReference(reference.FileNode, typeRefCopy));
							}
						}
					}
					return GetElementCode(typeReferenceExpression);
				}
				return string.Empty;
			}
			TypeDeclaration typeDeclaration = member.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
			if (typeDeclaration == null) return string.Empty;
			return CodeRush.Source.StripNamespace(typeDeclaration.FullName);
		}
		/// <summary>
		/// True when the declaration has exactly one reference, or when every reference's parent is
		/// a call or method reference named methodName with the same argument count as the
		/// reference being rewritten. For "var x = new A(); x.Foo(1); x.Foo(2);" both uses are Foo
		/// calls with one argument, so the result is true; any other use returns false and keeps
		/// the declaration.
		/// </summary>
		private bool ReplacableReferences(LanguageElement declaration, LanguageElement reference, string methodName) {
			if ((declaration == null) || (reference == null)|| (methodName == null))
				return false;
			IElementCollection references = declaration.FindAllReferences();
			if (references == null)
				return false;
			if (references.Count == 1)
				return true;
			foreach (IElement element in references) {
				IElement parentElement = element.Parent;
				if (!(parentElement is IMethodCallStatement) && !(parentElement is IMethodCallExpression) && !(parentElement is IMethodReferenceExpression))
					return false;
				if (parentElement.Name != methodName)
					return false;
				IElement parentLanguageElement = parentElement.ToLanguageElement();
				// For a method reference, the arguments belong to its enclosing call, so the count
				// is taken from the parent.
				if ((parentElement is IMethodReferenceExpression) && (parentElement.Parent != null))
					parentLanguageElement = parentElement.Parent.ToLanguageElement();
				if ((parentLanguageElement is IHasArguments) && (reference is IHasArguments) && (((IHasArguments)parentLanguageElement).ArgumentsCount != ((IHasArguments)reference).ArgumentsCount))
					return false;
			}
			return true;
		}
		/// <summary>
		/// Applies every queued qualifier replacement and declaration cut in one call; the returned
		/// ranges only gate the linked-identifier setup.
		/// </summary>
		private FileSourceRangeCollection ReplaceReferences() {
			return CodeRush.File.ApplyChanges(_ChangeCollection, false);
		}
		/// <summary>
		/// With no references, only the declaration name is selected; otherwise the name is also
		/// linked to the references' multi-link and the document is invalidated so the links are
		/// drawn.
		/// </summary>
		private void SetupLinkedIdentifiers(TextDocument document, TextView view, FileSourceRangeCollection ranges, SourceRange nameRange, string methodName, bool hasReferences) {
			if ((ranges == null) || (_ChangeCollection == null)) return;
			if (!hasReferences) {
				view.Selection.Set(nameRange.End, nameRange.Start);
				return;
			}
			ITextBuffer textBuffer = CodeRush.TextBuffers.FromTextDocument(document);
			CodeRush.LinkedIdentifiers.AddMultiLink(textBuffer, nameRange, methodName);
			view.Selection.Set(nameRange.End, nameRange.Start);
			CodeRush.LinkedIdentifiers.Invalidate(document);
		}
		/// <summary>
		/// Unqualified references are still linked to the method name, but they produce no
		/// FileChange.
		/// </summary>
		private void SetupMethodReference(Member member, LanguageElement reference) {
			if ((member == null) || (reference == null)) return;
			FileChange fileChange = null;
			string methodName = member.Name;
			Expression qualifier = GetQualifier(reference);
			if (qualifier != null)
				fileChange = GetFileChange(member, reference, qualifier);
			AddLinkedIdentifier(reference, methodName);
			if (fileChange == null) return;
			_ChangeCollection.Add(fileChange);
		}
		/// <summary>
		/// Recreates both collections so each run starts empty, searches the whole solution, and
		/// returns false when nothing is found.
		/// </summary>
		private bool SetupChangesCollection(Member member) {
			_RemovedDeclarations = new ArrayList();
			_ChangeCollection = new FileChangeCollection();
			ReferenceSearcher referenceSearcher = new ReferenceSearcher();
			LanguageElementCollection references = referenceSearcher.FindReferences(member.Solution as LanguageElement, member);
			if ((references == null) || (references.Count == 0))
				return false;
			foreach (LanguageElement referenceElement in references)
				SetupMethodReference(member, referenceElement);
			return true;
		}
		private void AddStaticKeyword(TextDocument document, Member member) {
			if ((document == null) || (member == null)) return;
			string staticKeyword = GetStaticKeyword();
			SourcePoint staticKeywordStart = GetStaticKeywordPos(member, ref staticKeyword);
			document.InsertText(staticKeywordStart, staticKeyword);
		}
		/// <summary>
		/// The keyword is inserted in the same document as nameRange, which stays on the name
		/// because ApplyRefactoring bound it to the code.
		/// </summary>
		private void MakeMethodStatic(TextDocument document, TextView view, Member member, SourceRange nameRange) {
			if ((document == null) || (member == null)) return;
			bool hasReferences = SetupChangesCollection(member);
			AddStaticKeyword(document, member);
			FileSourceRangeCollection ranges = ReplaceReferences();
			SetupLinkedIdentifiers(document, view, ranges, nameRange, member.Name, hasReferences);
		}
		/// <summary>
		/// Null inputs are logged and abort the run; the finally block removes the binding and
		/// closes the group and action even if an edit throws.
		/// </summary>
		private void ApplyRefactoring(TextDocument document, TextView view, Member member) {
			if (document == null) {
				Log.SendErrorWithStackTrace("Active TextDocument is null.");
				return;
			}
			if (member == null) {
				Log.SendErrorWithStackTrace("Active Member is null.");
				return;
			}
			SourceRange nameRange = SourceRange.Empty;
			ICompoundAction action = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpMakeStatic.DisplayName, true);
			IMultiLidContainerGroup group = CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();
			try {
				nameRange = member.NameRange;
				// Binding lets nameRange move with the text when the keyword is inserted before it
				// on the same line.
				nameRange.BindToCode(document);
				MakeMethodStatic(document, view, member, nameRange);
			}
			finally {
				nameRange.RemoveAllBindings();
				group.Close();
				action.Close();
			}
		}
		private void InitializeFields() {
			_ChangeCollection = null;
			_RemovedDeclarations = null;
		}

		/// <summary>
		/// Clearing the fields here keeps a collection from an earlier run from being reused.
		/// </summary>
		private void rpMakeStatic_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			InitializeFields();
			ea.Availability = this.GetAvailability(ea);
		}

		private void rpMakeStatic_Apply(object sender, ApplyRefactoringEventArgs ea) {
			Member activeMember = GetActiveMember(ea.Element);
			ApplyRefactoring(ea.TextDocument, ea.TextView, activeMember);
		}

		/// <summary>
		/// The preview shows only the trimmed keyword at its insertion point; reference rewrites
		/// and removed declarations are not previewed.
		/// </summary>
		private void rpMakeStatic_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
			Member activeMember = GetActiveMember(ea.Element);
			if (activeMember == null) return;
			string staticKeyword = GetStaticKeyword();
			SourcePoint staticKeywordStart = GetStaticKeywordPos(activeMember, ref staticKeyword);
			ea.AddCodePreview(staticKeywordStart, staticKeyword.Trim());
		}
	}
}
