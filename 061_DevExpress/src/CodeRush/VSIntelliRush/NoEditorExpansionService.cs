/*
 * Builds the Visual Studio XML code snippet that inserts a method call, for an expansion service
 * that does not open parameter info afterwards. GetXMLSnippetText writes the method name and
 * parentheses and adds required parameter names as plain text unless empty parentheses are asked
 * for. It places the $selected$ and $end$ markers and wraps the result in an Expansion snippet
 * document.
 */
using System.Text;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using DevExpress.CodeRush.Intellisense;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text.Editor;
using IParameter = DevExpress.CodeRush.Intellisense.IParameter;
namespace DevExpress.CodeRush.VSIntelliRush {
    internal class NoEditorExpansionService : VisualStudioExpansionService {
        protected override bool NeedTriggerSignatureHelp {
            get { return false; }
        }
        protected override string GetXMLSnippetText(IMethod methodElement, string typedString, bool insertTypedString, bool insertEmptyParens) {
            if (methodElement == null)
                return null;

            StringBuilder paramsStr = new StringBuilder();
            paramsStr.Append(methodElement.Name);
            paramsStr.Append("($selected$");

            // Listing stops at the first optional parameter, so Foo(int a, int b, int c = 0) gives
            // 'Foo($selected$a, b)'.
            int paramsCount = 0;
            if (!insertEmptyParens) {
                foreach (IParameter param in methodElement.Parameters) {
                    if (param.IsOptional)
                        break;
                    if (paramsCount != 0)
                        paramsStr.Append(", ");
                    paramsStr.Append(param.Name);
                    paramsCount++;
                }
            }
            // With no names the caret ends inside the parentheses, as in 'Foo($selected$$end$)'.
            // With names it ends after ')' and any typed string, as in 'Foo($selected$a, b);$end$'
            // after typing ';'.
            if (paramsCount == 0)
                paramsStr.Append("$end$");

            paramsStr.Append(")");

            if (insertTypedString && typedString != null && typedString != "(")     //To avoid adding insert string for (VB) generic methods 
                paramsStr.Append(typedString);
            if (paramsCount > 0)
                paramsStr.Append("$end$");
            // The Code element always names csharp, whatever the document's language, and the call
            // text goes into CDATA as is.
            string data =
@"<?xml version=""1.0"" encoding=""utf-8"" ?>
<CodeSnippets  xmlns=""http://schemas.microsoft.com/VisualStudio/2005/CodeSnippet"">
	<CodeSnippet Format=""1.0.0"">
		<Header>
			<Title>IntelliRushSnippet</Title>
			<Shortcut></Shortcut>
			<Description></Description>
			<Author>DevExpress</Author>
			<SnippetTypes>
				<SnippetType>Expansion</SnippetType>
			</SnippetTypes>
		</Header>
		<Snippet>
			<Code Language=""csharp""><![CDATA["
+ paramsStr.ToString() +
@"]]></Code>
		</Snippet>
	</CodeSnippet>
</CodeSnippets>";
            return data;
        }
        public NoEditorExpansionService(DevExpress.CodeRush.Foundation.CodeCompletion.ICompletionSession session, IIntelliRushExpansionClient expansionClient,
                                        ITextView textView, IIntellisenseSessionStackMapService sessionStackMapService)
            : base(session, expansionClient, textView, sessionStackMapService) { }
    }
}
