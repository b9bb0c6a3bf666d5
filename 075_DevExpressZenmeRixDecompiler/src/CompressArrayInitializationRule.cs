/*
 * Folds a single-dimension array local, created with a literal size and then filled element by
 * element, into an array creation with an initializer. ProcessLocals picks candidate declarations
 * from the VariablesCache, GetArrayInitializerAssignments collects the indexed assignments that
 * directly follow the declaration, IsInIndexOrder checks they cover exactly indexes 0 to size-1,
 * then IntroduceArrayInitializer sets the initializer and UpdateReferences deletes those
 * assignments and their cache references. The values are cloned into the initializer before the
 * assignments holding them are removed.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;

namespace DevExpress.ZenmeRix.Decompiler
{
  public class CompressArrayInitializationRule : LocalsNormalizationRule
  {
    /// <summary>
    /// Walks the references in order, starting from the declaration. A reference qualifies only
    /// when it is indexed, that indexer is the whole left side of an assignment, and that
    /// assignment is the immediate next sibling of the previously accepted statement. The first
    /// failure stops the scan, so only the unbroken run right after the declaration is returned,
    /// which may be empty.
    /// </summary>
    private List<IAssignmentStatement> GetArrayInitializerAssignments(IVariableDeclarationStatement varDeclaration, List<IElement> referencesList)
    {
      IElement statement = varDeclaration;
      var result = new List<IAssignmentStatement>();

      for (int i = 0; i < referencesList.Count; i++)
      {
        IIndexerExpression indexerExpression = referencesList[i].Parent as IIndexerExpression;
        if (indexerExpression == null)
          break;

        IAssignmentStatement assignment = indexerExpression.Parent as IAssignmentStatement;
        if (assignment == null || assignment.LeftSide != indexerExpression || statement.NextSibling != assignment)
          break;

        statement = assignment;
        result.Add(assignment);
      }

      return result;
    }

    /// <summary>
    /// Compares values as strings, so a size of 3 matches only when exactly three assignments were
    /// collected, and the i-th assignment must use the single literal index i. For new int[3]
    /// followed by arr[0]=x; arr[1]=y; the count 2 differs from 3 and the array is left alone.
    /// </summary>
    private static bool IsInIndexOrder(List<IAssignmentStatement> assignments, IPrimitiveExpression size)
    {
      if (size == null || size.Value == null || size.Value.ToString() != assignments.Count.ToString())
        return false;
      for (int i = 0; i < assignments.Count; i++)
      {
        IIndexerExpression indexer = assignments[i].LeftSide as IIndexerExpression;
        if (indexer == null || indexer.Arguments == null || indexer.Arguments.Count != 1)
          return false;
        IPrimitiveExpression argument = indexer.Arguments[0] as IPrimitiveExpression;
        if (argument == null || argument.Value == null || argument.Value.ToString() != i.ToString())
          return false;
      }
      return true;
    }

    /// <summary>
    /// Values are taken in statement order; the caller ensures the indexes run 0, 1, 2 ... up to the size. For example, arr[0]=a;
    /// arr[1]=b becomes { a, b }. A value that does not clone to an Expression is skipped.
    /// </summary>
    private void IntroduceArrayInitializer(IVariableDeclarationStatement varDeclaration, IArrayCreateExpression arrayCreate, List<IAssignmentStatement> arrayInitializerAssignments)
    {
      ExpressionCollection initExpressions = new ExpressionCollection();
      for (int index = 0; index < arrayInitializerAssignments.Count; index++)
      {
        var initExpression = Normalizer.CloneElement(arrayInitializerAssignments[index].Expression) as Expression;
        if (initExpression != null)
          initExpressions.Add(initExpression);
      }
      ArrayInitializerExpression arr = new ArrayInitializerExpression(initExpressions);
      (arrayCreate as ArrayCreateExpression).Initializer = arr;
    }

    /// <summary>
    /// Reads the indexer source, the array reference, before removing each assignment, then drops
    /// that reference from the cache so the cache matches the tree once the statements are gone.
    /// </summary>
    private void UpdateReferences(List<IAssignmentStatement> arrayInitializerAssignments, IVariableDeclarationStatement varDeclaration, VariablesCache variablesCache)
    {
      for (int index = 0; index < arrayInitializerAssignments.Count; index++)
      {
        IAssignmentStatement assignment = arrayInitializerAssignments[index];
        IExpression exp = (assignment.LeftSide as IIndexerExpression).Source;
        NormalizationUtils.RemoveChildElement(assignment);
        variablesCache.RemoveReference(varDeclaration, exp);
      }
    }

    protected override void ProcessLocals(IElement element, VariablesCache variablesCache)
    {
      foreach (IBaseVariable baseVariable in NormalizationUtils.ConvertToList<IBaseVariable>(variablesCache))
      {
        if (NormalizationUtils.IsDetailDeclaration(baseVariable))
          continue;

        IVariableDeclarationStatement varDeclaration = baseVariable as IVariableDeclarationStatement;
        if (!varDeclaration.Type.IsArrayType)
          continue;

        IArrayCreateExpression arrayCreate = varDeclaration.Expression as IArrayCreateExpression;
        if (arrayCreate == null)
          continue;

        var arrayDimensions = arrayCreate.Dimensions;
        // Only a single dimension given as a literal qualifies, since IsInIndexOrder needs a
        // literal size to compare against.
        if (arrayDimensions == null || arrayDimensions.Count != 1 || !(arrayDimensions[0] is IPrimitiveExpression))
          continue; // Supports single dimension arrays only

        var references = variablesCache.GetReferences(baseVariable);
        var referencesList = NormalizationUtils.ConvertToList<IElement>(references);
        // A local with no references has no element assignments to fold.
        if (references == null || referencesList.Count == 0)
          continue;

        var arrayInitializerAssignments = GetArrayInitializerAssignments(varDeclaration, referencesList);

        // The fold happens only when at least one assignment was collected and they fill every
        // slot in index order; a partial fill keeps the original statements unchanged.
        if (arrayInitializerAssignments == null || arrayInitializerAssignments.Count == 0
            || !IsInIndexOrder(arrayInitializerAssignments, arrayDimensions[0] as IPrimitiveExpression))
          continue;

        IntroduceArrayInitializer(varDeclaration, arrayCreate, arrayInitializerAssignments);

        UpdateReferences(arrayInitializerAssignments, varDeclaration, variablesCache);
      }
    }
  }
}
