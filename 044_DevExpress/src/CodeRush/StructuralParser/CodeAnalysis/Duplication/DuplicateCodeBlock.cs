/*
 * Wraps a block of duplicated code as a standalone private method, cloned or synthesized from the
 * member that encloses the block, so the block can be normalized and compared with other blocks.
 * The static factories turn nodes, elements or duplicate items into cloned nodes, compute the
 * required parameters through ParametersHelper, and record the enclosing member, the source range
 * and the resulting method. Normalize translates that method into a normalized tree and keeps the
 * NormalizationContext. The context's variable mapping then lets later calls translate names
 * between original and normalized forms, and between two blocks through their shared normalized
 * name. The lookups that go through the mapping return null until Normalize has run on the blocks
 * involved.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication
{
    public class DuplicateCodeBlock 
    {
        // Fields
        private IElement _OriginalParent;
        /// <summary>
        /// Range covered by the selected nodes; the lite path stores the node's first range
        /// instead.
        /// </summary>
        private SourceRange _OriginalRange;
        /// <summary>
        /// Cloned or synthesized method that holds the block's statements; every name lookup for
        /// original variables searches this tree.
        /// </summary>
        private IElement _OriginalBlockMethod;
        /// <summary>
        /// Call expression built lazily by the CallingSide getter, or assigned through its setter.
        /// </summary>
        private LanguageElement _CallingSide;
        /// <summary>
        /// Result of translating OriginalBlockMethod in Normalize; the reverse name lookups search
        /// it.
        /// </summary>
        private IElement _NormalizedBlockMethod;
        /// <summary>
        /// Set only by Normalize, so a null value means the block has not been normalized yet.
        /// </summary>
        private NormalizationContext _Context;
        /// <summary>
        /// True when the block's nodes are exactly the statements of the enclosing member's body,
        /// as computed in CreateMethodForNodesBlock.
        /// </summary>
        private bool _IsWholeMethodBlock;
        /// <summary>
        /// Filled by ParametersHelper.CalculateRequiredParameters with each generated parameter's
        /// externalized declaration; only the node-based factories set it.
        /// </summary>
        private Dictionary<IElement, IElement> _ParamToDeclarationMap;
        
        // Constructors

        
        public DuplicateCodeBlock() : base()
        {
        }

        // Methods
        private string GetNormalizedVariableName(string name, SourceRange nameRange)
        {
            // Maps a variable name in the original block method to its normalized name, returning
            // null when the block is not normalized or any step of the lookup fails.
            if (this.OriginalBlockMethod == null || this.Context == null)
            {
                return null;
            }
            IElement child = this.OriginalBlockMethod.FindChildByName(name);
            if (child == null)
            {
                return null;
            }
            // FindChildByName may return another declaration with the same name, so when a range
            // is given the match must also have that exact first name range.
            if (!nameRange.IsEmpty)
            {
                if (nameRange != child.FirstNameRange.ToSourceRange())
                {
                    // Falls back to a full tree search for the element that has both the name and
                    // the given name range.
                    child = this.GetChildByRange(this.OriginalBlockMethod, name, nameRange);
                    if (child == null)
                    {
                        return null;
                    }
                }
            }
            NormalizationElementMapping variableMapping = this.Context.GetVariableMapping();
            if (variableMapping == null)
            {
                return null;
            }
            // The mapping links the original element to its normalized counterpart, whose name is
            // the result.
            IElement normalization = variableMapping.GetNormalization(child);
            if (normalization == null)
            {
                return null;
            }
            return normalization.Name;
        }

        /// <summary>
        /// Depth-first search that checks an element before its children and returns the first
        /// element whose name and first name range both match; an empty range returns null at once,
        /// which is why callers only use it with a non-empty range.
        /// </summary>
        private IElement GetChildByRange(IElement element, string name, SourceRange nameRange)
        {
            if ((element == null) || nameRange.IsEmpty)
            {
                return null;
            }
            if (element.Name == name)
            {
                if (element.FirstNameRange.ToSourceRange() == nameRange)
                {
                    return element;
                }
            }
            foreach (IElement child in element.AllChildren)
            {
                IElement childByRange = this.GetChildByRange(child, name, nameRange);
                if (childByRange != null)
                {
                    return childByRange;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first item of the list, which is the variable declaration enclosing the
        /// original expression, or null when no original element exists.
        /// </summary>
        internal IBaseVariable GetOriginalInlinedVariableDeclaration(IExpression inlinedExpression)
        {
            IEnumerable<IBaseVariable> originalInlinedVariableDeclarations = this.GetOriginalInlinedVariableDeclarations(inlinedExpression);
            if (originalInlinedVariableDeclarations == null)
            {
                return null;
            }
            foreach (IBaseVariable variable in originalInlinedVariableDeclarations)
            {
                return variable;
            }
            return null;
        }

        /// <summary>
        /// Finds the original counterpart of an inlined expression, then lists the variable
        /// declaration that encloses it followed by every IBaseVariable element found inside it.
        /// </summary>
        internal IEnumerable<IBaseVariable> GetOriginalInlinedVariableDeclarations(IExpression inlinedExpression)
        {
            List<IBaseVariable> list = new List<IBaseVariable>();
            IExpression originalElement = this.GetOriginalElement(inlinedExpression) as IExpression;
            if (originalElement == null)
            {
                return null;
            }
            // The enclosing declaration goes first so that GetOriginalInlinedVariableDeclaration
            // picks it.
            IBaseVariable parent = originalElement.GetParent(LanguageElementType.ImplicitVariable, LanguageElementType.Variable, LanguageElementType.InitializedVariable) as IBaseVariable;
            list.Add(parent);
            IElementCollection referenceCollection = ElementCollector.Collect(originalElement, new ElementTypeFilter(typeof(IBaseVariable)));
            if ((referenceCollection != null) && (referenceCollection.Count > 0))
            {
                foreach (IBaseVariable variable2 in (NodeList)referenceCollection)
                {
                    list.Add(variable2);
                }
            }
            return list;
        }

        /// <summary>
        /// Resolves a normalized name to the original variable's name, and when no element is
        /// found, falls back to the mapping's name-to-name translation.
        /// </summary>
        internal string GetOriginalVariableName(string name)
        {
            IElement originalVariable = this.GetOriginalVariable(name);
            if (originalVariable != null)
            {
                return originalVariable.Name;
            }
            NormalizationElementMapping variableMapping = this.Context.GetVariableMapping();
            if (variableMapping != null)
            {
                return variableMapping.GetOriginalName(name);
            }
            return null;
        }

        /// <summary>
        /// Follows normalized name to normalized element, then maps that element back to its
        /// original.
        /// </summary>
        internal IElement GetOriginalVariable(string name)
        {
            if (this.NormalizedBlockMethod == null || this.Context == null)
            {
                return null;
            }
            IElement normalized = this.NormalizedBlockMethod.FindChildByName(name);
            // A name missing from the normalized method can belong to a variable that
            // normalization inlined, so the inlined expressions are searched instead.
            if (normalized == null)
            {
                return this.GetDeletedVariable(name);
            }
            NormalizationElementMapping variableMapping = this.Context.GetVariableMapping();
            if (variableMapping == null)
            {
                return null;
            }
            return variableMapping.GetOriginal(normalized);
        }

        /// <summary>
        /// Walks each inlined expression recorded in the context, takes its original declarations
        /// and returns the first whose normalized name equals the requested name.
        /// </summary>
        internal IElement GetDeletedVariable(string name)
        {
            if (this.Context == null || this.Context.InlinedVariablesExpressions == null)
            {
                return null;
            }
            foreach (IElement expression in this.Context.InlinedVariablesExpressions)
            {
                IExpression expression2 = expression as IExpression;
                if (expression2 == null)
                {
                    continue;
                }
                IEnumerable<IBaseVariable> originalInlinedVariableDeclarations = this.GetOriginalInlinedVariableDeclarations(expression2);
                if (originalInlinedVariableDeclarations == null)
                {
                    continue;
                }
                foreach (IBaseVariable variable2 in originalInlinedVariableDeclarations)
                {
                    if (variable2 != null)
                    {
                        // An empty range makes GetNormalizedVariableName accept the first child
                        // found by name, without a range check.
                        string normalizedVariableName = this.GetNormalizedVariableName(((IElement) variable2).Name, SourceRange.Empty);
                        if (normalizedVariableName == name)
                        {
                            return variable2;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up a parameter of the element by name; a null element, or one without parameters,
        /// gives null.
        /// </summary>
        private IParameterElement FindParameter(IElement element, string name)
        {
            if (element == null)
            {
                return null;
            }
            // The variable receives the project's case sensitivity and is passed negated as
            // string.Compare's ignoreCase argument; with no project it stays true, so the
            // comparison is case-sensitive.
            bool ignoreCase = true;
            IProjectElement project = element.Project;
            if (project != null)
            {
                ignoreCase = project.IsCaseSensitive(element);
            }
            IWithParameters parameters = element as IWithParameters;
            if (parameters == null)
            {
                return null;
            }
            IParameterElementCollection parameters2 = parameters.Parameters;
            foreach (IParameterElement element2 in parameters2)
            {
                if ((element2 != null) && (string.Compare(name, ((IElement) element2).Name, !ignoreCase) == 0))
                {
                    return element2;
                }
            }
            return null;
        }

        
        /// <summary>
        /// Renames a calling-side argument that names a parameter of this block's method to the
        /// variable it corresponds to in the other block, found through the shared normalized name.
        /// The argument's ref or out direction then follows the other block's matching parameter.
        /// </summary>
        private void ChangeArgumentRelativeToBlock(DuplicateCodeBlock block, LanguageElement argument, ILanguageElementNameFormatter nameFormatter)
        {
            if (block == null)
            {
                return;
            }
            if (argument == null)
            {
                return;
            }
            IElement originalBlockMethod = this.OriginalBlockMethod;
            if (originalBlockMethod == null)
            {
                return;
            }
            IElement element2 = block.OriginalBlockMethod;
            if (element2 == null)
            {
                return;
            }
            string name = argument.Name;
            // Formatting is stripped for the lookups and added back to the new name, so the
            // lookups use the plain name.
            if (nameFormatter != null)
            {
                name = nameFormatter.RemoveFormatting(name);
            }
            IParameterElement element3 = this.FindParameter(originalBlockMethod, name);
            if (element3 == null)
            {
                // Arguments that are not parameters of this block's method are left unchanged.
                return;
            }
            IElement variableRelativeToBlock = this.GetVariableRelativeToBlock(block, name, argument.NameRange);
            // When the other block has no counterpart, the argument is still renamed, to an empty
            // name, with formatting added when a formatter is given.
            string str3 = string.Empty;
            if (variableRelativeToBlock != null)
            {
                str3 = variableRelativeToBlock.Name;
            }
            if (nameFormatter != null)
            {
                str3 = nameFormatter.AddFormatting(str3);
            }
            argument.Name = str3;
            // Only element references get their direction adjusted; other arguments stop after the
            // rename.
            if (!(argument as ElementReferenceExpression != null))
            {
                return;
            }
            // The renamed argument is looked up among the other block's method parameters to copy
            // its direction.
            IParameterElement element5 = this.FindParameter(element2, str3);
            if (element5 == null)
            {
                return;
            }
            // An existing direction wrapper is updated in place; otherwise a new wrapper is added
            // only for a direction other than In.
            ArgumentDirectionExpression parent = argument.Parent as ArgumentDirectionExpression;
            if (parent != null)
            {
                parent.Direction = element5.Direction;
                return;
            }
            if (element5.Direction != ArgumentDirection.In)
            {
                // The argument is cloned into the new wrapper, and the wrapper takes the
                // argument's place in the tree.
                Expression child = argument.Clone() as Expression;
                parent = new ArgumentDirectionExpression(element5.Direction, child);
                LanguageElement.ReplaceChildElement(argument, parent);
            }
        }
        

        /// <summary>
        /// Counts the Return elements yielded by the enumerable over the nodes; one or more means
        /// true.
        /// </summary>
        private static bool HasReturnStatements(LanguageElementCollection nodes)
        {
            ElementList list = new ElementList(nodes, false);
            ElementEnumerable enumerable = new ElementEnumerable(list, LanguageElementType.Return, true);
            int num = 0;
            foreach (LanguageElement element in enumerable)
            {
                num++;
            }
            return (num > 0);
        }

        
        /// <summary>
        /// Only a block with return statements gets the enclosing member's return type and type
        /// name; otherwise the type stays unset and FromNodes marks the method Void.
        /// </summary>
        private static void SetMethodAndCallingSideTypes(LanguageElementCollection nodes, Member blockParent, Method method)
        {
            if (HasReturnStatements(nodes))
            {
                if (blockParent.MemberTypeReference != null)
                {
                    method.SetMemberTypeReference(blockParent.MemberTypeReference.Clone() as TypeReferenceExpression);
                }
                if (!string.IsNullOrEmpty(blockParent.MemberType))
                {
                    method.MemberType = blockParent.MemberType;
                }
            }
        }
        

        
        /// <summary>
        /// When the member's body is a single Return, the return's detail nodes are used, so a
        /// block made of those nodes counts as the whole body.
        /// </summary>
        private static LanguageElementCollection GetBlockParentNodes(Member blockParent)
        {
            LanguageElementCollection resultCollection = new LanguageElementCollection();
            if (blockParent.NodeCount == 1)
            {
                Return @return = blockParent.Nodes[0] as Return;
                if (@return != null)
                {
                    resultCollection.AddRange(@return.DetailNodes);
                    return resultCollection;
                }
            }
            resultCollection.AddRange(blockParent.Nodes);
            return resultCollection;
        }
        

        
        /// <summary>
        /// Builds a new method named after the enclosing member, with a clone of its generic
        /// modifier, the parameters the range needs and clones of the block's nodes. Null when
        /// there is no enclosing member.
        /// </summary>
        private static Method CreateMethodForNodesBlock(DuplicateCodeBlock resultBlock, LanguageElementCollection nodes, SourceRange range, Member blockParent, out bool isWholeMethod)
        {
            isWholeMethod = false;
            if (blockParent == null)
            {
                return null;
            }
            Method method = new Method(blockParent.Name);
            GenericModifier genericModifier = blockParent.GenericModifier;
            if (genericModifier != null)
            {
                method.SetGenericModifier(genericModifier.Clone() as GenericModifier);
            }
            LanguageElement callingSide;
            Dictionary<IElement, IElement> externalizedDeclarations = new Dictionary<IElement, IElement>();
            ParametersHelperContext context = new ParametersHelperContext() { 
                CheckFirstReferenceInsideIsReassignment = false};
            // The externalized declarations filled here become the block's
            // parameter-to-declaration map.
            LanguageElementCollection parameters = ParametersHelper.CalculateRequiredParameters(blockParent, range, null, null, externalizedDeclarations, context, out callingSide);
            
            resultBlock._ParamToDeclarationMap = externalizedDeclarations;

            SetMethodAndCallingSideTypes(nodes, blockParent, method);
            if ((parameters != null) && (parameters.Count > 0))
            {
                method.AddParameters(parameters);
            }
            LanguageElementCollection blockParentNodes = GetBlockParentNodes(blockParent);
            // Whole-method status needs equal counts and every node in the body list; for example
            // a body of 3 statements with a block of those same 3 is whole, and a block of 2 is
            // not.
            bool flag = blockParentNodes.Count == nodes.Count;
            isWholeMethod = flag;
            foreach (LanguageElement element in nodes)
            {
                // After the first node that is not in the body, the flag stays false and the
                // remaining nodes are only cloned.
                if (flag && !blockParentNodes.Contains(element))
                {
                    isWholeMethod = false;
                    flag = false;
                }
                LanguageElement child = element.Clone() as LanguageElement;
                if (child != null)
                {
                    method.AddNode(child);
                }
            }
            return method;
        }
        

        
        /// <summary>
        /// Builds a block from consecutive nodes: the range spans them all, and the enclosing
        /// member of the first node becomes the original parent.
        /// </summary>
        public static DuplicateCodeBlock FromNodes(LanguageElementCollection nodes)
        {
            if ((nodes == null) || (nodes.Count == 0))
            {
                return null;
            }
            DuplicateCodeBlock resultBlock = new DuplicateCodeBlock();
            SourceRange range = nodes.GetRange();
            LanguageElement element = nodes[0];
            Member blockParent = element.GetParentMethodOrPropertyOrEvent() as Member;
            resultBlock.OriginalParent = blockParent;
            resultBlock.OriginalRange = range;
            Method result = null;
            bool flag2 = false;
            // When the first node is itself a method, its clone becomes the block method.
            // CreateMethodForNodesBlock then runs only to fill the parameter map and the
            // whole-method flag, and the method it returns is discarded.
            if (element as Method != null)
            {
                result = element.Clone() as Method;
                LanguageElementCollection nodes2 = new LanguageElementCollection();
                nodes2.AddRange(result.Nodes);
                CreateMethodForNodesBlock(resultBlock, nodes2, result.BlockCodeRange, blockParent, out flag2);
            }
            else
            {
                // With no enclosing member this returns null, and the block is returned with no
                // block method.
                result = CreateMethodForNodesBlock(resultBlock, nodes, range, blockParent, out flag2);
            }
            resultBlock._IsWholeMethodBlock = flag2;
            if (result != null)
            {
                // A method with a return type reference is NonVoid; SetMethodAndCallingSideTypes
                // sets that reference only when the block contains a return.
                if (result.MemberTypeReference == null)
                {
                    result.MethodType = MethodTypeEnum.Void;
                }
                else
                {
                    result.MethodType = MethodTypeEnum.NonVoid;
                }
                // The method is made private and parented to the enclosing member's parent, so it
                // sits beside that member; a member without a parent becomes the parent itself.
                result.Visibility = MemberVisibility.Private;
                if (blockParent.Parent != null)
                {
                    result.SetParent(blockParent.Parent);
                }
                else
                {
                    result.SetParent(blockParent);
                }
            }
            resultBlock.OriginalBlockMethod = result;
            return resultBlock;
        }
        

        
        /// <summary>
        /// Flattens an element's nodes into the collection, skipping the given types. A nested
        /// block is expanded in place, and the scan then goes on with the siblings after it.
        /// </summary>
        private static void AddNodesOfElement(LanguageElementCollection resultCollection, LanguageElement element, params LanguageElementType[] skipTypes)
        {
            foreach (LanguageElement element2 in element.Nodes)
            {
                bool flag = false;
                if (skipTypes != null)
                {
                    foreach (LanguageElementType type in skipTypes)
                    {
                        if (element2.ElementType == type)
                        {
                            flag = true;
                            break;
                        }
                    }
                }
                if (!flag)
                {
                    // Skip types are tested first, so a Block whose type is listed is neither
                    // added nor expanded.
                    if (element2 as Block != null)
                    {
                        AddNodesOfElement(resultCollection, element2, skipTypes);
                        continue;
                    }
                    resultCollection.Add(element2);
                }
            }
        }

        
        /// <summary>
        /// Copies each input element into the result, cloning language elements and converting
        /// others through ToLanguageElement. Returns false only for null input, and the reason
        /// shown here is always Unknown.
        /// </summary>
        private static bool CollectNodes(IEnumerable<IElement> parentCollection, LanguageElementCollection resultCollection, out ConsolidationUnavailableReason unavailableReason)
        {
            unavailableReason = ConsolidationUnavailableReason.Unknown;
            if (parentCollection == null)
            {
                return false;
            }
            if (resultCollection == null)
            {
                resultCollection = new LanguageElementCollection();
            }
            // The input is copied into a list so that its count can be checked for the single-Case
            // rule.
            List<IElement> list = new List<IElement>(parentCollection);
            for (int i = 0; i < list.Count; i++)
            {
                IElement element = list[i];
                LanguageElement child;
                if (element is LanguageElement)
                {
                    child = element.Clone() as LanguageElement;
                }
                else
                {
                    child = element.ToLanguageElement();
                }
                if (child != null)
                {
                    // A lone Case contributes its statements without Break, so a switch section
                    // can be treated as a plain block.
                    if ((list.Count == 1) && (child as Case != null))
                    {
                        AddNodesOfElement(resultCollection, child, new LanguageElementType[] { LanguageElementType.Break });
                        return true;
                    }
                    resultCollection.Add(child);
                }
                else if (element as IStatement != null)
                {
                    return CollectNodes(element.Children, resultCollection, out unavailableReason);
                }
            }
            return true;
        }

        
        /// <summary>
        /// Lightweight factory that clones the whole enclosing member instead of converting nodes,
        /// so it computes no parameters and leaves the whole-method flag false.
        /// </summary>
        private static DuplicateCodeBlock LiteFromElement(IElement node)
        {
            if (node == null)
            {
                return null;
            }
            DuplicateCodeBlock fromElement = new DuplicateCodeBlock();
            SourceRange firstRange = (SourceRange) node.FirstRange;
            IElement parent = null;
            if (ElementFilters.IsMethod(node) || ElementFilters.IsProperty(node) || ElementFilters.IsEvent(node))
            {
                parent = node;
            }
            else
            {
                parent = node.ParentMethodOrPropertyOrEvent;
            }
            if (parent == null)
            {
                return null;
            }
            // An accessor's enclosing property or event becomes the parent, so the whole property
            // or event is cloned.
            if ((parent.Parent as IPropertyElement != null) || (parent.Parent as IEventElement != null))
            {
                parent = parent.Parent;
            }
            fromElement.OriginalParent = parent;
            fromElement.OriginalRange = firstRange;
            // The clone is given the original member's parent, or the member itself when it has
            // none, when the clone supports modification.
            IElement clone = parent.Clone();
            IElementModifier orig = clone as IElementModifier;
            if (orig != null)
            {
                if (parent.Parent != null)
                {
                    orig.SetParent(parent.Parent);
                }
                else
                {
                    orig.SetParent(parent);
                }
            }
            fromElement.OriginalBlockMethod = clone;
            return fromElement;
        }
        

        
        /// <summary>
        /// True takes the converting path that builds a synthesized method; false takes the lite
        /// path that clones the enclosing member.
        /// </summary>
        public static DuplicateCodeBlock FromElement(IElement node, bool restoreToLanguageElement)
        {
            if (restoreToLanguageElement)
            {
                return FromElement(node);
            }
            return LiteFromElement(node);
        }

        
        /// <summary>
        /// Resolves the enclosing member with the same rules as LiteFromElement: the node itself
        /// when it is a method, property or event, otherwise its enclosing one, lifted from an
        /// accessor to its property or event.
        /// </summary>
        public static IElement CalculateOriginalParent(IElement nearestNode)
        {
            if (nearestNode == null)
            {
                return null;
            }
            IElement parent = null;
            if (ElementFilters.IsMethod(nearestNode) || ElementFilters.IsProperty(nearestNode) || ElementFilters.IsEvent(nearestNode))
            {
                parent = nearestNode;
            }
            else
            {
                parent = nearestNode.ParentMethodOrPropertyOrEvent;
            }
            if (parent == null)
            {
                return null;
            }
            if ((parent.Parent as IPropertyElement != null) || (parent.Parent as IEventElement != null))
            {
                parent = parent.Parent;
            }
            return parent;
        }

        
        /// <summary>
        /// Collects the single node, then builds the block from the collected nodes.
        /// </summary>
        public static DuplicateCodeBlock FromElement(IElement node)
        {
            if (node == null)
            {
                return null;
            }
            List<IElement> parentCollection = new List<IElement>();
            parentCollection.Add(node);
            LanguageElementCollection resultCollection = new LanguageElementCollection();
            ConsolidationUnavailableReason reason;
            if (!CollectNodes(parentCollection, resultCollection, out reason))
            {
                return null;
            }
            LanguageElement methodCandidate = (resultCollection.Count == 1) ? resultCollection[0] : null;
            // A lone member that is not a variable is replaced by its body nodes, so selecting a
            // whole method yields a block of its statements.
            if (((methodCandidate != null) && (methodCandidate as Member != null)) && (methodCandidate as BaseVariable == null))
            {
                LanguageElementCollection nodes = new LanguageElementCollection();
                nodes.AddRange((methodCandidate as Member).Nodes);
                return FromNodes(nodes);
            }
            return FromNodes(resultCollection);
        }

        /// <summary>
        /// Builds a block without conversion or parameter calculation, leaving the original parent
        /// and range unset. A method node is cloned as is; otherwise a clone of the enclosing
        /// method has its code children replaced by the item's nodes.
        /// </summary>
        public static DuplicateCodeBlock FromDuplicateCodeItemWithoutConversion(DuplicateCodeItem item)
        {
            DuplicateCodeBlock result = new DuplicateCodeBlock();
            IElement firstNode = item.FirstNode;
            if (firstNode == null)
            {
                return null;
            }
            if (firstNode is IMethodElement)
            {
                result._OriginalBlockMethod = firstNode.Clone() as IMethodElement;
                return result;
            }
            if (firstNode.ParentMethod == null)
                return null;

            IMethodElement oneParent = firstNode.ParentMethod.Clone() as IMethodElement;
            if (oneParent == null)
                return null;
            IElementModifier orig = oneParent as IElementModifier;
            if (orig == null)
                return null;
            int count = oneParent.CodeChildren.Count;
            // Children are removed from the last index down so the remaining indices stay valid
            // while the collection shrinks.
            for (int i = count - 1; i >= 0; i--)
            {
                orig.ReplaceChild(oneParent.CodeChildren[i], null);
            }
            List<IElement> elements = new List<IElement>(item.Nodes);
            if (elements == null || elements.Count <= 0)
                return null;
            // Inserting at index 0 from the last node back keeps the order: for nodes A, B, C, C
            // goes in first, then B before it, then A, giving A, B, C.
            for (int i = elements.Count - 1; i >= 0; i--)
            {
                orig.InsertChild(0, elements[i]);
            }
            result._OriginalBlockMethod = oneParent;
            return result;
        }

        /// <summary>
        /// Same as FromElement, but over all of the item's nodes.
        /// </summary>
        public static DuplicateCodeBlock FromDuplicateCodeItem(DuplicateCodeItem item)
        {
            if (item == null)
            {
                return null;
            }
            LanguageElementCollection resultCollection = new LanguageElementCollection();
            ConsolidationUnavailableReason reason;
            if (!CollectNodes(item.Nodes, resultCollection, out reason))
            {
                return null;
            }
            LanguageElement methodCandidate = (resultCollection.Count == 1) ? resultCollection[0] : null;
            if (((methodCandidate != null) && (methodCandidate as Member != null)) && (methodCandidate as BaseVariable == null))
            {
                LanguageElementCollection nodes = new LanguageElementCollection();
                nodes.AddRange((methodCandidate as Member).Nodes);
                return FromNodes(nodes);
            }
            return FromNodes(resultCollection);
        }
        

        
        public void Normalize()
        {
            SourceTreeNormalizer normalizer = new SourceTreeNormalizer();
            this.Normalize(normalizer);
        }

        public void Normalize(SourceTreeNormalizer normalizer)
        {
            if (normalizer == null)
            {
                return;
            }
            // A new context is set before each translation, and the normalizer's context afterward
            // becomes this block's context.
            normalizer.SetNewContext();
            IElement normalized = normalizer.Translate(this.OriginalBlockMethod);
            this._Context = normalizer.Context;
            this._NormalizedBlockMethod = normalized;
        }
        /// <summary>
        /// Before Normalize, the parameters and locals come straight from the original method;
        /// afterward the context supplies them.
        /// </summary>
        public IEnumerable<IBaseVariable> GetOriginalVariables()
        {
            if (this._Context == null)
            {
                return NormalizationUtils.ConvertToList<IBaseVariable>(NormalizationUtils.GetParamsAndLocals(this._OriginalBlockMethod));
            }
            return this._Context.GetOriginalVariables();
        }

        /// <summary>
        /// Before Normalize, references are found by a direct search; afterward the context
        /// supplies them.
        /// </summary>
        public IEnumerable<IElement> GetOriginalReferences(IBaseVariable variable)
        {
            if (this._Context == null)
            {
                return NormalizationUtils.ConvertToList<IElement>(variable.FindAllReferences());
            }
            return this._Context.GetOriginalReferences(variable);
        }

        /// <summary>
        /// Returns the externalized declaration mapped to the parameter, or the parameter itself
        /// when none is mapped.
        /// </summary>
        public IBaseVariable GetOriginalDeclarationForParameterIfPossible(IBaseVariable param)
        {
            if (_ParamToDeclarationMap != null)
            {
                if (_ParamToDeclarationMap.ContainsKey(param))
                {
                    return _ParamToDeclarationMap[param] as IBaseVariable;
                }
            }
            return param;
        }

        /// <summary>
        /// Reorders the original method's parameters to follow the order of their normalized
        /// counterparts. Nothing changes when the block is not normalized, when either method has
        /// the wrong type, or when any parameter has no original.
        /// </summary>
        internal void SortParameters()
        {
            IMethodElement normalizedMethod = NormalizedBlockMethod as IMethodElement;
            if (normalizedMethod == null)
                return;
            
            Method originalMethod = OriginalBlockMethod as Method;
            if (originalMethod == null)
                return;

            LanguageElementCollection originalParametersOrdered = new LanguageElementCollection();
            foreach (IParameterElement param in normalizedMethod.Parameters)
            {
                IParameterElement originalParam = GetOriginalElement(param) as IParameterElement;
                if (originalParam == null)
                    return;
                originalParametersOrdered.Add(originalParam.ToLanguageElement());
            }

            // The parameters are rebuilt only when some position differs.
            bool changed = false;
            for (int i = 0; i < originalMethod.ParameterCount; i++ )
            {
                if (originalMethod.Parameters[i] != originalParametersOrdered[i])
                {
                    changed = true;
                    break;
                }
            }
            if (!changed)
                return;

            LanguageElementCollection parameters = new LanguageElementCollection();
            parameters.AddRange(originalMethod.Parameters);
            originalMethod.RemoveParameters(parameters);
            originalMethod.AddParameters(originalParametersOrdered);
        }

        /// <summary>
        /// True only after Normalize and only when the context has recorded this exact element as
        /// an inlined variable expression.
        /// </summary>
        public bool IsInlinedVariableExpression(IElement expression)
        {
            if (expression == null)
                return false;
            if (_Context == null)
                return false;
            if (_Context.IsInlinedVariableExpression(expression))
                return true;

            return false;
        }

        /// <summary>
        /// Searches the descendants recursively through AllChildren; the given expression itself is
        /// not tested.
        /// </summary>
        public bool HasInlinedVariableExpression(IElement expression)
        {
            if (expression == null)
                return false;
            if (_Context == null)
                return false;

            foreach (IElement elem in expression.AllChildren)
            {
                if (_Context.IsInlinedVariableExpression(elem))
                    return true;
                if (HasInlinedVariableExpression(elem))
                    return true;
            }

            return false;
        }

        public LanguageElementCollection ChangeCallingSideRelativeToBlock(DuplicateCodeBlock block, LanguageElementCollection callingSide)
        {
            return ChangeCallingSideRelativeToBlock(block, callingSide, null);
        }

        /// <summary>
        /// Each element is cloned and adjusted separately; elements that come back null are
        /// dropped.
        /// </summary>
        public LanguageElementCollection ChangeCallingSideRelativeToBlock(DuplicateCodeBlock block, LanguageElementCollection callingSide, ILanguageElementNameFormatter nameFormatter)
        {
            if (callingSide == null)
            {
                return null;
            }
            LanguageElementCollection changedColleciton = new LanguageElementCollection();
            foreach (LanguageElement elem in callingSide)
            {
                LanguageElement changedElem = ChangeCallingSideRelativeToBlock(block, elem, nameFormatter);
                if (changedElem != null)
                {
                    changedColleciton.Add(changedElem);
                }
            }
            return changedColleciton;
        }

        public LanguageElement ChangeCallingSideRelativeToBlock(DuplicateCodeBlock block, LanguageElement callingSide)
        {
            return ChangeCallingSideRelativeToBlock(block, callingSide, null);
        }

        /// <summary>
        /// Works on a clone, so the caller's calling side is not modified; names are moved from
        /// this block's parameters to the other block's variables.
        /// </summary>
        public LanguageElement ChangeCallingSideRelativeToBlock(DuplicateCodeBlock block, LanguageElement callingSide, ILanguageElementNameFormatter nameFormatter)
        {
            if ((callingSide == null) || (block == null))
            {
                return null;
            }
            LanguageElement callingSideCopy = callingSide.Clone() as LanguageElement;
            // A variable passed as the whole calling side is renamed itself before its descendants
            // are visited.
            if (callingSideCopy as BaseVariable != null)
            {
                this.ChangeArgumentRelativeToBlock(block, callingSideCopy, nameFormatter);
            }
            Type[] skipTypes = new Type[] { typeof(ElementReferenceExpression) };
            // Each element the enumerable yields over the copy is passed on;
            // ChangeArgumentRelativeToBlock acts only on names that are parameters of this block's
            // method.
            ElementEnumerable nodes = new ElementEnumerable(callingSideCopy, skipTypes, true);
            foreach (LanguageElement elem in nodes)
            {
                this.ChangeArgumentRelativeToBlock(block, elem, nameFormatter);
            }
            return callingSideCopy;
        }

        
        /// <summary>
        /// Returns the name of the other block's variable that corresponds to a name in this block,
        /// or null.
        /// </summary>
        public string GetVariableNameRelativeToBlock(DuplicateCodeBlock block, string name)
        {
            IElement variableRelativeToBlock = this.GetVariableRelativeToBlock(block, name, SourceRange.Empty);
            if (variableRelativeToBlock != null)
            {
                return variableRelativeToBlock.Name;
            }
            return null;
        }

        /// <summary>
        /// Goes from this block's name to its normalized name, then to the other block's original
        /// variable; for example, if this block's "count" and the other block's "total" both
        /// normalize to N, "count" yields "total".
        /// </summary>
        public IElement GetVariableRelativeToBlock(DuplicateCodeBlock block, string name, SourceRange nameRange)
        {
            string normalized = GetNormalizedVariableName(name, nameRange);
            if (string.IsNullOrEmpty(normalized))
            {
                return null;
            }
            return block.GetOriginalVariable(normalized);
        }

        /// <summary>
        /// True when the method has a parameter with the given name.
        /// </summary>
        private static bool HasOutParameter(IMethodElement parentMethod, string leftSideName)
        {
            if ((parentMethod == null) || string.IsNullOrEmpty(leftSideName))
            {
                return false;
            }
            foreach (Param param in parentMethod.Parameters)
            {
                if (param.Name == leftSideName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Parents match when they share an element type and the candidate's name equals the
        /// expression parent's original name. They also match when an assignment's left side has
        /// the same name as a variable declaration and that name is a parameter of the assignment's
        /// method.
        /// </summary>
        private static bool IsAppropriateParent(IElement itemParent, IElement expParent, NormalizationContext context)
        {
            if ((itemParent == null) || (expParent == null))
            {
                return false;
            }

            string originalName = GetOriginalNameFromContext(expParent, context);
            if ((itemParent.ElementType == expParent.ElementType) && (itemParent.Name == originalName))
            {
                return true;
            }
            if ((itemParent.ElementType == LanguageElementType.Assignment) && (expParent.ElementType == LanguageElementType.Variable))
            {
                string name = ((itemParent as IAssignmentStatement).LeftSide as IElement).Name;
                if (expParent.Name == name)
                {
                    IMethodElement parentMethod = itemParent.ParentMethod;
                    if (HasOutParameter(parentMethod, name))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static IElement GetOriginalElement(IElement originalBlockMethod, IElement element)
        {
            return GetOriginalElement(null, originalBlockMethod, element);
        }

        /// <summary>
        /// Translates a normalized name back to its original name when the context has a variable
        /// mapping; otherwise the element's own name is returned.
        /// </summary>
        private static string GetOriginalNameFromContext(IElement element, NormalizationContext context)
        {
            string originalName = element.Name;
            if (context != null)
            {
                NormalizationElementMapping mapping = context.GetVariableMapping();
                if (mapping != null)
                {
                    originalName = mapping.GetOriginalName(originalName);
                }
            }
            return originalName;
        }

        /// <summary>
        /// Scans the original method's elements in enumeration order for the first one with the
        /// element's original name. It must also have a fitting parent, or the same first name
        /// range and element type.
        /// </summary>
        public static IElement GetOriginalElement(NormalizationContext context, IElement originalBlockMethod, IElement element)
        {
            if ((element == null) || (originalBlockMethod == null))
            {
                return null;
            }
            IEnumerable<IElement> elements = SourceModelUtils.GetElementEnumerator(originalBlockMethod, new ElementTypeFilter(typeof(IElement)));
            IElement result = null;
            
            string name = GetOriginalNameFromContext(element, context);
            // The flag is true when the element has a non-empty name range, so the parent test
            // below applies only to elements without a name range; the others need an equal name
            // range and type.
            bool nameRangeIsEmpty = !element.FirstNameRange.IsEmpty;
            foreach (IElement element2 in elements)
            {
                if (element2.Name == name)
                {
                    IElement parent = element2.Parent;
                    IElement itemParent = element.Parent;
                    if ((!nameRangeIsEmpty && IsAppropriateParent(parent, itemParent, context)) || ((element2.FirstNameRange == element.FirstNameRange) && (element2.ElementType == element.ElementType)))
                    {
                        result = element2;
                        break;
                    }
                }
            }
            return result;
        }
        
        public IElement GetOriginalElement(IElement element)
        {
            return GetOriginalElement(this.Context, this.OriginalBlockMethod, element);
        }

        // Properties
        public IElement OriginalParent
        {
            get { return this._OriginalParent; }
            set { this._OriginalParent = value; }
        }

        public SourceRange OriginalRange
        {
            get { return this._OriginalRange; }
            set { this._OriginalRange = value; }
        }

        public IElement OriginalBlockMethod
        {
            get { return this._OriginalBlockMethod; }
            set { this._OriginalBlockMethod = value; }
        }

        
        /// <summary>
        /// Builds the call once, with one argument per parameter that references the parameter by
        /// name and is wrapped with its direction when that is not In. When the block method is not
        /// a Method, null is returned and nothing is cached.
        /// </summary>
        public LanguageElement CallingSide
        {
            get
            {
                if (this._CallingSide == null)
                {
                    Method method = this.OriginalBlockMethod as Method;
                    if (method == null)
                    {
                        return null;
                    }
                    MethodReferenceExpression method_reference = new MethodReferenceExpression(method.Name);
                    this._CallingSide = new MethodCallExpression(method_reference);
                    foreach (Param parameter in (NodeList) method.Parameters)
                    {
                        Expression expression = new ElementReferenceExpression(parameter.Name);
                        if (parameter.Direction != ArgumentDirection.In)
                        {
                            expression = new ArgumentDirectionExpression(parameter.Direction, expression);
                        }
                        (this._CallingSide as MethodCallExpression).AddArgument(expression);
                    }
                }
                return this._CallingSide;
            }
            // An assigned value replaces the cached call, and the getter builds a new one only
            // while the value is null.
            set { this._CallingSide = value; }
        }
        

        public IElement NormalizedBlockMethod
        {
            get { return this._NormalizedBlockMethod; }
            set { this._NormalizedBlockMethod = value; }
        }

        /// <summary>
        /// Null until Normalize has run.
        /// </summary>
        public NormalizationContext Context
        {
            get { return this._Context; }
        }
        
        /// <summary>
        /// Set only by FromNodes; other factories leave it false.
        /// </summary>
        public bool IsWholeMethodBlock
        {
            get { return this._IsWholeMethodBlock; }
        }
    }
}
