/*
 * Builds a new interface from the public instance members of a class, inserts it before the class
 * (or before the class's enclosing template modifier), makes the class implement it and links the
 * new name with its references. The designer code wires three handlers: LanguageSupported asks the
 * product manager, CheckAvailability requires the caret on the class header and at least one
 * extractable member, and Apply generates and expands the code. Member selection is shared by both
 * paths through IsValidInterfaceMember and MemberImplementsInterface; the build also skips
 * System.Object overrides and, in serial-order languages, members that use the class type. Names
 * start as "I" plus the cleaned class name and get a numeric suffix until no visible type or
 * namespace has that name.
 */
using DevExpress.Refactor.Core;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Diagnostics;

namespace Refactor_ExtractInterface
{
	public class ExtractInterfacePlugIn : StandardPlugIn
	{
		/// <summary>
		/// Created lazily by the Resolver property and used only for the signature comparisons in
		/// MemberImplementsInterface.
		/// </summary>
		private ISourceTreeResolver _Resolver;

		public ExtractInterfacePlugIn()
		{
			//required to support the PlugIn's design-time features
			//NOTE: Do not change the signature of this method's call
			InitializeComponent();
			// Must run after InitializeComponent so the localized description and display name
			// overwrite the literal values the designer code assigns.
			LoadUserInterfaceText();
		}
		public void LoadUserInterfaceText() {
			rpExtractInterface.Description = DevExpress.Refactor.Core.UI.ExtractInterface.Description;
			rpExtractInterface.DisplayName = DevExpress.Refactor.Core.UI.ExtractInterface.Name;
		}
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#region Component Designer generated code
		/// <summary>
		/// Required by the Visual Studio .NET Component Designer.
		/// It's recommended that all plugins have the standard container and Dispose() 
		/// implementation - so be careful about removing the following code.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private DevExpress.Refactor.Core.RefactoringProvider rpExtractInterface;

		/// <summary>
		/// Required by the Visual Studio .NET Component Designer.
		/// This method contains all of the code required to define the 
		/// PlugIn and provider instances - modify with caution as you may 
		/// corrupt the design-time virtual form.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExtractInterfacePlugIn));
			this.rpExtractInterface = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpExtractInterface)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpExtractInterface
			// 
			this.rpExtractInterface.ActionHintText = "";
			this.rpExtractInterface.AutoActivate = true;
			this.rpExtractInterface.AutoUndo = true;
			this.rpExtractInterface.ApplicationSphere.MemberSignature = true;
			this.rpExtractInterface.CodeIssueMessage = null;
			this.rpExtractInterface.Description = "Generates a new interface from the public members of this class.";
			this.rpExtractInterface.NeedsSelection = false;
			this.rpExtractInterface.ParentMenu = null;
			this.rpExtractInterface.ProviderName = "Extract Interface";
			this.rpExtractInterface.Register = true;
			this.rpExtractInterface.RequiresSubMenuChoice = false;
			this.rpExtractInterface.SupportsAsyncMode = false;
			this.rpExtractInterface.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExtractInterface_CheckAvailability);
			this.rpExtractInterface.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpExtractInterface_LanguageSupported);
			this.rpExtractInterface.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExtractInterface_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpExtractInterface)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		#region Helpers
		/// <summary>
		/// Counts as a clash only when the name, looked up from start, resolves to a type or
		/// namespace; a method, field or local with the same name does not block it.
		/// </summary>
		private bool InterfaceNameExists(LanguageElement start, string name) {
			IElement prevDeclaration = CodeRush.Source.GetDeclaration(start, name);
			return (prevDeclaration != null) && (prevDeclaration is ITypeElement || prevDeclaration is INamespaceElement);
		}

		/// <summary>
		/// Keeps only characters the active language accepts inside an identifier, so characters
		/// such as '.' are dropped; null or empty input is returned unchanged.
		/// </summary>
		private string ClearName(string name) {
			if (string.IsNullOrEmpty(name))
				return name;

			string result = string.Empty;
			int length = name.Length;
			for (int i = 0; i < length; i++) {
				char c = name[i];
				if (CodeRush.Language.IsTrailingIdentifierChar(c))
					result += c.ToString();
			}
			return result;
		}
		private string GetInterfaceName(string baseName) {
			return GetInterfaceName(baseName, 0);
		}
		/// <summary>
		/// A number below 1 gives no suffix: ("Customer", 0) gives "ICustomer" and ("Customer", 2)
		/// gives "ICustomer2". A keyword result is run through the "PropertyNameFromField" string
		/// template.
		/// </summary>
		private string GetInterfaceName(string baseName, int number) {
			baseName = ClearName(baseName);
			string result = baseName;
			if (number < 1)
				result = string.Format("{0}{1}", 'I', baseName);
			else
				result = string.Format("{0}{1}{2}", 'I', baseName, number);

			if (CodeRush.Language.IsKeyword(result))
				result = CodeRush.Strings.Get("PropertyNameFromField", result);

			return result;
		}
		/// <summary>
		/// Starts from the name already on the element; while a type or namespace with that
		/// signature is visible from the class, it retries with suffixes 1, 2, and so on. For
		/// example, if "ICustomer" exists, the next candidate is "ICustomer1". After suffix 100 is
		/// tried, iCounter reaches 101 and the loop stops with that last candidate in place.
		/// </summary>
		private void MakeInterfaceNameUnique(DevExpress.CodeRush.StructuralParser.Interface element, Class targetClass) {
			String signature = SourceModelUtils.GetSignaturePart(element);
			int iCounter = 1;
			while (InterfaceNameExists(targetClass, signature)) {
				element.Name = GetInterfaceName(targetClass.Name, iCounter++);
				signature = SourceModelUtils.GetSignaturePart(element);
				if (iCounter > 100) //to break cycle
					break;
			}
		}

		/// <summary>
		/// Only plain void or value-returning methods qualify; any other MethodType value is
		/// rejected.
		/// </summary>
		private bool IsValidInterfaceMethod(Method method) {
			if (method == null)
				return false;
			return (method.MethodType == MethodTypeEnum.Void || method.MethodType == MethodTypeEnum.Function);
		}
		/// <summary>
		/// True only for an override named GetHashCode, ToString or Equals whose base declarations
		/// include one parented by System.Object. The name test ignores case when the language
		/// does.
		/// </summary>
		private bool IsSystemObjectMethod(Member member, CascadeMemberSearcher cascadeSearcher, ITypeElement systemObject) {
			if (member == null || cascadeSearcher == null || systemObject == null)
				return false;
			if (!member.IsOverride)
				return false;
			if (string.Compare(member.Name, "GetHashCode", !CodeRush.Language.IsCaseSensitive) != 0 &&
				string.Compare(member.Name, "ToString", !CodeRush.Language.IsCaseSensitive) != 0 &&
				string.Compare(member.Name, "Equals", !CodeRush.Language.IsCaseSensitive) != 0)
				return false;
			IMemberElement[] baseDeclarations = cascadeSearcher.FindMembers(member);
			if (baseDeclarations == null)
				return false;
			int count = baseDeclarations.Length;
			for (int k = 0; k < count; k++) {
				IMemberElement baseDeclaration = baseDeclarations[k];
				if (baseDeclaration == null)
					continue;
				if (baseDeclaration.IsParentedBy(systemObject))
					return true;
			}
			return false;
		}

		/// <summary>
		/// A member qualifies when it is public, non-static and a method, property or event but not
		/// a constructor, and passes the method or property checks below.
		/// </summary>
		private bool IsValidInterfaceMember(Member member) {
			if (member == null)
				return false;
			if (member.Visibility != MemberVisibility.Public)
				return false;
			if (member.IsStatic)
				return false;
			if (!ElementFilters.IsMethod(member) && !ElementFilters.IsProperty(member) && !ElementFilters.IsEvent(member))
				return false;
			if (ElementFilters.IsConstructor(member))
				return false;

			if ((member is Method) && !IsValidInterfaceMethod((Method)member))
				return false;
			if ((member is Property) && !IsValidInterfaceProperty((Property)member))
				return false;
			return true;
		}
		/// <summary>
		/// Compares the member's signature with each member of the interface through
		/// SignatureHelper and the lazily built Resolver; members that are not IWithParameters are
		/// passed as null.
		/// </summary>
		private bool MemberImplementsInterface(Member member, IInterfaceElement typeElement) {
			if (member == null || typeElement == null)
				return false;
			int count = typeElement.Members.Count;
			for (int i = 0; i < count; i++) {
				IMemberElement interfaceMember = typeElement.Members[i];
				if (SignatureHelper.SignaturesMatch(Resolver, member as IWithParameters, interfaceMember as IWithParameters))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Any explicit implements entry on the member counts as already implementing. Otherwise
		/// each base type is tried; base types that are not interfaces become null and the inner
		/// overload returns false for them.
		/// </summary>
		private bool MemberImplementsInterface(Member member, ITypeElement[] typeElements) {
			if (member == null)
				return false;
			if (member.ImplementsCount > 0)
				return true;
			if (typeElements == null)
				return false;
			int count = typeElements.Length;
			for (int i = 0; i < count; i++) {
				if (MemberImplementsInterface(member, typeElements[i] as IInterfaceElement))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Looks the type up again by full name in its project, so callers get the project's
		/// element; returns null when there is no project or no match.
		/// </summary>
		private ITypeElement GetTypeElementFromCache(ITypeElement type) {
			if (type == null)
				return null;
			// we need to get type element from cache, because it may be a die body
			IProjectElement projectElement = type.Project;
			if (projectElement == null)
				return null;
			return projectElement.FindElementByFullName(type.FullName) as ITypeElement;
		}
		/// <summary>
		/// Stops at the first member that passes the same two filters AddValidInterfaceMembers
		/// applies first. The System.Object and type-usage filters of the build are not applied
		/// here, and only this class part's members are scanned.
		/// </summary>
		private bool HasValidInterfaceMembers(Class targetClass) {
			if (targetClass == null)
				return false;

			ITypeElement targetElement = GetTypeElementFromCache(targetClass);
			ITypeElement[] typeElements = CodeRush.Source.GetAllBaseTypes(targetElement);
			foreach (Member member in targetClass.AllMembers) {
				if (!IsValidInterfaceMember(member))
					continue;
				if (MemberImplementsInterface(member, typeElements))
					continue;
				return true;
			}
			return false;
		}
		/// <summary>
		/// True when TypeSearcher finds at least one reference to the target class inside the
		/// member.
		/// </summary>
		private bool HasTypeUsage(Member member, Class targetClass) {
			if (member == null || targetClass == null)
				return false;
			TypeSearcher typeSearcher = new TypeSearcher(new SourceTreeResolver());
			IElementCollection result = typeSearcher.Search((IElement)member, targetClass);
			return (result != null) && (result.Count > 0);
		}
		/// <summary>
		/// For a partial class, every Class part of the project element is scanned; otherwise only
		/// the given class is. Each accepted member is cloned, stripped of access specifiers,
		/// trimmed to its public accessors or cleared of its event initializer, and added with a
		/// copy of its doc comment. When ProcessInnerTypes returns false, the member is dropped.
		/// </summary>
		private void AddValidInterfaceMembers(Interface newInterface, Class targetClass) {
			if (targetClass == null)
				return;

			ITypeElement targetElement = GetTypeElementFromCache(targetClass);
			List<Class> targetClasses = new List<Class>();
			// A null project element, as when the class has no project, takes the else branch and
			// scans only the given class.
			if (targetElement != null && targetElement.IsPartial) {
				foreach (object element in LanguageElementRestorer.ConvertToLanguageElements(targetElement)) {
					Class cl = element as Class;
					if (cl != null)
						targetClasses.Add(cl);
				}
			}
			else
				targetClasses.Add(targetClass);
			SourceTreeResolver sourceTreeResolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
			CascadeMemberSearcher cascadeSearcher = new CascadeMemberSearcher(sourceTreeResolver);
			ITypeElement systemObject = sourceTreeResolver.ResolveSystemObject(targetClass);
			ITypeElement[] typeElements = CodeRush.Source.GetAllBaseTypes(targetElement);
			foreach (Class currentClass in targetClasses) {
				foreach (Member member in currentClass.AllMembers) {
					if (!IsValidInterfaceMember(member))
						continue;
					if (MemberImplementsInterface(member, typeElements))
						continue;
					if (IsSystemObjectMethod(member, cascadeSearcher, systemObject))
						continue;
					if (CodeRush.Language.HasSerialMembersOrder() && HasTypeUsage(member, targetClass))
						continue; //it is a friend class member

					// Works on a clone so trimming accessors and specifiers never alters the
					// class's own tree.
					Member clone = member.Clone() as Member;
					PrepareAccessSpecifiers(clone);
					if (clone is Property)
						PreparePropertyClone((Property)clone);
					if (clone is Event)
						((Event)clone).ClearInitializer();

					if (!MemberHelper.ProcessInnerTypes(member, clone))
						continue;
					newInterface.AddNode(clone);

					if (member.DocComment != null) {
						SupportElement docClone = member.DocComment.Clone() as SupportElement;
						clone.AddSupportElement(docClone);
					}
				}
			}
		}

		/// <summary>
		/// Matches by name only, against every TypeReferenceExpression anywhere in the scope.
		/// </summary>
		private bool ParameterIsUsedBy(CodeElement scope, TypeParameter param) {
			if (param == null)
				return false;
			foreach (object expressionObject in scope.AllExpressions) {
				TypeReferenceExpression typeReferenceExpression = expressionObject as TypeReferenceExpression;
				if (typeReferenceExpression == null)
					continue;
				if (typeReferenceExpression.Name == param.Name)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Walks backward so removing a parameter does not shift the indices still to be visited.
		/// For example, with class Foo&lt;T, U&gt; where only T appears in the copied members, U is
		/// removed and the interface gets &lt;T&gt;. If no parameter is used, no generic modifier
		/// is set.
		/// </summary>
		private void SetGenericModifier(Interface element, GenericModifier generic) {
			if (generic == null)
				return;

			for (int i = generic.TypeParameters.Count - 1; i >= 0; i--) {
				TypeParameter param = generic.TypeParameters[i];
				if (ParameterIsUsedBy(element, param))
					continue;
				generic.RemoveDetailNode(param);
			}

			if (generic.TypeParameters.Count > 0)
				element.SetGenericModifier(generic);
		}

		/// <summary>
		/// Members are added before the generic parameters are trimmed because the trim checks
		/// usage in those members, and the unique name is chosen last. When the class sits in a
		/// TemplateModifier, an emptied clone of it is returned so the caller can wrap the
		/// interface in it.
		/// </summary>
		private Interface BuildInterfaceFromClass(Class targetClass, out TemplateModifier templateModifier) {
			templateModifier = null;
			if (targetClass == null)
				return null;
			string name = GetInterfaceName(targetClass.Name);
			Interface iface = CodeRush.Language.GetActiveElementBuilder().BuildInterface(name);
			// For a native class, the builder's interface is replaced by a plain Interface with
			// the same name.
			if (IsNativeClass(targetClass))
				iface = new Interface(name);
			iface.IsDefaultVisibility = targetClass.IsDefaultVisibility;
			iface.Visibility = targetClass.Visibility;
			iface.IsUnsafe = targetClass.IsUnsafe;
			AddValidInterfaceMembers(iface, targetClass);
			if (targetClass.IsGeneric) {
				GenericModifier modifier = targetClass.GenericModifier.Clone() as GenericModifier;
				SetGenericModifier(iface, modifier);
			}
			if ((targetClass.Parent != null) && (targetClass.Parent is TemplateModifier)) {
				TemplateModifier mod = (TemplateModifier)targetClass.Parent;
				templateModifier = (TemplateModifier)mod.Clone(ElementCloneOptions.Default);
				templateModifier.Nodes.Clear();
			}
			MakeInterfaceNameUnique(iface, targetClass);
			return iface;
		}

		/// <summary>
		/// True only when the language is C++ and the element type is exactly Class.
		/// </summary>
		private bool IsNativeClass(Class activeClass) {
			if (activeClass == null)
				return false;
			if (!CodeRush.Language.IsCPlusPlus)
				return false;
			return activeClass.ElementType == LanguageElementType.Class;
		}
		/// <summary>
		/// Returns the primary ancestor first, then each secondary ancestor in order; the result is
		/// empty for a null class.
		/// </summary>
		private LanguageElement[] GetImplements(Class activeClass) {
			List<LanguageElement> result = new List<LanguageElement>();
			if (activeClass == null)
				return result.ToArray();
			if (activeClass.PrimaryAncestorType != null)
				result.Add(activeClass.PrimaryAncestorType);
			if (activeClass.SecondaryAncestorTypes != null) {
				for (int i = 0; i < activeClass.SecondaryAncestorTypes.Count; i++) {
					result.Add(activeClass.SecondaryAncestorTypes[i]);
				}
			}
			return result.ToArray();
		}
		/// <summary>
		/// Ranges are a point range at the class start, the class name and each ancestor type
		/// reference.
		/// </summary>
		private SourceRange[] GetAvailabilityRanges(Class activeClass) {
			List<SourceRange> result = new List<SourceRange>();
			if (activeClass == null)
				return result.ToArray();
			result.Add(new SourceRange(activeClass.Range.Start));
			result.Add(activeClass.NameRange);
			LanguageElement[] implementsList = GetImplements(activeClass);
			if (implementsList != null) {
				foreach (LanguageElement element in implementsList) {
					if (element != null)
						result.Add(element.Range);
				}
			}
			return result.ToArray();
		}
		/// <summary>
		/// With a selection, one range must equal the selection's logical range exactly; without
		/// one, the caret point only has to fall inside a range. Empty ranges never match.
		/// </summary>
		private bool CaretInRanges(TextView textView, SourceRange[] ranges) {
			if (textView == null || ranges == null)
				return false;

			foreach (SourceRange currRange in ranges) {
				if (currRange.IsEmpty)
					continue;
				if (textView.Selection.Exists) {
					if (textView.Selection.Range.LogicalRange == currRange.LogicalRange)
						return true;
				}
				else if (currRange.Contains(textView.Selection.StartSourcePoint))
					return true;
			}
			return false;
		}
		/// <summary>
		/// The cheap caret test runs before the member scan; interfaces are never offered the
		/// refactoring.
		/// </summary>
		private RefactoringAvailability CheckAvailability(TextView textView, Class activeClass) {
			if ((activeClass == null) || (activeClass is Interface))
				return RefactoringAvailability.None;

			SourceRange[] availabilityRanges = GetAvailabilityRanges(activeClass);
			if (!CaretInRanges(textView, availabilityRanges))
				return RefactoringAvailability.None;

			if (!HasValidInterfaceMembers(activeClass))
				return RefactoringAvailability.None;

			return RefactoringAvailability.Available;
		}

		/// <summary>
		/// Reparses first so the newly expanded interface is in the tree. It then links its name
		/// with the first name range of each reference found in its parent (or the whole file) and
		/// selects the name for editing.
		/// </summary>
		private void LinkNames() {
			CodeRush.Source.ParseIfTextChanged();
			Interface activeInterface = CodeRush.Source.ActiveInterface;
			if (activeInterface == null)
				return;

			LanguageElement scope = activeInterface.Parent;
			if (scope == null)
				scope = CodeRush.Source.ActiveFileNode;

			ReferenceSearcher referenceSearcher = new ReferenceSearcher();
			IElementCollection liteReferences = referenceSearcher.FindLiteReferences(scope, activeInterface);
			if ((liteReferences == null) || (liteReferences.Count == 0))
				return;

			ILinkedIdentifierList liveLinks = CodeRush.LinkedIdentifiers.ActiveStorage.NewList();
			liveLinks.Add(activeInterface.NameRange);
			for (int i = 0; i < liteReferences.Count; i++) {
				if (liteReferences[i].NameRanges.Count > 0)
					liveLinks.Add((SourceRange)liteReferences[i].NameRanges[0], true);
			}
			liveLinks.Invalidate();
			TextView textView = CodeRush.TextViews.Active;
			if (textView != null)
				textView.Selection.Set(activeInterface.NameRange);
		}
		/// <summary>
		/// The class is edited to implement the interface before the expansion inserts the
		/// interface text. Both points are bound to the document so they track those edits, and the
		/// finally block unbinds them even if a step throws.
		/// </summary>
		private void ApplyExtractInterface(TextDocument textDocument, ExpansionBuilder builder, Class activeClass) {
			if (activeClass == null)
				return;
			TemplateModifier templateModifier;
			Interface newInterface = BuildInterfaceFromClass(activeClass, out templateModifier);
			if (newInterface == null)
				return;

			SourcePoint expandPoint;
			string code = string.Empty;
			if (templateModifier != null) {
				templateModifier.AddNode(newInterface);
				expandPoint = activeClass.Parent.GetFullBlockRange().Start;
				code = CodeRush.Language.GenerateElement(templateModifier);
			}
			else {
				expandPoint = activeClass.GetFullBlockRange().Start;
				code = CodeRush.Language.GenerateElement(newInterface);
			}
			// Guarantees a trailing line break so the class does not continue on the interface's
			// last line.
			if (!CodeRush.StrUtil.EndsWithLineTerminator(code))
				code += "\r\n";

			// The caret text command precedes the code, placing the caret at the start of the
			// inserted interface.
			builder.AddText(DevExpress.ZenmeRix.Constants.TextCommands.Caret);
			builder.AddText(code);
			SourcePoint moveSelectionPoint = activeClass.NameRange.Start;
			moveSelectionPoint.BindToCode(textDocument);
			expandPoint.BindToCode(textDocument);
			try {
				CodeRush.Source.ImplementInterface(activeClass, newInterface);
				CodeRush.Markers.Drop((TextDocument)activeClass.Document, moveSelectionPoint, MarkerStyle.System, 0, false, true);
				builder.Expand(textDocument, expandPoint);
				LinkNames();
			}
			finally {
				expandPoint.RemoveBinding();
				moveSelectionPoint.RemoveBinding();
			}
		}
		#endregion

		/// <summary>
		/// A context element that is not a Class becomes null, and CheckAvailability then returns
		/// None.
		/// </summary>
		private void rpExtractInterface_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			ea.Availability = CheckAvailability(ea.TextView, ea.ClassInterfaceOrStruct as Class);
		}

		private void rpExtractInterface_Apply(object sender, ApplyRefactoringEventArgs ea) {
			ApplyExtractInterface(ea.TextDocument, ea.NewExpansionBuilder(), ea.ClassInterfaceOrStruct as Class);
		}

		private ISourceTreeResolver Resolver {
			get {
				if (_Resolver == null)
					_Resolver = new SourceTreeResolver();
				return _Resolver;
			}
		}
		/// <summary>
		/// An auto-implemented property with no accessor nodes qualifies. Otherwise at least one
		/// accessor must be public or of default visibility.
		/// </summary>
		private bool IsValidInterfaceProperty(Property property) {
			if (property == null)
				return false;
			if (property.Setter == null && property.Getter == null && property.IsAutoImplemented)
				return true;
			return CheckAccessorVisibilty(property.Setter) || CheckAccessorVisibilty(property.Getter);
		}
		private bool CheckAccessorVisibilty(PropertyAccessor accessor) {
			if (accessor == null)
				return false;
			return (accessor.Visibility == MemberVisibility.Public || accessor.Visibility == MemberVisibility.Default);
		}
		/// <summary>
		/// Replaces every access specifier with a fresh set that carries over only IsOverloads.
		/// </summary>
		private void PrepareAccessSpecifiers(Member member) {
			if (member == null)
				return;
			AccessSpecifiers specifiers = member.AccessSpecifiers;
			AccessSpecifiers newSpecifiers = new AccessSpecifiers();
			newSpecifiers.IsOverloads = specifiers.IsOverloads;
			member.AccessSpecifiers = newSpecifiers;
		}
		/// <summary>
		/// Clears auto-implementation and removes accessors that are neither public nor default.
		/// Only properties that were not auto-implemented are then marked read-only or write-only
		/// when a single accessor remains. For example, an auto property with a public getter and a
		/// private setter loses the setter and returns before any marking.
		/// </summary>
		private void PreparePropertyClone(Property property) {
			if (property == null)
				return;

			bool isAutoImplemented = property.IsAutoImplemented;
			property.IsAutoImplemented = false;

			if (!CheckAccessorVisibilty(property.Setter))
				property.RemoveNode(property.Setter);
			if (!CheckAccessorVisibilty(property.Getter))
				property.RemoveNode(property.Getter);

			if (isAutoImplemented)
				return;

			// Handle user-specified bodies
			if (property.HasGetter && !property.HasSetter)
				property.IsReadOnly = true;
			else if (!property.HasGetter && property.HasSetter)
				property.IsWriteOnly = true;
		}
		/// <summary>
		/// Support for each language is decided by the product manager from the provider name.
		/// </summary>
		private void rpExtractInterface_LanguageSupported(LanguageSupportedEventArgs ea) {
			ea.Handled = DevExpress.CodeRush.Common.ProductManager.IsLanguageSupported(rpExtractInterface.ProviderName, ea.LanguageID);
		}
	}
}
