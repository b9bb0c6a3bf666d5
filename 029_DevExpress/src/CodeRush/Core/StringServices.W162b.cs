using DevExpress.CodeRush.Text;

namespace DevExpress.CodeRush.Core
{
    public sealed partial class StringServices
    {
        const string STR_TextStartTag = "««text";
        const string STR_TextEndTag = "text»»";

        /// <summary>Marks the text so that, once code is generated around it, RemoveTextTags tells where it stands.</summary>
        public string AddTagsToText(string text)
        {
            return string.IsNullOrEmpty(text) ? text : STR_TextStartTag + text + STR_TextEndTag;
        }
        /// <summary>Takes the marks of AddTagsToText out of the text; each entry tells where a marked text now stands.</summary>
        public TagText[] RemoveTextTags(ref string value)
        {
            return RemoveTextTags(ref value, STR_TextStartTag, STR_TextEndTag);
        }
    }
}
