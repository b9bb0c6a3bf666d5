using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_CreateMethodContract
{
    /// <summary>
    /// Assigns each out parameter that the method never assigns its type's default value, at the caret.
    /// </summary>
    public class OutParametersRefactoring : MethodContractRefactoring
    {
        protected override FileChangeCollection GetChanges(out List<string> namespaceReferences)
        {
            namespaceReferences = null;
            string expansion = GetOutInitializationExpansion();
            if (string.IsNullOrEmpty(expansion))
                return null;
            SourcePoint point = _ActiveView.Caret.SourcePoint;
            FileChangeCollection changes = new FileChangeCollection();
            changes.Add(new FileChange(_ActiveDocument.FullName, new SourceRange(point, point), expansion));
            return changes;
        }

        protected override bool IsAvailable(RefactoringContext context)
        {
            return AvailabilityHelper.IsAvailableForOutParameters(context);
        }

        public override string Name
        {
            get { return DevExpress.Refactor.Core.UI.AddContractOutParameters.Name; }
        }

        public override string Caption
        {
            get { return DevExpress.Refactor.Core.UI.AddContractOutParameters.Name; }
        }

        public override string Description
        {
            get { return DevExpress.Refactor.Core.UI.AddContractOutParameters.Description; }
        }
    }
}
