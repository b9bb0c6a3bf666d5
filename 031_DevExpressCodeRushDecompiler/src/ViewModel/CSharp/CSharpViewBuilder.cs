/*
 * Supplies the C# view: the shared ViewBuilderBase pipeline does all building, and this type only
 * creates a CSharpSyntaxBuilder per build and reports the name "C#".
 */
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.Decompiler.Options;
using DevExpress.CodeRush.Decompiler.Syntax.CSharp;
using DevExpress.CodeRush.Decompiler.Syntax;
using DevExpress.CodeRush.Metadata;


namespace DevExpress.CodeRush.Decompiler.ViewModel.CSharp
{
    public class CSharpViewBuilder : ViewBuilderBase
    {
        /// <summary>
        /// Called by the base class once per Build, before the view options are copied onto the
        /// result.
        /// </summary>
        protected override SyntaxBuilder CreateSyntaxBuilder(IAssemblyItem item, Context context)
        {
            return new CSharpSyntaxBuilder(item, context);
        } 
        public CSharpViewBuilder(IOptionProvider optionProvider) : base(optionProvider) { }
        public override string Name
        {
            get { return "C#"; }
        }
        public override string ToString()
        {
            return Name;
        }
    }
}
