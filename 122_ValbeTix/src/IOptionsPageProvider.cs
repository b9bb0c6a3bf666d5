/*
 * Declares a lookup that returns an options page for a page name.
 */
using DevExpress.CodeRush.Core;

namespace ValbeTix
{
    interface IOptionsPageProvider
    {
        OptionsPage Get(string pageName);
    }
}
