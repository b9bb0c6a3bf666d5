using System.Collections;

using DevExpress.CodeRush.StructuralParser;

namespace MivoVo.Metrics
{
    public abstract partial class LackCohesionOfMethods
    {
        /// <summary>The kinds of members the methods share: the fields (initialized or not).</summary>
        static IList CommonElementsTypes
        {
            get { return new LanguageElementType[] { LanguageElementType.Variable, LanguageElementType.InitializedVariable }; }
        }
        /// <summary>The kinds of members compared in pairs: methods and properties.</summary>
        static IList MethodElementsTypes
        {
            get { return new LanguageElementType[] { LanguageElementType.Method, LanguageElementType.Property }; }
        }
    }
}
