using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization
{
    /// <summary>
    /// This class cleans the local variables of a method that have the same name as one of the method parameters.
    /// Such a variable is removed when it has no initialization expression; otherwise its declaration is replaced with an assignment.
    /// </summary>
    public class CleanVariablesNormalizationRule : LocalsNormalizationRule
    {
        /// <summary>
        /// Replaces a variable declaration statement with an assignment statement. 
        /// </summary>
        /// <param name="cache">The variables cache.</param>
        /// <param name="initializedVariable">The variable.</param>
        void ConvertVariableToAssignment(VariablesCache cache, IVariableDeclarationStatement initializedVariable)
        {
            // Nothing is done for a null statement.
            if (initializedVariable == null)
                return;

            Assignment assignmentElement = new Assignment();
            NormalizationUtils.SetRanges(assignmentElement, initializedVariable);
            assignmentElement.SetLeftSide(new ElementReferenceExpression(initializedVariable.Name));
            IExpression expr = initializedVariable.Expression;
            if (expr != null)
            {
                // The initializer is cloned so the new assignment does not share nodes with the
                // declaration it replaces.
                IExpression clonedExpr = Normalizer.CloneElement(expr) as IExpression;
                Expression e = NormalizationUtils.ConvertToLanguageElement(clonedExpr) as Expression;
                if (e != null)
                    assignmentElement.SetExpression(e);
            }
            IElement replacedObject = NormalizationUtils.ReduceToCommonType(initializedVariable, assignmentElement);
            IAssignmentStatement assignment = replacedObject as IAssignmentStatement;
            // Correct expression references in the variables cache.
            cache.ReplaceReferences(initializedVariable.Expression, assignment.Expression);
            if (Normalizer.Context != null)
                Normalizer.Context.ReplaceInlinedExpression(initializedVariable.Expression, assignment.Expression);

            cache.RemoveDeclaration(initializedVariable);
            // Replace the initialization statement with an assignment
            NormalizationUtils.ReplaceChildElement(initializedVariable, replacedObject);
        }

        /// <summary>
        /// Removes a variable or replaces the variable declaration statement with an assignment statement.
        /// </summary>
        /// <param name="cache">The variables cache.</param>
        /// <param name="local">The variable.</param>
        void CleanVariable(VariablesCache cache, IBaseVariable local)
        {
            IVariableDeclarationStatement varDeclStmnt = local as IVariableDeclarationStatement;
            // A local with no initializer carries no value, so it is dropped outright; otherwise
            // its value is kept as an assignment to the parameter.
            if (varDeclStmnt == null || varDeclStmnt.Expression == null)
            {
                cache.RemoveDeclaration(local, true);
                NormalizationUtils.RemoveChildElement(local);
                return;
            }
            // if it is a declaration statement - replace it with an initialization statement
            ConvertVariableToAssignment(cache, varDeclStmnt);
        }


        protected override void ProcessLocals(IElement element, VariablesCache cache)
        {
            List<IBaseVariable> sortedList = NormalizationUtils.ConvertToList<IBaseVariable>(cache);
            List<IParameterElement> paramList = NormalizationUtils.GetParametersList(cache);
            // Evaluate at once
            DictionaryBasedHashSet<string> paramNameCache = new DictionaryBasedHashSet<string>();
            foreach (IParameterElement param in paramList)
            {
                if (!paramNameCache.Contains(param.Name))
                    paramNameCache.Add(param.Name);
                // Parameters are removed from the list so only true locals are cleaned, never the
                // parameters themselves.
                sortedList.Remove(param as IBaseVariable);
            }

            foreach (IBaseVariable local in sortedList)
            {
                // Remove/replace variables named like a parameter
                if (paramNameCache.Contains(local.Name))
                {
                    CleanVariable(cache, local);
                }
            }
        }
    }
}
