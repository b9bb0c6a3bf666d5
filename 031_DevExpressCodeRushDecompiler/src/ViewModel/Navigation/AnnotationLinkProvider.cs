/*
 * Turns navigation annotations in generated code into hyperlinks. AnnotationLinkProvider finds the
 * syntax node under the pointer and, when it carries a NavLinkInfo with an annotation, wraps it in
 * an AnnotationLink. The link's span, tip and target names all come from that annotation, and
 * executing it asks the code view model to raise its link-executed notification.
 */
using DevExpress.CodeRush.Decompiler.Syntax;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.Xpf.CodeView;
using DevExpress.Xpf.CodeView.HyperLinks;
using Microsoft.CodeAnalysis.Text;
using System;
using System.Text;
using DevExpress.CodeAnalysis.UI.CodeView;
using DxSpan = DevExpress.Xpf.CodeView.Span;
using DevExpress.CodeRush.Metadata;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Decompiler.ViewModel.Navigation
{
    class AnnotationLink : IMetaDataLink
    {
        public AnnotationLink(ICodeViewModel model, NavLinkInfo info)
        {
            Info = info;
            Model = model;
        }

        public NavLinkInfo Info { get; private set; }
        public ICodeViewModel Model { get; private set; }
        /// <summary>
        /// Null when the model's content is not a SyntaxBuilder.
        /// </summary>
        public SyntaxBuilder SyntaxBuilder { get { return Model.Content as SyntaxBuilder; } }
        public IAssemblyItem Assembly { get { return SyntaxBuilder.Assembly; } }

        public DxSpan Span
        {
            get { return Info.Span.Convert(); }
        }

        public SyntaxAnnotation Annotation { get { return Info.Annotation; } }
        public string Tip { get { return Annotation.Data; } }
        public string MetadataFullName { get { return Annotation.GetMetadataFullName(); } }
        public string TargetAssemblyFullName { get { return Annotation.GetTargetAssemblyFullName(); } }

        /// <summary>
        /// Links whose metadata name starts with "Generic Parameter" do nothing, so generic
        /// parameters are never navigated.
        /// </summary>
        public void Execute()
        {
            if(MetadataFullName.StartsWith("Generic Parameter"))
                return;
            Model.RaiseLinkExecuted(this);
        }
    }
    public class AnnotationLinkProvider : LinkProviderBase
    {
        public AnnotationLinkProvider(ICodeViewModel model) : base(model) { }
        public override IHyperLink GetLink(IHyperLinkProviderContext context)
        {
            var activeNode = GetActiveNode(context);
            if(activeNode == null)
                return null;
            // Both the NavLinkInfo and its annotation must be present; a node lacking either
            // yields no link.
            if(activeNode.HasNavAnnotation(out NavLinkInfo info))
                if(info.HasAnnotation)
                    return new AnnotationLink(Model, info);
            return null;
        }
    }
}
