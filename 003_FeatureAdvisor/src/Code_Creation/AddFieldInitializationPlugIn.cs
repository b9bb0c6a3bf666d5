/*
 * A CodeRush plug-in offering two code providers for the field or property under the caret. "Add
 * Initialization" inserts an assignment of the member type's default value at the start of each
 * constructor that SourceModelUtils selects, then links the inserted values so that editing one
 * edits them all. "Add Initialization (through parameter)" appends a new parameter to each
 * eligible constructor, assigns the member from it, updates the XML doc comment, and adds the
 * changes the cascade manager derives from an add-parameter instruction, all confirmed in one
 * batch. Both providers share IsAvailable, and each has a PreparePreview handler that repeats its
 * Apply logic with plain preview text instead of link-tagged text.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.Common;
using System.Linq;

namespace Code_Creation
{
    public partial class AddFieldInitializationPlugIn : StandardPlugIn
    {
        public AddFieldInitializationPlugIn()
        {
            // Creates both code providers and subscribes the CheckAvailability, Apply and
            // PreparePreview handlers below; without this call none of them is ever invoked.
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// With a selection, it must equal exactly the declaration's name range or its whole range;
        /// a partial selection fails. Without a selection, the caret must lie inside the name, so a
        /// caret on the type keyword of a field declaration does not qualify.
        /// </summary>
        private bool IsValidSelection(LanguageElement declaration, bool selectionExists, 
                                      SourceRange selectionRange, SourcePoint caret)
        {
            if (declaration == null)
                return false;

            SourceRange elementRange = declaration.Range;
            SourceRange elementNameRange = declaration.NameRange;
            if (selectionExists)
                return selectionRange == elementNameRange || selectionRange == elementRange;
            else
                return elementNameRange.Contains(caret);
        }

        /// <summary>
        /// Accepts only fields. Locals and any element that is an InitializedValue are rejected.
        /// </summary>
        private bool IsValidVariable(Variable variable)
        {
            if (variable == null)
                return false;
            if (!variable.IsField)
                return false;
            if (variable is InitializedValue)
                return false;
            return true;
        }

        /// <summary>
        /// Only auto-implemented properties qualify; properties with explicit accessors are
        /// rejected.
        /// </summary>
        private bool IsValidProperty(Property property)
        {
            if (property == null)
                return false;

            if (!property.IsAutoImplemented)
                return false;

            return true;
        }

        /// <summary>
        /// Tries a field first and falls back to a property only when no enclosing Variable exists.
        /// If a Variable is found but fails validation, the method returns false without trying a
        /// property. The staticness of the member decides whether static or instance constructors
        /// are looked up, and at least one must exist.
        /// </summary>
        private bool IsAvailable(CheckContentAvailabilityEventArgs ea)
        {
            LanguageElement declaration = null;
            bool isStatic = false;
            Variable variable = GetActiveField(ea.Element);
            if (variable != null)
            {
                if (!IsValidVariable(variable))
                    return false;

                declaration = variable;
                isStatic = variable.IsStatic;
            }
            else
            {
                Property property = GetActiveProperty(ea.Element);
                if (property== null)
                    return false;

                if (!IsValidProperty(property))
                    return false;

                declaration = property;
                isStatic = property.IsStatic;
            }

            if (declaration == null)
                return false;

            if (!IsValidSelection(declaration, ea.SelectionExists, ea.SelectionRange, ea.Caret))
                return false;

            LanguageElementCollection constructors = 
                SourceModelUtils.GetConstructorsForInitialization(declaration, isStatic, true);
            if (constructors == null || constructors.Count == 0)
                return false;


            return true;
        }

        /// <summary>
        /// Returns the element itself when it is a Variable, otherwise its nearest Variable
        /// ancestor, or null when there is neither.
        /// </summary>
        private Variable GetActiveField(LanguageElement element)
        {
            if (element == null)
                return null;

            Variable result = element as Variable;
            if (result == null)
                result = element.GetParent(LanguageElementType.Variable) as Variable;

            return result;
        }

        /// <summary>
        /// Same lookup as GetActiveField, but for Property elements.
        /// </summary>
        private Property GetActiveProperty(LanguageElement element)
        {
            if (element == null)
                return null;

            Property result = element as Property;
            if (result == null)
                result = element.GetParent(LanguageElementType.Property) as Property;

            return result;
        }

        /// <summary>
        /// Field takes precedence over property; returns null when the element lies in neither.
        /// </summary>
        private Member GetActiveDeclaration(LanguageElement element)
        {
            Member field = GetActiveField(element);
            if (field != null)
                return field;

            return GetActiveProperty(element);
        }

        /// <summary>
        /// Builds the assignment "member = value" as generated source text. With a parameter, the
        /// value is the parameter name; otherwise it is the type's default value.
        /// </summary>
        private string GetInitializationCode(Member declaration, Param param, bool isPreview, bool hasLocalSameName = false)
        {
            if (declaration == null)
                return string.Empty;

            string name = declaration.Name;
            string defaultValue = null;

            string paramName = null;
            if (param != null)
            {
                paramName = param.Name;
                // In preview mode the text stays plain; otherwise multi-link tags tie this name to
                // the parameter names in the signatures.
                if (isPreview)
                    defaultValue = paramName;
                else
                    defaultValue = AddMultiLinkToText(paramName);
            }
            else
            {
                // The default value may carry tags. They are stripped first, and link tags are
                // re-added only for the real edit, so previews show clean text.
                defaultValue = CodeRush.TypeInitializers.GetDefaultValue(declaration.MemberTypeReference);
                CodeRush.StrUtil.RemoveTagsForPreview(ref defaultValue);
                if (!isPreview)
                    defaultValue = CodeRush.StrUtil.AddLinkTagsToText(defaultValue);
            }

            ElementBuilder eb = CodeRush.Language.GetActiveElementBuilder();
            // When param is null, paramName stays null and compares unequal to the member name.
            // For a member "name" and parameter "name" in C#, this is true and yields "this.name =
            // name".
            bool needsMemberAccessExpression = string.Compare(paramName, name, !CodeRush.Language.IsCaseSensitive) == 0;
            Expression leftSideExpression = new QualifiedElementReference(name, SourceRange.Empty);
            // Qualifying with "this." keeps the assignment from targeting the same-named parameter
            // or local instead of the member.
            if (hasLocalSameName || needsMemberAccessExpression)
                leftSideExpression = eb.BuildMemberAccessReference(new ThisReferenceExpression(), name, MemberAccesOperatorType.UnboundDotSeparated);

            Assignment assignment = eb.BuildAssignment(leftSideExpression, defaultValue);
            return CodeRush.CodeMod.GenerateCode(assignment, isPreview);
        }

        /// <summary>
        /// Returns one insertion point per constructor, in collection order; a null collection
        /// gives an empty list.
        /// </summary>
        private List<SourcePoint> GetInitializationPoints(LanguageElementCollection constructors)
        {
            List<SourcePoint> result = new List<SourcePoint>();
            if (constructors == null)
                return result;

            foreach (Method method in constructors)
            {
                result.Add(GetInitializationPoint(method));
            }            

            return result;
        }

        /// <summary>
        /// Finds where the new statement goes in a constructor. An empty body uses the start of the
        /// code block. A leading ConstructorInitializer (base or this call) is skipped, so the
        /// point is the second statement's start, or the block start if the initializer is the only
        /// node. Otherwise the point is the first statement's start.
        /// </summary>
        private SourcePoint GetInitializationPoint(Method method)
        {
            SourcePoint initializationPoint = SourcePoint.Empty;
            if (method.NodeCount == 0)
                CodeRush.Language.GetCodeBlockStart(method, ref initializationPoint);
            else
            {
                LanguageElement methodFirstStatement = method.Nodes[0] as LanguageElement;
                if (methodFirstStatement is ConstructorInitializer)
                {
                    if (method.NodeCount > 1)
                    {
                        methodFirstStatement = method.Nodes[1] as LanguageElement;
                        initializationPoint = methodFirstStatement.Range.Start;
                    }
                    else
                        CodeRush.Language.GetCodeBlockStart(method, ref initializationPoint);
                }
                else
                    initializationPoint = methodFirstStatement.Range.Start;
            }
            return initializationPoint;
        }

        /// <summary>
        /// Puts all inserted ranges into one multi-document linked container with Always
        /// propagation, so an edit in one propagates to the rest.
        /// </summary>
        private void SetupLinks(TextDocument document, FileSourceRangeCollection linkRanges)
        {
            if (document == null || linkRanges == null || linkRanges.Count == 0)
                return;

            CodeRush.LinkedIdentifiers.NewMultiDocumentContainer().AddRange(linkRanges, LinkType.Text, Propagation.Always);
            // Invalidation makes the document repaint the new links.
            CodeRush.LinkedIdentifiers.Invalidate(document);
            SourceRange firstLinkRange = linkRanges[0].Range;
            // Selects the first linked range, passing End before Start.
            document.SelectText(new SourceRange(firstLinkRange.End, firstLinkRange.Start));
        }

        /// <summary>
        /// Inserts the same code at every point in a single ApplyChanges call, then hands the
        /// ranges taken from the result to SetupLinks. It does nothing if the document or points
        /// are null or the code is empty.
        /// </summary>
        private void AddInitialization(TextDocument document,
                                       List<SourcePoint> points,
                                       string initializationCode)
        {
            if (document == null || points == null || string.IsNullOrEmpty(initializationCode))
                return;

            int count = points.Count;
            FileChangeCollection changes = new FileChangeCollection();
            for (int i = 0; i < count; i++)
            {
                changes.Add(new FileChange(document.FullName, points[i], initializationCode));
            }
            FileSourceRangeCollection result = CodeRush.File.ApplyChanges(changes, true, false);
            SetupLinks(document, result.GetRangesFromData());
        }

        private void ApplyCodeProvider(TextDocument document, Member declaration)
        {
            if (document == null || declaration == null)
                return;

            // Passes false as the last argument, whereas IsAvailable passes true, so the
            // constructor set used here is looked up independently of the availability check.
            LanguageElementCollection constructors = 
                SourceModelUtils.GetConstructorsForInitialization(declaration, declaration.IsStatic, false);
            if (constructors == null || constructors.Count == 0)
            {
                LogBase<Log>.SendErrorWithStackTrace("Could not find appropriate constructors.");
                return;
            }

            // Drops a system marker at the caret before any text changes.
            CodeRush.Markers.Drop(document, CodeRush.Caret.SourcePoint, MarkerStyle.System, 0, false, true);
            // Uses no parameter and non-preview mode, so the inserted value is the type's default
            // wrapped in link tags.
            string initializationCode = GetInitializationCode(declaration, null, false);
            List<SourcePoint> points = GetInitializationPoints(constructors);
            AddInitialization(document, points, initializationCode);
        }

        private void cpAddInitialization_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea);
        }

        /// <summary>
        /// Resolves the field or property around the element the same way IsAvailable does, then
        /// inserts the initialization into the constructors.
        /// </summary>
        private void cpAddInitialization_Apply(object sender, ApplyContentEventArgs ea)
        {
            Member declaration = GetActiveDeclaration(ea.Element);
            ApplyCodeProvider(ea.TextDocument, declaration);
        }

        private void cpAddInitializationThroughParameter_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsThroughParameterAvailable(ea);
        }

        /// <summary>
        /// Takes ea.Element itself as the member, unlike the preview handler, which searches
        /// ancestors. It returns without change if the document, member, cascade manager, active
        /// solution or containing type is missing.
        /// </summary>
        private void cpAddInitializationThroughParameter_Apply(object sender, ApplyContentEventArgs ea)
        {
            CascadeReplacementManager manager = ea.GetCascadeManager();
            LanguageElement solution = CodeRush.Source.ActiveSolution;
            TextDocument document = ea.TextDocument;
            Member activeElement = ea.Element as Member;
            if (document == null || activeElement == null || manager == null || solution == null)
                return;

            ITypeElement activeType = activeElement.GetParentClassInterfaceStructOrModule() as ITypeElement;
            if (activeType == null)
                return;

            ApplyInitializationThroughParameter(document, manager, activeType, activeElement);
        }

        /// <summary>
        /// Asks AddParameterInstruction for updated XML doc text that covers the new parameter at
        /// paramIndex. An empty returned range means nothing is added; otherwise that range is
        /// replaced and marked for formatting.
        /// </summary>
        private void AddXmlDocCommentIfNeeded(ReplacementsInfo replacements, FileChangeCollection changes, 
                                              Method method, string fileName, string paramName, 
                                              string paramNameExpansion, int paramIndex)
        {
            if (method == null || string.IsNullOrEmpty(fileName) || changes == null || replacements == null)
                return;

            SourceRange xmlNameExpansionRange;
            string newXmlDocCommentExpansion = 
                AddParameterInstruction.GetNewXmlDocCommentExpansion(method, paramName,
                                                                     paramNameExpansion, paramIndex, 
                                                                     out xmlNameExpansionRange);
            if (xmlNameExpansionRange.IsEmpty)
                return;

            changes.Add(new FileChange(fileName, xmlNameExpansionRange, newXmlDocCommentExpansion));
            replacements.Formatting.Add(fileName, xmlNameExpansionRange);
        }

        /// <summary>
        /// Adds to IsAvailable the rule that the element itself must be a Member inside a type, and
        /// that GetConstructors leaves at least one constructor to extend.
        /// </summary>
        private bool IsThroughParameterAvailable(CheckContentAvailabilityEventArgs ea)
        {
            if (!IsAvailable(ea))
                return false;

            Member activeElement = ea.Element as Member;
            if (activeElement == null)
                return false;

            ITypeElement activeType = activeElement.GetParentClassInterfaceStructOrModule() as ITypeElement;
            if (activeType == null)
                return false;

            LanguageElementCollection constructors = GetConstructors(activeType, activeElement);
            return constructors != null && constructors.Count > 0;
        }

        /// <summary>
        /// Applies two string templates in turn: field name to property name, then that result to
        /// the parameter-name format.
        /// </summary>
        private string GetFormattedPropertyNameFromField(string fieldName)
        {
            string result = CodeRush.Strings.Get("PropertyNameFromField", fieldName);
            result = CodeRush.Strings.Get("FormatParamName", result);

            return result;
        }

        /// <summary>
        /// True when the member has at least one reference inside the given method.
        /// </summary>
        private bool HasMemberReferences(Member memberElement, Method method)
        {
            IElementCollection references = memberElement.FindAllReferences(method);
            return references != null && references.Count != 0;
        }

        /// <summary>
        /// Compares the candidate parameter name, not the member name, against every local declared
        /// in the method, ignoring case when the language is case-insensitive.
        /// </summary>
        private bool HasLocalSameName(Member memberElement, Method method)
        {
            string paramName = GetFormattedPropertyNameFromField(memberElement.Name);
            System.Collections.ICollection locals = CodeRush.Refactoring.CollectLocalDeclarations(method);
            foreach (IElement element in locals)
            {
                if (string.Compare(paramName, element.Name, !CodeRush.Language.IsCaseSensitive) == 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Builds all per-constructor edits into one ReplacementsInfo and confirms them together.
        /// </summary>
        private void ApplyInitializationThroughParameter(TextDocument document, CascadeReplacementManager manager,
                                                         ITypeElement typeElement, Member memberElement)
        {
            LanguageElementCollection constructors = GetConstructors(typeElement, memberElement);
            if (constructors == null || constructors.Count == 0)
                return;

            ReplacementsInfo replacements = new ReplacementsInfo();
            foreach (Method ctor in constructors)
            {
                bool hasMemberReference = HasMemberReferences (memberElement, ctor);
                bool hasLocalSameName = HasLocalSameName (memberElement, ctor);
                // A member reference or a same-named local in the constructor forces a
                // collision-free parameter name.
                Param param = MemberToParameter(memberElement, ctor, hasMemberReference || hasLocalSameName);
                string paramCode = GetParamCode(param);
                string initizalizationCode = GetInitializationCode(memberElement, param, false, hasLocalSameName);
                // A constructor that already has parameters needs a separating comma; for example,
                // Foo(int a) becomes Foo(int a, string name).
                if (ctor.ParameterCount > 0)
                    paramCode = ", " + paramCode;

                FileChangeCollection methodChanges = new FileChangeCollection();
                // Inserting at the start of the closing parenthesis range appends the parameter at
                // the end of the list.
                methodChanges.Add(new FileChange(document.FullName, ctor.ParamCloseRange.Start, paramCode));
                // The index is the old parameter count, which is the new parameter's position as
                // the last one.
                AddXmlDocCommentIfNeeded(replacements, methodChanges, ctor, document.FullName, 
                                         param.Name, param.Name, ctor.ParameterCount);

                SourcePoint initializationPoint = GetInitializationPoint(ctor);
                methodChanges.Add(new FileChange(document.FullName, initializationPoint, initizalizationCode));
                // Adds the changes the cascade manager produces for the add-parameter instruction
                // on this constructor.
                methodChanges.AddRange(manager.GetChanges(ctor, GetInstructions(param, ctor)));
                
                replacements.AddReplacements(ctor, methodChanges);
                // Formats from the insertion point to column 1 of the following line, covering the
                // inserted statement.
                replacements.Formatting.Add(document.FullName, 
                                            new SourceRange(initializationPoint.Line, initializationPoint.Offset,
                                                            initializationPoint.Line + 1, 1));
            }

            CodeRush.ConfirmChanges.MakeReplacements(cpAddInitializationThroughParameter, replacements, cpAddInitializationThroughParameter.DisplayName);
        }

        /// <summary>
        /// Returns the constructors that can take the new parameter. A constructor is skipped when
        /// one of its direct statements assigns the member from one of its own parameters. It is
        /// also skipped when adding the parameter would give a signature matching an existing
        /// constructor. For example, with Foo() and Foo(string name) assigning name, the second is
        /// skipped by the first rule and the first by the second rule, so the result is empty.
        /// </summary>
        private LanguageElementCollection GetConstructors(ITypeElement typeElement, Member memberElement)
        {
            IElementCollection constructors = SourceModelUtils.GetConstructors(typeElement, false);
            if (constructors == null)
                return null;

            LanguageElementCollection result = new LanguageElementCollection();
            foreach (Method constructor in constructors)
            {
                bool hasParameter = false;
                foreach (object node in constructor.Nodes)
                {
                    // Only top-level nodes of the constructor are inspected; assignments nested in
                    // blocks are not seen.
                    Assignment assignment = node as LanguageElement as Assignment;
                    if (assignment != null && assignment.LeftSide != null && assignment.Expression != null &&
                        assignment.LeftSide.GetDeclaration() == memberElement)
                    {
                        Param param = assignment.Expression.GetDeclaration() as Param;
                        if (param != null && param.Parent == constructor)
                        {
                            hasParameter = true;
                            break;
                        }
                    }
                }

                if (hasParameter)
                    continue;

                bool isMatchFound = false;
                // A clone receives the extra parameter, so the constructor itself is not modified
                // while it is compared.
                Method replacementToBeSignature = constructor.Clone() as Method;
                replacementToBeSignature.AddParameter(MemberToParameter(memberElement, constructor, true));
                foreach (Method candidatesSignature in constructors)
                {
                    if (SignatureHelper.SignaturesMatch(ParserServices.SourceTreeResolver, replacementToBeSignature, candidatesSignature))
                    {
                        isMatchFound = true;
                        break;
                    }
                }

                if (!isMatchFound)
                    result.Add(constructor);
            }

            return result;
        }

        /// <summary>
        /// The shared group name "parameters" with Always propagation joins every text tagged this
        /// way into one linked set.
        /// </summary>
        private string AddMultiLinkToText(string text)
        {
            return CodeRush.StrUtil.AddMultiLinkTagsToText(text, Propagation.Always.ToString(), "parameters");
        }

        /// <summary>
        /// Works on a clone so the caller's Param keeps its plain name for XML docs, assignments
        /// and instructions.
        /// </summary>
        private string GetParamCode(Param parameter)
        {
            Param clonedParam = parameter.Clone() as Param;
            clonedParam.Name = AddMultiLinkToText(clonedParam.Name);
            return CodeRush.CodeMod.GenerateCode(clonedParam, true);
        }

        /// <summary>
        /// Derives the parameter name from the member name. When a collision must be resolved, the
        /// name is first made unique within the method's scope and then checked against names in
        /// the enclosing type. The member's type and a cloned type reference are copied onto the
        /// parameter. A null member yields null.
        /// </summary>
        private Param MemberToParameter(Member member, Method method, bool needResolveCollision)
        {
            if (member == null)
                return null;

            string paramName = GetFormattedPropertyNameFromField(member.Name);
            if (needResolveCollision)
            {
                paramName = NameCollision.GetUniqueNameInsideScope(method, paramName);
                LanguageElement typeDeclarartion = method.GetParentTypeDeclaration();
                if (typeDeclarartion != null)
                    paramName = NameCollision.ResolveNameConflicts(typeDeclarartion, paramName);
            }

            Param result = new Param(member.MemberType, paramName);
            if (member.MemberTypeReference != null)
                result.MemberTypeReference = member.MemberTypeReference.Clone() as TypeReferenceExpression;

            return result;
        }

        /// <summary>
        /// Builds a single AddParameterInstruction placed at the method's current parameter count,
        /// that is, appended last.
        /// </summary>
        private IEnumerable<IElementProcessInstruction> GetInstructions(Param parameter, Method method)
        {
            List<IElementProcessInstruction> result = new List<IElementProcessInstruction>();
            AddParameterInstruction addParamInstruction = new AddParameterInstruction(method.ParameterCount, parameter.MemberType, parameter.Name, false);
            addParamInstruction.ExcludeActiveElement = true;
            result.Add(addParamInstruction);

            return result;
        }

        /// <summary>
        /// Copies each constructor into a new list in collection order.
        /// </summary>
        private IEnumerable<LanguageElement> GetTargets(IElementCollection constructors)
        {
            List<LanguageElement> targets = new List<LanguageElement>();
            foreach (LanguageElement constructor in constructors)
            {
                targets.Add(constructor);
            }

            return targets;
        }

        #region Preview

        /// <summary>
        /// Mirrors ApplyCodeProvider with preview text: it uses the same constructor lookup and
        /// adds one preview of the default-value assignment at each constructor's initialization
        /// point.
        /// </summary>
        private void cpAddInitialization_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            Member declaration = GetActiveDeclaration(ea.Element);
            if (declaration == null)
                return;

            LanguageElementCollection constructors = SourceModelUtils.GetConstructorsForInitialization(declaration, declaration.IsStatic, false);
            if (constructors == null || constructors.Count == 0)
                return;

            string initializationCode = GetInitializationCode(declaration, null, true);
            foreach (Method constructor in constructors)
            {
                ea.AddCodePreview(GetInitializationPoint(constructor), initializationCode);
            }
        }

        /// <summary>
        /// Mirrors the through-parameter Apply using GetActiveDeclaration. For each constructor, it
        /// shows two previews: the untagged parameter text before the closing parenthesis and the
        /// assignment at the initialization point.
        /// </summary>
        private void cpAddInitializationThroughParameter_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            Member declaration = GetActiveDeclaration(ea.Element);
            if (declaration == null)
                return;

            ITypeElement activeType = declaration.GetParentClassInterfaceStructOrModule() as ITypeElement;
            if (activeType == null)
                return;

            LanguageElementCollection constructors = GetConstructors(activeType, declaration);
            if (constructors == null || constructors.Count == 0)
                return;

            foreach (Method constructor in constructors)
            {
                bool hasMemberReference = HasMemberReferences(declaration, constructor);
                bool hasLocalSameName  = HasLocalSameName(declaration, constructor);
                Param param = MemberToParameter(declaration, constructor, hasMemberReference || hasLocalSameName);
                string pararmCode = CodeRush.CodeMod.GenerateCode(param, true);
                if (constructor.ParameterCount > 0)
                    pararmCode = ", " + pararmCode;
                string initializationCode = GetInitializationCode(declaration, param, true, hasLocalSameName);
                ea.AddCodePreview(constructor.ParamCloseRange.Start, pararmCode);
                ea.AddCodePreview(GetInitializationPoint(constructor), initializationCode);
            }
        }
        #endregion
    }
}
