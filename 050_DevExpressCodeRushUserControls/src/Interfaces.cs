/*
 * Declares what a tree node's info object supplies: its kind, icon, texts and colour, source file,
 * range and tokens, its nearest language element, a cache key, and a check for matching info.
 * IElementNodeInfo adds the nearest IElement and the ranges to emphasise. The delegates cover a
 * builder step, a colour change and mapping an object to node info.
 */
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;
using System.Drawing;
using System;


namespace DevExpress.CodeRush.UserControls {    
    public interface INodeInfo {
        string GetSummary(TreeListNode node);
        Dictionary<string, int> GetTotalRefCount(TreeListNode node);
        LanguageElement GetNearestElement();
        object GetNodeCacheKey();
        bool HasSameInfo(INodeInfo checkInfo);
        NodeType NodeType { get; }
        Image Icon { get; }
        Color CenterTextColor { get; }
        SourceFile File { get; }
        SourceRange Range { get; }
        bool IsNotSplit { get; }
        string Text { get; }
        string CenterText { get; }
        string QuickText { get; }
        string LeftText { get; }
        string RightText { get; }
        string Description { get; }
        string LanguageID { get; }
        TokenCollection Tokens { get; }
    }

    public interface IElementNodeInfo : INodeInfo {
        IElement GetNearestIElement();
        IEnumerable<SourceRange> GetEmphasisRanges();
    }

    public delegate void TreeListBuilderAction();

    public delegate void ColorEventHandler(object aSender, Color aColor);

    public delegate INodeInfo NodeInfoFunction(object obj);
}
