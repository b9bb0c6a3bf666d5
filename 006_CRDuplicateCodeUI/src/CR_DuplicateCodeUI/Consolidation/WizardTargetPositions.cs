/*
 * Four wizard choices for where consolidated code goes, each holding the shared consolidation
 * result. Each builds its own tree visualizer on first use, and its GetPosition stamps the
 * visualizer's chosen position with its declaration kind. The two new-class choices also assign a
 * type name built from the original method's parent type. The base-class and new-ancestor choices
 * are enabled only when AvailablePositions already holds a position of the matching kind, while
 * both helper-class choices are always enabled.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using Refactor_Consolidation;
using Helper = Refactor_Consolidation.Helper;
namespace CR_DuplicateCodeUI.Consolidation {
    public class AncestorClassTargetPosition : BaseWizardTargetPosition {
        ConsolidationFileChangeResult _ConsolidationResult;
        string _AncestorClassName;
        public AncestorClassTargetPosition(ConsolidationFileChangeResult consolidationResult) {
            _ConsolidationResult = consolidationResult;
        }
        bool HasBaseTypePosition() {
            return !string.IsNullOrEmpty(GetFirstBaseClassFromPositions());
        }
        /// <summary>
        /// Returns the RemoveMultiLink form of the first Ancestor position's type name, or null
        /// when there is none, which disables this choice.
        /// </summary>
        string GetFirstBaseClassFromPositions() {
            foreach(ConsolidationPosition pos in _ConsolidationResult.AvailablePositions) {
                if(pos.DeclarationPos == ConsolidatedDeclarationPosition.Ancestor)
                    return Helper.RemoveMultiLink(pos.TypeName);
            }
            return null;
        }
        public override ConsolidationPosition GetPosition() {
            ConsolidationPosition position = base.GetPosition();
            // A null position means the visualizer has no selection, and it is passed on without
            // stamping.
            if(position == null)
                return null;
            position.DeclarationPos = ConsolidatedDeclarationPosition.Ancestor;
            return position;
        }
        protected override void UpdateTreeVisualizer() {
            _AncestorClassName = GetFirstBaseClassFromPositions();
            // The tree is built from the declaration's project name and the first base class
            // found.
            _TreeVisualiser = new AncestorsTreeVisualizer(_ConsolidationResult.Declaration.ProjectName, _AncestorClassName);
        }
        public override bool IsEnabled {
            get { return HasBaseTypePosition(); }
        }
        public override string Description {
            get { return "Base class"; }
        }
    }
    public class NewHelperClassTargetPosition : BaseWizardTargetPosition {
        readonly ConsolidationFileChangeResult _ConsolidationResult;
        public NewHelperClassTargetPosition(ConsolidationFileChangeResult consolidationResult) {
            _ConsolidationResult = consolidationResult;
        }
        protected override void UpdateTreeVisualizer() {
            _TreeVisualiser = new SolutionStructureTreeVisualizer(_ConsolidationResult);
        }
        public override ConsolidationPosition GetPosition() {
            ConsolidationPosition position = base.GetPosition();
            if(position == null)
                return null;
            // For a parent type named Order this gives OrderHelper; unlike the new ancestor
            // choice, no uniqueness check is made.
            string typeName = _ConsolidationResult.OriginalBlockMethod.ParentType.Name + "Helper";
            position.TypeName = typeName;
            position.DeclarationPos = ConsolidatedDeclarationPosition.NewHelperClass;
            return position;
        }
        public override bool IsEnabled {
            get { return true; }
        }
        public override string Description {
            get { return "new Helper class"; }
        }
    }
    public class NewAncestorClassTargetPosition : BaseWizardTargetPosition {
        ConsolidationFileChangeResult _ConsolidationResult;
        public NewAncestorClassTargetPosition(ConsolidationFileChangeResult consolidationResult) {
            _ConsolidationResult = consolidationResult;
        }
        bool HasBaseTypePosition() {
            return !string.IsNullOrEmpty(GetFirstBaseClassFromPositions());
        }
        /// <summary>
        /// Looks for a NewAncestor position rather than Ancestor; the name found only decides
        /// whether the choice is enabled.
        /// </summary>
        string GetFirstBaseClassFromPositions() {
            foreach(ConsolidationPosition pos in _ConsolidationResult.AvailablePositions) {
                if(pos.DeclarationPos == ConsolidatedDeclarationPosition.NewAncestor)
                    return Helper.RemoveMultiLink(pos.TypeName);
            }
            return null;
        }
        public override ConsolidationPosition GetPosition() {
            ConsolidationPosition position = base.GetPosition();
            if(position == null)
                return null;
            // Example: a parent type Order gives OrderBase, which GetUniqueTypeName may change to
            // fit the chosen project and namespace.
            string typeName = _ConsolidationResult.OriginalBlockMethod.ParentType.Name + "Base";
            position.TypeName = Helper.GetUniqueTypeName(position.ProjectName, typeName, position.NamespaceName);
            // This writes to the shared consolidation result, so every holder of that result sees
            // AncestorName cleared.
            _ConsolidationResult.Declaration.AncestorName = null;
            position.DeclarationPos = ConsolidatedDeclarationPosition.NewAncestor;
            return position;
        }
        protected override void UpdateTreeVisualizer() {
            _TreeVisualiser = new SolutionStructureTreeVisualizer(_ConsolidationResult);
        }
        public override bool IsEnabled {
            get { return HasBaseTypePosition(); }
        }
        public override string Description {
            get { return "new Ancestor class"; }
        }
    }
    public class HelperClassTargetPosition : BaseWizardTargetPosition {
        readonly ConsolidationFileChangeResult _ConsolidationResult;
        public HelperClassTargetPosition(ConsolidationFileChangeResult consolidationResult) {
            _ConsolidationResult = consolidationResult;
        }
        protected override void UpdateTreeVisualizer() {
            // Uses a source-model tree instead of the solution-structure tree used by the
            // new-class choices, and keeps the type name the visualizer returns.
            _TreeVisualiser = new SourceModelTreeVisualizer(_ConsolidationResult);
        }
        public override ConsolidationPosition GetPosition() {
            ConsolidationPosition position = base.GetPosition();
            if(position == null)
                return null;
            position.DeclarationPos = ConsolidatedDeclarationPosition.HelperClass;
            return position;
        }
        public override bool IsEnabled {
            get { return true; }
        }
        public override string Description {
            get { return "Helper class"; }
        }
    }
}
