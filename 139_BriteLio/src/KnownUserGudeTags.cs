/*
 * Builds TagHandler objects whose regex matches one named tag in one of three forms: a
 * self-closing square-bracket tag ending in "/]", a square-bracket tag whose content runs to the
 * matching "[/name]", or an angle-bracket tag ending in ">" or "/>". Each factory fills a pattern
 * template with the name and pairs it with the callback. Attribute values may be quoted with plain
 * double quotes or with the &quot; entity.
 */
namespace BriteLio {
  public class KnownUserGudeTags {
    // example: image file = "file name" /] 
    // [img file=&quot;file name&quot; /]
    const string STR_SimpleTagPattern =
      @"\[(?<tag>{0})\s*((?<attrib>((?<name>\w*)\s*=\s*(""|&quot;)(?<value>.*?)(""|&quot;)))\s*)*/\]";
    // content = "something"
    // [child content = "something"] Content text is here. [/child]
    const string STR_ContentTagPattern =
      @"\[(?<tag>{0})\s*((?<attrib>((?<name>\w*)\s*=\s*(""|&quot;)(?<value>.*?)(""|&quot;)))\s*)*\](?<content>.*?)\[/{0}\]";
    // Example: image file = "file name"> or just <img>
    // <img file="file name">
    const string STR_HtmlTagPattern =
      @"\<(?<tag>{0})\s*((?<attrib>((?<name>\w*)\s*=\s*(""|&quot;)(?<value>.*?)(""|&quot;)))\s*)*(\>|/\>)";

    private KnownUserGudeTags() {
    }

    static string Format(string pattern, params string[] args) {
      return string.Format(pattern, args);
    }

    /// <summary>
    /// The name goes into the pattern unescaped, so regex characters in it act as regex syntax. In
    /// the content template it fills both {0} slots, so the closing tag must repeat the same name.
    /// </summary>
    static TagHandler CreateHandler(string name, string pattern, HandleTagDelegate tagDelegate) {
      return new TagHandler(name, Format(pattern, name), tagDelegate);
    }

    public static TagHandler CreateTagHandler(string name, HandleTagDelegate tagDelegate) {
      return CreateHandler(name, STR_SimpleTagPattern, tagDelegate);
    }

    public static TagHandler CreateContentTagHandler(string name, HandleTagDelegate tagDelegate) {
      return CreateHandler(name, STR_ContentTagPattern, tagDelegate);
    }

    public static TagHandler CreateHtmlTagHandler(string name, HandleTagDelegate tagDelegate) {
      return CreateHandler(name, STR_HtmlTagPattern, tagDelegate);
    }
  }
}
