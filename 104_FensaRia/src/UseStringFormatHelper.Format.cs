using System;
using DevExpress.CodeRush.StructuralParser;

namespace FensaRia
{
    public partial class UseStringFormatHelper
    {
        /// <summary>
        /// True when the concatenation is (within) an argument of a String.Format call already.
        /// </summary>
        private bool IsAlreadyInsideStringFormatCall(IElement element)
        {
            for (IElement parent = element.Parent; parent != null && !(parent is IStatement) && !parent.IsMember; parent = parent.Parent)
            {
                IWithArguments call = parent as IWithArguments;
                IWithSource source = parent as IWithSource;
                if (call == null || source == null || source.Source == null)
                    continue;
                if (String.Equals(parent.Name, "Format", StringComparison.OrdinalIgnoreCase) && IsStringType(source.Source))
                    return true;
            }
            return false;
        }
        static bool IsStringType(IExpression expression)
        {
            string name = expression.Name;
            return String.Equals(name, "String", StringComparison.OrdinalIgnoreCase) || name == "System.String";
        }
    }
}
