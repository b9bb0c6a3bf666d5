/*
 * Finds the XAML property elements that match property assignments made in code, and returns them
 * lazily one at a time. One method reads the assignment statements inside a type's
 * InitializeComponent method. The other reads the assignments inside an object creation's
 * initializer. Both pass each assigned name to SearchXamlProperty and yield only the names that
 * resolve, so names with no XAML match are skipped without error.
 */
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
    public partial class SourceTreeResolver : ISourceTreeResolver
    {
        #region Xaml
        /// <summary>
        /// A null type, or a type with no InitializeComponent method, gives an empty sequence.
        /// </summary>
        private IEnumerable<IElement> GetAllXamlComponentInitalizationAssignmentExpressions(ITypeElement rootControlDeclaration)
        {
            if (rootControlDeclaration == null) yield break;
            IMethodElement initializeComponents = rootControlDeclaration.FindMember("InitializeComponent", false) as IMethodElement;
            if (initializeComponents == null) yield break;
            
            // Only the direct children of InitializeComponent are checked, so assignments nested
            // inside blocks or other statements are not visited.
            foreach (IElement expression in initializeComponents.Children)
            {
                IAssignmentStatement assignmentExpressionDeclaration = expression as IAssignmentStatement;
                if (assignmentExpressionDeclaration == null) continue;
                IElement xamlProperty = SearchXamlProperty(rootControlDeclaration, ((IElement)assignmentExpressionDeclaration.LeftSide).Name);
                if (xamlProperty == null) continue;
                yield return xamlProperty;
            }
        }

        /// <summary>
        /// The lookup uses objectDeclaration, the type being created, rather than the type that
        /// contains the creation expression.
        /// </summary>
        private IEnumerable<IElement> GetAllXamlComponentInitalizationPropertyInitializers(ITypeElement objectDeclaration, IObjectCreationExpression objectCreation)
        {
            IObjectInitializerExpression initializer = objectCreation.ObjectInitializer;
            if (initializer == null)
                yield break;
            if (initializer.Initializers == null)
                yield break;
            foreach (object expressionObj in initializer.Initializers)
            {
                // The cast assumes every initializer entry is an IElement and throws otherwise;
                // the entries that are not assignments are then skipped.
                IElement expression = (IElement)expressionObj;
                IAssignmentExpression assignmentExpression = expression as IAssignmentExpression;
                if (assignmentExpression == null)
                    continue;
                IReferenceExpression reference = assignmentExpression.LeftSide as IReferenceExpression;
                // A qualified left side such as a.B has a Source and is skipped, so only plain
                // member names of the created object are looked up.
                if (reference == null || ((IWithSource)reference).Source != null)
                    continue;
                IElement xamlProperty = SearchXamlProperty(objectDeclaration, reference.Name);
                if (xamlProperty == null)
                    continue;
                yield return xamlProperty;
            }
        }
        #endregion
    }
}
