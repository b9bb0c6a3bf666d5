/*
 * Describes one new parameter that stands for a member access on an existing parameter, such as
 * p.Address.City. The constructor resolves the member's type, builds a default value and a name
 * unique in the method, and prepares a DecomposeInstruction for rewriting call sites. From that
 * state the class emits the parameter declaration, its XML doc tag, a Param element, a FileChange
 * that replaces a member access in the body with the new name, and the argument expression for a
 * call. When the instruction cannot build the argument, GenerateArgument falls back to a plain
 * qualifier-plus-location member access.
 */
using System;
using System.Collections.Generic;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.VSCore;
using DevExpress.CodeRush.Core.Replacement;

namespace Refactor_DecomposeParameters
{
    public class ParamWrapper
    {
        /// <summary>
        /// Null when the member's type cannot be resolved; _TypeName then holds "object".
        /// </summary>
        private TypeReferenceExpression _Type;
        private string _TypeName;
        private string _ParamName;
        private string _PropertyOrField;
        /// <summary>
        /// Source for MakeNameComposite and for the fallback member access in GenerateArgument.
        /// </summary>
        private string _PropertyOrFieldLocation;
        private Expression _DefaultValue;
        private DecomposeInstruction _Instruction;

        private ElementBuilder _Builder;
        private ElementBuilder Builder
        {
            get
            {
                if (_Builder == null)
                {
                    _Builder = CodeRush.Language.GetActiveElementBuilder();
                }
                return _Builder;
            }
        }
        
        #region init
        public ParamWrapper(SourceTreeResolver resolver, Method scope, Param param, Expression memberReference)
        {
            // The type is resolved first because the default value below is derived from it.
            _Type = GetTypeReference(resolver, scope, memberReference);
            _TypeName = _Type != null ? _Type.Name : "object";

            _DefaultValue = DevExpress.CodeRush.StructuralParser.CodeAnalysis.DefaultValueGenerator.GetDefaultInitializerForType(_Type);
            _PropertyOrField = memberReference.Name;
            _PropertyOrFieldLocation = Utils.GetPropertyOrFieldLocation(memberReference);
            // Starts from the member's own name; MakeNameComposite can later replace it with one
            // built from the whole location.
            _ParamName = DefineName(scope, memberReference.Name);

            _Instruction = new DecomposeInstruction(resolver, scope, param, memberReference);
        }

        /// <summary>
        /// Follows the Qualifier chain of array types down to the first non-array element type and
        /// reports the rank of the innermost array level. For T[] this returns T with rank 1; for a
        /// non-array or null input it returns the input with rank 0. If the chain ends without
        /// reaching a non-array qualifier, the original type comes back with rank 0.
        /// </summary>
        private TypeReferenceExpression GetFirstNotArray(TypeReferenceExpression type, out int rank)
        {
            rank = 0;
            if (type == null || !type.IsArrayType)
                return type;

            TypeReferenceExpression next = null;
            for (TypeReferenceExpression typeCursor = type; typeCursor != null; typeCursor = next)
            {
                next = typeCursor.Qualifier as TypeReferenceExpression;
                if (next == null)
                    break;
                if (!next.IsArrayType)
                {
                    rank = typeCursor.Rank; 
                    return next;
                }
            }
            return type;
        }

        /// <summary>
        /// Only for C++, and only when the element type is a generic type parameter: T[] becomes a
        /// managed array template reference with T and the rank as type arguments, e.g. array&lt;T,
        /// 1&gt;. Every other type is returned as given.
        /// </summary>
        private TypeReferenceExpression TransformToTemplateIfNecessery(TypeReferenceExpression type)
        {
            if (type == null || !type.IsArrayType)
                return type;
            if (!CodeRush.Language.IsCPlusPlus)
                return type;

            int rank;
            TypeReferenceExpression firstNotArray = GetFirstNotArray(type, out rank);
            if (!(CodeRush.Source.GetDeclaration(firstNotArray) is ITypeParameter))
                return type;

            TypeReferenceExpression rankExpression = new TypeReferenceExpression(rank.ToString(), SourceRange.Empty);
            TypeReferenceExpression arrayTemplate = new TypeReferenceExpression("array", SourceRange.Empty);
            arrayTemplate.TypeArguments.Add(firstNotArray);
            arrayTemplate.TypeArguments.Add(rankExpression);
            return new TypeReferenceExpression(arrayTemplate) { TypeReferenceType = TypeReferenceType.Managed, IsManaged = true };
        }

        private TypeReferenceExpression GetTypeReference(SourceTreeResolver resolver, LanguageElement resolvePoint, Expression memberReference)
        {
            // If the resolved element is not already a type reference, its element type is
            // resolved instead; when neither step yields a type the result is null.
            IElement iel = memberReference.Resolve(resolver);
            if (!(iel is ITypeReferenceExpression))
                iel = resolver.ResolveElementType(iel);

            if (iel == null)
                return null;

            TypeReferenceExpression trExpr = SourceModelUtils.CreateTypeReferenceExpression(iel);
            // Attached to resolvePoint so the declaration lookup and simplification that follow
            // see the scope and file in effect there.
            trExpr.SetParent(resolvePoint);

            trExpr = TransformToTemplateIfNecessery(trExpr);
            trExpr = SourceModelUtils.SimplifyTypeReference(resolvePoint.FileNode, trExpr);

            return trExpr;
        }

        /// <summary>
        /// A null or empty name becomes "p" before going through the FormatParamName string; with a
        /// scope, a collision with existing names in it is resolved by NameCollision.
        /// </summary>
        private string DefineName(IElement scope, string name)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(name))
                name = "p";
            string result = CodeRush.Strings.Get("FormatParamName", name);
            if (scope == null)
                return result;
            return NameCollision.GetUniqueNameInsideScope(scope, result);
        }

        /// <summary>
        /// Drops every character that is not valid inside an identifier for the active language, so
        /// a location with a dot separator is joined into one word. Runs from the end so a removal
        /// never shifts a character still waiting to be checked. Null or empty input yields
        /// "empty".
        /// </summary>
        private string ProcessName(string name)
        {
            if (name == null || name.Length == 0)
                return "empty";
            for (int i = name.Length - 1; i >= 0; i--)
            {
                if (!CodeRush.Language.IsTrailingIdentifierChar(name[i]))
                    name = name.Remove(i, 1);
            }
            return name;
        }

        #endregion init

        /// <summary>
        /// An unqualified reference uses its own range. A qualified one spans from the qualifier's
        /// start to the end of the qualifier's parent; when that parent is a
        /// MethodReferenceExpression, the range extends to its parent, the enclosing element.
        /// </summary>
        private SourceRange GetReferenceReplaceRange(Expression reference)
        {
            SourceRange result = reference.Range;
            IHasQualifier qualification = reference as IHasQualifier;
            if (qualification != null && qualification.Qualifier != null)
            {
                Expression qualifier = qualification.Qualifier;
                SourcePoint start = qualifier.Range.Start;
                LanguageElement parent = qualifier.Parent;
                if (parent is MethodReferenceExpression)
                    parent = parent.Parent;

                SourcePoint end = parent.Range.End;
                result = new SourceRange(start, end);
            }
            return result;
        }

        /// <summary>
        /// Works on a clone so _Type is never reparented. The parent is set only for the duration
        /// of the simplification and cleared in the finally block, so the returned clone keeps no
        /// link to scope.
        /// </summary>
        private TypeReferenceExpression SimplifyTypeReference(Method scope, TypeReferenceExpression expr)
        {
            if (scope == null || expr == null)
                return expr;
            
            TypeReferenceExpression clone = expr.Clone() as TypeReferenceExpression;
            try
            {
                clone.SetParent(scope);
                clone = SourceModelUtils.SimplifyTypeReference(scope.FileNode, clone);
            }
            finally
            {
                //To avoid referencess to scope
                clone.SetParent(null as LanguageElement);
            }

            return clone;
        }

        public void MakeNameComposite()
        {
            string wrapper = ProcessName(_PropertyOrFieldLocation);
            // Builds the name from the full location rather than the member's own name, so two
            // members with the same name in different locations can get different parameter names.
            this._ParamName = CodeRush.Strings.Get("FormatParamName", wrapper);
        }

        /// <summary>
        /// The element builder first gets a Param with the simple type name; its type reference is
        /// then swapped for the scope-simplified _Type when one exists.
        /// </summary>
        public string GetParamCode(Method scope, bool addLinkTagsToName)
        {
            string typename = CodeRush.Language.GetSimpleTypeName(_TypeName);
            string paramName = _ParamName;

            if (addLinkTagsToName)
                paramName = Utils.GenerateMultiLinkTag(scope, paramName);

            ElementBuilder bld = CodeRush.Language.GetActiveElementBuilder();
            Param param = bld.AddInParam(null, typename, paramName);
            if (_Type != null)
                param.MemberTypeReference = SimplifyTypeReference(scope, _Type);
            else
                param.MemberTypeReference = new TypeReferenceExpression(typename);
            string result = bld.GenerateCode();
            // Trailing line breaks from code generation are cut so the parameter can be placed
            // inside a parameter list.
            return result.TrimEnd(new char[] { '\r', '\n' });
        }

        /// <summary>
        /// Emits a &lt;param&gt; documentation element whose name attribute is the parameter name,
        /// optionally wrapped in a link tag tied to scope.
        /// </summary>
        public string GetDescriptionCode(IElement scope, bool addLinkTagsToName)
        {
            XmlElement paramAll = new XmlElement("param");
            string paramName = _ParamName;
            if (addLinkTagsToName)
                paramName = Utils.GenerateMultiLinkTag(scope, paramName);

            XmlAttribute nameAttr = new XmlAttribute("name");
            nameAttr.Value = paramName;
            paramAll.AddDetailNode(nameAttr);

            return CodeRush.Language.GenerateElement(paramAll);
        }

        public Param ToParam()
        {
            // The Param gets _Type itself, not the simplified clone that GetParamCode uses.
            Param result = new Param(CodeRush.Language.GetSimpleTypeName(_TypeName), _ParamName);
            result.MemberTypeReference = _Type;
            return result;
        }

        public FileChange GetParamReferenceChange(Expression reference, bool forPreview)
        {
            if (reference == null)
                return null;

            string fileName = reference.FileNode.Name;
            SourceRange range = GetReferenceReplaceRange(reference);
            string template = ParamName;
            // The link tag's scope is the enclosing method, property or event, or else the
            // enclosing type.
            IElement scope = (reference.GetParentMethodOrPropertyOrEvent() as IElement) 
                             ?? (reference.GetParentTypeDeclaration() as IElement);

			// Previews show the plain name; real edits wrap it in a link tag.
			if (!forPreview)
                template = Utils.GenerateMultiLinkTag(scope, ParamName);

            return new FileChange(fileName, range, template);
        }

        public Expression GenerateArgument(string qualifier, ExpressionCollection allArguments, MemberAccesOperatorType accessType)
        {
            // Null from the instruction (no member reference, or an argument index outside the
            // call's arguments) selects the fallback qualifier.PropertyOrFieldLocation access.
            Expression result = _Instruction.GenerateDecomposedReference(qualifier, allArguments);
            if (result == null)
                return Builder.BuildMemberAccessReference(qualifier, PropertyOrFieldLocation, accessType);
            else
                return result;
        }

        public int[] GetUsedParamIndexes()
        {
            return _Instruction.GetUsedParamIndexes();
        }

        public TypeReferenceExpression Type
        {
            get { return _Type; }
        }

        public Expression DefaultValue
        {
            get { return _DefaultValue; }
        }

        public string ParamName
        {
            get { return _ParamName; }
        }

        public string PropertyOrField
        {
            get { return _PropertyOrField; }
        }

        public string PropertyOrFieldLocation
        {
            get { return _PropertyOrFieldLocation; }
        }

        public bool ReplacementHasOuterUsages
        {
            // False when there is no instruction; otherwise reports whether the member reference
            // uses something that is not a parameter.
            get { return (_Instruction != null) && _Instruction.HasOuterDependences; }
        }
    }
}
