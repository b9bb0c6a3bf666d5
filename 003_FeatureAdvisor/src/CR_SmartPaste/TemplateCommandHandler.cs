/*
 * Declares a callback that maps one contents string to another.
 */
namespace CR_SmartPaste
{
    public delegate string TemplateCommandHandler(string contents);
}
