using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.CodeRush.VSCore {
	public sealed partial class Manager {
		/// <summary>
		/// The manager's log: the shared category log, plus messages tagged with the image type
		/// (success or failure) of each load step.
		/// </summary>
		class Log : LogBase<Log> {
			public static void SendMsg(ImageTypeClass imageType, string format, params object[] args) {
				SendMsg(imageType + ": " + format, args);
			}
		}
	}
}
