namespace DevExpress.CodeRush.Core
{
    public sealed partial class StringServices
    {
        /// <summary>The text as a Link text command, so that on expansion it becomes a link the user can edit.</summary>
        public string AddLinkTagsToText(string text)
        {
            return CodeRush.TextCommands.Format("Link", text);
        }
    }
}
