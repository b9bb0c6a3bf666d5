/*
 * Holds one shared port number, 9933, as a compile-time constant.
 */
namespace DevExpress.ZenmeRix.Remote {
    public class RemoteConsts {
        public const int Port = 9933;
        public RemoteConsts() {
        }
    }
}
