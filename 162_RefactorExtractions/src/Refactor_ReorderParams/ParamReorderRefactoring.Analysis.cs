using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_ReorderParams
{
    public partial class ParamReorderRefactoring
    {
        /// <summary>The method at the caret of the active file.</summary>
        private Method GetActiveMethod()
        {
            return RefactorUtils.GetActiveMethod(CodeRush.Source.Active);
        }

        /// <summary>
        /// The instruction the cascade applies to the reordered method's declarations and calls: the method itself, and
        /// its references found in the solution (null without a method).
        /// </summary>
        private ParamReorderInstruction AnalyzeReplacements(Method method, string newMethodName, int newReturnParamNumber, ArrayList paramsOrder)
        {
            if (method == null)
                return null;
            LanguageElementCollection declarations = new LanguageElementCollection();
            declarations.Add(method);
            LanguageElementCollection references = null;
            IElementCollection found = method.FindAllReferences();
            if (found != null && found.Count > 0)
                references = LanguageElementRestorer.ConvertToLanguageElements(found);
            if (references == null)
                references = new LanguageElementCollection();
            return new ParamReorderInstruction(method, newMethodName, newReturnParamNumber, paramsOrder, declarations, references, false);
        }
    }
}
