/*
 * Declares a string-mapping callback plus enums for overwrite replies and search kinds;
 * DontOverwrite shares Cancel's value.
 */
namespace CR_Templates
{
    public delegate string TemplateCommandHandler(string contents);

    public enum CategoryOverwriteResponse { Cancel, ReplaceTemplates, RenameRootImportCategory, DontOverwrite = Cancel }
    public enum SearchType { Name, Deep, TemplateName }
}
