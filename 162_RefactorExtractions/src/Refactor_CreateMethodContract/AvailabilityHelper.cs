/*
 * Decides whether a method-contract refactoring should be offered at the caret. Both public entry
 * points first reject a caret that is missing, has a selection, or sits in a comment, on a region
 * line or in a compiler directive. They then find the enclosing method or property accessor and
 * require the caret to lie in its body, at or before the first real statement. Non-postcondition
 * checks then need parameters of the requested kind (ref or out), and postconditions need a
 * resolvable reference-type return. The reference variant also resolves the node under the caret
 * to a local, field or property that has no check yet, and stores that declaration on the
 * refactoring object.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

using Assignment = DevExpress.CodeRush.StructuralParser.Assignment;
using MethodReferenceExpression = DevExpress.CodeRush.StructuralParser.MethodReferenceExpression;
using PrimitiveExpression = DevExpress.CodeRush.StructuralParser.PrimitiveExpression;
using ThisReferenceExpression = DevExpress.CodeRush.StructuralParser.ThisReferenceExpression;

namespace Refactor_CreateMethodContract
{
    class AvailabilityHelper
    {
        /// <summary>
        /// Only ContractEnsures counts as a postcondition; every other check type goes down the
        /// parameter path in IsAvailable and MethodIsValid.
        /// </summary>
        static bool IsPostConditionCheckType(CheckType type)
        {
            return (type == CheckType.ContractEnsures);
        }

        /// <summary>
        /// True only when the active element is itself a Comment and the caret is not exactly at
        /// its start, so a caret placed just before a comment still counts as code.
        /// </summary>
        static bool CaretInComment(LanguageElement active, SourcePoint caret)
        {
            Comment comment = active as Comment;
            if (comment == null)
                return false;
            return (!caret.IsEmpty) && (caret != comment.Range.Start);
        }

        /// <summary>
        /// A caret counts as inside when it is on the first line strictly after the start column,
        /// or anywhere on the last line. For example, with start (5,1) a caret at (5,1) is outside
        /// and one at (5,2) is inside.
        /// </summary>
        static bool CaretInDirective(SourceRange range, SourcePoint caret)
        {
            SourcePoint start = range.Start;
            SourcePoint end = range.End;
            return (!caret.IsEmpty) &&
              (!start.IsEmpty && (caret.Line == start.Line) && (caret.Offset > start.Offset) ||
              !end.IsEmpty && (caret.Line == end.Line));
        }

        /// <summary>
        /// Reuses the directive-line test on the region's range, so only a caret on the region's
        /// first or last line blocks the refactoring, not one in the lines between.
        /// </summary>
        static bool CaretInRegion(LanguageElement active, SourcePoint caret)
        {
            LanguageElement region = CodeRush.Source.GetRegionAt(caret);
            return (region != null) && CaretInDirective(region.Range, caret);
        }

        /// <summary>
        /// Walks from the active file to its directive root and then to the directive under the
        /// caret; a missing link at any step yields false.
        /// </summary>
        static bool CaretInDirective(SourcePoint caret)
        {
            SourceFile file = CodeRush.Source.ActiveFileNode as SourceFile;
            if (file == null)
                return false;
            CompilerDirective directiveRoot = file.CompilerDirectiveRootNode;
            if (directiveRoot == null)
                return false;
            CompilerDirective directive = directiveRoot.GetChildAt(caret) as CompilerDirective;
            if (directive == null)
                return false;
            return CaretInDirective(directive.Range, caret);
        }

        /// <summary>
        /// The null, empty-caret and selection tests run first so the comment, region and directive
        /// lookups only see a usable caret.
        /// </summary>
        static bool GetCaretAvailability(LanguageElement active, SourcePoint caret, bool selectionExists)
        {
            if ((active == null) || caret.IsEmpty || selectionExists)
                return false;
            if (CaretInComment(active, caret))
                return false;
            if (CaretInRegion(active, caret))
                return false;
            if (CaretInDirective(caret))
                return false;

            return true;
        }

        /// <summary>
        /// The body starts after the opening brace. When there is no brace or the block is
        /// incomplete, it starts at whichever comes last of the parameter list end, the name end
        /// and the type end. If either end point is empty, BlockCodeRange is used instead.
        /// </summary>
        static SourceRange GetMethodCodeRange(Method method)
        {
            SourcePoint codeStart = method.BlockStart.End;
            if (codeStart.IsEmpty || (method.BlockType != DelimiterBlockType.Complete))
            {
                codeStart = method.ParamCloseRange.End;
                if (method.NameRange.End > codeStart)
                    codeStart = method.NameRange.End;
                if (method.TypeRange.End > codeStart)
                    codeStart = method.TypeRange.End;
            }
            SourcePoint codeEnd = method.BlockEnd.Start;
            if (!codeStart.IsEmpty && !codeEnd.IsEmpty)
                return new SourceRange(codeStart, codeEnd);
            else
                return method.BlockCodeRange;
        }

        static int GetFirstEmptyLine(PropertyAccessor accessor)
        {
            TextDocument doc = accessor.Document as TextDocument;
            if (doc == null)
                return 0;
            int line = accessor.NameRange.Start.Line;
            if (accessor.ParameterCount > 0)
                line = accessor.Parameters[accessor.ParameterCount - 1].Range.End.Line;
            line++;

            if (String.IsNullOrEmpty(doc.GetLine(line).Trim()))
                return line;
            return 0;
        }

        /// <summary>
        /// Accessors without a complete block start at the end of their parentheses, or at the
        /// block start when there are none. That start moves back to column 1 of an earlier blank
        /// line from GetFirstEmptyLine, so a caret on that blank line counts as body.
        /// </summary>
        static SourceRange GetAccessorCodeRange(PropertyAccessor accessor)
        {
            SourcePoint codeStart = accessor.BlockStart.End;
            if (codeStart.IsEmpty || (accessor.BlockType != DelimiterBlockType.Complete))
            {
                codeStart = accessor.ParensRange.End;
                if (codeStart.IsEmpty)
                    codeStart = accessor.BlockRange.Start;

                int emptyLine = GetFirstEmptyLine(accessor);
                if ((emptyLine > 0) && (emptyLine < codeStart.Line))
                    codeStart = new SourcePoint(emptyLine, 1);
            }
            SourcePoint codeEnd = accessor.BlockEnd.Start;
            if (!codeStart.IsEmpty && !codeEnd.IsEmpty)
                return new SourceRange(codeStart, codeEnd);
            else
                return accessor.BlockCodeRange;
        }

        /// <summary>
        /// An empty computed range means the caret is never treated as inside.
        /// </summary>
        static bool InMethodCode(SourcePoint caret, Method method)
        {
            if (method == null)
                return false;
            SourceRange codeRange = GetMethodCodeRange(method);
            return !codeRange.IsEmpty && codeRange.Contains(caret);
        }

        static bool InAccessorCode(SourcePoint caret, PropertyAccessor accessor)
        {
            if (accessor == null)
                return false;
            SourceRange codeRange = GetAccessorCodeRange(accessor);
            return !codeRange.IsEmpty && codeRange.Contains(caret);
        }

        /// <summary>
        /// With no detail nodes the caret passes; otherwise it must be strictly past the end of the
        /// last one.
        /// </summary>
        static bool AfterDetailNodes(SourcePoint caret, LanguageElement element)
        {
            if (element == null)
                return false;
            LanguageElement detail = element.LastDetail;
            if (detail == null)
                return true;
            return (detail.Range.End < caret);
        }

        /// <summary>
        /// Only the first child that is neither a comment nor a constructor initializer decides:
        /// the caret must be at or before its start. With no such child the caret passes, so an
        /// empty body always qualifies.
        /// </summary>
        static bool BeforeNodes(SourcePoint caret, LanguageElement element)
        {
            if (element == null)
                return false;

            for (int i = 0; i < element.NodeCount; i++)
            {
                LanguageElement node = element.Nodes[i] as LanguageElement;
                if (node == null)
                    continue;
                if ((node is Comment) || (node is ConstructorInitializer))
                    continue;
                SourcePoint nodeStart = node.Range.Start;
                return (caret <= nodeStart);
            }
            return true;
        }

        /// <summary>
        /// Counts parameters whose type text is not "void", lowercasing it first in
        /// case-insensitive languages so "Void" is skipped too. Non-Param entries and parameters
        /// with a null type are not counted.
        /// </summary>
        static int GetNotVoidParametersCount(Method method)
        {
            if (method == null)
                return 0;
            string voidName = "void";
            int result = 0;
            for (int i = 0; i < method.ParameterCount; i++)
            {
                Param param = method.Parameters[i] as Param;
                if (param == null)
                    continue;
                string paramType = param.ParamType;
                if (paramType != null)
                {
                    if (!CodeRush.Language.IsCaseSensitive)
                        paramType = paramType.ToLower();
                    if (paramType != voidName)
                        result++;
                }
            }
            return result;
        }

        static bool MethodHasNotVoidReturnType(Method method)
        {
            if ((method == null) || (method.MemberTypeReference == null))
                return false;
            return !method.MemberTypeReference.Is("System.Void");
        }

        /// <summary>
        /// Event handlers, tests and destructors never qualify. Ensures needs a non-void return;
        /// any other check needs at least one non-void parameter. The caret must also be before the
        /// first statement, after the detail nodes and within the body.
        /// </summary>
        static bool MethodIsValid(Method method, SourcePoint caret, CheckType checkType)
        {
            if ((method == null) || method.HasCharacteristics(MethodCharacteristics.EventHandler | MethodCharacteristics.Test) ||
              method.IsDestructor)
                return false;
            if (IsPostConditionCheckType(checkType))
            {
                if (!MethodHasNotVoidReturnType(method))
                    return false;
            }
            else
            if (GetNotVoidParametersCount(method) <= 0)
                return false;
            if (!BeforeNodes(caret, method))
                return false;
            if (!AfterDetailNodes(caret, method))
                return false;
            if (!InMethodCode(caret, method))
                return false;

            return true;
        }

        /// <summary>
        /// Accessors skip the detail-node and signature tests here; their parameters or return type
        /// are checked later in IsAvailable.
        /// </summary>
        static bool AccessorIsValid(PropertyAccessor accessor, SourcePoint caret)
        {
            if (accessor == null)
                return false;
            if (!BeforeNodes(caret, accessor))
                return false;
            if (!InAccessorCode(caret, accessor))
                return false;
            return true;
        }

        static bool IsInsideStructureConstructor(Method method)
        {
            // True only for a constructor whose declaring type is a struct.
            if ((method == null) || (method.MethodType != MethodTypeEnum.Constructor))
                return false;
            LanguageElement typeDeclaration = method.GetParentTypeDeclaration();
            if (typeDeclaration == null)
                return false;
            return (typeDeclaration is Struct);
        }

        static bool GetRefParamsAvailability(IHasParameters hasParameters, CheckType checkType)
        {
            // Exit checks are never offered in struct constructors; otherwise availability is
            // whether any reference-type parameters are returned, and the out flag is not used.
            if ((checkType == CheckType.Exit) && IsInsideStructureConstructor(hasParameters as Method))
                return false;

            bool canBeGeneratedReimply;
            System.Collections.ArrayList refParams = InfoUtils.GetReferenceTypeParameters(hasParameters,
              checkType, out canBeGeneratedReimply);
            return (refParams != null) && (refParams.Count > 0);
        }

        static bool GetOutParamsAvailability(IHasParameters hasParameters)
        {
            // Out parameters are only looked for on methods, so accessors always give false here.
            if (!(hasParameters is Method))
                return false;
            bool canBeGeneratedReimply;
            System.Collections.ArrayList result = InfoUtils.GetOutTypeParameters((Method)hasParameters,
              true, out canBeGeneratedReimply);
            return (result != null) && (result.Count > 0);
        }

        static bool GetParametersAvailability(IHasParameters hasParameters, ParamsType paramType, CheckType checkType)
        {
            if (paramType == ParamsType.Out)
                return GetOutParamsAvailability(hasParameters);
            return GetRefParamsAvailability(hasParameters, checkType);
        }

        static bool GetReturnValueAvailability(LanguageElement element)
        {
            if (element == null)
                return false;

            IHasType hasType = element as IHasType;
            if (hasType == null)
                return false;
            ITypeReferenceExpression typeReferenceExpression = hasType.Type;
            if (typeReferenceExpression == null)
                return false;
            bool canBeGeneratedReimply;
            ITypeElement type = InfoUtils.GetReferenceType(typeReferenceExpression, out canBeGeneratedReimply);
            // The return type must resolve, be reported as generatable, and be neither a struct
            // nor an enum.
            return (type != null) && canBeGeneratedReimply && !(type is IStructElement) && !(type is IEnumerationElement);
        }

        public static bool IsAvailableForRefParameters(RefactoringContext context, CheckType checkType)
        {
            return IsAvailable(context, ParamsType.Ref, checkType);
        }

        public static bool IsAvailableForOutParameters(RefactoringContext context)
        {
            // Out-parameter checks are always evaluated as Exit checks.
            return IsAvailable(context, ParamsType.Out, CheckType.Exit);
        }

        public static bool IsAvailable(RefactoringContext context, ParamsType paramType, CheckType checkType)
        {
            if (!GetCaretAvailability(context.Element, context.CaretPoint, context.SelectionExists))
                return false;

            LanguageElement element = InfoUtils.GetActiveMethodOrPropertyAccessor(context.CodeActive);
            // Passes if the element is either a valid method or a valid accessor; the failed cast
            // gives null, which makes that branch false.
            if (!MethodIsValid(element as Method, context.CaretPoint, checkType) &&
              !AccessorIsValid(element as PropertyAccessor, context.CaretPoint))
                return false;

            // Parameter-based checks dispatch on the element's kind, while postconditions look
            // only at the element's type.
            if (!IsPostConditionCheckType(checkType))
            {
                if (element is PropertyAccessor)
                    return GetParametersAvailability(element as PropertyAccessor, paramType, checkType);
                else
                    return GetParametersAvailability(element as Method, paramType, checkType);
            }
            else
                return GetReturnValueAvailability(element);
        }

        /// <summary>
        /// Rejects comments and nodes inside an include statement. The node must resolve to a
        /// local, field or property declaration that has no check of this type in the scope. On
        /// success the declaration is stored on the contract when one is given.
        /// </summary>
        static bool GetActiveElementAvailability(LanguageElement activeNode, RefactoringContext context,
          MethodContractRefactoring contract, LanguageElement activeScope, CheckType checkType)
        {
            if ((activeNode == null) || (context == null))
                return false;
            if (ParserServices.SourceTreeResolver == null)
                return false;
            if ((activeNode.ElementType == LanguageElementType.Comment) || (activeNode.GetParent(LanguageElementType.IncludeStatement) != null))
                return false;
            LanguageElement referenceDeclaration = ParserServices.SourceTreeResolver.FindFirstElementDeclaration(activeNode) as LanguageElement;
            if (referenceDeclaration == null)
                return false;
            if (!(referenceDeclaration is ILocalDeclaration) &&
              !(referenceDeclaration is IFieldElement) && !(referenceDeclaration is IPropertyElement))
                return false;
            if (InfoUtils.ElementHasCheck(activeScope, referenceDeclaration, checkType))
                return false;
            if (contract != null)
                contract.ActiveReferenceDeclaration = referenceDeclaration;
            return true;
        }

        public static bool IsAvailableForReference(RefactoringContext context, MethodContractRefactoring contract, CheckType checkType)
        {
            if (!GetCaretAvailability(context.Element, context.CaretPoint, context.SelectionExists))
                return false;

            LanguageElement element = InfoUtils.GetActiveMethodOrPropertyAccessor(context.CodeActive);
            if (element is Method)
            {
                Method method = element as Method;
                // Same exclusions as MethodIsValid, but the caret-position tests are replaced by
                // the parameter-list test below.
                if ((method == null) || method.HasCharacteristics(MethodCharacteristics.EventHandler | MethodCharacteristics.Test) ||
                  method.IsDestructor)
                    return false;
                // A caret inside the method's parentheses, on the parameter list, is rejected.
                if (method.ParensRange.Contains(context.CaretPoint))
                    return false;
            }
            else
            if (!(element is PropertyAccessor))
                return false;

            LanguageElement activeNode = context.CodeActive;
            if (activeNode == null)
                return false;
            // Implicitly typed lambda parameters and nodes directly under anonymous methods or
            // query expressions are not offered.
            if (activeNode is LambdaImplicitlyTypedParam)
                return false;
            if ((activeNode.Parent is AnonymousMethodExpression) || (activeNode.Parent is QueryExpression))
                return false;
            if (!GetActiveElementAvailability(activeNode, context, contract, element, checkType))
                return false;
            // Postconditions also require a suitable return type on the method or accessor.
            if (IsPostConditionCheckType(checkType) && !GetReturnValueAvailability(element))
                return false;

            return true;
        }
    }
}
