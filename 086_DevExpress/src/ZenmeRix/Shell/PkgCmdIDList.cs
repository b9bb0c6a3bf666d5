/*
 * Holds a single package command ID as a uint constant.
 */
namespace DevExpress.ZenmeRix.Shell {
	static class PkgCmdIDList {
		public const uint cmdidLoad = 0x100;
	}
}
