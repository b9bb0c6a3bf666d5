/*
 * Prompting option for Exec. The values are not in member order: PROMPTUSER is 1 and
 * DONTPROMPTUSER is 2.
 */
namespace DevExpress.CodeRush.Interop.OLE
{
    public enum OLECMDEXECOPT
    {
        OLECMDEXECOPT_DODEFAULT = 0,
        OLECMDEXECOPT_DONTPROMPTUSER = 2,
        OLECMDEXECOPT_PROMPTUSER = 1,
        OLECMDEXECOPT_SHOWHELP = 3
    }
}
