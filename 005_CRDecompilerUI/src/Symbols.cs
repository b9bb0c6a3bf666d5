/*
 * Named list type for the SymbolInfo entries that FillTypesAndMembersOperation appends, adding
 * nothing to List<SymbolInfo>.
 */
namespace CR_DecompilerUI
{
    using DevExpress.CodeRush.UserControls;
    using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
    using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.Operations;
    using DevExpress.ZenmeRix.MetaData;
    using System.Collections.Generic;

    public class Symbols : List<SymbolInfo>
    {
    }
}
