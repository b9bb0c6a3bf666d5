/*
 * Holds one mutable MemberVisibility value inside a class instance.
 */
using DevExpress.CodeRush.StructuralParser;

namespace TelraTro.CppParser
{
    public class VisibilityClass
    {
        /// <summary>
        /// Public field; any code holding the instance can change it.
        /// </summary>
        public MemberVisibility Visibility;
    }
}
