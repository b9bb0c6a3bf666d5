/*
 * Turns a template name and its TemplateData into a string through Apply.
 */
namespace DevExpress.CodeRush.Core {
  public interface ITemplatePreprocessor {
    string Apply(string templateName, TemplateData templateData);
  }
}
