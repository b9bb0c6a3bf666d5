using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.CSharp.Providers {
    /// <summary>The base of the C# colour providers: colours found in a C# document's syntax.</summary>
    internal abstract class BaseColorProvider : SyntaxBasedColorProvider {
        protected BaseColorProvider(string containingTypeName, string colorTypeName) : base(containingTypeName, colorTypeName) { }
        public override string Language { get { return LanguageNames.CSharp; } }
    }
}
