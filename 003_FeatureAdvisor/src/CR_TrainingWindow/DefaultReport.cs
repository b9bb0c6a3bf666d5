/*
 * Supplies the fixed landing page saved as Default.html: GetDefaultContent returns a title div and
 * an instruction div, and the base class's CreateDeafultPage wraps them into a full HTML page and
 * writes it.
 */
using System.Text;
namespace CR_TrainingWindow {
	class DefaultReport : FileReport {
		public DefaultReport(FilesManager filesManager):base(filesManager) {
		}
		public override string Name { get { return "Default.html"; } }
		protected override string GetDefaultContent() {
            ProfilingHelper.Enter();
			var stringBuilder = new StringBuilder();
			stringBuilder.Append(GetDivBlock("CodeRush Training", "TitleStyle"));
			stringBuilder.Append(GetDivBlock("Move the caret through your source code to see context-sensitive tips, available templates and shortcuts.", "TitleBodyStyle"));
            ProfilingHelper.Exit();
            return stringBuilder.ToString();
		}
	}
}
