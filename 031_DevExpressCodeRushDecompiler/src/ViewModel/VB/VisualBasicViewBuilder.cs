/*
 * Supplies the Visual Basic view: the shared ViewBuilderBase pipeline does all building, and this
 * type only creates a VisualBasicSyntaxBuilder per build and reports the name "Visual Basic".
 */
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.Decompiler.Options;
using DevExpress.CodeRush.Decompiler.Syntax.VisualBasic;
using DevExpress.CodeRush.Decompiler.Syntax;
using DevExpress.CodeRush.Metadata;

namespace DevExpress.CodeRush.Decompiler.ViewModel.VB
{
    public class VisualBasicViewBuilder : ViewBuilderBase
    {
        /// <summary>
        /// Called by the base class once per Build, before the view options are copied onto the
        /// result.
        /// </summary>
        protected override SyntaxBuilder CreateSyntaxBuilder(IAssemblyItem item, Context context)
        {
            return new VisualBasicSyntaxBuilder(item, context);
        }
        public VisualBasicViewBuilder(IOptionProvider provider) : base(provider) { }
        public override string Name
        {
            get { return "Visual Basic"; }
        }
        public override string ToString()
        {
            return Name;
        }
    }
}
