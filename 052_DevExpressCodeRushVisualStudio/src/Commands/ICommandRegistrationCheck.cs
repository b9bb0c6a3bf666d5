/*
 * Answers whether a named command is registered for a given action name.
 */
namespace DevExpress.CodeRush.VisualStudio.Commands
{
    public interface ICommandRegistrationCheck
    {
        bool IsCommandRegisteredForAction(string commandName, string actionName);
    }
}
