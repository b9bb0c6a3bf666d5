/*
 * ushort priority tiers: editor 0, environment 0x100, clients 0x1000.
 */
namespace DevExpress.CodeRush.Interop.VSIP
{
    public enum FCPRIORITY : ushort
    {
        FCP_CLIENTS = 0x1000,
        FCP_EDITOR = 0,
        FCP_ENVIRONMENT = 0x100
    }
}
