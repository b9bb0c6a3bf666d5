using System.Security;
using System.Text;
using DevExpress.IntelliRush.Core;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.ZenmeRix.MefComponents.IntelliRush
{
    /// <summary>
    /// Commits a method as an IDE code snippet, through the expansion client of the view's command filter: the typed
    /// part of the name becomes the call, each parameter a field of the snippet named and filled with its name, which
    /// Tab moves through; the committing character after the call, the snippet's end after it (inside the
    /// parentheses when there are no parameters). Then the IDE's parameter info opens.
    /// </summary>
    internal class VisualStudioExpansionService : ExpansionServiceBase
    {
        readonly IntelliRushExpansionClient expansionClient;

        public VisualStudioExpansionService(ICompletionSession session, IntelliRushExpansionClient expansionClient)
            : base(session)
        {
            this.expansionClient = expansionClient;
        }

        internal static string GetSnippetText(CommitExpansionArgs args)
        {
            StringBuilder code = new StringBuilder();
            StringBuilder literals = new StringBuilder();
            code.Append(args.Method.Name).Append("(");
            int count = 0;
            foreach (string argument in GetArguments(args.Method))
            {
                if (count++ != 0)
                    code.Append(", ");
                // The out or ref before a name stays text; the name is the field.
                int nameStart = argument.LastIndexOf(' ') + 1;
                string name = argument.Substring(nameStart);
                code.Append(argument.Substring(0, nameStart)).Append("$").Append(name).Append("$");
                string escaped = SecurityElement.Escape(name);
                literals.Append("<Literal><ID>").Append(escaped).Append("</ID><Default>").Append(escaped).Append("</Default></Literal>");
            }
            if (count == 0)
                code.Append("$end$");
            code.Append(")").Append(GetTypedSuffix(args));
            if (count > 0)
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

        static TextSpan ToInsertPosition(SnapshotSpan span)
        {
            ITextSnapshotLine startLine = span.Start.GetContainingLine();
            ITextSnapshotLine endLine = span.End.GetContainingLine();
            return new TextSpan
            {
                iStartLine = startLine.LineNumber,
                iStartIndex = span.Start.Position - startLine.Start.Position,
                iEndLine = endLine.LineNumber,
                iEndIndex = span.End.Position - endLine.Start.Position
            };
        }

        public override void CommitExpansion(CommitExpansionArgs args)
        {
            if (args == null || args.Method == null || expansionClient == null)
                return;
            SnapshotSpan? typedSpan = GetTypedSpan();
            if (typedSpan == null)
                return;
            DismissSession();
            if (expansionClient.InsertAnyExpansion(GetSnippetText(args), ToInsertPosition(typedSpan.Value)))
                ShowParameterInfo();
        }
    }
}
