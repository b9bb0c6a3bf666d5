/*
 * Decides whether a XAML property value equals the default value of that property, so that a
 * redundant attribute can be recognized. The default is taken from a dependency property's
 * metadata, from a base type's registration under the same name, from the override strings of a
 * referenced type parsed as C#, or from a DefaultValue attribute. The comparison depends on the
 * kind of default. A primitive default is compared with the attribute text by type. An enum member
 * default is compared by name. Any other default is turned into C# text and matched against the
 * known WPF boxed constants, which map to true, false, string.Empty and a few enum names.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.IO;



using System.Globalization;


namespace DevExpress.CodeRush.StructuralParser {
    public static class XamlAttrDefaultValueHelper {
        /// <summary>
        /// These are full names of WPF boxed constant fields, used as defaults in place of
        /// literals; CheckElementString maps each one to the value it stands for.
        /// </summary>
        const string STR_TrueBox = "MS.Internal.KnownBoxes.BooleanBoxes.TrueBox";
        const string STR_FalseBox = "MS.Internal.KnownBoxes.BooleanBoxes.FalseBox";

        const string STR_VisibilityVisibleBox = "MS.Internal.KnownBoxes.VisibilityBoxes.VisibleBox";
        const string STR_VisibilityHiddenBox = "MS.Internal.KnownBoxes.VisibilityBoxes.HiddenBox";
        const string STR_VisibilityCollapsedBox = "MS.Internal.KnownBoxes.VisibilityBoxes.CollapsedBox";

        const string STR_FillRuleEvenOddBox = "MS.Internal.KnownBoxes.FillRuleBoxes.EvenOddBox";
        const string STR_FillRuleNonzeroBox = "MS.Internal.KnownBoxes.FillRuleBoxes.NonzeroBox";

        const string STR_StringEmpty = "System.String.Empty";

        /// <summary>
        /// The out parameter is set to the enclosing property initializer as soon as one is found,
        /// even when the method later returns false. For entity types from referenced assemblies,
        /// an override default string replaces the passed defaultValueExpression.
        /// </summary>
        public static bool IsInitializedByDefaultValue(IExpression defaultValueExpression, IElement propertyReference, ISourceTreeResolver resolver, out IElement propertyInitializer) {
            propertyInitializer = null;
            if (propertyReference == null)
                return false;
            propertyInitializer = XamlResolvingHelper.GetParentXamlPropertyInitializer(propertyReference);
            if (propertyInitializer == null)
                return false;
            IExpression valueExpression = XamlResolvingHelper.GetXamlPropertyInitializerRightSide(propertyInitializer);
            if (valueExpression == null)
                return false;
            // The resolver must be a SourceTreeResolver, because this explicit cast throws for any
            // other implementation.
            XamlEntityResolvigResult resolvingResult = XamlResolvingHelper.ResolveParentXamlEntity((SourceTreeResolver) resolver, propertyReference);
            if (resolvingResult != null && resolvingResult.EntityType != null && resolvingResult.EntityType.InReferencedAssembly) {
                string code = GetDefaultValueStr(propertyReference, resolvingResult.EntityType);
                if (!string.IsNullOrEmpty(code)) {
                    ParserBase parser = ParserServices.LanguageService.GetParserFromLanguageID("CSharp");
                    if (parser != null) {
                        // The override string is wrapped as "var i = <code>;" so that it parses as
                        // a statement, and the initializer of the first implicit variable becomes
                        // the default expression. If parsing gives anything else, the passed
                        // default is kept.
                        System.Collections.IList list = parser.ParseStatements("var i = " + code + ";") as System.Collections.IList;
                        if (list != null && list.Count > 0) {
                            ImplicitVariable variableDecl = list[0] as ImplicitVariable;
                            if (variableDecl != null) {
                                defaultValueExpression = variableDecl.Expression;
                            }
                        }
                    }
                }
            }
            if (defaultValueExpression == null)
                return false;

            return HasDefaultValue(valueExpression, defaultValueExpression, resolver);
		}

        /// <summary>
        /// Walks up the base types and returns the first non-empty override for the property's
        /// name; the recursion ends when GetBaseType gives null.
        /// </summary>
        private static string GetDefaultValueStr(IElement propertyReference, ITypeElement entityType) {
            if (entityType == null || propertyReference == null)
                return null;

            IHasDependencyPropertyOverrides overridesEntityType = entityType as IHasDependencyPropertyOverrides;
            if (overridesEntityType != null && overridesEntityType.HasOverrides) {
                string defaultValue = overridesEntityType.GetDefaultValue(propertyReference.Name);
                if (!string.IsNullOrEmpty(defaultValue))
                    return defaultValue;
            }

            return GetDefaultValueStr(propertyReference, entityType.GetBaseType());
        }

        /// <summary>
        /// Finds the XAML element at the attribute's start, climbs to its property initializer, and
        /// takes the declared property on the left side. It then compares that property's default
        /// expression with the raw attribute text.
        /// </summary>
        public static bool IsDefaultValueAttribute(IHtmlAttribute attribute)  {
            if (attribute == null)
                return false;
            
            SourceRange attributeRange = (SourceRange)attribute.FirstRange;
            IElement xamlElement = XamlResolvingHelper.FindXamlElement(attribute, attributeRange.Start);
            if (xamlElement == null)
                return false;
			xamlElement = XamlResolvingHelper.GetParentXamlPropertyInitializer(xamlElement);
            IElement propertyReference = XamlResolvingHelper.GetXamlPropertyInitializerLeftSide(xamlElement);
            if (propertyReference == null)
                return false;
            IElement property = propertyReference.GetDeclaration();
            IExpression defaultValueExpression = GetDefaultValueExpression(property);
            bool result = CheckDefaultValue(defaultValueExpression, attribute.Value);
            return result;
        }
        /// <summary>
        /// If the value resolves to a member and the default also resolves to one, only their full
        /// names are compared, and that result is returned. For example, Visibility.Collapsed
        /// against a default of Visibility.Visible gives false. Otherwise the default's literal
        /// value is used, or the name of the member it resolves to, and it is checked against the
        /// value's name. If no default data is found, the result is false.
        /// </summary>
        public static bool HasDefaultValue(IExpression valueExpression, IExpression defaultValueExpression, ISourceTreeResolver resolver) {
            IElement valueDeclaration = resolver.GetDeclaration(valueExpression);
            if (valueDeclaration is IMemberElement) {
                IMemberElement defaultValue = resolver.GetDeclaration(defaultValueExpression) as IMemberElement;
                if (defaultValue != null)
                    return CheckEnumDefaultValue(defaultValue.FullName, valueDeclaration.FullName);
                
                IQualifiedElementReferenceExpression defaultValueElement = defaultValueExpression as IQualifiedElementReferenceExpression;
                if (defaultValueElement != null)
                    return CheckElementString(defaultValueElement.FullSignature, valueDeclaration.Name);

            }
            
            IPrimitiveExpression defaultValueRef = defaultValueExpression as IPrimitiveExpression;
            string valueName = valueDeclaration != null ? valueDeclaration.Name : valueExpression.Name;
            object defaultValueData = defaultValueRef != null ? defaultValueRef.Value : null;
            if (defaultValueData == null && defaultValueExpression is IQualifiedElementReferenceExpression) {
                IMemberElement dataRef = resolver.GetDeclaration(defaultValueExpression) as IMemberElement;
                if (dataRef != null)
                    defaultValueData = dataRef.Name;
            }
            return defaultValueData != null && CheckPrimitiveDefaultValue(defaultValueData, valueName);
        }
		/// <summary>
		/// A dependency property uses its registered metadata default; any other element is treated
		/// as a simple property, and non-properties give null.
		/// </summary>
		public static IExpression GetDefaultValueExpression(IElement property) {
			IDependencyPropertyElement dependencyProp = property as IDependencyPropertyElement;
			if (dependencyProp != null)
				return GetDefaultValueExpressionForDependencyProperty(dependencyProp);
			return GetDefaultValueExpressionForSimpleProperty(property as IPropertyElement);
		}

        /// <summary>
        /// If the property has no default of its own, the search uses the first base type that
        /// registers the same name with a default. For GridLength and FigureLength, the second
        /// constructor argument is used: new GridLength(1, GridUnitType.Star) yields
        /// GridUnitType.Star, whose name matches "*" in CheckEnumDefaultValue.
        /// </summary>
        private static IExpression GetDefaultValueExpressionForDependencyProperty(IDependencyPropertyElement dependencyProperty) {
            IExpression defaultValueExpression = dependencyProperty.DefaultValue;
            if (defaultValueExpression == null)
                defaultValueExpression = FindInBaseType(dependencyProperty, null);

            if (defaultValueExpression == null)
                return null;

            IObjectCreationExpression defaultValueCreation = defaultValueExpression as IObjectCreationExpression;
            if (defaultValueCreation != null && defaultValueCreation.ObjectType != null) {
                IElement type = defaultValueCreation.ObjectType.GetDeclaration();
                string typeName = type != null ? type.FullName : null;
                if (typeName == "System.Windows.GridLength" || typeName == "System.Windows.FigureLength") {
                    if (defaultValueCreation.Arguments != null && defaultValueCreation.Arguments.Count > 1)
                        defaultValueExpression = defaultValueCreation.Arguments[1];
                }
            }

            return defaultValueExpression;            
        }

        /// <summary>
        /// The checks run in this order: a literal default, then an enum member matched by the
        /// expression's name, then the generated C# text of the expression matched against the
        /// known box names.
        /// </summary>
        private static bool CheckDefaultValue(IExpression defaultValue, string attributValue) {
            if (defaultValue == null)
                return false;

            IPrimitiveExpression primitiveDefaultValue = defaultValue as IPrimitiveExpression;
            if (primitiveDefaultValue != null) {
                return CheckPrimitiveDefaultValue(primitiveDefaultValue.Value, attributValue);
            }

            IMemberElement reference = defaultValue.GetDeclaration() as IMemberElement;
            if (reference != null && reference.ElementType == LanguageElementType.Enum)
                return CheckEnumDefaultValue(defaultValue.Name, attributValue);

            string valueRef = GetElementString(defaultValue);
            return CheckElementString(valueRef, attributValue);
        }

        /// <summary>
        /// Any code text other than the listed constants gives false.
        /// </summary>
        private static bool CheckElementString(string code, string attributValue) {            
            switch (code)
            {
                case STR_TrueBox:
                    return CheckBooleanDefaultValue(true, attributValue);
                case STR_FalseBox:
                    return CheckBooleanDefaultValue(false, attributValue);
                case STR_StringEmpty:
                    return CheckStringDefaultValue(string.Empty, attributValue);
                
                case STR_VisibilityVisibleBox:
                    return CheckEnumDefaultValue("Visible", attributValue);
                case STR_VisibilityHiddenBox:
                    return CheckEnumDefaultValue("Hidden", attributValue);
                case STR_VisibilityCollapsedBox:
                    return CheckEnumDefaultValue("Collapsed", attributValue);       

                case STR_FillRuleEvenOddBox:
                    return CheckEnumDefaultValue("EvenOdd", attributValue);
                case STR_FillRuleNonzeroBox:
                    return CheckEnumDefaultValue("Nonzero", attributValue);
                default:
                    return false;
            }
        }

        /// <summary>
        /// The field in the enclosing class with the property's name must be initialized by a call
        /// to DependencyProperty.Register. The last parameter of type PropertyMetadata gives the
        /// position of the metadata argument, and the constructor parameter named defaultValue
        /// gives the position inside it. For Register("X", typeof(int), typeof(C), new
        /// PropertyMetadata(5)), the positions 3 and 0 yield the expression 5.
        /// </summary>
        private static IExpression GetDefaultValueFromPropertyInitializer(IElement property, ISourceTreeResolver resolver) {
            ITypeElement parentType = property.GetParent(LanguageElementType.Class) as ITypeElement;
            if (parentType == null || resolver == null)
                return null;
            IFieldElement field = parentType.FindMember(property.Name) as IFieldElement;
            if (field == null)
                return null;
            IMethodCallExpression methodCall = field.Expression as IMethodCallExpression;
            if (methodCall == null)
                return null;
            IMethodElement methodLink = resolver.GetDeclaration(methodCall) as IMethodElement;
            if (methodLink == null || !StringEquals(methodLink.FullName, "System.Windows.DependencyProperty.Register"))
                return null;
            int parameterIndex = -1;
            for (int i = methodLink.Parameters.Count - 1; i >= 0; i--) {
                var typeDef = resolver.GetDeclaration(methodLink.Parameters[i].Type);
                if (StringEquals(typeDef.FullName, "System.Windows.PropertyMetadata")) {
                    parameterIndex = i;
                    break;
                }
            }
            if (parameterIndex < 0 || parameterIndex >= methodCall.Arguments.Count)
                return null;
            IObjectCreationExpression newExpression = methodCall.Arguments[parameterIndex] as IObjectCreationExpression;
            if (newExpression == null)
                return null;
            IMethodElement newMethodLink = resolver.GetDeclaration(newExpression) as IMethodElement;
            if (newMethodLink == null)
                return null;
            parameterIndex = -1;
            for (int i = 0; i < newMethodLink.Parameters.Count; i++) {
                IParameterElement param = newMethodLink.Parameters[i];
                if (StringEquals(param.Name, "defaultValue")) {
                    parameterIndex = i;
                    break;
                }
            }
            if (parameterIndex < 0 || parameterIndex >= newExpression.Arguments.Count)
                return null;

            return newExpression.Arguments[parameterIndex];
        }

        /// <summary>
        /// Compares ignoring case in the invariant culture; if either side is null, including both,
        /// the result is false.
        /// </summary>
        private static bool StringEquals(string y, string x) {
            return x != null && y != null &&
            y.Equals(x, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Returns the first argument of the first attribute whose short name is exactly
        /// DefaultValue or DefaultValueAttribute and that has an argument.
        /// </summary>
        static IExpression GetDefaultValueExpressionForSimpleProperty(IPropertyElement propertyElement) {
            if (propertyElement == null)
                return null;
            IAttributeElementCollection attributes = propertyElement.Attributes;
            if (attributes == null || attributes.Count == 0)
                return null;
            foreach (IAttributeElement attr in attributes) {
                if (attr.Name == "DefaultValue" || attr.Name == "DefaultValueAttribute") {
                    if (attr.Arguments.Count > 0)
                        return attr.Arguments[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Matches ignoring case, so a default of "" only matches empty text, and a null attribute
        /// value never matches.
        /// </summary>
        static bool CheckStringDefaultValue(string defaultValue, string attributValue) {
            if (defaultValue == null)
                return false;
            return defaultValue.Equals(attributValue, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// The attribute text is trimmed first. The star form "*" also matches a default named
        /// Star.
        /// </summary>
        static bool CheckEnumDefaultValue(string defaultValue, string attributValue)  {
            if (string.IsNullOrEmpty(defaultValue))
                return false;
            attributValue = attributValue.Trim();
            if (defaultValue.Equals(attributValue, StringComparison.InvariantCultureIgnoreCase))
                return true;
            return (attributValue == "*" && defaultValue.Equals("Star", StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// bool.ToString gives "True" or "False", and the comparison ignores case, so " true "
        /// matches true.
        /// </summary>
        static bool CheckBooleanDefaultValue(bool defaultValue, string attributeValue)
        {
            string v1 = attributeValue.Trim();
            string v2 = defaultValue.ToString(CultureInfo.InvariantCulture);
            return v2.Equals(v1, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// A null default matches only null or empty text. Doubles are parsed, strings also accept
        /// "*" for a default of "Star", and other types compare their ToString text ignoring case,
        /// so the int 5 matches "5".
        /// </summary>
        static bool CheckPrimitiveDefaultValue(object defaultValue, string attributValue)  {
            if (defaultValue == null)
                return string.IsNullOrEmpty(attributValue);
            switch (Type.GetTypeCode(defaultValue.GetType())) {
                case TypeCode.Boolean:
                    return CheckBooleanDefaultValue((bool) defaultValue, attributValue);
                case TypeCode.Double:
                    return CheckDoubleDefaultValue((double) defaultValue, attributValue);
                case TypeCode.String:
                    if (!CheckStringDefaultValue(defaultValue.ToString(), attributValue))
                        return (attributValue == "*") && CheckStringDefaultValue(defaultValue.ToString(), "Star");
                    return true;
                default:
                    return StringEquals(defaultValue.ToString(), attributValue);
            }
        }

        /// <summary>
        /// Text that does not parse, such as "Auto", gives false; a parsed value must equal the
        /// default exactly, so "1.0" matches 1.
        /// </summary>
        static bool CheckDoubleDefaultValue(double defaultValue, string attributValue)  {
            double num;
            return double.TryParse(attributValue, out num) && (num == defaultValue);
        }

        /// <summary>
        /// Converts the element to a LanguageElement and renders it as C# source, which gives the
        /// dotted text that CheckElementString compares.
        /// </summary>
        static string GetElementString(IElement element)
        {
            LanguageElement languageElement = LanguageElementConverter.ConvertElement(element);
            CodeGen generator = LanguageUtils.Create(ParserLanguageID.CSharp).CreateCodeGen();
            string str = generator.GenerateCode(languageElement);
            return str;
        }

        /// <summary>
        /// The first call passes a null baseType, so the search starts at the base of the
        /// property's declaring type and never checks that type itself. Each level returns the
        /// first member with the same RegisteredName and a non-null default, and the recursion ends
        /// when no base type is left.
        /// </summary>
        private static IExpression FindInBaseType(IDependencyPropertyElement dependencyProp, ITypeElement baseType) {
            if (baseType == null) {
                IFieldElement dependencyField = dependencyProp as IFieldElement;
                if (dependencyField == null)
                    return null;
                ITypeElement parentType = dependencyField.ParentType;
                if (parentType == null)
                    return null;
                baseType = parentType.GetBaseType();
                if (baseType == null)
                    return null;
            }
            foreach (IElement child in baseType.Members) {
                IDependencyPropertyElement childDepProp = child as IDependencyPropertyElement;
                if (childDepProp != null && childDepProp.RegisteredName == dependencyProp.RegisteredName && childDepProp.DefaultValue != null)
                    return childDepProp.DefaultValue;
            }
            baseType = baseType.GetBaseType();
            if (baseType == null)
                return null;
            return FindInBaseType(dependencyProp, baseType);
        }
    }
}
