/*
 * Builds the argument expression that a call site passes in place of a member access on a
 * decomposed parameter. The constructor walks the member reference once and records which nodes
 * must be swapped: first its leftmost element, then every unqualified reference that resolves to
 * another parameter of the same method. GenerateDecomposedReference later clones the member
 * reference and puts the caller's qualifier and matching call arguments into those spots. The
 * nested Location class finds each recorded node in the clone by its child-index path. If any
 * reference resolves to something other than a parameter, the walk stops and HasOuterDependences
 * turns true.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.VSCore;

namespace Refactor_DecomposeParameters
{
    public class DecomposeInstruction
    {
        /// <summary>
        /// The tree every clone is made from; the ReferenceToReplace nodes recorded below belong to
        /// this tree, not to the clones.
        /// </summary>
        private Expression _MemberReference;
        /// <summary>
        /// Entry 0, when present, is the leftmost element and is replaced by the qualifier; later
        /// entries are references to other parameters and are replaced by call arguments.
        /// </summary>
        private ReplacementInfo[] _ReferenceReplacements;
        /// <summary>
        /// True once an unqualified reference inside the expression resolves to no parameter
        /// declaration.
        /// </summary>
        bool _HasOuterDependences;

        private ElementBuilder _Builder;
        public DecomposeInstruction(SourceTreeResolver resolver, Method scope, Param param, Expression memberReference)
        {
            _MemberReference = memberReference;
            _ReferenceReplacements = GetReferenceReplacements(resolver, scope, param, memberReference, out _HasOuterDependences);
        }

        private ReplacementInfo[] GetReferenceReplacements(SourceTreeResolver resolver, Method scope, Param param, Expression memberReference, out bool hasOuterDependences)
        {
            hasOuterDependences = false;
            List<ReplacementInfo> list = new List<ReplacementInfo>();

            if (param == null || memberReference == null)
                return list.ToArray();

            // The leftmost element (p in p.Items[i]) goes first so that
            // GenerateDecomposedReference can swap it for the qualifier at index 0.
            ElementReferenceExpression leftMost = QualifiedExpressionHelper.GetStartElement(memberReference) as ElementReferenceExpression;
            list.Add(new ReplacementInfo(leftMost, param));

            Dictionary<IParameterElement, int> counter = new Dictionary<IParameterElement, int>();

			IEnumerator enumerator = new ElementEnumerable(_MemberReference, typeof(ElementReferenceExpression), true).GetEnumerator();

			try
			{
				while (enumerator.MoveNext())
				{
					ElementReferenceExpression reference = (ElementReferenceExpression)enumerator.Current;
					IHasQualifier qualifiable = reference as IHasQualifier;

                    // Processing only individual references. Not parts of composite references.
					if (qualifiable == null || qualifiable.Qualifier == null)
					{
						Param refDecl = reference.GetDeclaration(false) as Param;
						// Declaration was not found. We working with external objects, such as fields, properties
						if (refDecl == null)
						{
							// Stop at the first unresolved reference; entries gathered so far stay
							// in the list, and the flag tells callers the expression depends on
							// more than parameters.
							hasOuterDependences = true;
							break;
						}

						// If reference declaration is same as our param - skip processing.
						if (!LiteModelUtils.DeclarationsMatch(resolver, param, refDecl))
						{
							int count = 0;
							counter.TryGetValue(refDecl, out count);
							counter[refDecl] = ++count;

							list.Add(new ReplacementInfo(reference, refDecl));
						}
					}

				}
			}
			finally
			{
				// The non-generic IEnumerator need not be disposable, so disposal happens only
				// when the runtime type supports it.
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null) disposable.Dispose();
			}

            return list.ToArray();
        }

        /// <summary>
        /// The clone has the same shape as the original, so the child-index path from originalScope
        /// down to originalReference leads to the matching node in target. Any exception thrown
        /// while locating or replacing is swallowed, and that spot keeps its cloned content.
        /// </summary>
        private void ReplaceInClone(Expression target, Expression newReference, Expression originalScope, Expression originalReference)
        {
            try
            {
                Location[] indexes = Location.GetLocation(originalScope, originalReference);
                Expression member = Location.LocateElement(target, indexes) as Expression;
                if (member != null && member.Parent != null)
                    LanguageElement.ReplaceChildElement(member, newReference);

            }
            catch
            {
            }
        }

        /// <summary>
        /// Example: for p.Items[i] with qualifier "order" and arguments (a, b, c), where i is the
        /// third parameter, entry 0 turns p into order and entry 1 turns i into a clone of c,
        /// giving order.Items[c]. Returns null when an entry's index is -1 or not below the
        /// argument count, which lets the caller fall back. Only the clone is edited;
        /// _MemberReference stays as it was.
        /// </summary>
        public Expression GenerateDecomposedReference(string qualifier, ExpressionCollection allArguments)
        {
            if (_MemberReference == null)
                return null;

            Expression newReference = _MemberReference.Clone() as Expression;
            for (int i = 0; i < _ReferenceReplacements.Length; i++)
            {
                ReplacementInfo replacement = _ReferenceReplacements[i];
                
                Expression newArgument = null;
                if (i == 0)
                    newArgument = new ElementReferenceExpression(qualifier, SourceRange.Empty);
                else
                {
                    int paramPosition = replacement.ParamIndex;
                    if (paramPosition < 0 || paramPosition >= allArguments.Count)
                        return null;
                    // A clone is inserted, so the caller's argument node is not moved out of its
                    // own tree.
                    newArgument = allArguments[paramPosition].Clone() as Expression;
                }

                ReplaceInClone(newReference, newArgument, _MemberReference, replacement.ReferenceToReplace);
            }

            return newReference;
        }

        /// <summary>
        /// One index per replacement in order, including entry 0 (the decomposed parameter's own
        /// position); a parameter referenced twice appears twice, and -1 appears for a parameter
        /// with no parent method.
        /// </summary>
        public int[] GetUsedParamIndexes()
        {
            List<int> list = new List<int>();
            for (int i = 0; i < _ReferenceReplacements.Length; i++)
            {
                ReplacementInfo replacement = _ReferenceReplacements[i];
                list.Add(replacement.ParamIndex);
            }
            return list.ToArray();
        }

        /// <summary>
        /// One step of a path from an ancestor down to a descendant: the child's index and whether
        /// it lives in DetailNodes or Nodes.
        /// </summary>
        private class Location
        {
            private Location(int index, bool isDetailNode)
            {
                Index = index;
                IsDetailNode = isDetailNode;
            }

            public int Index { get; private set; }
            public bool IsDetailNode { get; private set; }

            public static LanguageElement LocateElement(LanguageElement scope, Location[] indexes)
            {
                if (scope == null || indexes == null)
                    return null;

                LanguageElement current = scope;
                for (int i = 0; i < indexes.Length; i++)
                {
                    Location index = indexes[i];
                    current = index.IsDetailNode ? current.DetailNodes[index.Index] as LanguageElement :
                        current.Nodes[index.Index] as LanguageElement;
                }

                return current;
            }
            /// <summary>
            /// Climbs from child through Expression parents until it reaches scope or a parent that
            /// is not an Expression, inserting each step at the front so the path runs top-down.
            /// When child is scope the path is empty and LocateElement returns the scope itself.
            /// </summary>
            public static Location[] GetLocation(Expression scope, Expression child)
            {
                List<Location> results = new List<Location>();
                for (Expression expression = child; expression != null; expression = expression.Parent as Expression)
                {
                    if (expression == null || expression == scope)
                        break;

                    Location index = new Location(expression.Index, expression.IsDetailNode);
                    results.Insert(0, index);
                }
                return results.ToArray();
            }
        }

        private class ReplacementInfo
        {
            public ReplacementInfo(Expression referenceToReplace, Param param)
            {
                ReferenceToReplace = referenceToReplace;
                Method parentMethod = param.GetParentMethod();
                // -1 when the parameter has no parent method; GenerateDecomposedReference treats
                // that as unusable for every entry except entry 0.
                ParamIndex = parentMethod != null ? (parentMethod.Parameters.IndexOf(param)) : -1;
            }
            public Expression ReferenceToReplace { get; private set; }
            public int ParamIndex { get; private set; }
        }

        ElementBuilder Builder
        {
            get 
            {
                // Created on first access and cached for this instance.
                if (_Builder == null)
                {
                    _Builder = CodeRush.Language.GetActiveElementBuilder();
                }
                return _Builder; 
            }
        }

        public bool HasOuterDependences
        {
            get { return _HasOuterDependences; }
        }
    }
}
