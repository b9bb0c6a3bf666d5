/*
 * CRLF is 0, the default value; MAX_EOLTYPES 7 counts the values 0 through 6.
 */
namespace DevExpress.CodeRush.Interop.VSIP
{
    public enum EOLTYPE
    {
        eolCR = 1,
        eolCRLF = 0,
        eolEOF = 5,
        eolLF = 2,
        eolNONE = 6,
        eolUNI_LINESEP = 3,
        eolUNI_PARASEP = 4,
        MAX_EOLTYPES = 7
    }
}
