namespace DevExpress.CodeRush.Core
{
    public sealed partial class StringServices
    {
        /// <summary>The text as a MultiLink text command, which a file change takes out and links, so that the user can edit it.</summary>
        public string AddLinkTagsToText(string text)
        {
            return AddMultiLinkTagsToText(text);
        }
    }
}
