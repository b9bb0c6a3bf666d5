/*
 * Builds a lightweight copy of a code-element tree: each IElement becomes a Common* object that
 * keeps the source's name and element type. Convert picks a builder from the ElementType. Each
 * builder creates its result and converts the source's children by calling back into Convert
 * through ConvertChildren. It then copies kind-specific data: visibility, type parameters with
 * their constraints, parameters, and a converted type reference. The converter keeps no state
 * between calls; parent links are set only while children are attached.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
namespace DevExpress.CodeRush.StructuralParser
{
    /// <summary>
    /// Declares no fields, so each result depends only on the element passed in and the elements
    /// reachable from it.
    /// </summary>
    public class LighterElementConverter
    {
        /// <summary>
        /// Returns null for null input. Otherwise the ElementType chooses the builder, and any kind
        /// not listed falls through to ConvertToCommonElement. For example, an Indexer goes to
        /// ConvertToProperty and comes back as a CommonMemberWithParameters, while an EnumItem or
        /// an Event comes back as a CommonField.
        /// </summary>
        public IElement Convert(IElement baseElement)
        {
            if (baseElement == null)
                return null;
            switch (baseElement.ElementType)
            {
                case LanguageElementType.Class:
                case LanguageElementType.Interface:
                case LanguageElementType.Enum:
                case LanguageElementType.Struct:
                case LanguageElementType.Namespace:
                case LanguageElementType.ArrayDescriptor:
                case LanguageElementType.Delegate:
                case LanguageElementType.TypeDeclaration:
                case LanguageElementType.Module:
                case LanguageElementType.Union:
                case LanguageElementType.ManagedClass:
                case LanguageElementType.ManagedStruct:
                case LanguageElementType.ValueClass:
                case LanguageElementType.ValueStruct:
                    return ConvertToTypeDeclaration(baseElement);
                case LanguageElementType.Method:
                case LanguageElementType.OverloadableOperator:
                case LanguageElementType.Constructor:
                    return ConvertToMethod(baseElement);
                case LanguageElementType.Property:
                case LanguageElementType.Indexer:
                    return ConvertToProperty(baseElement);
                case LanguageElementType.Visibility:
                    return ConvertToVisibilityElement(baseElement);
                case LanguageElementType.Field:
                case LanguageElementType.EnumItem:
                case LanguageElementType.Event:
                    return ConvertToField(baseElement);
                case LanguageElementType.Parameter:
                case LanguageElementType.ExtensionMethodParam:
                case LanguageElementType.LambdaImplicitlyTypedParam:
                    // The as-cast hands the builder the typed interface, so it can read the
                    // parameter's Type directly.
                    return ConverToParameter(baseElement as IParameterElement);
                case LanguageElementType.Anonymous:
                case LanguageElementType.LambdaExpression:
                    return ConvertToAnonymousMethod(baseElement);
                case LanguageElementType.LocalDeclaration:
                case LanguageElementType.ImplicitVariable:
                case LanguageElementType.ConstLocalDeclaration:
                case LanguageElementType.QueryIdent:
                    return ConvertToLocalDeclaration(baseElement);
                case LanguageElementType.DataType:
                case LanguageElementType.TypeReferenceExpression:
                case LanguageElementType.QualifiedTypeReference:
                    // If the element does not implement ITypeReferenceExpression, the as-cast
                    // gives null and ConvertToTypeReference returns null.
                    return ConvertToTypeReference(baseElement as ITypeReferenceExpression);
                case LanguageElementType.TypeParameter:
                case LanguageElementType.GenericTypeParameter:
                case LanguageElementType.CovariantTypeParameter:
                case LanguageElementType.ContravariantTypeParameter:
                    return ConvertToTypeParameter(baseElement as ITypeParameter);
                case LanguageElementType.Constraint:
                case LanguageElementType.ClassTypeParameterConstraint:
                case LanguageElementType.StructTypeParameterConstraint:
                case LanguageElementType.NewTypeParameterConstraint:
                    return ConvertToConstraint(baseElement as ITypeParameterConstraint);
                default:
                    return ConvertToCommonElement(baseElement);
            }
        }
        /// <summary>
        /// Fallback for unlisted kinds: it keeps only the name, the element type and the converted
        /// children.
        /// </summary>
        private IElement ConvertToCommonElement(IElement baseElement)
        {
            CommonElement commonElement = new CommonElement(baseElement.Name, baseElement.ElementType);
            ConvertChildren(commonElement, baseElement.Children);
            return commonElement;
        }
        /// <summary>
        /// Recurses through Convert, so a whole subtree is copied depth-first. The index loop keeps
        /// the source order of the children. A null or empty collection leaves result.Children
        /// untouched. Each converted child is added first and then given result as its parent.
        /// </summary>
        private void ConvertChildren(CommonElement result, IElementCollection children)
        {
            if (children == null || children.Count == 0)
                return;
            CommonElement item;
            for (int i = 0; i < children.Count; i++)
            {
                item = Convert(children[i]) as CommonElement;
                result.Children.Add(item);
                item.SetParent(result);
            }
        }
        /// <summary>
        /// Children are converted first; then visibility and type parameters are copied. Each of
        /// those two steps runs only when the source implements the matching interface, because the
        /// as-cast otherwise passes null.
        /// </summary>
        private IElement ConvertToTypeDeclaration(IElement baseElement)
        {
            CommonTypeDeclaration result = new CommonTypeDeclaration(baseElement.Name, baseElement.ElementType);
            ConvertChildren(result, baseElement.Children);
            ConvertVisibility(result, baseElement as IMemberElement);
            ConvertTypeParameters(result, baseElement as IGenericElement);
            return result;
        }
        /// <summary>
        /// A null baseElement means the source has no member visibility, so the result keeps its
        /// default Visibility.
        /// </summary>
        private void ConvertVisibility(CommonVisibilityElement result, IMemberElement baseElement)
        {
            if (baseElement == null)
                return;
            result.Visibility = baseElement.Visibility;
        }
        /// <summary>
        /// Fills result.TypeParameters in source order. This list is separate from Children, so a
        /// type parameter found here is converted apart from any child tree.
        /// </summary>
        private void ConvertTypeParameters(CommonElementWithTypeParameters result, IGenericElement baseElement)
        {
            if (baseElement == null || baseElement.TypeParameters == null || baseElement.TypeParameters.Count == 0)
                return;
            for (int i = 0; i < baseElement.TypeParameters.Count; i++)
                result.TypeParameters.Add(ConvertToTypeParameter(baseElement.TypeParameters[i]));
        }
        /// <summary>
        /// Copies the parameter's children and then each of its constraints in order. A null or
        /// empty Constraints collection leaves result.Constraints empty.
        /// </summary>
        private CommonTypeParameter ConvertToTypeParameter(ITypeParameter baseParameter)
        {
            CommonTypeParameter result = new CommonTypeParameter(baseParameter.Name, baseParameter.ElementType);
            ConvertChildren(result, baseParameter.Children);
            if (baseParameter.Constraints != null && baseParameter.Constraints.Count > 0)
            {
                for (int i = 0; i < baseParameter.Constraints.Count; i++)
                    result.Constraints.Add(ConvertToConstraint(baseParameter.Constraints[i]));
            }
            return result;
        }
        /// <summary>
        /// A constraint carries only its name, kind and converted children.
        /// </summary>
        private CommonConstraint ConvertToConstraint(ITypeParameterConstraint baseConstraint)
        {
            CommonConstraint result = new CommonConstraint(baseConstraint.Name, baseConstraint.ElementType);
            ConvertChildren(result, baseConstraint.Children);
            return result;
        }
        /// <summary>
        /// Null in, null out, so callers can pass a source Type property straight through and
        /// assign the result.
        /// </summary>
        private ITypeReferenceExpression ConvertToTypeReference(ITypeReferenceExpression baseElement)
        {
            if (baseElement == null)
                return null;
            CommonTypeReferenceElement result = new CommonTypeReferenceElement(baseElement.Name, baseElement.ElementType);
            ConvertChildren(result, baseElement.Children);
            return result;
        }

        /// <summary>
        /// Serves locals, implicit variables, const locals and query identifiers alike; the
        /// declared type is read through IHasType and converted separately from the children.
        /// </summary>
        private IElement ConvertToLocalDeclaration(IElement baseElement)
        {
            CommonVariableDeclarationStatement result = new CommonVariableDeclarationStatement(baseElement.Name, baseElement.ElementType);
            ConvertChildren(result, baseElement.Children);
            result.Type = ConvertToTypeReference((baseElement as IHasType).Type);
            return result;
        }

        /// <summary>
        /// The parameter's Type goes through ConvertToTypeReference, so a parameter with a null
        /// Type gets a null Type on the copy.
        /// </summary>
        private CommonParameter ConverToParameter(IParameterElement baseElement)
        {
            CommonParameter result = new CommonParameter(baseElement.Name, baseElement.ElementType);
            ConvertChildren(result, baseElement.Children);
            result.Type = ConvertToTypeReference(baseElement.Type);
            return result;
        }
        /// <summary>
        /// Fields, enum items and events all share this shape: children, then visibility, then the
        /// converted type.
        /// </summary>
        private IElement ConvertToField(IElement baseElement)
        {
            CommonField result = new CommonField(baseElement.Name, baseElement.ElementType);
            ConvertChildren(result, baseElement.Children);
            ConvertVisibility(result, baseElement as IMemberElement);
            result.Type = ConvertToTypeReference((baseElement as IHasType).Type);
            return result;
        }
        /// <summary>
        /// Handles elements whose kind is Visibility. Apart from the name, the kind and the
        /// children, only the Visibility value is copied.
        /// </summary>
        private IElement ConvertToVisibilityElement(IElement baseElement)
        {
            CommonVisibilityElement result = new CommonVisibilityElement(baseElement.Name, baseElement.ElementType);
            ConvertChildren(result, baseElement.Children);
            ConvertVisibility(result, baseElement as IMemberElement);
            return result;
        }
        /// <summary>
        /// Parameters are added through IParameterSetter.AddParameter, not through Children, and
        /// keep the source order. A null or empty collection adds nothing.
        /// </summary>
        private void ConvertParameters(IParameterSetter result, IParameterElementCollection parameters)
        {
            if (parameters == null || parameters.Count == 0)
                return;
            for (int i = 0; i < parameters.Count; i++)
                result.AddParameter(ConverToParameter(parameters[i]));
        }
        /// <summary>
        /// Anonymous methods and lambdas copy their children and parameters only. No visibility or
        /// type reference is taken.
        /// </summary>
        private IElement ConvertToAnonymousMethod(IElement baseElement)
        {
            CommonAnonymousMethod result = new CommonAnonymousMethod(baseElement.Name, baseElement.ElementType);
            ConvertChildren(result, baseElement.Children);
            ConvertParameters(result, (baseElement as IWithParameters).Parameters);
            return result;
        }
        /// <summary>
        /// Steps run in this order: children, visibility, parameters, return type, type parameters.
        /// Constructors and overloadable operators use the same path as ordinary methods.
        /// </summary>
        private IElement ConvertToMethod(IElement baseElement)
        {

            CommonMethod result = new CommonMethod(baseElement.Name, baseElement.ElementType);
            ConvertChildren(result, baseElement.Children);
            ConvertVisibility(result, baseElement as IMemberElement);
            ConvertParameters(result, (baseElement as IWithParameters).Parameters);
            result.Type = ConvertToTypeReference((baseElement as IHasType).Type);
            ConvertTypeParameters(result, baseElement as IGenericElement);
            return result;
        }
        /// <summary>
        /// Properties and indexers become a CommonMemberWithParameters, so an indexer's parameters
        /// are kept next to its visibility and type.
        /// </summary>
        private IElement ConvertToProperty(IElement baseElement)
        {
            CommonMemberWithParameters result = new CommonMemberWithParameters(baseElement.Name, baseElement.ElementType);
            ConvertChildren(result, baseElement.Children);
            ConvertVisibility(result, baseElement as IMemberElement);
            ConvertParameters(result, (baseElement as IWithParameters).Parameters);
            result.Type = ConvertToTypeReference((baseElement as IHasType).Type);
            return result;
        }
    }
}
