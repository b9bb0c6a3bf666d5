/*
 * Static helpers that find source ranges inside parsed methods and classes. Each helper returns
 * SourceRange.Empty when the wanted element is absent.
 */
using DevExpress.CodeRush.StructuralParser;
namespace DevExpress.CodeRush.Core
{

    public class RangeHelper
    {
        /// <summary>
        /// Returns the name range of the first ConstructorInitializer among a constructor's child
        /// nodes. It returns Empty for null input, for non-constructors and for constructors with
        /// no nodes.
        /// </summary>
        public static SourceRange GetBaseCallRange(Method method)
        {
            if ((method == null) || (!method.IsConstructor) || (method.NodeCount == 0))
                return SourceRange.Empty;

            foreach (object mixedNode in method.Nodes)
            {
                ConstructorInitializer constructorInitializer = mixedNode as ConstructorInitializer;
                if (constructorInitializer != null)
                    return constructorInitializer.NameRange;
            }

            return SourceRange.Empty;
        }

        public static SourceRange GetFirstCodeChildRange(LanguageElement element)
        {
            LanguageElement FirstCodeChild = element.GetFirstCodeChild();
            if (FirstCodeChild == null)
                return SourceRange.Empty;
            return FirstCodeChild.Range;
        }

        public static SourceRange GetLastCodeChildRange(LanguageElement element)
        {
            LanguageElement LastCodeChild = element.GetLastCodeChild();
            if (LastCodeChild == null)
                return SourceRange.Empty;
            return LastCodeChild.Range;
        }

        /// <summary>
        /// Spans from the end of the opening parenthesis to the start of the closing one, which is
        /// the text between them. For a method with no parameters, start and end coincide.
        /// </summary>
        public static SourceRange GetParameters(Method method)
        {
            return new SourceRange(method.ParamOpenRange.End, method.ParamCloseRange.Start);
        }

        /// <summary>
        /// Starts from the whole block code range and narrows each end to the first and last child
        /// node's range when that node is a LanguageElement. A method with no nodes keeps the full
        /// block range.
        /// </summary>
        public static SourceRange GetStatements(Method method)
        {
            SourcePoint StartPoint = method.BlockCodeRange.Start;
            SourcePoint EndPoint = method.BlockCodeRange.End;
            if (method.NodeCount > 0)
            {
                LanguageElement FirstStatement = method.Nodes[0] as LanguageElement;
                if (FirstStatement != null)
                    StartPoint = FirstStatement.Range.Start;

                LanguageElement LastStatement = method.Nodes[method.NodeCount - 1] as LanguageElement;
                if (LastStatement != null)
                    EndPoint = LastStatement.Range.End;
            }
            return new SourceRange(StartPoint, EndPoint);
        }

        /// <summary>
        /// Returns the name range of the first TypeReferenceExpression among the class's detail
        /// nodes, treated as its ancestor type.
        /// </summary>
        public static SourceRange GetAncestor(Class classRef)
        {
            SourceRange Result = SourceRange.Empty;
            if (classRef.DetailNodeCount <= 0)
                return Result;

            foreach (object child in classRef.DetailNodes)
            {
                TypeReferenceExpression Expression = child as TypeReferenceExpression;
                if (Expression != null)
                    return Expression.NameRange;
            }

            return Result;
        }
    }
}
