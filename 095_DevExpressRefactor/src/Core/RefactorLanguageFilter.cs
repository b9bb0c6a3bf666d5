/*
 * Decides the active-language check from CodeRush.Initialized alone: false before CodeRush is
 * initialized, true afterwards, whatever the language.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.Refactor.Core
{
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;
    public sealed class RefactorLanguageFilter
    {

        private RefactorLanguageFilter() { }

        public static bool IsActiveLanguageSupported()
        {
            if (!CodeRush.Initialized)
                return false;
            return true;
        }
    }
}
