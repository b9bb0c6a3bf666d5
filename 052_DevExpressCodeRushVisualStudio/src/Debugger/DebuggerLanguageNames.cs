/*
 * Constant language names for comparing with debugger language strings; Visual Basic is "Basic"
 * and JavaScript is "Script".
 */
namespace DevExpress.CodeRush.VisualStudio.Debugger
{
    public static class DebuggerLanguageNames
    {
        public const string CSharp = "C#";
        public const string VisualBasic = "Basic";
        public const string CPlusPlus = "C++";
        public const string JavaScript = "Script";

    }
}
