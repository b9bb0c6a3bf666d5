using DevExpress.CodeRush.StructuralParser;

namespace FensaRia
{
    public partial class MakeImplicitHelper
    {
        /// <summary>
        /// For a reference passed as an argument, the type of the parameter that takes it; null
        /// when it is no argument or the called member isn't found.
        /// </summary>
        private IExpression GetTypeExpressionFromArgument(IElement element)
        {
            if (element == null)
                return null;
            IWithArguments call = element.Parent as IWithArguments;
            if (call == null || call.Args == null)
                return null;
            int index = call.Args.IndexOf(element as IExpression);
            if (index < 0)
                return null;
            IWithParameters member = element.Parent.GetDeclaration(false) as IWithParameters;
            if (member == null || member.Parameters == null || index >= member.Parameters.Count)
                return null;
            IHasType parameter = member.Parameters[index] as IHasType;
            return parameter == null ? null : parameter.Type as IExpression;
        }
    }
}
