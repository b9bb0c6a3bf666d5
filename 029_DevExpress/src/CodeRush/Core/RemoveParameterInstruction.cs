/*
 * Removes parameters at given positions from a method. For each target it gets from the
 * replacement framework, it deletes the matching arguments at a call site. When the target is the
 * method itself, it deletes those parameters from the signature and the matching param and
 * paramref doc-comment tags. Every edit is a FileChange that replaces a source range with an empty
 * string. Ranges are widened to take a neighbouring comma, then sorted and merged. Argument
 * deletions are remembered per file, so a later call that lies wholly inside an already-deleted
 * argument is skipped instead of being edited twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.CodeRush.Core
{
    using DevExpress.CodeRush.Core.Replacement;
    using DevExpress.CodeRush.StructuralParser;

    public class RemoveParameterInstruction : ElementProcessInstructionBase
    {
        /// <summary>
        /// Zero-based positions of the parameters to remove. They are compared with indexes from
        /// CascadeReplacementManager and with positions in the method's parameter list, and
        /// repeated positions are tolerated.
        /// </summary>
        private List<int> _RemoveParameterIndexes;
        /// <summary>
        /// Argument deletion ranges produced so far, keyed by file path. IsDeleted reads these so
        /// that a call nested in a removed argument, such as Bar in Foo(Bar(x)) when Foo's argument
        /// goes, gets no separate edit.
        /// </summary>
        private Dictionary<string, List<SourceRange>> _DeletedRangesLists = new Dictionary<string, System.Collections.Generic.List<SourceRange>>();

        public RemoveParameterInstruction(List<int> removeParameterIndexes, bool forPreview)
            : base(forPreview)
        {
            // The list is kept by reference, not copied, so later changes the caller makes to it
            // affect the ranges computed.
            _RemoveParameterIndexes = removeParameterIndexes;
        }

        #region Reference

        /// <summary>
        /// Handles call-site targets only. A method-element target is left to
        /// GetChangesForDeclaration, and a target with no file path yields no changes.
        /// </summary>
        private FileChangeCollection GetChangesForReference(SourceTreeResolver resolver, IMethodElement declaration, IElement target)
        {
            FileChangeCollection result = new FileChangeCollection();
            
            // If target is method
            if (target is IMethodElement)
                return result;

            SourceFile targetFile = SourceModelUtils.GetSourceFileProxy(target);
            if (targetFile == null || string.IsNullOrEmpty(targetFile.FilePath))
                return result;

            return CorrectMethodCallCode(declaration, target);
        }


        /// <summary>
        /// Correct reference code.
        /// </summary>
        private FileChangeCollection CorrectMethodCallCode(IMethodElement declaration, IElement target)
        {
            FileChangeCollection result = new FileChangeCollection();
            if (target == null)
                return result;

            // Both the declaration and the reference must map to parser nodes; if either does not,
            // no change is made.
            Method method = (declaration as IElement).ToLanguageElement() as Method;
            LanguageElement reference = target.ToLanguageElement();
            if (method == null || reference == null)
                return result;

            // The edit works on the enclosing call node, not on the bare name that was referenced.
            LanguageElement methodCall = GetMethodCallFromReference(reference);
            if (methodCall == null || methodCall.FileNode == null)
                return result;

            // Skipping here avoids emitting overlapping edits inside text that an earlier target
            // already deletes.
            if (IsDeleted(methodCall))
                return result;

            List<SourceRange> deletionRanges = GetArgumentDeletionRanges(method, methodCall);

            // Ranges are recorded for every call processed, so later targets in the same file can
            // be checked by IsDeleted.
            AddToDeletedRangesLists(deletionRanges, methodCall.FileNode.FilePath);
            GetChangesFromDeletions(result, deletionRanges, methodCall.FileNode.FilePath);
            return result;
        }

        /// <summary>
        /// True when the call lies wholly inside a non-empty range recorded for its file. A null
        /// call counts as deleted; an empty call range, or a file with nothing recorded, does not.
        /// </summary>
        private bool IsDeleted(LanguageElement methodCall)
        {
            if (methodCall == null)
                return true;

            string filePath = methodCall.FileNode != null ? methodCall.FileNode.FilePath : null;
            List<SourceRange> deletedRanges;
            if (!_DeletedRangesLists.TryGetValue(filePath, out deletedRanges))
                return false;

            SourceRange methodCallRange = methodCall.Range;
            if (methodCallRange.IsEmpty)
                return false;

            foreach (SourceRange range in deletedRanges)
            {
                if (range.IsEmpty)
                    continue;
                if (range.Contains(methodCallRange))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Walks the call's arguments in order and keeps those whose mapped parameter index is
        /// marked for removal. It widens each to include a separator, then merges overlaps. A node
        /// without arguments yields an empty list.
        /// </summary>
        private List<SourceRange> GetArgumentDeletionRanges(Method method, LanguageElement methodCall)
        {
            List<SourceRange> result = new List<SourceRange>();
            ExpressionCollection arguments = GetMethodCallArguments(methodCall);
            for (int i = 0; i < arguments.Count; i++)
            {
                Expression argument = arguments[i];
                if (!ShouldRemoveArgument(method, argument))
                    continue;
                
                SourceRange range = ExtendArgumentRange(method, argument, i, arguments);
                if (!range.IsEmpty)
                    result.Add(range);
            }
            FilterDeletedRanges(result);
            return result;
        }

        /// <summary>
        /// Same widening rule as ExtendArgumentRange, applied to declared parameters found through
        /// code siblings. A neighbour's index comes from its position in the method's parameter
        /// collection.
        /// </summary>
        private SourceRange ExtendParameterRange(Param param, LanguageElementCollection parameters)
        {
            if (param == null)
                return SourceRange.Empty;
            
            Param prevParam = GetPrevParameter(param);
            Param nextParam = GetNextParameter(param);
            if (prevParam != null)
            {
                int index = parameters.IndexOf(prevParam);
                if (nextParam != null && _RemoveParameterIndexes.Contains(index))
                {
                    Param currParam = prevParam;
                    while (_RemoveParameterIndexes.Contains(index))
                    {
                        currParam = GetPrevParameter(currParam);
                        if (currParam == null)
                            return new SourceRange(prevParam.Range.End, nextParam.Range.Start);
                        index = parameters.IndexOf(currParam);
                    }
                    return new SourceRange(prevParam.Range.End, param.Range.End);
                }
                else
                    return new SourceRange(prevParam.Range.End, param.Range.End);
            }
            else if (nextParam != null)
                return new SourceRange(param.Range.Start, nextParam.Range.Start);
            return param.Range;
        }

        /// <summary>
        /// Widens an argument's range so its separating comma goes too. With an argument before it,
        /// the range runs from that one's end to this one's end. With none before, it runs from
        /// this one's start to the next one's start; alone, it is just its own range. Example:
        /// removing b and c in F(a, b, c, d) gives ", b" and ", c", leaving F(a, d). If one follows
        /// and every earlier argument is removed, the range spans the previous end to the next
        /// start. Removing a and b in F(a, b, c) gives "a, " and ", b, ", which merge so that F(c)
        /// remains.
        /// </summary>
        private SourceRange ExtendArgumentRange(Method method, Expression arg, int index, ExpressionCollection arguments)
        {
            if (arg == null)
                return SourceRange.Empty;
            Expression nextArg = GetNextArgument(arguments, index);
            Expression prevArg = GetPrevArgument(arguments, index);
            if (prevArg != null)
            {
                if (nextArg != null && ShouldRemoveArgument(method, prevArg))
                {
                    Expression currArg = prevArg;
                    int currIndex = index - 1;
                    // Walks back over consecutive removed arguments. Reaching the first argument
                    // means nothing before this one survives.
                    while (ShouldRemoveArgument(method, currArg))
                    {
                        currArg = GetPrevArgument(arguments, currIndex);
                        if (currArg == null)
                            return new SourceRange(prevArg.Range.End, nextArg.Range.Start);
                        currIndex--;
                    }
                    return new SourceRange(prevArg.Range.End, arg.Range.End);
                }
                else
                    return new SourceRange(prevArg.Range.End, arg.Range.End);
            }
            if (nextArg != null)
                return new SourceRange(arg.Range.Start, nextArg.Range.Start);
            return arg.Range;
        }

        /// <summary>
        /// Returns arguments[index - 1], or null at the first position or for a negative index.
        /// </summary>
        private Expression GetPrevArgument(ExpressionCollection arguments, int index)
        {
            if (arguments == null || index < 0)
                return null;
            if (index - 1 < 0)
                return null;
            return arguments[index - 1];
        }

        /// <summary>
        /// Returns arguments[index + 1], or null at the last position.
        /// </summary>
        private Expression GetNextArgument(ExpressionCollection arguments, int index)
        {
            if (arguments == null || index < 0)
                return null;
            if (index + 1 >= arguments.Count)
                return null;
            return arguments[index + 1];
        }

        /// <summary>
        /// Sorts the ranges with SourceRangeComparer, then works from the end. Each range is folded
        /// into the first earlier range that it intersects or that contains it: the earlier entry
        /// becomes their union and the later one is dropped. Removing at i leaves every index below
        /// i valid, so the backward walk stays correct. The list is changed in place.
        /// </summary>
        private void FilterDeletedRanges(List<SourceRange> deletedRanges)
        {
            deletedRanges.Sort(new SourceRangeComparer());
            for (int i = deletedRanges.Count - 1; i > 0; i--)
            {
                SourceRange currRange = deletedRanges[i];
                for (int j = i - 1; j >= 0; j--)
                {
                    SourceRange prevRange = deletedRanges[j];
                    if (prevRange.IntersectsWith(currRange) || prevRange.Contains(currRange))
                    {
                        deletedRanges[j] = SourceRange.Union(prevRange, currRange);
                        deletedRanges.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the next code sibling that is an Expression, skipping other nodes; returns null
        /// when none follows.
        /// </summary>
        private Expression GetNextArgument(Expression param)
        {
            LanguageElement node = param;
            do
            {
                node = node.NextCodeSibling;
                if (node == null)
                    return null;
            }
            while (!(node is Expression));
            return node as Expression;
        }

        /// <summary>
        /// Mirror of the above, searching backwards.
        /// </summary>
        private Expression GetPrevArgument(Expression param)
        {
            LanguageElement node = param;
            do
            {
                node = node.PreviousCodeSibling;
                if (node == null)
                    return null;
            }
            while (!(node is Expression));
            return node as Expression;
        }

        /// <summary>
        /// The first list stored for a path is the caller's own list object, so later ranges for
        /// that path are appended to it.
        /// </summary>
        private void AddToDeletedRangesLists(List<SourceRange> deletionRanges, string path)
        {
            if (deletionRanges == null || deletionRanges.Count == 0 || string.IsNullOrEmpty(path))
                return;
            
            List<SourceRange> deletedRanges;
            if (_DeletedRangesLists.TryGetValue(path, out deletedRanges))
                deletedRanges.AddRange(deletionRanges);
            else
                _DeletedRangesLists[path] = deletionRanges;
        }

        /// <summary>
        /// Null or empty input produces no changes; each non-empty range becomes one deletion.
        /// </summary>
        private void GetChangesFromDeletions(FileChangeCollection changes, List<SourceRange> deletionRanges, string path)
        {
            if (changes == null || deletionRanges == null || deletionRanges.Count == 0 || string.IsNullOrEmpty(path))
                return;

            foreach (SourceRange deletionRange in deletionRanges)
            {
                if (deletionRange.IsEmpty)
                    continue;
                FileChange change = new FileChange(path, deletionRange, string.Empty);
                changes.Add(change);
            }
        }

        /// <summary>
        /// A method call, call expression, object creation or constructor initializer is used as
        /// is. Any other reference is mapped to its nearest parent of the listed statement or
        /// expression kinds.
        /// </summary>
        private LanguageElement GetMethodCallFromReference(LanguageElement reference)
        {
            if (reference == null)
                return null;
            if (reference is MethodCall || reference is MethodCallExpression || 
                reference is ObjectCreationExpression || reference is ConstructorInitializer)
                return reference;
            return reference.GetParent(LanguageElementType.IStatement, LanguageElementType.Expression,
                                        LanguageElementType.UnaryExpression, LanguageElementType.BinaryExpression);
        }

        /// <summary>
        /// Clones the call and, when the clone takes arguments, clears its argument list.
        /// </summary>
        private LanguageElement BuildNewMethodCall(LanguageElement methodCall)
        {
            if (methodCall == null)
                return null;
            LanguageElement newMethodCall = (LanguageElement) methodCall.Clone();
            if (newMethodCall is IHasArguments)
                ((IHasArguments) newMethodCall).Arguments.Clear();
            return  newMethodCall;
        }

        /// <summary>
        /// Falls back to a new empty collection so callers can loop without a null check.
        /// </summary>
        private ExpressionCollection GetMethodCallArguments(LanguageElement methodCall)
        {
            if (methodCall is IHasArguments)
                return ((IHasArguments) methodCall).Arguments;
            return new ExpressionCollection();
        }

        /// <summary>
        /// Maps an argument to its parameter position; with no declaration, the position comes from
        /// the active argument instead. A negative position means no match and keeps the argument.
        /// </summary>
        private bool ShouldRemoveArgument(Method declaration, Expression arg)
        {
            int index = -1;
            if (declaration != null)
                index = CascadeReplacementManager.GetParameterIndex(declaration, arg);
            else
                index = CascadeReplacementManager.GetParameterIndexForActiveArgument(arg, out declaration);
            if (index < 0)
                return false;
            return (_RemoveParameterIndexes != null) && _RemoveParameterIndexes.Contains(index);
        }

        /// <summary>
        /// Appends the argument only when the node supports arguments; null inputs are ignored.
        /// </summary>
        private void AddArgumentToMethodCall(LanguageElement newMethodCall, Expression newArgument)
        {
            if (newMethodCall == null || newArgument == null)
                return;
            if (newMethodCall is IHasArguments)
                ((IHasArguments) newMethodCall).AddArgument(newArgument);
        }

        #endregion

        #region Declaration

        /// <summary>
        /// For each removed parameter, scans the doc comment for tags named in tagNames, compared
        /// lower-cased, whose first detail node is an attribute equal to the parameter name; that
        /// comparison is case-sensitive. prevElement tracks the last doc comment node or top-level
        /// XML element. A match nested in another element, such as a paramref inside summary, loses
        /// only its own text. A top-level param tag also takes the gap after the preceding element,
        /// or from the comment start. Returns null when there are no parameters or no doc comment.
        /// </summary>
        private List<SourceRange> GetDocCommentDeletionRanges(List<Param> parameters, XmlDocComment xmlDoc, string[] tagNames)
        {
            if (parameters == null || xmlDoc == null || parameters.Count == 0)
                return null;

            List<SourceRange> result = new List<SourceRange>();
            foreach (Param param in parameters)
            {
                string paramName = param.Name;
                if (string.IsNullOrEmpty(paramName))
                    continue;

                LanguageElement prevElement = null;

                SourceTreeEnumerator enumerator = new SourceTreeEnumerator(xmlDoc);
                while (enumerator.MoveNext())
                {
                    LanguageElement element = enumerator.Current as LanguageElement;
                    XmlElement xmlElement = element as XmlElement;
                    if (xmlElement == null)
                    {
                        if (element is XmlDocComment)
                            prevElement = element;
                        continue;
                    }
                    if (Array.IndexOf(tagNames, xmlElement.Name.ToLower()) < 0)
                    {
                        // Elements nested inside the tracked element do not replace it, so
                        // prevElement stays the enclosing top-level tag.
                        if (!(prevElement is XmlElement) || !prevElement.Range.Contains(element.Range))
                            prevElement = element;
                        continue;
                    }
                    
                    XmlAttribute attr = xmlElement.DetailNodes.Count > 0 ? xmlElement.DetailNodes[0] as XmlAttribute : null;
                    if (attr != null && attr.Value == paramName)
                    {
                        if (prevElement == null || prevElement.Range.Contains(xmlElement.Range))
                            result.Add(xmlElement.Range);
                        else if (prevElement is XmlDocComment)
                            result.Add(new SourceRange(((XmlDocComment)prevElement).Range.Start, xmlElement.Range.End));
                        else if (prevElement is XmlElement)
                            result.Add(new SourceRange(((XmlElement)prevElement).Range.End, xmlElement.Range.End));
                    }
                    if (!(prevElement is XmlElement) || !prevElement.Range.Contains(element.Range))
                        prevElement = element;
                }
            }

            FilterDeletedRanges(result);
            return result;
        }

        /// <summary>
        /// Widens each removed parameter against the method's full parameter list, then merges
        /// overlaps.
        /// </summary>
        private List<SourceRange> GetParametersDeletionRanges(Method method, List<Param> parameters)
        {
            List<SourceRange> result = new List<SourceRange>();
            if (parameters == null || parameters.Count == 0)
                return result;
            foreach (Param param in parameters)
            {
                SourceRange range = ExtendParameterRange(param, method.Parameters);
                if (!range.IsEmpty)
                    result.Add(range);
            }
            FilterDeletedRanges(result);
            return result;
        }

        /// <summary>
        /// Maps the i-th removal position to a Param; a position at or beyond the parameter count
        /// yields null.
        /// </summary>
        private Param GetParameter(IMethodElement method, int i)
        {
            if (method == null || method.Parameters == null)
                return null;
            int index = _RemoveParameterIndexes[i];
            if (method.Parameters.Count <= index)
                return null;
            IParameterElement parameter = method.Parameters[index];
            if (parameter == null)
                return null;
            return parameter.ToLanguageElement() as Param;
        }

        /// <summary>
        /// Collects the distinct parameters to remove in removal-list order; a repeated position
        /// adds its parameter once.
        /// </summary>
        private List<Param> GetDeletedParameters(Method method)
        {
            List<Param> result = new List<Param>();
            if (method == null)
                return result;
            if (method.Parameters == null)
                return result;
            for (int i = 0; i < _RemoveParameterIndexes.Count; i++)
            {
                Param param = GetParameter(method, i);
                if (param != null && !result.Contains(param))
                    result.Add(param);
            }
            return result;
        }

        /// <summary>
        /// Runs only when the target is the method itself. Edits go to the target's own file:
        /// signature ranges first, then doc-comment tags.
        /// </summary>
        private FileChangeCollection GetChangesForDeclaration(SourceTreeResolver resolver, IMethodElement declaration, IElement target)
        {
            FileChangeCollection result = new FileChangeCollection();

            Method targetMethod = null;
            if (target is IMethodElement)
                targetMethod = (target as IElement).ToLanguageElement() as Method;
            if (targetMethod == null)
                return result;

            SourceFile targetFile = SourceModelUtils.GetSourceFileProxy(target);
            if (targetFile == null || string.IsNullOrEmpty(targetFile.FilePath))
                return result;

            List<Param> deletedParameters = GetDeletedParameters(targetMethod);

            List<SourceRange> paramDeletionRanges = GetParametersDeletionRanges(targetMethod, deletedParameters);
            GetChangesFromDeletions(result, paramDeletionRanges, targetFile.FilePath);

            List<SourceRange> docCommentDeletionRanges = GetDocCommentDeletionRanges(deletedParameters, targetMethod.DocComment, new string[] { "param", "paramref" });
            GetChangesFromDeletions(result, docCommentDeletionRanges, targetFile.FilePath);

            return result;
        }
        
        /// <summary>
        /// Next code sibling that is a Param, skipping other nodes; null at the end.
        /// </summary>
        private Param GetNextParameter(Param param)
        {
            LanguageElement node = param;
            do
            {
                node = node.NextCodeSibling;
                if (node == null)
                    return null;
            }
            while (!(node is Param));
            return node as Param;
        }

        /// <summary>
        /// Mirror of the above, searching backwards.
        /// </summary>
        private Param GetPrevParameter(Param param)
        {
            LanguageElement node = param;
            do
            {
                node = node.PreviousCodeSibling;
                if (node == null)
                    return null;
            }
            while (!(node is Param));
            return node as Param;
        }

        #endregion

        /// <summary>
        /// Entry point for each target. Reference edits and declaration edits are computed
        /// independently, each empty when the target is the other kind, and are registered together
        /// for the target.
        /// </summary>
        public override void CollectChangesForTarget(SourceTreeResolver resolver, ReplacementsInfo list, IElement declaration, IElement target)
        {
            if (resolver == null || target == null || declaration == null)
                return;
            
            IMethodElement method = declaration as IMethodElement;
            if (method == null)
                return;
            
            FileChangeCollection changes = new FileChangeCollection();

            changes.AddRange(GetChangesForReference(resolver, method, target));
            changes.AddRange(GetChangesForDeclaration(resolver, method, target));
            
            list.AddReplacements(target, changes);

            // When IsActiveElement is true for the target, MakeSilent is also called for it.
            if (IsActiveElement(target))
                list.MakeSilent(target);
        }
    }
}
