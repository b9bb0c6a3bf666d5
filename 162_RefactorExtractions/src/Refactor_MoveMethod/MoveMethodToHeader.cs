/*
 * Registers a C/C++ refactoring that moves a member function defined outside its class in a
 * .c/.cpp file into the class declaration. CheckAvailability offers it only when the caret is on
 * the name of a qualified, non-abstract, non-event-handler method whose class can be resolved.
 * Apply clones the method and finds the matching prototype in the class. It copies the prototype's
 * virtual, explicit and static flags and its default arguments onto the clone, deletes the
 * prototype, inserts the clone's code where the prototype began, and then deletes the original
 * definition. If the header is not open as a text document, it is opened first and made writable;
 * all edits are grouped into one multi-file compound action.
 */
using System;
using System.Linq;
using EnvDTE;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Extensions;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Diagnostics;
using System.IO;
using System.Windows.Forms;
using TextDocument = DevExpress.CodeRush.Core.TextDocument;
using Expression = DevExpress.CodeRush.StructuralParser.Expression;

namespace Refactor_MoveMethod {
	public class MoveMethodToHeader : StandardPlugIn {
		RefactoringProvider rpMoveMethod;
		private System.ComponentModel.IContainer components = null;
		private TextDocument _TextDocument = null;
		/// <summary>
		/// LoadUserInterfaceText must follow InitializeComponent, because rpMoveMethod is created
		/// there.
		/// </summary>
		public MoveMethodToHeader() {
			InitializeComponent();
			LoadUserInterfaceText();
		}
		/// <summary>
		/// Replaces the "$"-prefixed texts set in InitializeComponent with the resource strings.
		/// </summary>
		public void LoadUserInterfaceText() {
			rpMoveMethod.DisplayName = DevExpress.Refactor.Core.UI.MoveMethodToHeader.Name;
			rpMoveMethod.Description = DevExpress.Refactor.Core.UI.MoveMethodToHeader.Description;
			rpMoveMethod.ActionHintText = DevExpress.Refactor.Core.UI.MoveMethodToHeader.ActionHintText;
		}
		#region FinalizePlugIn / InitializePlugIn
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.rpMoveMethod = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpMoveMethod)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpMoveMethod
			// 
			this.rpMoveMethod.ActionHintText = "$Move Method";
			this.rpMoveMethod.AutoActivate = true;
			this.rpMoveMethod.AutoUndo = false;
			this.rpMoveMethod.Description = "$Removes this method from the source file and inlines its implementation into th" +
				"e class declaration (in the header file).";
			this.rpMoveMethod.ProviderName = "Move Method to Header";
			this.rpMoveMethod.Register = true;
			this.rpMoveMethod.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMoveMethod_CheckAvailability);
			this.rpMoveMethod.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpMoveMethod_LanguageSupported);
			this.rpMoveMethod.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMoveMethod_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpMoveMethod)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion Component Designer generated code
		/// <summary>
		/// Header extensions are tested first, so "a.hpp" and "a.h" give false, while "a.cpp" or
		/// "a.c" give true; any other name also gives false.
		/// </summary>
		bool IsInsideSourceFile(SourceFile file) {
			if (file == null)
				return false;
			string fileName = Path.GetFileName(file.Name).ToLower();
			if (fileName.EndsWith("hpp") || fileName.EndsWith("h"))
				return false;
			if (fileName.EndsWith("cpp") || fileName.EndsWith("c"))
				return true;
			return false;
		}
		bool IsPossibleToMoveMethod(Method method) {
			if (method == null)
				return false;
			// A definition inside a header is already next to its declaration, so only definitions
			// in source files qualify.
			if (!IsInsideSourceFile(method.FileNode)) {
				return false;
			}
			// Requires a qualified name such as Foo::Bar whose qualifier resolves to a type;
			// unqualified free functions stop here.
			if (GetTypeDeclaration(method) == null) {
				return false;
			}
			if(method.IsEventHandler())
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Any failed check yields None, so the provider is hidden rather than shown as disabled.
		/// </summary>
		RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
			if (ea == null)
				return RefactoringAvailability.None;
			if (ea.InMacroCall)
				return RefactoringAvailability.None;
			Method method = ea.Element as Method;
			if (!MoveMethodHelper.MoveMethodAvailable(method, ea.TextView.Selection, ea.Caret))
				return RefactoringAvailability.None;
			if (!IsPossibleToMoveMethod(method))
				return RefactoringAvailability.None;
			return RefactoringAvailability.Available;
		}
		void ConvertMethodParameters(Method method, MethodPrototype prototype) {
			if (method == null || prototype == null)
				return;
			// Parameters are paired by index; FindMethodPrototype matches methods and operators on
			// parameter count.
			for (int i = 0; i < prototype.ParameterCount; i++) {
				Param param = prototype.Parameters[i] as Param;
				// Only the default marker and value are copied; names and types of the
				// definition's parameters are kept.
				if (param == null) continue;
				((Param)method.Parameters[i]).IsDefault = param.IsDefault;
				((Param)method.Parameters[i]).DefaultValue = param.DefaultValue;
			}
		}
		MethodPrototype FindMethodPrototype(TypeDeclaration typeDeclaration, Method method) {
			if (typeDeclaration == null || method == null)
				return null;
			// An overload whose parameter types are written as in the definition wins; else the first
			// of that name and parameter count (types may be written otherwise in the header).
			MethodPrototype sameCount = null;
			// AllMembers is scanned in order, so among several same-count overloads with
			// differently written types the first one is used. For example, with Set(long) then
			// Set(int) declared and Foo::Set(int) defined, Set(long) is remembered and Set(int) is
			// returned.
			foreach (Member member in typeDeclaration.AllMembers) {
				MethodPrototype prototype = member as MethodPrototype;
				if (prototype == null) continue;
				if (prototype.Name == method.Name && method.ParameterCount == prototype.ParameterCount) {
					if (ParameterTypesMatch(method, prototype))
						return prototype;
					if (sameCount == null)
						sameCount = prototype;
				}
				// Operators are matched by name and parameter count.
				if (method.IsClassOperator && prototype.Name == ("operator " + method.Name) && method.ParameterCount == prototype.ParameterCount)
					return prototype;
			}
			return sameCount;
		}
		/// <summary>
		/// The caller has already ensured equal parameter counts; a parameter that is not a Param
		/// is skipped and so counts as a match.
		/// </summary>
		private bool ParameterTypesMatch(Method method, MethodPrototype prototype) {
			for (int i = 0; i < prototype.ParameterCount; i++) {
				Param methodParam = method.Parameters[i] as Param;
				Param prototypeParam = prototype.Parameters[i] as Param;
				if (methodParam == null || prototypeParam == null)
					continue;
				// Types are compared as written, so "int" and "const int" differ here.
				if (methodParam.MemberType != prototypeParam.MemberType)
					return false;
			}
			return true;
		}
		TypeDeclaration GetTypeDeclaration(Method method) {
			if (method == null)
				return null;
			Expression qualifier = method.NameQualifier;
			if (qualifier == null)
				return null;
			// The qualifier is resolved to its declaration, and only a result that is a
			// TypeDeclaration is returned.
			ITypeElement declaration = qualifier.GetDeclaration(true) as ITypeElement;
			if(declaration != null)
				return declaration.ToLanguageElement() as TypeDeclaration;
			return null;
		}
		void InsertMethodImplementationInType(TextDocument prototypeDocument, Method method, MethodPrototype prototype, SourcePoint prototypeStart) {
			if (prototypeDocument == null || method == null || prototype == null)
				return;
			// Dropping the qualifier makes the clone generate as "void Bar()" rather than "void
			// Foo::Bar()", as required inside the class body.
			method.NameQualifier = null;
			ConvertMethodParameters(method, prototype);
			string methodCode = MoveMethodHelper.GetMethodCode(method);
			// The text goes in at the prototype's former start, and only the inserted range is
			// formatted.
			SourceRange methodRange = prototypeDocument.InsertText(prototypeStart, methodCode);
			prototypeDocument.Format(methodRange);
		}
		void RemoveMethodPrototype(TextDocument prototypeDocument, MethodPrototype prototype, out SourcePoint prototypeStart) {
			prototypeStart = SourcePoint.Empty;
			if (prototype == null || prototypeDocument == null)
				return;
			SourceRange prototypeRange = prototype.Range;
			// The start is copied before the prototype's text is deleted; it becomes the insertion
			// point for the method body.
			prototypeStart = prototypeRange.Start.Clone();
			prototypeDocument.DeleteText(prototypeRange);
		}
		void RemoveSourceMethod(SourceRange methodRange) {
			// Deletes from the document being refactored (the TextDocument property), not from the
			// header document.
			TextDocument.DeleteText(methodRange);
		}
		void ReplaceMethodPrototype(TypeDeclaration typeDeclaration, Method method, SourceRange methodRange) {
			if (typeDeclaration == null || method == null)
				return;
			MethodPrototype prototype = FindMethodPrototype(typeDeclaration, method);
			if (prototype == null) {
				Log.SendErrorWithStackTrace("Can't find method's prototype in type declaration.");
				return;
			}
			// Virtual, explicit and static are declared only on the prototype in C++, so they are
			// carried over or the inlined method would lose them.
			method.IsVirtual = prototype.IsVirtual;
			method.IsExplicit = prototype.IsExplicit;
			method.IsStatic = prototype.IsStatic;
			// The flags were set on the clone, so the live definition in the source file is left
			// as it was until its text is deleted.
			ReplacePrototypeWithMethod(prototype, method, methodRange);
		}
		void ReplacePrototypeWithMethodInFile(MethodPrototype prototype, Method method, SourceRange methodRange) {
			if (prototype == null || method == null)
				return;
			SourceFile fileElement = prototype.FileNode;
			if (fileElement == null)
				return;
			ProjectItem projectItem = MoveMethodHelper.FindProjectItem(fileElement);
			if (projectItem == null)
				return;
			// The header window is activated to load it, then the previously active window is
			// brought back so focus returns to the source file.
			EnvDTE.Window currWindow = CodeRush.Windows.ActiveDocument;
			EnvDTE.Window window = projectItem.Open(EnvDTE.Constants.vsViewKindTextView);
			if (window == null || window.Document == null)
				return;
			window.Activate();
			if (currWindow != null)
				currWindow.Activate();
			TextDocument prototypeDocument = CodeRush.Documents.GetTextDocument(window.Document.FullName);
			if (prototypeDocument == null)
				return;
			MoveMethodHelper.MakeFileWritableIfNeeded(fileElement.Name);
			ReplacePrototypeWithMethodInDocument(prototypeDocument, prototype, method, methodRange);
			// The header's file node is invalidated after its text was changed through the text
			// document.
			fileElement.Invalidate();
		}
		void ReplacePrototypeWithMethodInDocument(TextDocument prototypeDocument, MethodPrototype prototype, Method method, SourceRange methodRange) {
			SourcePoint prototypeStart;
			// The order matters: the prototype's start must be taken before insertion, and the
			// source definition is removed last through the range bound in
			// InlineMethodToTypeDeclaration.
			RemoveMethodPrototype(prototypeDocument, prototype, out prototypeStart);
			InsertMethodImplementationInType(prototypeDocument, method, prototype, prototypeStart);
			RemoveSourceMethod(methodRange);
		}
		void ReplacePrototypeWithMethod(MethodPrototype prototype, Method method, SourceRange methodRange) {
			if (prototype == null || method == null)
				return;
			// A null Document means the header is not open in the editor, so the file route opens
			// it first.
			TextDocument prototypeDocument = prototype.Document as TextDocument;
			if (prototypeDocument == null) {
				ReplacePrototypeWithMethodInFile(prototype, method, methodRange);
				return;
			}
			ReplacePrototypeWithMethodInDocument(prototypeDocument, prototype, method, methodRange);
		}
		void InlineMethodToTypeDeclaration(TypeDeclaration typeDeclaration, Method method) {
			if (typeDeclaration == null || method == null)
				return;
			// Edits to qualifier, flags and defaults go to this clone, while the original supplies
			// the range of text to delete.
			Method methodClone = (Method)method.Clone();
			// These block parts give the full span of the definition, from the start of its header
			// to the end of its trailer, so the whole definition is cut.
			BlockElements blocks = BlockElements.HeaderBegin | BlockElements.StatementsBegin | BlockElements.StatementsEnd | BlockElements.TrailerEnd;
			SourceRange methodRange = method.GetFullBlockCutRange(blocks).Clone();
			methodRange.BindToCode(TextDocument);
			ReplaceMethodPrototype(typeDeclaration, methodClone, methodRange);
		}
		void ApplyRefactoring(Method method) {
			if (method == null) {
				Log.SendErrorWithStackTrace("Active method is null.");
				return;
			}
			TypeDeclaration typeDeclaration = GetTypeDeclaration(method);
			if (typeDeclaration == null) {
				Log.SendErrorWithStackTrace("Can't find method's type declaration.");
				return;
			}
			InlineMethodToTypeDeclaration(typeDeclaration, method);
		}
		/// <summary>
		/// Resetting the cache makes the next TextDocument read fetch the currently active
		/// document.
		/// </summary>
		void InitializeFields() {
			_TextDocument = null;
		}
		/// <summary>
		/// Lazily caches the active document; Apply instead sets the cache from its event arguments
		/// before it is read.
		/// </summary>
		TextDocument TextDocument {
			get {
				if (_TextDocument == null)
					_TextDocument = CodeRush.Documents.ActiveTextDocument;
				return _TextDocument;
			}
		}
		#region Event Handlers
		void rpMoveMethod_LanguageSupported(LanguageSupportedEventArgs ea) {
			ea.Handled = ea.LanguageID == "C/C++";
		}
		void rpMoveMethod_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			InitializeFields();
			ea.Availability = GetAvailability(ea);
		}
		void rpMoveMethod_Apply(object sender, ApplyRefactoringEventArgs ea) {
			// AutoUndo is off, so this compound action is what groups the header and source edits
			// under the provider's name; finally closes it even when the refactoring throws.
			ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpMoveMethod.DisplayName, true);
			try {
				_TextDocument = ea.TextDocument;
				ApplyRefactoring(ea.Element as Method);
			}
			finally {
				compoundAction.Close();
			}
		}
		#endregion Event Handlers
	}
}
