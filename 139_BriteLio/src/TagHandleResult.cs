/*
 * Holds a handler's replacement text and what it replaces. The attribute-name constructor targets
 * one attribute's value. The other two replace the whole matched tag; the single-argument one
 * leaves ReplaceType at its zero default.
 */
namespace BriteLio {  
  public class TagHandleResult {
    public readonly ReplaceType ReplaceType;
    public readonly string AttributeName;
    public readonly string Source;

    public TagHandleResult(ReplaceType type, string source) {
      this.ReplaceType = type;
      this.Source = source;
    }

    public TagHandleResult(string attribute, string source) {
      this.AttributeName = attribute;
      this.ReplaceType = ReplaceType.AttributeValue;
      this.Source = source;
    }

    public TagHandleResult(string source) {
      this.Source = source;
    }
  }
}
