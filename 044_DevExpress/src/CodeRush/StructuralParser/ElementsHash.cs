/*
 * Turns a collection of parsed elements into a flat collection of lightweight elements and offers
 * indexed, counted access to it. The constructor converts the input first, then gives the source
 * file as parent to each result that accepts one. Conversion walks the top-level elements with one
 * converter and handles each element by its kind. Attribute sections are split into their
 * attributes, and extern declarations are replaced by their converted children. Script definitions
 * with a JavaScript attribute found inside some converted elements are registered with the shared
 * script scope model while conversion runs.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using EnvDTE;

namespace DevExpress.CodeRush.StructuralParser {
	class ElementsHash {
		#region Members
		IElementCollection _LiteElements;
		#endregion
		public ElementsHash(SourceFile file, IElementCollection elements) {
			// Parents are set after conversion, so only the converted elements get the file as
			// parent, never the input elements.
			_LiteElements = ProcessElements(elements);
			SetParentsForLiteElements(file, _LiteElements);
		}
		#region Helpers
		/// <summary>
		/// A null file or collection leaves every parent unset. Elements that do not implement
		/// IElementModifier are skipped without error.
		/// </summary>
		void SetParentsForLiteElements(SourceFile file, IElementCollection elements) {
			if (file == null || elements == null)
				return;
			for (int i = 0; i < elements.Count; i++) {
				IElementModifier modifier = elements[i] as IElementModifier;
				if (modifier != null)
					modifier.SetParent(file);
			}
		}
		/// <summary>
		/// Each non-null attribute of the section is added on its own, so the section itself never
		/// appears in the output. A null converter adds nothing.
		/// </summary>
		static void BuildAttributeSection(IElementCollection result, LiteConverter converter, IAttributeSectionElement section) {
			if (section == null || converter == null)
				return;
			var attributes = section.Attributes;
			if (attributes == null)
				return;
			for (int i = 0, n = attributes.Count; i < n; i++) {
				var attribute = attributes[i];
				if (attribute == null)
					continue;
				var liteAttribute = ConvertIfNeeded(converter, attribute) as IAttributeElement;
				if (liteAttribute != null)
					result.Add(liteAttribute);
			}
		}
		/// <summary>
		/// Each ConvertIfNeeded overload follows the same steps. Null input gives null, and a
		/// LiteElement is returned unchanged. An instance of the expected concrete class goes to
		/// the converter. Any other implementation gives null, which callers then leave out.
		/// </summary>
		static IElement ConvertIfNeeded(LiteConverter converter, INamespaceReference reference) {
			if (reference == null)
				return null;
			if (reference is LiteElement)
				return reference;
			NamespaceReference r = reference as NamespaceReference;
			if (r == null)
				return null;
			return converter.ConvertElement(r);
		}
		static IElement ConvertIfNeeded(LiteConverter converter, IExternAlias alias) {
			if (alias == null)
				return null;
			if (alias is LiteElement)
				return alias;
			ExternAlias a = alias as ExternAlias;
			if (a == null)
				return null;
			return converter.ConvertElement(a);
		}
		static IElement ConvertIfNeeded(LiteConverter converter, IAttributeElement attribute) {
			if (attribute == null)
				return null;
			if (attribute is LiteElement)
				return attribute;
			Attribute a = attribute as Attribute;
			if (a == null)
				return null;
			return converter.ConvertElement(a);
		}
		static IElement ConvertIfNeeded(LiteConverter converter, IReferenceExpression expression) {
			if (expression == null)
				return null;
			if (expression is LiteElement)
				return expression;
			ReferenceExpressionBase re = expression as ReferenceExpressionBase;
			if (re == null)
				return null;
			return converter.ConvertElement(re);
		}
		static IElement ConvertIfNeeded(LiteConverter converter, IStatement statement) {
			if (statement == null)
				return null;
			if (statement is LiteElement)
				return statement;
			Statement re = statement as Statement;
			if (re == null)
				return null;
			return converter.ConvertElement(re);
		}
		static IElement ConvertIfNeeded(LiteConverter converter, IElement element) {
			if (element == null)
				return null;
			if (element is LiteElement)
				return element;
			LanguageElement le = element as LanguageElement;
			if (le == null)
				return null;
			return converter.ConvertElement(le);
		}
		/// <summary>
		/// Only the first matching branch runs, so the order of the tests decides the case. For
		/// example, an attribute section that has a target node fails its test and is checked
		/// against the later branches. Only the member branch and the HTML branch record
		/// convertedElement, so only their results are searched for scripts. An element that
		/// matches no branch is dropped, along with its children.
		/// </summary>
		void CollectLiteStructure(IElementCollection list, LiteConverter converter, IElement element) {
			if (list == null || element == null)
				return;
			IElement convertedElement = null;
			if (element is INamespaceReference) {
				IElement result = ConvertIfNeeded(converter, (INamespaceReference)element);
				if (result != null)
					list.Add(result);
			} else if (element is IExternAlias) {
				IElement result = ConvertIfNeeded(converter, (IExternAlias)element);
				if (result != null)
					list.Add(result);
			} else if (element is IAttributeSectionElement && !((IAttributeSectionElement)element).HasTargetNode) {
				BuildAttributeSection(list, converter, (IAttributeSectionElement)element);
			} else if (element is IAttributeElement && !((IAttributeElement)element).HasTargetNode) {
				IElement result = ConvertIfNeeded(converter, (IAttributeElement)element);
				if (result != null)
					list.Add(result);
			} else if (element is TemplateModifier) {
				IElement result = converter.ConvertElement(element as TemplateModifier);
				if (result != null)
					list.Add(result);
			} else if (element is IMethodElement || element is IAnonymousMethodExpression || element is IObjectInitializerExpression || element is IPropertyElement || element is IEventElement || element is IBaseVariable || element.IsFakeNode) {
				IElement result = ConvertIfNeeded(converter, element);
				if (result != null)
					list.Add(result);
				convertedElement = result;
			} else if (element is IExternDeclaration) {
				// An extern declaration adds its converted children instead of itself.
				// ProcessElements builds a new converter for this nested level.
				IElementCollection subElements = ProcessElements(element.Children);
				if (subElements != null && subElements.Count > 0)
					list.AddRange(subElements);
			} else if (element is IReferenceExpression) {
				IElement result = ConvertIfNeeded(converter, (IReferenceExpression)element);
				if (result != null)
					list.Add(result);
			} else if (element is IStatement) {
				IElement result = ConvertIfNeeded(converter, (IStatement)element);
				if (result != null)
					list.Add(result);
			} else if (element is IHtmlElement) {
				IElement result = ConvertIfNeeded(converter, (IHtmlElement)element);
				if (result != null)
					list.Add(result);
				convertedElement = result;
			}
			TakeScriptsFromElement(convertedElement);
		}

		/// <summary>
		/// The search stops at a script definition. It is registered if it has a JavaScript
		/// attribute, and its children are never searched. For any other element, every descendant
		/// is searched.
		/// </summary>
		private void TakeScriptsFromElement(IElement element) {
			if (element == null)
				return;
			if (element is IHtmlScriptDefinition) {
				IHtmlScriptDefinition script = (IHtmlScriptDefinition)element;
				if (LiteModelUtils.ContainsJavaScriptAttribute(script)) {
					ScriptScopeModel.Instance.RegisterScript(script);
					return;
				}
			} else
				TakeScriptsFromElements(element.Children);
		}
		private void TakeScriptsFromElements(IElementCollection elements) {
			if (elements == null)
				return;
			foreach (IElement element in elements)
				TakeScriptsFromElement(element);
		}
		void CollectLiteStructure(IElementCollection list, IElementCollection elements) {
			if (elements == null)
				return;
			// One converter is shared by every element at this level.
			LiteConverter converter = new LiteConverter();
			for (int i = 0, n = elements.Count; i < n; i++) {
				CollectLiteStructure(list, converter, elements[i]);
			}
		}

		IElementCollection ProcessElements(IElementCollection elements) {
			IElementCollection list = new IElementCollection();
			CollectLiteStructure(list, elements);
			return list;
		}
		#endregion
		#region Properties

		public IElementCollection Elements {
			get { return _LiteElements; }
		}
		/// <summary>
		/// The null guard returns null. ProcessElements always returns a new collection, so the
		/// indexer of that collection decides what happens when the index is out of range.
		/// </summary>
		public IElement this[int index] {
			get {
				if (_LiteElements == null)
					return null;
				return _LiteElements[index];
			}
		}
		/// <summary>
		/// Returns 0 when no collection exists. Otherwise it counts the converted elements, not the
		/// input elements.
		/// </summary>
		public int Count {
			get {
				if (_LiteElements == null)
					return 0;
				return _LiteElements.Count;
			}
		}
		#endregion
	}
}
