using System.Linq;
using System.Security;
using System.Text;
using DevExpress.CodeRush.Intellisense;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using IParameter = DevExpress.CodeRush.Intellisense.IParameter;

namespace DevExpress.CodeRush.VSIntelliRush {
    /// <summary>
    /// Commits a method picked in the IntelliRush list as an IDE code snippet: the typed part of its name (the applicable
    /// span of the IDE's completion session, which the engine's session stands over) is replaced by the call, its
    /// required parameters as the snippet's fields, through which 061's expansion client moves on Tab; then the IDE's
    /// parameter info opens on the picked overload.
    /// </summary>
    internal class VisualStudioExpansionService : ExpansionServiceBase, IExpansionService {
        readonly IIntelliRushExpansionClient expansionClient;
        readonly ITextView textView;
        readonly IIntellisenseSessionStackMapService sessionStackMapService;

        public VisualStudioExpansionService(DevExpress.CodeRush.Foundation.CodeCompletion.ICompletionSession session, IIntelliRushExpansionClient expansionClient,
                                            ITextView textView, IIntellisenseSessionStackMapService sessionStackMapService)
            : base(sessionStackMapService) {
            this.expansionClient = expansionClient;
            this.textView = textView;
            this.sessionStackMapService = sessionStackMapService;
        }

        protected virtual bool NeedTriggerSignatureHelp {
            get { return true; }
        }

        /// <summary>
        /// The snippet of the call: the name, then the required parameters (up to the first optional one) as fields named
        /// and filled with the parameters' names, the typed character after the parentheses (not a '(', already written),
        /// and the caret's end place after the call (inside the parentheses when there are no fields).
        /// </summary>
        protected virtual string GetXMLSnippetText(IMethod methodElement, string typedString, bool insertTypedString, bool insertEmptyParens) {
            if (methodElement == null)
                return null;
            StringBuilder code = new StringBuilder();
            StringBuilder literals = new StringBuilder();
            code.Append(methodElement.Name);
            code.Append("(");
            int paramsCount = 0;
            if (!insertEmptyParens) {
                foreach (IParameter param in methodElement.Parameters) {
                    if (param.IsOptional)
                        break;
                    if (paramsCount != 0)
                        code.Append(", ");
                    code.Append("$").Append(param.Name).Append("$");
                    string name = SecurityElement.Escape(param.Name);
                    literals.Append("<Literal><ID>").Append(name).Append("</ID><Default>").Append(name).Append("</Default></Literal>");
                    paramsCount++;
                }
            }
            if (paramsCount == 0)
                code.Append("$end$");
            code.Append(")");
            if (insertTypedString && typedString != null && typedString != "(")
                code.Append(typedString);
            if (paramsCount > 0)
                code.Append("$end$");
            return
@"<?xml version=""1.0"" encoding=""utf-8"" ?>
<CodeSnippets xmlns=""http://schemas.microsoft.com/VisualStudio/2005/CodeSnippet"">
	<CodeSnippet Format=""1.0.0"">
		<Header>
			<Title>IntelliRushSnippet</Title>
			<SnippetTypes>
				<SnippetType>Expansion</SnippetType>
			</SnippetTypes>
		</Header>
		<Snippet>
			<Declarations>" + literals + @"</Declarations>
			<Code Language=""csharp""><![CDATA[" + code + @"]]></Code>
		</Snippet>
	</CodeSnippet>
</CodeSnippets>";
        }

        /// <summary>The typed part of the name: the applicable span of the IDE's completion session on the view's stack.</summary>
        SnapshotSpan? GetTypedSpan() {
            IIntellisenseSessionStack stack = sessionStackMapService?.GetStackForTextView(textView);
            ICompletionSession ideSession = stack?.Sessions.OfType<ICompletionSession>().FirstOrDefault();
            ITrackingSpan applicableTo = ideSession?.SelectedCompletionSet?.ApplicableTo;
            if (applicableTo == null)
                return null;
            return applicableTo.GetSpan(textView.TextSnapshot);
        }

        static Microsoft.VisualStudio.TextManager.Interop.TextSpan ToInsertPosition(SnapshotSpan span) {
            ITextSnapshotLine startLine = span.Start.GetContainingLine();
            ITextSnapshotLine endLine = span.End.GetContainingLine();
            return new Microsoft.VisualStudio.TextManager.Interop.TextSpan {
                iStartLine = startLine.LineNumber,
                iStartIndex = span.Start.Position - startLine.Start.Position,
                iEndLine = endLine.LineNumber,
                iEndIndex = span.End.Position - endLine.Start.Position
            };
        }

        public void CommitExpansion(CommitExpansionArgs args) {
            if (args == null || expansionClient == null || textView == null)
                return;
            string snippetText = GetXMLSnippetText(args.Method, args.CommittedCharacter, args.InsertCharacter, args.InsertEmptyParens);
            SnapshotSpan? typedSpan = GetTypedSpan();
            if (snippetText == null || typedSpan == null)
                return;
            if (!expansionClient.InsertAnyExpansion(snippetText, ToInsertPosition(typedSpan.Value)))
                return;
            if (NeedTriggerSignatureHelp)
                TriggerSignatureHelpSession(textView, args);
        }
    }
}
