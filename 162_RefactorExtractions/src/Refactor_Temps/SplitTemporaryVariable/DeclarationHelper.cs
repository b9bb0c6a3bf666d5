/*
 * Chooses the source position where the new variable's declaration is inserted.
 * GetNewDeclarationPos takes the first reference still marked for replacement, and
 * GetTopScopeForReference finds the statement to place the declaration before. When needed,
 * WideToCommonParent widens that scope through parent elements until it covers every replaced
 * reference. The position is then adjusted for the original declaration, for statements that
 * complete a previous one, and for switch cases. SourcePoint.Empty is returned when no position is
 * found.
 */
using System.Collections;


using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Temps.SplitTemporaryVariable
{
    public class DeclarationHelper
    {
        private static LanguageElement GetFirstRenamedReference(ArrayList referenceDescriptions)
        {
            for (int i = 0; i < referenceDescriptions.Count; i++)
            {
                ReferenceDescription selRefDesc = referenceDescriptions[i] as ReferenceDescription;

                if(selRefDesc != null && selRefDesc.MakeReplacement)
                    return selRefDesc.Reference;
            }
            return null;
        }
        //-----------------------------------------------
        private static bool ContainsReferences(LanguageElement scope, ArrayList referenceDescriptions)
        {
            // A null scope fails, and a null or empty list passes; only references with
            // MakeReplacement set must lie inside the scope.
            if (scope == null)
                return false;

            if (referenceDescriptions == null || referenceDescriptions.Count == 0)
            return true;

            for (int i = 0, n = referenceDescriptions.Count; i < n; ++i)
            {
                ReferenceDescription refDescription = referenceDescriptions[i] as ReferenceDescription;

                if (refDescription != null && refDescription.MakeReplacement && refDescription.Reference != null)
                {
                    LanguageElement reference = refDescription.Reference;

                    if (!scope.Range.Contains(reference.Range))
                        return false;
                }
            }
            return true;
        }
        //-------------------------------------------------
        private static LanguageElement WideToCommonParent(LanguageElement active, ArrayList referenceDescriptions)
        {
            if (active == null)
                return null;

            // Outside a method or accessor, the element is returned as it is.
            LanguageElement parentMethod = active.GetParentMethodOrAccessor();

            if (parentMethod == null)
                return active;

            LanguageElement currentParent = active; 

            while (true)
            {
                LanguageElement curActiveParent = currentParent.Parent;
                if(curActiveParent == null)
                    return currentParent;

                // Returns the child just below the first ancestor that is the method or holds
                // every replaced reference, so the declaration lands inside that ancestor, before
                // the child.
                if(curActiveParent == parentMethod || ContainsReferences(curActiveParent, referenceDescriptions))
                    return currentParent;
                
                currentParent = curActiveParent;
            }
        }
        //---------------------------------------------------
        private static LanguageElement GetTopScopeForReference(LanguageElement active, ArrayList referenceDescriptions)
        {
            LanguageElement parentStatementOrVariable = active.GetParentStatementOrVariable();          
            LanguageElement parentParentingStatement  = active.GetParentParentingStatement();

            // With no parenting statement, the reference's own statement is the scope.
            if (parentParentingStatement == null)
                return parentStatementOrVariable;

            // The statement itself is enough when its parenting statement holds all replaced
            // references and the statement is not a reassignment; otherwise the scope widens
            // upward from the parenting statement.
            if (ContainsReferences(parentParentingStatement, referenceDescriptions) &&
                !InformationUtils.IsReassignment(parentStatementOrVariable, referenceDescriptions, false))
                return parentStatementOrVariable;
            else
                return WideToCommonParent(parentParentingStatement, referenceDescriptions);
        }
        //------------------------------------------------------
        public static SourcePoint GetNewDeclarationPos(ArrayList referenceDescriptions)
        {
            SourcePoint newDeclarationPosition = SourcePoint.Empty;

            if (referenceDescriptions == null)
                return newDeclarationPosition;

            LanguageElement activeReference = GetFirstRenamedReference(referenceDescriptions); 

            if (activeReference == null)
                return newDeclarationPosition;

            LanguageElement topScopeElement = GetTopScopeForReference(activeReference, referenceDescriptions);

            if (topScopeElement == null)
                return newDeclarationPosition;

            IElement declaration = activeReference.GetDeclaration();

            if (topScopeElement != null && declaration != null)
                declaration = declaration.ToLanguageElement();

            // When the scope is the original declaration itself, the new declaration goes right
            // after it.
            if (declaration != null && topScopeElement == declaration)
                return topScopeElement.Range.End;

            // A statement that completes a previous one gets the position at the start of its
            // previous code sibling instead of its own start.
            if (topScopeElement.CompletesPrevious)
                return topScopeElement.PreviousCodeSibling.Range.Start;

            // A case is replaced by its switch, so the declaration goes before the whole switch.
            if (topScopeElement is Case)
                return topScopeElement.Parent.Range.Start;

            return topScopeElement.Range.Start;
        }
    }
}
