/*
 * Base for the test-discovery event arguments, giving handlers ways to find attributes on code
 * elements and read their arguments as strings. A lookup builds a full attribute name, prefilters
 * the element by its namespace imports, then matches each attribute by short name and by resolved
 * declaration, optionally walking base types, and caches the hits in AttributeCache. Argument
 * values are turned into strings by evaluating literals, string concatenations, array element
 * types and constant fields. The resolver is shared by all of these steps and is created lazily
 * when none is given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Messages;

namespace DevExpress.CodeRush.Core.Testing {
	public class UnitTestEventArgs : EventArgs {
		/// <summary>
		/// Lets "Sample" and "SampleAttribute" name the same attribute in both name building and
		/// matching.
		/// </summary>
		const string STR_AttributeSuffix = "Attribute";
		SourceTreeResolver _Resolver = null;
		public UnitTestEventArgs() {
			_Resolver = new SourceTreeResolver();
		}
		public UnitTestEventArgs(SourceTreeResolver resolver) {
			this._Resolver = resolver;
		}
		/// <summary>
		/// Only the Add operator is handled; the sides are always resolved, so nested
		/// concatenations and constants join, for example A + "y" with const A = "x" gives "xy".
		/// </summary>
		string GetPrimitiveStringFromBinary(IBinaryOperatorExpression binaryOperator) {
			if(binaryOperator == null || binaryOperator.BinaryOperator != BinaryOperatorType.Add) return string.Empty;
			string leftValue = GetPrimitiveString(binaryOperator.LeftSide, true);
			string rightValue = GetPrimitiveString(binaryOperator.RightSide, true);
			return leftValue + rightValue;
		}
		/// <summary>
		/// Returns an empty string for anything it cannot evaluate. When resolve is false, only
		/// literals produce text.
		/// </summary>
		string GetPrimitiveString(IExpression expr, bool resolve) {
			if(expr == null) return string.Empty;
			IPrimitiveExpression primitiveExpression = expr as IPrimitiveExpression;
			if(primitiveExpression == null) {
				if(!resolve) return string.Empty;
				IBinaryOperatorExpression boe = expr as IBinaryOperatorExpression;
				if(boe != null && boe.BinaryOperator == BinaryOperatorType.Add) 
					return GetPrimitiveStringFromBinary(boe);
				// An array creation is shown by the resolved element type, for example
				// "My.Tests.Foo[]"; an unresolved type falls through to the declaration lookup.
				IArrayCreateExpression ace = expr as IArrayCreateExpression;
				if(ace != null && ace.BaseType != null && ace.BaseType.BaseType != null) {
					ITypeElement resolvedType = ace.BaseType.BaseType.Resolve(Resolver) as ITypeElement;
					if(resolvedType != null)
						return resolvedType.FullName + "[]";
				}
				// The expression names something: only a const field with at least two children
				// gives text, read from its second child, with the same resolve flag.
				NodeList resolvedNodes = Resolver.FindDeclarationForExpression(expr);
				if(resolvedNodes == null || resolvedNodes.Count == 0) return string.Empty;
				IFieldElement field = resolvedNodes[0] as IFieldElement;
				if(field == null || !field.IsConst || field.Children.Count < 2)
					return string.Empty;
				return GetPrimitiveString(field.Children[1] as IExpression, resolve);
			}
			// Literals use the ToString of their value, and a null literal becomes the word
			// "null".
			if(primitiveExpression.PrimitiveType == PrimitiveType.Boolean && primitiveExpression.Value != null) {
				return primitiveExpression.Value.ToString();
			} else if(primitiveExpression.PrimitiveType == PrimitiveType.Null && primitiveExpression.Value == null) {
				return "null";
			} else {
				return primitiveExpression.Value.ToString();
			}
		}
		IAttributeElement GetAttribute(string namespaceName, string attributeName, IHasAttributes element, bool canBeDerived) {
			List<IAttributeElement> attributes = GetAttributes(namespaceName,attributeName,element,canBeDerived);
			if(attributes == null || attributes.Count == 0)
				return null;
			return attributes[0];
		}
		/// <summary>
		/// Non-derived lookups are cached per element and full name, so a later call returns the
		/// cached list directly. Derived lookups are neither read from nor stored in the cache.
		/// </summary>
		List<IAttributeElement> GetAttributes(string namespaceName, string attributeName, IHasAttributes element, bool canBeDerived) {
			string fullAttrName = GetFullName(attributeName, namespaceName);
			if(!canBeDerived && AttributeCache.GetCachedAttributes(element, fullAttrName) != null)
				return AttributeCache.GetCachedAttributes(element, fullAttrName);
			List<IAttributeElement> list = new List<IAttributeElement>();
			// The namespace prefilter applies only to non-derived lookups; when it fails, an empty
			// list is returned and nothing is cached.
			if(!IsValidElement(element, namespaceName, fullAttrName) && !canBeDerived) return list;
			foreach(IAttributeElement attribute in element.Attributes) {
				if(IsAttributeMatch(attribute, attributeName, fullAttrName, canBeDerived)) {
					list.Add(attribute);
					if(!canBeDerived)
						AttributeCache.AddCachedAttribute(element, fullAttrName, attribute);
				}
			}
			return list;
		}
		/// <summary>
		/// Returns true when the attribute's namespace could be in scope for the element: it lives
		/// in a referenced assembly, its full name starts with the namespace, or a file's using
		/// directive or alias, a project-wide import, or an attribute's written qualifier names it.
		/// </summary>
		bool IsValidElement(IHasAttributes element, string namespaceName, string fullAttrName) {
			if(element == null || string.IsNullOrEmpty(namespaceName) || element.Attributes.Count == 0) return false;
			IElement ielement = (IElement)element;
			if(ielement.InReferencedAssembly) return true;
			// The prefix test is plain StartsWith, so the namespace "My.Test" also accepts
			// "My.Tests.X".
			if(ielement.ParentNamespace != null && (!string.IsNullOrEmpty(ielement.FullName) && ielement.FullName.StartsWith(namespaceName)))
				return true;
			foreach(ISourceFile file in ielement.Files) {
				if(file.UsingList != null) {
					foreach(string usingElement in file.UsingList.Keys) {
						if(string.Compare(usingElement, namespaceName) == 0)
							return true;
					}
				}
				if(file.AliasList != null) {
					foreach(string aliasName in file.AliasList.AllKeys) {
						string alias = file.AliasList[aliasName];
						// An alias counts when its target is either the namespace or the full
						// attribute name.
						if(string.Compare(alias, namespaceName) == 0 || string.Compare(alias, fullAttrName) == 0)
							return true;
					}
				}
			}
			IProjectElement project = ielement.Project;
			if(project != null) {
				foreach(string importedNamespace in project.ImportedNamespaces) {
					if(string.Compare(importedNamespace, namespaceName) == 0)
						return true;
				}
			}
			// Rebuilds a written qualifier from its chain of type references, for example
			// [My.Tests.Sample] gives "Tests" and then "My.Tests", which is compared with the
			// namespace.
			foreach(IAttributeElement attribute in element.Attributes){
				ITypeReferenceExpression qualifier = attribute.Qualifier as ITypeReferenceExpression;
				if(qualifier != null) {
					string qualifierName = qualifier.Name;
					qualifier = qualifier.Source as ITypeReferenceExpression;
					while(qualifier != null) {
						qualifierName = qualifier.Name + "." + qualifierName;
						qualifier = qualifier.Source as ITypeReferenceExpression;
					}
					if(string.Compare(qualifierName, namespaceName, false) == 0)
						return true;
				}
			}
			return false;
		}
		/// <summary>
		/// For example ("Sample", "My.Tests") gives "My.Tests.SampleAttribute", and
		/// ("SampleAttribute", "My.Tests") gives the same without doubling the suffix.
		/// </summary>
		protected string GetFullName(string name, string namespaceName) {
			string fullName = namespaceName + "." + name;
			if(!fullName.EndsWith(STR_AttributeSuffix))
				fullName += STR_AttributeSuffix;
			return fullName;
		}
		/// <summary>
		/// When canBeDerived is false, a cheap short-name check runs first, then a file cache hit,
		/// then the resolved declaration must have exactly the full name. When it is true, the base
		/// types of the declaration are also compared.
		/// </summary>
		protected bool IsAttributeMatch(IAttributeElement attribute, string attributeName, string fullName, bool canBeDerived) {
			if(!canBeDerived && 
				string.Compare(attribute.Name, attributeName) != 0 && 
					string.Compare(attribute.Name, attributeName + STR_AttributeSuffix) != 0)
				return false;
			// The file cache is keyed by the attribute and the short name passed in, and a
			// positive result is stored only on a successful full-name match.
			if(AttributeCache.HasInFileCache(attribute, attributeName)) return true;
			ITypeElement type = Resolver.FindAttributeDeclaration(attribute) as ITypeElement;
			while(type != null) {
				if(string.Compare(type.FullName, fullName) == 0) {
					AttributeCache.AddToFileCache(attribute, attributeName);
					return true;
				}
				if(!canBeDerived) return false;
				type = type.GetBaseType(Resolver);
			}
			return false;
		}
		bool HasAttribute(ITypeElement type, string namespaceName, string attributeName) {
			return GetAttribute(namespaceName, attributeName, (IElement)type) != null;
		}
		/// <summary>
		/// The left side is resolved to its declaration, whose name is returned, so an argument
		/// that is not an assignment, or one that cannot be resolved, gives null and a null value.
		/// </summary>
		string GetNamedParam(IAssignmentExpression assignment, bool resolveValue, out string value) {
			value = null;
			if(assignment == null) return null;
			IElementCollection nodes = Resolver.FindDeclarationForExpression(assignment.LeftSide);
			if(nodes == null || nodes.Count == 0) return null;
			IElement element = nodes[0];
			string namedParameter = element.Name;
			value = GetPrimitiveString(assignment.RightSide, resolveValue);
			return namedParameter;
		}

		public bool TypeHasAttribute(ITypeElement type, string namespaceName, string attributeName, bool checkAncestors) {
			return TypeHasAttribute(type, namespaceName, attributeName, checkAncestors, false);
		}
		/// <summary>
		/// checkInherits allows derived attribute types; checkAncestors repeats the search on each
		/// base type up to System.Object.
		/// </summary>
		public bool TypeHasAttribute(ITypeElement type, string namespaceName, string attributeName, bool checkAncestors, bool checkInherits) {
			if(type == null || string.IsNullOrEmpty(namespaceName) || string.IsNullOrEmpty(attributeName)) 
				return false;
			bool result = GetAttribute(namespaceName, attributeName, (IHasAttributes)type, checkInherits) != null;
			if(checkAncestors && !result) {
				// Records visited base types so that a cyclic base chain ends with a logged stack
				// trace and false instead of looping forever.
				Hashtable resolvedTypes = new Hashtable();
				while(!result && type != null && type.FullName != "System.Object") {
					type = type.GetBaseType(Resolver);
					if(type == null) return false;
					if(resolvedTypes.Contains(type)) {
						Log.SendStackTrace("Type name: {0}. Possible parsetree corruption.", type.Name);
						return false;
					}
					resolvedTypes.Add(type, type);
					result = GetAttribute(namespaceName, attributeName, (IHasAttributes)type, checkInherits) != null;
				}
			}
			return result;
		}
		public IAttributeElement GetAttribute(string namespaceName, string attributeName, IElement element) {
			return GetAttribute(namespaceName, attributeName, element, false);
		}
		public IAttributeElement GetAttribute(string namespaceName, string attributeName, IElement element, bool canBeDerived) {
			if(string.IsNullOrEmpty(namespaceName) || string.IsNullOrEmpty(attributeName) || element == null) return null;
			return GetAttribute(namespaceName, attributeName, element as IHasAttributes, canBeDerived);
		}
		public IEnumerable<IAttributeElement> GetAttributes(string namespaceName, string attributeName, IElement element) {
			return GetAttributes(namespaceName, attributeName, element, false);
		}
		public IEnumerable<IAttributeElement> GetAttributes(string namespaceName, string attributeName, IElement element, bool canBeDerived) {
			if(string.IsNullOrEmpty(namespaceName) || string.IsNullOrEmpty(attributeName) || element == null) return null;
			return GetAttributes(namespaceName, attributeName, element as IHasAttributes, canBeDerived);
		}
		public string GetAttributeText(string namespaceName, string attributeName, IMethodElement method) {
			IAttributeElement attribute = GetAttribute(namespaceName, attributeName, method);
			return GetAttributeText(attribute);
		}
		/// <summary>
		/// Only the first argument is read, resolved fully; no attribute or no arguments gives an
		/// empty string.
		/// </summary>
		public string GetAttributeText(IAttributeElement attribute) {
			if(attribute != null && attribute.Children != null && attribute.Children.Count > 0) {
				return GetPrimitiveString(attribute.Children[0] as IExpression, true);
			}
			return string.Empty;
		}
		/// <summary>
		/// Missing attributes or arguments give an array with one empty string, so callers always
		/// get at least one element. Otherwise there is one resolved string per child, in order.
		/// </summary>
		public string[] GetParamValues(IAttributeElement attribute) {
			if(attribute == null || attribute.Children == null || attribute.Children.Count <= 0) return new string[] { string.Empty };
			string[] result = new string[attribute.Children.Count];
			for(int i = 0; i < attribute.Children.Count; i++) {
				result[i] = GetPrimitiveString(attribute.Children[i] as IExpression, true);
			}
			return result;
		}
		/// <summary>
		/// Lazily yields a name and value for each assignment-style argument whose target resolves;
		/// positional arguments are skipped.
		/// </summary>
		public IEnumerable<KeyValuePair<string, string>> GetNamedParameters(IAttributeElement attribute, bool resolveValue) {
			if(attribute == null || attribute.Children == null || attribute.Children.Count <= 0) yield break;
			foreach(IElement element in attribute.Children) {
				string value;
				string memberName = GetNamedParam(element as IAssignmentExpression, resolveValue, out value);
				if(!string.IsNullOrEmpty(memberName)) yield return new KeyValuePair<string,string>(memberName, value);
			}
		}
		/// <summary>
		/// Created on first access when the constructor received null, so every helper above always
		/// has a resolver.
		/// </summary>
		public SourceTreeResolver Resolver {
			get {
				if(_Resolver == null) _Resolver = new SourceTreeResolver();
				return _Resolver;
			}
		}
	}
}
