/*
 * Decides whether the caret or selection sits on a member's header, and which accessors of a
 * property can become methods. IsValidSelection tests the caret or selection against the active
 * member's header range. GetPropertyOperation first screens out properties that cannot be
 * converted. It then looks in the enclosing type for methods that already carry the getter or
 * setter names built from the options. The answer is a PropertyOperation value, where None means
 * nothing is converted.
 */
using System;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DocumentElement = DevExpress.CodeRush.StructuralParser.LanguageElement;

namespace Refactor_PropertyToMethod
{
    public partial class AvailabilityHelper
    {
        /// <summary>
        /// An AttributeUsage argument naming this target, or All, keeps
        /// HasPropertySpecificAttribute from blocking the conversion.
        /// </summary>
        const string STR_DefaultMethodName = "Method";

        /// <summary>
        /// The range runs from the member's first character to the end of its name, so the caret
        /// counts on modifiers, type and name but not after the name, such as in a parameter list
        /// or body.
        /// </summary>
        static SourceRange GetAvailableRange(LanguageElement active)
        {
            if (active == null)
                return SourceRange.Empty;
            else
                switch (active.ElementType)
                {
                    case LanguageElementType.Property:
                        return new SourceRange(((Property)active).Range.Start, ((Property)active).NameRange.End);
                    case LanguageElementType.Method:
                    case LanguageElementType.Constructor:
                        {
                            return new SourceRange(active.Range.Start, ((DocumentElement)active).NameRange.End);
                        }
                    default:
                        return SourceRange.Empty;
                }
        }
        public static bool IsValidSelection(LanguageElement active, TextViewSelection selection, SourcePoint caret, ActiveElementType elementType)
        {
            if (active == null || caret == SourcePoint.Empty)
                return false;

            if (selection == null)
                return false;
            // With a text selection, only one that covers exactly the active property's name
            // qualifies, and the caret range is not consulted.
            if (selection.Exists)
            {
                Property prop = Utils.GetActiveProperty(active, elementType);
                return prop != null && selection.LogicalRange == prop.NameRange;
            }

            // Without a selection the caret must fall inside the header range; element types other
            // than property, method and constructor yield SourceRange.Empty.
            SourceRange range = GetAvailableRange(active);

            if (range.Contains(caret))
                return true;

            return false;
        }
        #region Property attribute

        /// <summary>
        /// Rejects properties that have no accessor bodies of their own, namely extern and
        /// auto-implemented ones.
        /// </summary>
        static bool ValidPropertyAttributes(IPropertyElement property)
        {
            if (property == null)
                return false;

            if (property.IsExtern)
                return false;

            if (property.IsAutoImplemented)
                return false;

            return true;
        }

        /// <summary>
        /// Walks the expression tree depth first, matching any element whose name is the target or
        /// All, so All satisfies every target.
        /// </summary>
        static bool HasAttributeTarget(IElement arg, string target)
        {
            if (arg == null)
                return false;
            string name = arg.Name;
            if (name == target || name == "All")
                return true;
            foreach (IElement element in arg.Children)
                if (HasAttributeTarget(element, target))
                    return true;

            return false;
        }
        static bool HasAttributeTarget(IExpressionCollection args, string target)
        {
            if (args == null)
                return false;

            foreach (IExpression exp in args)
                if (HasAttributeTarget(exp, target))
                    return true;

            return false;
        }
        /// <summary>
        /// Returns true when an attribute on the property is declared with an AttributeUsage that
        /// lists Property but neither Method nor All. For example, AttributeTargets.Property gives
        /// true, while AttributeTargets.Property | AttributeTargets.Method or AttributeTargets.All
        /// gives false.
        /// </summary>
        static bool HasPropertySpecificAttribute(IPropertyElement property)
        {
            if (property == null || property.Attributes == null || property.Attributes.Count == 0)
                return false;

            for (int i = 0; i < property.Attributes.Count; i++)
            {
                IAttributeElement element = property.Attributes[i];
                if (element == null)
                    continue;

                // Attributes whose declaration does not resolve to a type are skipped, and so are
                // types whose AttributeUsage has no arguments.
                ITypeElement type = element.GetDeclaration(false) as ITypeElement;
                if (type == null)
                    continue;
                foreach (IAttributeElement attribute in type.Attributes)
                {
                    string name = attribute.Name;
                    if (name == "AttributeUsage" || name == "AttributeUsageAttribute")
                    {
                        IExpressionCollection args = attribute.Arguments;
                        if (args.Count > 0)
                        {
                            if (!HasAttributeTarget(args, STR_DefaultMethodName))
                                if (HasAttributeTarget(args, "Property"))
                                    return true;
                        }
                    }
                }
            }
            return false;
        }
        #endregion
        #region Availability checks
        /// <summary>
        /// Looks only at the direct code children of the enclosing class, interface, struct or
        /// module. It returns the first method whose name is exactly equal, whatever its
        /// parameters.
        /// </summary>
        static IMethodElement FindMethod(IElement active, string methodName)
        {
            if (active == null || methodName == null)
                return null;

            IElement parent = GetParentClassInterfaceStructOrModule(active);
            if (parent == null)
                return null;

            foreach (LanguageElement element in parent.CodeChildren)
            {
                IMethodElement method = element as IMethodElement;
                if (method != null && method.Name == methodName)
                    return method;
            }
            return null;
        }
        /// <summary>
        /// Maps the accessors the property has, and the target methods that already exist, to an
        /// operation; None is assigned first so the early return still leaves a defined result.
        /// </summary>
        static void SetPropertyOperation(IElement active, bool setterExist, bool getterExist, ActiveElementType elementType, out PropertyOperation operation)
        {
            operation = PropertyOperation.None;

            if (active == null)
                return;
            operation = PropertyOperation.None;
            switch (elementType)
            {
                case ActiveElementType.Property:
                    #region PropertyAvailability
                    IPropertyElement element = active as IPropertyElement;
                    bool hasGetter = element.GetMethod != null, hasSetter = element.SetMethod != null;
                    // A read-only property can only have its getter converted, and nothing is
                    // converted when the getter method already exists.
                    if (element.IsReadOnly)
                    {
                        operation = getterExist ? PropertyOperation.None : PropertyOperation.ConvertGetter;
                        break;
                    }
                    else
                    {
                        if (hasGetter && hasSetter)
                            operation = PropertyOperation.ConvertProperty;
                        else if (hasGetter)
                            operation = PropertyOperation.ConvertGetter;
                        else if (hasSetter)
                            operation = PropertyOperation.ConvertSetter;
                        // An existing method removes only its half of a full conversion. With both
                        // accessors and an existing setter method the result is ConvertGetter, and
                        // with an existing getter method it is ConvertSetter. With both methods
                        // existing, the first step gives ConvertGetter and the second turns it
                        // into None; for a single accessor any existing method gives None.
                        if (setterExist)
                            operation = operation == PropertyOperation.ConvertProperty ? PropertyOperation.ConvertGetter : PropertyOperation.None;
                        if (getterExist)
                            operation = operation == PropertyOperation.ConvertProperty ? PropertyOperation.ConvertSetter : PropertyOperation.None;
                    }

                    #endregion
                    break;
                // With the caret on an accessor, that accessor alone is converted unless its
                // method name is already taken.
                case ActiveElementType.Setter:
                    operation = PropertyOperation.ConvertSetter;
                    if (setterExist)
                    {
                        operation = PropertyOperation.None;
                        break;
                    }
                    break;
                case ActiveElementType.Getter:
                    operation = PropertyOperation.ConvertGetter;
                    if (getterExist)
                    {
                        operation = PropertyOperation.None;
                        break;
                    }
                    break;
            }
        }
        /// <summary>
        /// Builds both method names from the property and the configured setter and getter
        /// prefixes, then searches the property's enclosing type for each.
        /// </summary>
        static void CheckExistingMethods(IPropertyElement property, PropertyToMethodOptions options, ActiveElementType elementType, out PropertyOperation operation)
        {
            string setMethodName = DeclarationsHelper.GetMethodName(property, options.SetterMethodPrefix);
            string getMethodName = DeclarationsHelper.GetMethodName(property, options.GetterMethodPrefix);

            bool setterExist = FindMethod(property, setMethodName) != null;
            bool getterExist = FindMethod(property, getMethodName) != null;

            SetPropertyOperation(property, setterExist, getterExist, elementType, out operation);
        }
        #endregion
        /// <summary>
        /// Each failed check returns None before the existing-method lookup runs; indexed
        /// properties, which have parameters, are excluded here.
        /// </summary>
        public static PropertyOperation GetPropertyOperation(ActiveElementType elementType, IPropertyElement property, PropertyToMethodOptions options)
        {
            PropertyOperation result = PropertyOperation.None;

            if (property == null)
                return result;

            if (property.Parameters.Count > 0)
                return result;

            if (!ValidPropertyAttributes(property))
                return result;

            // An attribute limited to properties could not stay on a method, so such properties
            // are not converted.
            if (HasPropertySpecificAttribute(property))
                return result;

            CheckExistingMethods(property, options, elementType, out result);
            return result;
        }
    }
}
