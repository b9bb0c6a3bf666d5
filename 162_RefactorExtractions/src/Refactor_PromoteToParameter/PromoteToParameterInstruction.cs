/*
 * Turns the element the user selected into a new parameter of its enclosing method, building on
 * the add-parameter machinery in the base class. The constructor resolves the active element and
 * its enclosing Method through Utils. Initialize then works out the parameter's index, name, type,
 * direction, default value and default argument, and hands them to the base. When the base
 * computes changes for each method declaration, GetChangesForDeclaration adds two steps for the
 * active method only: deleting the local declaration and rewriting its references to the parameter
 * name. GenerateMultiLinkTag groups call-site arguments so that only those equal to the default
 * expansion keep linked propagation.
 */
using System;
using System.Linq;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;

using DevExpress.Refactor.Core;

namespace Refactor_PromoteToParameter
{
    public partial class PromoteToParameterInstruction : AddParameterInstruction
    {
        #region Fields

        /// <summary>
        /// Chooses ordinary or optional promotion; OptionalParam turns off reference processing and
        /// is the only mode that sets a default parameter value.
        /// </summary>
        private RefactoringType _RefactoringType;
        /// <summary>
        /// Kind of element reported by Utils.GetActiveElement; only LocalDeclaration leads to
        /// deletion of the original declaration.
        /// </summary>
        private PromoteToParameterType _PromoteType;

        private LanguageElement _Active;
        /// <summary>
        /// Null when the active element's scope is not a Method.
        /// </summary>
        private Method _ActiveMethod;

        /// <summary>
        /// Stays null unless the refactoring type is OptionalParam.
        /// </summary>
        private Expression _DefaultParameterExpression;

        /// <summary>
        /// Expression passed as the argument at call sites; the expansion below is its generated
        /// source text, which GenerateMultiLinkTag compares against argument values.
        /// </summary>
        private Expression _DefaultArgumentExpression;
        private String _DefaultArgumentExpansion;

        /// <summary>
        /// Snapshot-structure counterpart of _ActiveMethod, looked up lazily by IsActiveMember and
        /// then reused.
        /// </summary>
        private IMemberElement _ActiveMember;

        #endregion Fields
        #region .ctor

        /// <summary>
        /// Convenience overload that asks for reference replacement; the OptionalParam check in the
        /// main constructor can still turn it off.
        /// </summary>
        public PromoteToParameterInstruction(LanguageElement element, RefactoringType refactoringType, bool forPreview)
            : this(element, refactoringType, forPreview, true)
        {
        }

        public PromoteToParameterInstruction(LanguageElement element, RefactoringType refactoringType, bool forPreview, bool replaceReferences)
            : base(forPreview)
        {
            this._RefactoringType = refactoringType;
            // Also sets _PromoteType through the out parameter, which Initialize and the change
            // methods read.
            this._Active = Utils.GetActiveElement(element, out this._PromoteType);
            this._ActiveMethod = Utils.GetActiveElementScope(this._Active) as Method;
            // Must run after _Active and _ActiveMethod are assigned, because Initialize reads
            // both.
            this.Initialize();
            // References are processed only when requested and the type is not OptionalParam, so
            // every optional promotion runs without reference processing.
            this.ProcessReferences = replaceReferences && (refactoringType != RefactoringType.OptionalParam);
        }

        #endregion .ctor
        #region Initialization

        private void Initialize()
        {
            int paramIndex = Utils.GetParamInsetionIndex(this._ActiveMethod);
            string paramName = Utils.GetParamName(this._Active, this._PromoteType);
            TypeReferenceExpression paramType = Utils.GetParamType(this._Active, this._PromoteType);
            ArgumentDirection direction = Utils.GetParamDirection(this._Active);

            // Reset so that ordinary promotion always passes a null default parameter expression
            // to the base.
            this._DefaultParameterExpression = null;
            this._DefaultArgumentExpression = Utils.GetActiveElementExpression(this._Active, this._PromoteType);
            InitializedValue activeInitValue = this._Active as InitializedValue;
            if (this._RefactoringType == RefactoringType.OptionalParam)
            {
                // An initialized value yields a clone of its initializer, and a primitive
                // expression yields a clone of itself; anything else keeps a null default. For
                // example, promoting x in "int x = 5;" gives a default of 5.
                if (activeInitValue != null)
                    this._DefaultParameterExpression = activeInitValue.Expression.Clone() as Expression;
                else
                    if (this._Active is PrimitiveExpression)
                        this._DefaultParameterExpression = this._Active.Clone() as Expression;
            }
            if (this._DefaultArgumentExpression != null)
            {
                // Generates the text in the active method's language, falling back to the default
                // generator when no language ID is returned.
                string languageID = CodeRush.Language.GetLanguageID(this._ActiveMethod);
                if (String.IsNullOrEmpty(languageID))
                    this._DefaultArgumentExpansion = CodeRush.Language.GenerateElement(this._DefaultArgumentExpression);
                else
                    this._DefaultArgumentExpansion = CodeRush.Language.GenerateElement(this._DefaultArgumentExpression, languageID);
            }
            base.Initialize(paramIndex, direction, paramType, paramName, this._DefaultParameterExpression, this._DefaultArgumentExpression);
        }

        #endregion Initialization
        #region Statics

        /// <summary>
        /// Returns the source range that removes one variable from a multi-variable declaration,
        /// together with replacement text. For null input, anything other than a Variable, or a
        /// lone variable, it returns SourceRange.Empty and an empty replacement.
        /// </summary>
        public static SourceRange GetDeletionRange(LanguageElement declaration, out String replacement)
        {
            replacement = String.Empty;
            SourceRange result = SourceRange.Empty;

            if (declaration == null)
                return result;

            if (!(declaration is Variable))
                return result;

            Variable active = declaration as Variable;
            Variable prevVariable = active.PreviousVariable;
            Variable nextVariable = active.NextVariable;

            // First in a list such as "int a, b;": removes from a's name up to the next sibling's
            // start, or b's start when there is no sibling.
            if (prevVariable == null && nextVariable != null)
            {
                SourcePoint point = active.NameRange.Start;
                // With a function pointer type, the range starts one column past the end of the
                // type's first detail.
                if (active.MemberTypeReference is FunctionPointerTypeReference)
                {
                    point = active.MemberTypeReference.FirstDetail.Range.End;
                    point.Offset++;
                }
                return new SourceRange(point, declaration.NextSibling == null ? nextVariable.Range.Start : declaration.NextSibling.Range.Start);
            }

            // Middle variable: removes from the declaration start up to the next variable's name.
            if (prevVariable != null && nextVariable != null)
            {
                return new SourceRange(declaration.Range.Start, nextVariable.NameRange.Start);
            }

            // Last variable: removal starts after the previous variable's name, or after its
            // initializer or its function pointer type when those exist.
            if (prevVariable != null && nextVariable == null)
            {
                SourcePoint point = prevVariable.NameRange.End;
                if (prevVariable is InitializedVariable && ((InitializedVariable)prevVariable).Expression != null)
                    point = ((InitializedVariable)prevVariable).Expression.Range.End;
                else
                    if (prevVariable.MemberTypeReference is FunctionPointerTypeReference)
                        point = prevVariable.MemberTypeReference.Range.End;
                var deletion = new SourceRange(point, declaration.Range.End);

                // In Basic with a type range, the range runs from the previous name's end to four
                // columns before the type start, and the replacement stays empty. In Basic without
                // a type range it falls through to the empty result. Other languages end the
                // shortened declaration with ";".
                if (CodeRush.Language.Active == "Basic")
                {
                    var typeRange = active.TypeRange;
                    if (typeRange != SourceRange.Empty)
                        return new SourceRange(prevVariable.NameRange.End.Line, prevVariable.NameRange.End.Offset, typeRange.Start.Line, typeRange.Start.Offset - 4);
                }
                else
                {
                    replacement = ";";
                    return deletion;
                }
            }

            return result;
        }

        #endregion Statics
        #region Change calcualtion

        /// <summary>
        /// Acts only for a LocalDeclaration whose active element is a Variable and whose target has
        /// a file; a variable in a declaration list gets the multi-variable removal range.
        /// </summary>
        private void AddLocalVariableDeletion(FileChangeCollection changes, SourceTreeResolver resolver, IMethodElement target)
        {
            if ((target == null) || (target.FirstFile == null))
                return;
            if (this._PromoteType != PromoteToParameterType.LocalDeclaration)
                return;
            if (!(this._Active is Variable))
                return;

            Variable variable = (Variable)this._Active;
            SourceRange range = SourceRange.Empty;

            if (variable.IsInDeclarationList)
            {
                range = ElementDeletion.GetMultiVariableRemoveRange(variable);
            }
            else
            {
                range = ElementDeletion.GetDeletionRange(variable);
            }
            // Replaces the range with empty text in the target's first file.
            FileChange change = new FileChange(target.FirstFile.Name, range, String.Empty);
            changes.Add(change);
        }

        private LanguageElementCollection FindReferences(LanguageElement scope, LanguageElement declaration)
        {
            if ((scope == null) || (declaration == null))
                return LanguageElementCollection.Empty;
            return new ReferenceSearcher().FindReferences(scope, declaration);
        }

        /// <summary>
        /// A primitive expression is its own single reference; otherwise every reference to its
        /// declaration inside the active method is collected.
        /// </summary>
        private LanguageElementCollection CollectLocalReferences(LanguageElement active)
        {
            if (active == null)
                return LanguageElementCollection.Empty;

            LanguageElementCollection references;
            if (active is PrimitiveExpression)
            {
                references = new LanguageElementCollection();
                references.Add(active);
            }
            else
            {
                LanguageElement declaration = Utils.GetDeclaration(active, this._PromoteType);
                references = FindReferences(this._ActiveMethod, declaration);
            }
            if ((references == null) || (references.Count == 0))
                return LanguageElementCollection.Empty;

            // Finds references to the active method within its own body; any local reference whose
            // range lies inside one of these is dropped below.
            LanguageElementCollection parameters = new ReferenceSearcher().FindReferences(this._ActiveMethod, this._ActiveMethod);
            if ((parameters == null) || (parameters.Count == 0))
                return references;

            // remove parameter references from list
            for (int i = references.Count - 1; i >= 0; i--)
                foreach (LanguageElement parameter in parameters)
                    if (parameter.Range.Contains(references[i].Range))
                    {
                        references.RemoveAt(i);
                        break;
                    }

            return references;
        }

        private void AddLocalReferencesReplacement(FileChangeCollection changes, SourceTreeResolver resolver, IMethodElement target)
        {
            // Does nothing without an active element or a parameter name.
            if ((this._Active == null) || (CodeRush.StrUtil.IsNullOrEmpty(this.ParamName)))
                return;

            LanguageElementCollection references = CollectLocalReferences(this._Active);
            if (references == null)
                return;

            // Replacements are added from the last reference to the first.
            for (int i = references.Count - 1; i >= 0; i--)
                AddLocalReferenceReplacement(changes, references[i], this.ParamName);
        }

        /// <summary>
        /// Declaration deletion is added before the reference replacements, in the same collection.
        /// </summary>
        private void AddChangesForActiveDeclaration(FileChangeCollection changes, SourceTreeResolver resolver, IMethodElement target)
        {
            AddLocalVariableDeletion(changes, resolver, target);
            AddLocalReferencesReplacement(changes, resolver, target);
        }

        /// <summary>
        /// True for the very same object, otherwise when both resolve to the same snapshot member;
        /// false when either side is null or unresolved.
        /// </summary>
        private bool IsActiveMember(IElement target)
        {
            if ((this._ActiveMethod == null) || (target == null))
                return false;
            if (this._ActiveMethod == target)
                return true;

            var targetMember = LiteModelUtils.FindElementInSnapshotStructure(target) as IMemberElement;
            if (targetMember == null)
                return false;

            if (this._ActiveMember == null)
                this._ActiveMember = LiteModelUtils.FindElementInSnapshotStructure(this._ActiveMethod) as IMemberElement;

            return this._ActiveMember == targetMember;
        }

        #endregion Change calculation
        #region Naming

        /// <summary>
        /// The active method keeps the requested name unchanged; every other method gets the base's
        /// unique-name adjustment.
        /// </summary>
        protected override string GetUniqueParamName(Method method, string paramName)
        {
            if (this.IsActiveMember(method))
                return paramName;
            return base.GetUniqueParamName(method, paramName);
        }
        
        #endregion Naming
        #region Multi-Links

        protected override string GenerateMultiLinkTag(string propagationGroup, string value, Propagation propagation)
        {
            // Only "arguments" tags whose value equals the default expansion move to the
            // "arguments_default" group and keep their propagation; every other tag has
            // propagation forced Off. With expansion "5", an argument "5" is linked while "6" is
            // not.
            if (propagationGroup == "arguments" && this._DefaultArgumentExpression != null && value == this._DefaultArgumentExpansion)
                propagationGroup += "_default";
            else
                propagation = Propagation.Off;
            return base.GenerateMultiLinkTag(propagationGroup, value, propagation);
        }

        #endregion Multi-Links
        #region Change calculation overrides

        protected override FileChangeCollection GetChangesForDeclaration(SourceTreeResolver resolver, IMethodElement declaration, IElement target)
        {
            var result = base.GetChangesForDeclaration(resolver, declaration, target);
            // The base changes come first; the extra deletion and reference rewrites apply only to
            // the active method's declaration.
            if (this.IsActiveMember(target))
                this.AddChangesForActiveDeclaration(result, resolver, target as IMethodElement);
            return result;
        }
        
        #endregion Change calculation overrides
        #region Properties

        /// <summary>
        /// Target method the plug-in hands to the cascade manager.
        /// </summary>
        public Method ActiveMethod { get { return this._ActiveMethod; } }

        #endregion Properties
    }

}
