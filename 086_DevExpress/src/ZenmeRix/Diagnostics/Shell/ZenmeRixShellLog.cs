/*
 * Shell-category log channel with a fixed display color, plus an empty ImageType subclass of
 * ImageTypeClass.
 */
using DevExpress.CodeRush.Diagnostics;
using System.Drawing;

namespace DevExpress.ZenmeRix.Diagnostics.Shell {
	public sealed class Log : LogBase<Log> {
		protected override string Category { get { return "Shell"; } }
		protected override Color Color { get { return Color.FromArgb(195, 107, 255); } }
	}
	public class ImageType : ImageTypeClass { }
}
