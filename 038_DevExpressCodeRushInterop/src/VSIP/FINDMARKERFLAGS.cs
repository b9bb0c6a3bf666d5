/*
 * Search direction; forward is 0, so the default value searches forward.
 */
namespace DevExpress.CodeRush.Interop.VSIP
{
    public enum FINDMARKERFLAGS
    {
        FM_BACKWARD = 1,
        FM_FORWARD = 0
    }
}
