/*
 * Each helper below takes a starting code element and builds the list of targets for one kind of
 * jump: the base type, the direct base types, base types gathered recursively, the declaration,
 * the flow-break statements, the inheritors or implementors, or the overrides.
 * GetNavigableElements fills the list. CheckStartElementValidation decides whether the jump is
 * offered, and some helpers also override CheckCaretPosition, CheckFirstNavigableElement or
 * CheckAdditionalCondition. The description overrides shape each target's label. Flag properties
 * such as CanGoToNext, ShowObjectBrowser and SearchForObjectBeforeShowingInBrowser are read by the
 * caller to decide how the result is presented.
 */
namespace CR_Navigation.NavExt {
	using System.Collections.Generic;
	using System;
	using System.Linq;
	using DevExpress.CodeRush.StructuralParser;
	using System.IO;

	/// <summary>
	/// Offers only the direct base type of the type that a type reference resolves to, with
	/// CanGoToNext false.
	/// </summary>
	public class JumpToAncestorNavHelper:NavigationHelperBase {
		public JumpToAncestorNavHelper(ITypeReferenceExpression start):base(start) {}
		public override bool CanGoToNext { get { return false; } }
		public override bool ShowObjectBrowser {
			get {
				return true;
			}
		}
		public override bool SearchForObjectBeforeShowingInBrowser {
			get {
				return true;
			}
		}

		/// <summary>
		/// Returns at most one element, and returns an empty list when the reference has no
		/// declaration, the declaration is not a type, or the type has no base.
		/// </summary>
		protected override List<IElement> GetNavigableElements() {
			if (StartElement == null)
				return DefaultNavigableElement;
			ITypeElement typeRef = StartElement.GetDeclaration() as ITypeElement;
			if (typeRef == null)
				return DefaultNavigableElement;
			List<IElement> res = new List<IElement>();

			ITypeElement baseType = typeRef.GetBaseType();
			if (baseType != null)
				res.Add(baseType);
			return res;
		}
		/// <summary>
		/// The inherited caret check still applies, so the caret must sit on a line where one of
		/// the reference's ranges or name ranges starts.
		/// </summary>
		protected override bool CheckStartElementValidation() {
			return (StartElement is ITypeReferenceExpression);
		}
	}
	/// <summary>
	/// Lists the direct base types of a type declaration, and overriding CheckCaretPosition to true
	/// lets the jump be offered wherever the caret is.
	/// </summary>
	public class JumpToBaseTypesNavHelper:NavigationHelperBase {
		public JumpToBaseTypesNavHelper(ITypeElement start):base(start) { }
		public override bool CanGoToNext {
			get { return false; }
		}
		public override bool ShowObjectBrowser {
			get {
				return true;
			}
		}
		public override bool SearchForObjectBeforeShowingInBrowser {
			get {
				return true;
			}
		}
		protected override bool CheckCaretPosition() {
			return true;
		}
		protected override List<IElement> GetNavigableElements() {
			if (StartElement == null)
				return DefaultNavigableElement;
			List<IElement> res = new List<IElement>();
			res.AddRange(ElementHelper.GetBaseTypes(StartElement as ITypeElement));
			return res;
		}
		protected override bool CheckStartElementValidation() {
			return (StartElement is ITypeElement);
		}
		/// <summary>
		/// Together with the inherited GetElementDescription this gives labels of the form
		/// "&lt;name&gt; in &lt;namespace full name&gt;", and it reads ParentNamespace without a
		/// null check.
		/// </summary>
		protected override string GetElementPlaceDescription(IElement element) {
			return " in " + element.ParentNamespace.FullName; 
		}
	}
	/// <summary>
	/// Gathers base types recursively through the ancestor chain rather than only the direct ones.
	/// </summary>
	public class JumpToBaseTypesWithinAncestorsNavHelper:NavigationHelperBase {
		public override bool ShowObjectBrowser {
			get {
				return true;
			}
		}
		public override bool SearchForObjectBeforeShowingInBrowser {
			get {
				return true;
			}
		}
		public override bool CanGoToNext {
			get { return false; }
		}
		public JumpToBaseTypesWithinAncestorsNavHelper(ITypeElement start):base(start) { }
		protected override bool CheckCaretPosition() {
			return true;
		}
		protected override List<IElement> GetNavigableElements() {
			if (StartElement == null)
				return DefaultNavigableElement;
			List<IElement> res = new List<IElement>();

			// The searcher gets the start type, a base-type collection container, an ITypeElement
			// filter and a full-name comparer, and it appends its results to res.
			RecurentSearcher<ITypeElement>.SearchForElements(StartElement as ITypeElement, null, res, new ElementTypeValidationContainer<ITypeElement>(),
				new BaseTypesCollectionContainer<ITypeElement>(), new FullNameEqualityCamparer<ITypeElement>(), true);
			return res;
		}
		/// <summary>
		/// Asks the searcher whether any match exists, which avoids building the whole list.
		/// </summary>
		protected override bool CheckFirstNavigableElement() {
			if (RecurentSearcher<ITypeElement>.CanFindFirstElement(StartElement as ITypeElement, null,
				new BaseTypesCollectionContainer<ITypeElement>(), new ElementTypeValidationContainer<ITypeElement>(), true))
				return true;
			return false;
		}
		/// <summary>
		/// Offered only when the recursive walk found more types than the direct base list holds.
		/// For example, a type with 2 direct base types qualifies only if 3 or more were collected.
		/// </summary>
		protected override bool CheckAdditionalCondition() {
			if (NavigableElements.Count <= ElementHelper.GetBaseTypes(StartElement as ITypeElement).Length)
				return false;
			return true;
		}
		protected override bool CheckStartElementValidation() {
			return (StartElement is ITypeElement);
		}
		protected override string GetElementPlaceDescription(IElement element) {
			return " in " + element.ParentNamespace.FullName;
		}
	}
	/// <summary>
	/// Resolves the start element to its declaration. The object browser is always requested, but a
	/// search before showing it is requested only when the start element lies in a XAML file.
	/// </summary>
	public class JumpToDeclarationNavHelper:NavigationHelperBase {
		public JumpToDeclarationNavHelper(IElement start):base(start) { }
		public override bool ShowObjectBrowser {
			get {
				return true;
			}
		}
		public override bool SearchForObjectBeforeShowingInBrowser {
			get {
				return StartElement != null && SourceModelUtils.IsXamlFile(StartElement.FirstFile as SourceFile);
			}
		}
		public override bool CanGoToNext { get { return false; } }
		/// <summary>
		/// A null or empty candidate collection gives a new empty list, so the caller never sees
		/// null.
		/// </summary>
		List<IElement> GetPossibleDeclarations(IElement element) {
			IElementCollection collection = ScriptScopeModel.Instance.GetDeclarationCandidates(element);
			if (collection == null || collection.Count == 0)
				return new List<IElement>();
			return new List<IElement>(collection);
		}
		protected override List<IElement> GetNavigableElements() {
			if (StartElement == null)
				return DefaultNavigableElement;
			IElement declaration = StartElement.GetDeclaration(false);
			// When no declaration resolves, JavaScript elements fall back to the scope model's
			// candidate list, and all other elements get an empty list.
			if (declaration == null)
				if (LiteModelUtils.InJavaScript(StartElement))
					return GetPossibleDeclarations(StartElement);
				else
					return DefaultNavigableElement;
			// An empty list makes the inherited CheckFirstNavigableElement fail, so the jump is
			// hidden for namespaces.
			if (declaration is INamespaceElement)
				return DefaultNavigableElement;
			
			// A dependency member from source is swapped for the parent type's member of the same
			// name, which assumes Parent is an ITypeElement.
			if ((declaration is IDependencyMember) && !(declaration is IMetaDataElement)) {
				declaration = (declaration.Parent as ITypeElement).FindMember(declaration.Name);
			}
			
			bool inXaml = SourceModelUtils.IsXamlFile(declaration.FirstFile as SourceFile);

			// In XAML, an object creation is replaced by the element that GetXKeyValue returns, if
			// any, and a using declaration is replaced by its namespace reference's name
			// expression.
			if (inXaml && declaration is IObjectCreationExpression) {
				IElement obj = XamlResourceHelper.GetXKeyValue(declaration);
				declaration = obj ?? declaration;
			}
			if (inXaml && declaration is IUsingDeclarationStatement) {
				INamespaceReference nsRef = (declaration as IUsingDeclarationStatement).NamespaceReference;
				if (nsRef != null)
					declaration = nsRef.NameExpression;
			}
			List<IElement> res = new List<IElement>();
			// A declaration from a referenced assembly is kept as it is. A source type may expand
			// into several language elements, and any other declaration becomes at most one. A
			// null conversion leaves the list empty.
			if (declaration.InReferencedAssembly)
				res.Add(declaration);
			else if (declaration is ITypeElement) {
				LanguageElementCollection langElements = LanguageElementRestorer.ConvertToLanguageElements(declaration);
				if (langElements != null)
					res.AddRange(langElements);
			}
			else {
				LanguageElement langElement = LanguageElementRestorer.ConvertToLanguageElement(declaration);
				if (langElement != null)
					res.Add(langElement);
			}
			return res;
		}
		/// <summary>
		/// Reference expressions, attributes and member initializers qualify in any file, while
		/// HTML attributes and HTML elements qualify only inside XAML files.
		/// </summary>
		protected override bool CheckStartElementValidation() {
			if (StartElement is IReferenceExpression)
				return true;
			if (StartElement is IAttributeElement)
				return true;
			if (StartElement is IMemberInitializerExpression)
				return true;
			if (SourceModelUtils.IsXamlFile(StartElement.FirstFile as SourceFile)) {
				if (StartElement is IHtmlAttribute)
					return true;
				if (StartElement is IHtmlElement)
					return true;
			}
			return false;
		}
		/// <summary>
		/// A type with a file is labelled by file name, for example " in Form1.cs", and everything
		/// else uses the base format.
		/// </summary>
		protected override string GetElementPlaceDescription(IElement element) {
			if (!(element is ITypeElement) || element.FirstFile == null)
				return base.GetElementPlaceDescription(element);
			return " in " + Path.GetFileName(element.FirstFile.Name);
		}
	}
	/// <summary>
	/// Collects the flow-break statements inside a member or a switch, and asks the caller to
	/// navigate to the end of each target.
	/// </summary>
	public class JumpToFlowBreaksNavHelper:NavigationHelperBase {
		public JumpToFlowBreaksNavHelper(IElement start):base(start) { }
		/// <summary>
		/// The place is the start line of the first range, for example " at 42". The result is
		/// empty only when Ranges is null.
		/// </summary>
		protected override string GetElementPlaceDescription(IElement element) {
			if (element.Ranges != null) {
				SourceRange range = element.Ranges[0];
				return " at " + element.Ranges[0].Start.Line;
			}
			return string.Empty;
		}
		/// <summary>
		/// The label starts with the lower-cased element type name, which gives text such as
		/// "&lt;type name in lower case&gt; at 42".
		/// </summary>
		protected override string GetElementDescription(IElement element) {
			return element.ElementType.ToString().ToLower();
		}
		public override bool NavigateToEnd {
			get {
				return true;
			}
		}
		protected override bool CheckStartElementValidation() {
			return StartElement.IsMember || StartElement is Switch;
		}
		/// <summary>
		/// Only checks that a flow-break statement exists somewhere among the descendants, without
		/// collecting them.
		/// </summary>
		protected override bool CheckFirstNavigableElement() {
			if (RecurentSearcher<IElement>.CanFindFirstElement(StartElement, null,
				new ChildrenCollectonContainer<IElement>(), new ElementTypeValidationContainer<IFlowBreakStatement>(), true))
				return true;
			return false;
		}
		protected override List<IElement> GetNavigableElements() {
			if (StartElement == null)
				return DefaultNavigableElement;
			List<IElement> res = new List<IElement>();
			// Walks the children recursively, keeps IFlowBreakStatement elements and passes a
			// comparer based on the start line of the range.
			RecurentSearcher<IElement>.SearchForElements(StartElement, null, res, new ElementTypeValidationContainer<IFlowBreakStatement>(),
				new ChildrenCollectonContainer<IElement>(), new RangeStartLineEqualityCamparer<IElement>(), true);
			return res;
		}
		public override string Name {
			get {
				return "Flow Breacks";
			}
		}
	}
	/// <summary>
	/// Lists the descendants of a class-like type, and it refuses interfaces, which
	/// JumpToImplementorsNavHelper handles instead.
	/// </summary>
	public class JumpToInheritorsNavHelper:NavigationHelperBase {
		public JumpToInheritorsNavHelper(ITypeElement start):base(start) {}
		protected override List<IElement> GetNavigableElements() {
			if (StartElement == null)
				return DefaultNavigableElement;
			List<IElement> res = new List<IElement>();
			res.AddRange(ElementHelper.GetDescendants(StartElement as ITypeElement));
			return res;
		}
		protected override bool CheckStartElementValidation() {
			return !(StartElement is IInterfaceElement);
		}
		public override string Name {
			get {
				return "Inheritors";
			}
		}
		protected override string GetElementPlaceDescription(IElement element) {
			return " in " + element.ParentNamespace.FullName;
		}
	}
	/// <summary>
	/// Reuses the descendant list but accepts only interfaces, and it keeps the inherited Name
	/// "Inheritors".
	/// </summary>
	public class JumpToImplementorsNavHelper:JumpToInheritorsNavHelper {
		public JumpToImplementorsNavHelper(ITypeElement start):base(start) { }
		protected override bool CheckStartElementValidation() {
			return (StartElement is IInterfaceElement);
		}
	}
	public class JumpToOverridesNavHelper:NavigationHelperBase {
		public JumpToOverridesNavHelper(IMemberElement start):base(start) { }
		IMemberElement[] GetOverrides(IMemberElement memberElement) {
			return ElementHelper.GetOverrides(memberElement);
		}

		/// <summary>
		/// An empty description leaves only the place text, so an override in source reads " in
		/// &lt;lower-cased parent type kind&gt; &lt;parent type name&gt;".
		/// </summary>
		protected override string GetElementDescription(IElement element) {
			return string.Empty;
		}
		protected override string GetElementPlaceDescription(IElement element) {
			if (element.InReferencedAssembly) {
				return " in " + element.RootNamespaceFullName;
			}
			return " in " + element.ParentType.ElementType.ToString().ToLower() + " " + element.ParentType.Name;
		}
		protected override bool CheckCaretPosition() {
			return true;
		}
		/// <summary>
		/// The start must be a member that is abstract, virtual or override.
		/// </summary>
		protected override bool CheckStartElementValidation() {
			if (!StartElement.IsMember)
				return false;
			return ElementHelper.IsAbstractOrVirtualOrOverride(StartElement as IMemberElement);
		}
		protected override List<IElement> GetNavigableElements() {
			if (StartElement == null)
				return DefaultNavigableElement;
			IMemberElement memberElement = StartElement as IMemberElement;
			if (memberElement == null)
				return DefaultNavigableElement;
			IMemberElement[] elements = GetOverrides(memberElement);
			if (elements == null || elements.Length == 0)
				return DefaultNavigableElement;
			return new List<IElement>(elements);
		}
		/// <summary>
		/// Repeats the modifier test and fetches the overrides directly, so the availability check
		/// does not fill the cached list.
		/// </summary>
		protected override bool CheckFirstNavigableElement() {
			if (StartElement == null)
				return false;
			IMemberElement memberElement = StartElement as IMemberElement;
			if (memberElement == null || (!memberElement.IsAbstract && !memberElement.IsOverride && !memberElement.IsVirtual))
				return false;
			IMemberElement[] elements = GetOverrides(memberElement);
			return elements != null && elements.Length != 0;
		}
		public override string Name {
			get {
				return "Overrides";
			}
		}
	}
}
