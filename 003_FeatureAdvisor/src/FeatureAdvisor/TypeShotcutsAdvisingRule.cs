/*
 * Suggests a type-shortcut template name for each newly added declaration, built from a prefix
 * letter for the kind of member and a mnemonic for its type. The mnemonic comes from the Type,
 * Generic1Type and Generic2Type dynamic lists, which are loaded on first use into a table keyed by
 * full type name. CheckCodeDifferences filters added nodes. CheckNewElement then finds the
 * element's type reference and prefix, turns them into text and registers the advice. For example,
 * a local whose type maps to "s" gets the name "vs". Generic types add a dot and comma-separated
 * argument mnemonics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace FeatureAdvisor {
	public class TypeShotcutsAdvisingRule : AdvisingRuleBase {
		
		/// <summary>
		/// Separates a generic type's mnemonic from its argument mnemonics, as in "L.s,i".
		/// </summary>
		private const string STR_GenericParamsDelimiter = ".";

		#region TypeShotcuts

		/// <summary>
		/// Maps an expansion text, a full type name, to a List&lt;string&gt; of shortcut names in
		/// the order they were first read; it is filled once on first access.
		/// </summary>
		private Hashtable _TypeShotcuts;

		protected Hashtable TypeShotcuts {
			get {
				if(_TypeShotcuts == null)
					LoadTypeShotcuts();
				return _TypeShotcuts;
			}
		}

		#endregion

		/// <summary>
		/// Only dynamic lists bound to one of these template variables feed the table.
		/// </summary>
		private List<string> _ListVariables = new List<string>() { "Type", "Generic1Type", "Generic2Type" };

		#region Utils

		/// <summary>
		/// An unmapped prefix, None included, yields an empty string, which CheckNewElement treats
		/// as rejection. TypeCast and Class share "c".
		/// </summary>
		private string PrefixToStr(TypeShotcutPrefix prefixType) {
			switch(prefixType) {
				case TypeShotcutPrefix.Variable: return "v";
				case TypeShotcutPrefix.VariableStatic: return "V";
				case TypeShotcutPrefix.NewInstance: return "n";
				case TypeShotcutPrefix.NewInstanceStatic: return "N";
				case TypeShotcutPrefix.ReadOnlyField: return "o";
				case TypeShotcutPrefix.ReadOnlyFieldStatic: return "O";
				case TypeShotcutPrefix.Method: return "m";
				case TypeShotcutPrefix.MethodStatic: return "M";
				case TypeShotcutPrefix.Property: return "p";
				case TypeShotcutPrefix.IndexerProperty: return "ip";
				case TypeShotcutPrefix.PropertyStatic: return "P";
				case TypeShotcutPrefix.ReadOnlyProperty: return "r";
				case TypeShotcutPrefix.ReadOnlyPropertyStatic: return "R";
				case TypeShotcutPrefix.WriteOnlyProperty: return "w";
				case TypeShotcutPrefix.WriteOnlyPropertyStatic: return "W";
				case TypeShotcutPrefix.AutoImplementedProperty: return "a";
				case TypeShotcutPrefix.AutoImplementedPropertyStatic: return "A";
				case TypeShotcutPrefix.TypeReference: return "t";
				case TypeShotcutPrefix.Constant: return "q";
				case TypeShotcutPrefix.TypeCast: return "c";
				case TypeShotcutPrefix.Class: return "c";
				default: return string.Empty;
			}
		}

		/// <summary>
		/// Reads the dynamic lists from the "Core"/"Dynamic Lists" option storage. When several
		/// entries expand to the same type, all their names are kept without duplicates, and
		/// GetTypeMnemonic uses the first.
		/// </summary>
		private void LoadTypeShotcuts() {
			DecoupledStorage storage = CodeRush.Options.GetStorage("Core", "Dynamic Lists");
			DynamicListCollection lists = new DynamicListCollection();
			lists.Load(storage);

			_TypeShotcuts = new Hashtable();
			foreach(DynamicList list in lists)
				if(_ListVariables.Contains(list.TemplateVariable))
					foreach(DynamicEntry entry in list.Entries.Values) {
						if(_TypeShotcuts.ContainsKey(entry.ExpansionText)) {
							List<string> currentShortcuts = _TypeShotcuts[entry.ExpansionText] as List<string>;
							if(!currentShortcuts.Contains(entry.Name))
								currentShortcuts.Add(entry.Name);
						} else
							_TypeShotcuts.Add(entry.ExpansionText, new List<string>() { entry.Name });
					}
		}

		/// <summary>
		/// Picks the prefix from the element's exact ElementType. An initialized variable gets a
		/// prefix only when its initializer is a new-expression, a constructor initializer or a
		/// type cast. Otherwise the prefix stays None while the type reference is still returned,
		/// and ValidateTypeRefAndPrefix rejects the pair.
		/// </summary>
		private TypeReferenceExpression GetTypeReferenceFormVariable(IElement element, out TypeShotcutPrefix prefix) {
			prefix = TypeShotcutPrefix.None;
			BaseVariable variable = element as BaseVariable;
			if(variable == null)
				return null;

			// Only fields distinguish static; locals always get the plain variable prefix.
			// 044's fields and locals are both of type Variable; IsField and IsLocal tell them apart.
			if(element.ElementType == LanguageElementType.FieldVariable || element.ElementType == LanguageElementType.Variable && variable.IsField)
				prefix = variable.IsStatic ? TypeShotcutPrefix.VariableStatic : TypeShotcutPrefix.Variable;
			else if(element.ElementType == LanguageElementType.LocalVariable || element.ElementType == LanguageElementType.Variable && variable.IsLocal)
				prefix = TypeShotcutPrefix.Variable;
			else if(element.ElementType == LanguageElementType.InitializedVariable) {
				// Reached only when ElementType is InitializedVariable, so the cast is expected to
				// succeed.
				InitializedVariable initVariable = variable as InitializedVariable;
				Expression expression = initVariable.Expression;
				if(expression != null && (expression.ElementType == LanguageElementType.NewOperatorExpression || expression.ElementType == LanguageElementType.ConstructorInitializer)) {
					if(initVariable.IsReadOnly)
						prefix = variable.IsStatic ? TypeShotcutPrefix.ReadOnlyFieldStatic : TypeShotcutPrefix.ReadOnlyField;
					else
						prefix = variable.IsStatic ? TypeShotcutPrefix.NewInstanceStatic : TypeShotcutPrefix.NewInstance;
				} else if(expression != null && expression.ElementType == LanguageElementType.TypeCastExpression)
					prefix = TypeShotcutPrefix.TypeCast;
			}
			return variable.MemberTypeReference;
		}

		private TypeReferenceExpression GetTypeReferenceFormMethod(IElement element, out TypeShotcutPrefix prefix) {
			prefix = TypeShotcutPrefix.None;
			Method method = element as Method;
			if(method == null)
				return null;

			prefix = method.IsStatic ? TypeShotcutPrefix.MethodStatic : TypeShotcutPrefix.Method;
			return method.MemberTypeReference;
		}

		private TypeReferenceExpression GetTypeReferenceFormProperty(IElement element, out TypeShotcutPrefix prefix) {
			prefix = TypeShotcutPrefix.None;
			Property property = element as Property;
			if(property == null)
				return null;

			// Order matters here: an indexer takes precedence over everything else, and an
			// auto-property counts only with both accessors. A property with both accessors or
			// with none gets the plain Property prefix.
			if(property.IsIndexed)
				prefix = TypeShotcutPrefix.IndexerProperty;
			else if(property.IsAutoImplemented && property.HasGetter && property.HasSetter) {
				prefix = property.IsStatic ? TypeShotcutPrefix.AutoImplementedPropertyStatic : TypeShotcutPrefix.AutoImplementedProperty;
			} else if(property.HasGetter && !property.HasSetter)
				prefix = property.IsStatic ? TypeShotcutPrefix.ReadOnlyPropertyStatic : TypeShotcutPrefix.ReadOnlyProperty;
			else if(!property.HasGetter && property.HasSetter)
				prefix = property.IsStatic ? TypeShotcutPrefix.WriteOnlyPropertyStatic : TypeShotcutPrefix.WriteOnlyProperty;
			else
				prefix = property.IsStatic ? TypeShotcutPrefix.PropertyStatic : TypeShotcutPrefix.Property;

			return property.MemberTypeReference;
		}

		private TypeReferenceExpression GetTypeReferenceFormTypeRef(IElement element, out TypeShotcutPrefix prefix) {
			prefix = TypeShotcutPrefix.None;
			if(!(element is TypeReferenceExpression))
				return null;

			prefix = TypeShotcutPrefix.TypeReference;
			return element as TypeReferenceExpression;
		}

		private TypeReferenceExpression GetTypeReferenceFormConst(IElement element, out TypeShotcutPrefix prefix) {
			prefix = TypeShotcutPrefix.None;
			Const constant = element as Const;
			if(constant == null)
				return null;

			prefix = TypeShotcutPrefix.Constant;
			return constant.MemberTypeReference;
		}

		private TypeReferenceExpression GetTypeReferenceFormTypeCast(IElement element, out TypeShotcutPrefix prefix) {
			prefix = TypeShotcutPrefix.None;
			TypeCastExpression cast = element as TypeCastExpression;
			if(cast == null)
				return null;

			// A cast counts only when it is the whole initializer of its enclosing variable; a
			// cast nested deeper in the initializer returns null with prefix None.
			InitializedVariable variable = cast.GetParent(LanguageElementType.InitializedVariable) as InitializedVariable;
			if(variable != null && variable.Expression == cast) {
				prefix = TypeShotcutPrefix.TypeCast;

				return cast.FirstDetail as TypeReferenceExpression;
			}
			return null;
		}

		/// <summary>
		/// The prefix is set to Class before the ancestor check. A class with no base or with
		/// System.Object as its base returns null, and CheckNewElement still goes on, producing the
		/// bare name "c".
		/// </summary>
		private TypeReferenceExpression GetTypeReferenceFormClass(IElement element, out TypeShotcutPrefix prefix) {
			prefix = TypeShotcutPrefix.None;
			Class cls = element as Class;
			if(cls == null)
				return null;

			prefix = TypeShotcutPrefix.Class;
			TypeReferenceExpression ancestor = cls.PrimaryAncestorType;
			if(ancestor == null || ancestor.FullSignature == "System.Object")
				return null;
			return ancestor;
		}

		/// <summary>
		/// element is passed by ref because accessor and indexer-property nodes are replaced by
		/// their Parent. That parent is then read as a Property, and the advice goes on it. Element
		/// types not listed give null with prefix None.
		/// </summary>
		private TypeReferenceExpression GetTypeReferenceFormElement(ref IElement element, out TypeShotcutPrefix prefix) {
			TypeReferenceExpression result = null;
			prefix = TypeShotcutPrefix.None;

			if(element == null)
				return null;


			switch(element.ElementType) {
				case LanguageElementType.FieldVariable:
				case LanguageElementType.LocalVariable:
				case LanguageElementType.Variable:
				case LanguageElementType.InitializedVariable:
					result = GetTypeReferenceFormVariable(element, out prefix);
					break;
				case LanguageElementType.Method:
					result = GetTypeReferenceFormMethod(element, out prefix);
					break;
				case LanguageElementType.Property:
					result = GetTypeReferenceFormProperty(element, out prefix);
					break;
				case LanguageElementType.Getter:
				case LanguageElementType.Setter:
				case LanguageElementType.IndexerProperty:
					element = element.Parent;
					result = GetTypeReferenceFormProperty(element, out prefix);
					break;
				case LanguageElementType.Constant:
					result = GetTypeReferenceFormConst(element, out prefix);
					break;
				case LanguageElementType.TypeCastExpression:
					result = GetTypeReferenceFormTypeCast(element, out prefix);
					break;
				case LanguageElementType.Class:
					result = GetTypeReferenceFormClass(element, out prefix);
					break;
			}
			return result;
		}

		/// <summary>
		/// A missing key makes the Hashtable indexer return null, so unknown types yield an empty
		/// string.
		/// </summary>
		private string GetTypeMnemonic(string typeName) {
			List<string> shortcuts = TypeShotcuts[typeName] as List<string>;
			if(shortcuts != null && shortcuts.Count > 0)
				return shortcuts[0];
			return string.Empty;
		}

		/// <summary>
		/// Each type argument is resolved and looked up by full name. If any argument has no
		/// mnemonic the whole result is empty, so for two arguments mapping to "s" and "i" the
		/// result is "s,i", but if either were unknown it would be "".
		/// </summary>
		private string GetTypeArgsMnemonics(TypeReferenceExpression typeRef, SourceTreeResolver resolver) {
			if(!typeRef.IsGeneric)
				return string.Empty;

			string result = string.Empty;
			foreach(TypeReferenceExpression arg in typeRef.TypeArguments) {
				ITypeElement element = arg.Resolve(resolver) as ITypeElement;
				string argTypeName = element == null ? arg.FullSignature : element.RootNamespaceFullName;
				string argMnemonic = GetTypeMnemonic(argTypeName);
				if(string.IsNullOrEmpty(argMnemonic))
					return string.Empty;

				result += string.IsNullOrEmpty(result) ? argMnemonic : "," + argMnemonic;
			}
			return result;
		}

		private string GetTypeMnemonic(TypeReferenceExpression typeRef) {
			if(typeRef == null)
				return string.Empty;

			// Resolved types are named by RootNamespaceFullName; unresolved references fall back
			// to the signature as written.
			SourceTreeResolver resolver = ParserServices.SourceTreeResolver as SourceTreeResolver;

			ITypeElement element = typeRef.Resolve(resolver) as ITypeElement;
			string typeName = element == null ? typeRef.FullSignature : element.RootNamespaceFullName;
			// Resolved generic names carry an arity suffix, e.g.
			// "System.Collections.Generic.List`1" becomes "System.Collections.Generic.List" before
			// the lookup; a name without a backtick here is used as it is.
			if(typeRef.IsGeneric && typeName.IndexOf('`') >= 0)
				typeName = typeName.Substring(0, typeName.IndexOf('`'));

			// For a generic type whose base name is known, the result is mnemonic, dot, then
			// argument mnemonics. If no argument maps, it is still mnemonic plus a trailing dot.
			string mnemonic = GetTypeMnemonic(typeName);
			if(!string.IsNullOrEmpty(mnemonic))
				return mnemonic + (typeRef.IsGeneric ? STR_GenericParamsDelimiter + GetTypeArgsMnemonics(typeRef, resolver) : string.Empty);

			//May be use's partial realization of generic type
			if(!typeRef.IsGeneric)
				return string.Empty;		//No generic, return empty string

			// Fallback for generics: any key that contains the type name, or is contained in it,
			// is a candidate. The first one in Hashtable enumeration order is used, and that order
			// is not specified.
			List<string> possibleTypes = new List<string>();
			foreach(string fullQualifier in TypeShotcuts.Keys)
				if(typeName.Contains(fullQualifier) || fullQualifier.Contains(typeName))
					possibleTypes.Add(fullQualifier);

			if(possibleTypes != null && possibleTypes.Count > 0)
				return GetTypeMnemonic(possibleTypes[0]) + STR_GenericParamsDelimiter + GetTypeArgsMnemonics(typeRef, resolver);
			return string.Empty;
		}

		/// <summary>
		/// Class needs no type reference, as a class without a usable base still gets advice; every
		/// other kind needs both a type reference and a prefix.
		/// </summary>
		private bool ValidateTypeRefAndPrefix(TypeShotcutPrefix prefixType, TypeReferenceExpression typeRef) {
			if(prefixType == TypeShotcutPrefix.Class)
				return true;
			if(typeRef == null || prefixType == TypeShotcutPrefix.None)
				return false;
			return true;
		}

		/// <summary>
		/// Only the Variable and NewInstance prefixes need a type mnemonic. Other kinds may end up
		/// with the prefix alone, for example "m" for a method whose return type has no shortcut.
		/// </summary>
		private bool ValidateTypeMnemonicAndPrefix(TypeShotcutPrefix prefixType, string typeMnemonic) {
			if(prefixType == TypeShotcutPrefix.Variable && string.IsNullOrEmpty(typeMnemonic))
				return false;
			if(prefixType == TypeShotcutPrefix.NewInstance && string.IsNullOrEmpty(typeMnemonic))
				return false;
			return true;
		}

		/// <summary>
		/// For a property, the links are accessors that are empty, a getter holding a single
		/// Return, or a setter holding a single Assignment. If none qualifies, the property itself
		/// is the only link, and the property and links go to InitializeUserCodeBinding before the
		/// advice is added. Other elements go straight to the base AddAdvice.
		/// </summary>
		private void AddAdvice(string name, IElement newElement) {
			if(newElement.ElementType == LanguageElementType.Property) {
				List<IElement> links = new List<IElement>();
				Property property = newElement as Property;

				LanguageElement getter = property.Getter;
				LanguageElement setter = property.Setter;

				if(getter != null) {
					if(getter.NodeCount == 0)
						links.Add(getter);
					else if(getter.NodeCount == 1 && getter.Nodes[0] is Return)
						links.Add(getter);
				}
				if(setter != null) {
					if(setter.NodeCount == 0)
						links.Add(setter);
					else if(setter.NodeCount == 1 && setter.Nodes[0] is Assignment)
						links.Add(setter);
				}

				if(links.Count == 0)
					links.Add(property);

				FeatureAdvice advice = CreateAdvice(name, FeatureAdviceType.Template, newElement);
				InitializeUserCodeBinding(new List<IElement>() { property }, links, advice);
				AddAdvice(advice);
			} else
				AddAdvice(name, FeatureAdviceType.Template, newElement);
		}

		/// <summary>
		/// An indexer's name is "ip" alone, with no type mnemonic appended.
		/// </summary>
		private string ConcatPrefixWithTypeMnemonicIfNeed(TypeShotcutPrefix prefixType, string prefix, string typeMnemonic) {
			if(prefixType == TypeShotcutPrefix.IndexerProperty)
				return prefix;
			return prefix + typeMnemonic;
		}

		#endregion

		/// <summary>
		/// Returns false at the first failed step: no type reference or prefix, no prefix text, or
		/// a missing mnemonic where one is required. It returns true once an advice has been added.
		/// </summary>
		private bool CheckNewElement(IElement newElement) {
			if(newElement == null)
				return false;

			TypeShotcutPrefix prefixType = TypeShotcutPrefix.None;
			TypeReferenceExpression typeRef = GetTypeReferenceFormElement(ref newElement, out prefixType);
			if(!ValidateTypeRefAndPrefix(prefixType, typeRef))
				return false;

			string prefix = PrefixToStr(prefixType);
			if(string.IsNullOrEmpty(prefix))
				return false;


			string typeMnemonic = GetTypeMnemonic(typeRef);
			if(!ValidateTypeMnemonicAndPrefix(prefixType, typeMnemonic))
				return false;

			string name = ConcatPrefixWithTypeMnemonicIfNeed(prefixType, prefix, typeMnemonic);
			AddAdvice(name, newElement);
			return true;
		}

		/// <summary>
		/// Every qualifying added node is checked, and the result of CheckNewElement is ignored. An
		/// added node qualifies when the helpers judge it really new, its modifiers unchanged, its
		/// name valid, and not an invalid detail node.
		/// </summary>
		public override void CheckCodeDifferences(CodeDifferenceCollection differences) {
			foreach(CodeDifference difference in differences)
				if(difference.Difference == CodeDifferenceType.AddNode
						&& AdvisingHelper.IsElementRealyNew(difference.NewElement, differences)
						&& !AdvisingHelper.ElementModifierChanged(difference.NewElement as LanguageElement, differences)
						&& AdvisingHelper.ElementNameIsValid(difference.NewElement)
						&& !AdvisingHelper.IsInvalidDetailNode(difference.NewElement))
					CheckNewElement(difference.NewElement);
		}
	}
}
