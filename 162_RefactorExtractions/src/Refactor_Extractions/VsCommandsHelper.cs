using EnvDTE;

namespace Refactor_Extractions
{
    /// <summary>
    /// Provides helper methods for dealing with Visual Studio commands.
    /// All methods are static.
    /// </summary>
    public sealed class VsCommandsHelper
    {
        /// <summary>
        /// Full command names compared exactly, with case-sensitive ordinal string equality; a null
        /// name never matches.
        /// </summary>
        private const string STR_EditCut = "Edit.Cut";
        private const string STR_EditPaste = "Edit.Paste";
        private VsCommandsHelper() { }

        /// <summary>
        /// Determines whether the <paramref name="name"/> is the cut command Edit.Cut
        /// </summary>
        /// <param name="name">The VS full name of the command</param>
        /// <returns>Whether the name is of the cut command</returns>
        public static bool IsCutCommand(string name)
        {
            return name == STR_EditCut;
        }

        /// <summary>
        /// Determines whether the <paramref name="command"/> is the cut command Edit.Cut
        /// </summary>
        /// <param name="command">An instance of <see cref="EnvDTE.Command"/></param>
        /// <returns>Whether the command is the cut command</returns>
        public static bool IsCutCommand(Command command)
        {
            if (command == null)
                return false;
            else
                return IsCutCommand(command.Name);
        }


        /// <summary>
        /// Determines whether the <paramref name="name"/> is the paste command Edit.Paste
        /// </summary>
        /// <param name="name">The VS full name of the command</param>
        /// <returns>Whether the name is of the paste command</returns>
        public static bool IsPasteCommand(string name)
        {
            return name == STR_EditPaste;
        }

        /// <summary>
        /// Determines whether the <paramref name="command"/> is the paste command Edit.Paste
        /// </summary>
        /// <param name="command">An instance of <see cref="EnvDTE.Command"/></param>
        /// <returns>Whether the command is the paste command</returns>
        public static bool IsPasteCommand(Command command)
        {
            if (command == null)
                return false;
            else
                return IsPasteCommand(command.Name);
        }

    }
}
